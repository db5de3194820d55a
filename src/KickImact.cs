/*
 * Drives a kick hitbox. While the root Animator plays the front mid kick, the box collider turns
 * off once 48% of the clip has played. A trigger hit on a traffic or police car pushes its
 * rigidbody with force and torque, applies 50 damage through DamageManager if present, disables
 * the collider after that first hit and plays any AudioSource.
 */
using UnityEngine;

public class KickImact : MonoBehaviour {




	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

		if (transform.root.GetComponent<Animator> ().GetCurrentAnimatorStateInfo (0).IsName ("KB_p_MidKickFront_R")) {
			// normalizedTime is the fraction of the clip played, so past 0.48 the hit window
			// closes even if nothing was struck.
			if (transform.root.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime > .48f) {
				GetComponent<BoxCollider> ().enabled = false;



			}


		}
	








	}




	void OnTriggerEnter(Collider col){



		if (col.gameObject.CompareTag ("TrafficCar")) {
		
			if (col.attachedRigidbody != null) {

				col.attachedRigidbody.AddForce(transform.root.forward * 150000000 + transform.root.up * 1750000);
				col.attachedRigidbody.AddRelativeTorque (col.transform.forward  * 100000);




				if (col.GetComponent<DamageManager> () != null) {
					col.GetComponent<DamageManager>().ApplyDamage(50);

				}

				GetComponent<BoxCollider> ().enabled = false;

				if (GetComponent<AudioSource> () != null) {
					GetComponent<AudioSource> ().Play ();
				}
			}

		}


		if (col.gameObject.CompareTag("PoliceCar")) {

			if (col.attachedRigidbody != null) {

				// Kinematic is switched off and gravity on first, because AddForce has no effect
				// on a kinematic rigidbody.
				col.attachedRigidbody.isKinematic = false;
				col.attachedRigidbody.useGravity = true;
				col.attachedRigidbody.AddForce(transform.root.forward * 6000000 + transform.root.up * 900000);
				col.attachedRigidbody.AddRelativeTorque (col.transform.forward  * 1000000);


				if (col.GetComponent<DamageManager> () != null) {
					col.GetComponent<DamageManager>().ApplyDamage(50);

				}

				GetComponent<BoxCollider> ().enabled = false;

				if (GetComponent<AudioSource> () != null) {
					GetComponent<AudioSource> ().Play ();
				}
			}


		}





		if (col.gameObject.CompareTag("PoliceMan")) {

			if (col.attachedRigidbody != null) {

			}

		}





	}




}
