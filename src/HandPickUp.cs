/*
 * Grabs objects that enter this trigger and throws them when the parent animator plays its throw
 * clip. OnTriggerEnter takes a tagged traffic car, police car or civilian, parents it to this
 * transform at Ref's local pose with gravity off, stores it in Car and switches off this object's
 * BoxCollider. Update watches layer 0 of ParentAnim and, once the "CarThrow" state passes a
 * quarter of its length, turns Car back into a heavy physics body, launches it, unparents it and
 * clears Car, so each held object is thrown once. For a thrown civilian, re_arrange runs ten
 * seconds later through Temp to set it walking again.
 */
using UnityEngine;

public class HandPickUp : MonoBehaviour {
    public Animator ParentAnim;
   
    public int HP=100;
    public Transform Ref;
   
    /// <summary>
    /// Object held right now; null when nothing is held, which also keeps Update from throwing the
    /// same object twice.
    /// </summary>
    GameObject Car;
    /// <summary>
    /// Last thrown object, kept after Car is cleared so the delayed re_arrange can reach it; a
    /// later throw replaces it.
    /// </summary>
    GameObject Temp;

    public GameObject Civilianparent;

    void Start(){

    }

	void Update () {
		if(ParentAnim.GetCurrentAnimatorStateInfo(0).IsName("CarThrow")){
			// normalizedTime counts clip loops, so 0.25 is a quarter of the clip: with a 2 s clip
			// the release comes 0.5 s into the state.
			if(ParentAnim.GetCurrentAnimatorStateInfo(0).normalizedTime>0.25f){
                if(Car){
                    Temp=Car;
                    // Mass is raised from the 1 set at pickup, or from the spawned wreck's own
                    // mass. In ForceMode.Force the 8,000,000 push over one 0.02 s physics step
                    // gives 2500 kg about 64 m/s.
                    Car.GetComponent<Rigidbody>().mass=2500;
                    Car.GetComponent<Rigidbody>().useGravity=true;
                    Car.GetComponent<Rigidbody>().isKinematic=false;
                    Car.GetComponent<Rigidbody>().AddForce(transform.root.forward*8000000);
                    Car.GetComponent<Rigidbody>().AddTorque(-(Car.transform.forward)*(10000000));
                    Car.transform.parent=null;
                    Car=null;

                    // re_arrange reads Civilianparent and the civilian's Animator and hoMove, so it
                    // is scheduled only for a civilian when one is assigned.
                    if(Civilianparent !=null && Temp.CompareTag("Civilian")){
                        Invoke ("re_arrange",10); 
                    }
                    print("animator 0 ");
                }
            }
        }
	}

    void OnTriggerEnter(Collider col) {
        if(col.CompareTag("TrafficCar")){
            // Cars with a TSSimpleCar are not carried themselves: a copy of their DeadIts object
            // is spawned at the same pose and held, and the original is deactivated.
            if(col.gameObject.GetComponent<TSSimpleCar>()!=null){
                Car=col.gameObject.GetComponent<TSSimpleCar>().DeadIts;
                Car=Instantiate(Car,col.gameObject.transform.position,col.gameObject.transform.rotation);
                Car.GetComponent<Rigidbody>().useGravity=false;
                Car.transform.parent=gameObject.transform;
                Car.transform.localPosition=Ref.localPosition;
                if(col!=null){
                    if(col.gameObject!=null){
                        print("col is col.gameobject is ");
                    }
                    else{
                        print("col.gameobject not ");
                    }
                }
                else{
                    print("col not ");
                }
                col.gameObject.SetActive(false);
                if(col!=null){
                    if(col.gameObject!=null){
                        print("col1 is col.gameobject is ");
                    }
                    else{
                        print("col1.gameobject not ");
                    }
                }
                else{
                    print("col1 not ");
                }
                // With the BoxCollider off it raises no more trigger events, so another contact
                // through it can't replace Car while one is held.
                if(GetComponent<BoxCollider>() && GetComponent<BoxCollider>().enabled){
                    GetComponent<BoxCollider>().enabled=false;
                } 
            }
            else{
                Car=col.gameObject;
                // Kinematic with gravity off, the held body follows this transform instead of the
                // physics simulation.
                Car.GetComponent<Rigidbody>().isKinematic=true;
                Car.GetComponent<Rigidbody>().mass=1;
                Car.GetComponent<Rigidbody>().useGravity=false;
                Car.transform.parent=gameObject.transform;
                Car.transform.localPosition=Ref.localPosition;
                if(GetComponent<BoxCollider>() && GetComponent<BoxCollider>().enabled){
                    GetComponent<BoxCollider>().enabled=false;
                }
            }
        } 

        if(col.CompareTag("PoliceCar")){
            Car=col.gameObject;
            Car.GetComponent<Rigidbody>().isKinematic=true;
            Car.GetComponent<Rigidbody>().mass=1;
            Car.GetComponent<Rigidbody>().useGravity=false;
            Car.transform.parent=gameObject.transform;
            Car.transform.localPosition=Ref.localPosition;
            Car.transform.localRotation=Ref.localRotation;
            if(GetComponent<BoxCollider>() && GetComponent<BoxCollider>().enabled){
                GetComponent<BoxCollider>().enabled=false;
            }
        } 

        if(col.CompareTag("Civilian")){
            if(col.gameObject.GetComponent<Animator>()){
                // Root motion and hoMove are stopped so neither moves the civilian while it is
                // held.
                col.gameObject.GetComponent<Animator>().SetBool("walk",false);
                col.gameObject.GetComponent<Animator>().applyRootMotion=false;
                col.gameObject.GetComponent<hoMove>().Stop();
            }
            Car=col.gameObject;
            Car.GetComponent<Rigidbody>().isKinematic=true;
            Car.GetComponent<Rigidbody>().mass=1;
            Car.GetComponent<Rigidbody>().useGravity=false;
            Car.transform.parent=gameObject.transform;
            Car.transform.localPosition=Ref.localPosition;
            Car.transform.localRotation=Ref.localRotation;
            if(GetComponent<BoxCollider>() && GetComponent<BoxCollider>().enabled){
                GetComponent<BoxCollider>().enabled=false;
            }
        } 
    }

    public void re_arrange(){
        Temp.GetComponent<Animator> ().SetBool ("walk", true);
        Temp.GetComponent<hoMove> ().Start ();
        // The civilian was unparented when thrown, so Civilianparent's local position is applied
        // here as a world position.
        Temp.transform.localPosition = Civilianparent.transform.localPosition;
        Temp.transform.localEulerAngles = new Vector3(0f , 0f , 0f);
        Temp.transform.eulerAngles = new Vector3 (0f, 0f, 0f);
    }
}
