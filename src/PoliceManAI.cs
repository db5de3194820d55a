/*
 * Controls a police officer on foot: it follows the target on the nav mesh, turns toward it, feeds
 * speed and yaw to its animator and fires the current weapon while shoot is set. The flag is
 * cleared when the target is inactive, dead or of neither known character type. It is set once
 * layer 1 is in rifle idle past 10% of its normalized time and the officer is alive. Die stops
 * firing and plays the death animation. Three seconds later the body becomes a falling rigidbody,
 * leaves the spawner's registry and frees a spawn slot, and three seconds after that it is
 * destroyed.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections.Generic;

public class PoliceManAI : MonoBehaviour {
	public Transform Target;
	public Vector3 TargetOffset;
	[HideInInspector]
	public Vector3 TargetOffsetToUse;
	public NavMeshAgent navAgent;
	private float distance;
	public float TargetDistance;

	public Animator ThisAnim;
	public GameObject[] WeaponLists;
	public GameObject[] GunsLists;
	public Transform[] LeftIks;
	private Quaternion[] IniPositions;
	private int CurrentWeapon;
	public bool shoot;
	private float YPrevAngle;
	private float m_Yaw;

	[HideInInspector]
	public bool dead;
	public LayerMask none;
	
	[HideInInspector]
	public PoliceAISpawner PAIS;
	
	void Awake()
	{
		// Sized by WeaponLists but filled from GunsLists, so both arrays must line up by index.
		IniPositions = new Quaternion[WeaponLists.Length];
		for (int i = 0; i < IniPositions.Length; i++)
		{
			IniPositions[i] = GunsLists[i].transform.localRotation;
		}

		TargetOffsetToUse = TargetOffset;
	}

	void Update () 
	{
		// Fires using the flag from the previous frame, before this frame's checks update it.
		if (shoot)
		{
			LaunchWeapon();
		}
		
		if (!Target.gameObject.activeInHierarchy)
		{
			shoot = false;
		}
		else if (Target.gameObject.GetComponent<MyThirdPersonCharacter>() && Target.gameObject.GetComponent<MyThirdPersonCharacter>().dead)
		{
			shoot = false;
		}
		else if (Target.gameObject.GetComponent<DragonController>() && Target.gameObject.GetComponent<DragonController>().dead)
		{
			shoot = false;
		}
		else if (!Target.gameObject.GetComponent<MyThirdPersonCharacter>() && !Target.gameObject.GetComponent<DragonController>())
		{
			shoot = false;
		}
		else if (Target.gameObject.activeInHierarchy)
		{
			if (Target.gameObject.GetComponent<MyThirdPersonCharacter>() || Target.gameObject.GetComponent<DragonController>())
			{
				if (!ThisAnim.GetCurrentAnimatorStateInfo(1).IsName("rifle idle"))
				{
					shoot = false;
				}
				
				if (ThisAnim.GetCurrentAnimatorStateInfo(1).IsName("rifle idle"))
				{
					if (ThisAnim.GetCurrentAnimatorStateInfo(1).normalizedTime > 0.1f && !dead)
					{
						shoot = true;
					}
				}
			}
		}
		if(navAgent)
		{
			// Normalized to the agent's top speed, so velocity 1.75 with speed 3.5 gives 0.5.
			ThisAnim.SetFloat("speed", navAgent.velocity.magnitude / navAgent.speed);
		}
		
		if (!dead)
		{
			UpdateRotation ();
		}
		
		// Signed heading change in degrees since last frame; going from 350 to 10 gives 20, not
		// -340.
		m_Yaw = Mathf.DeltaAngle(YPrevAngle, transform.eulerAngles.y);
		
		ThisAnim.SetFloat("yaw", m_Yaw);
		if(navAgent)
		{
			navAgent.SetDestination (Target.position);
		}
		// Recorded after use, so next frame's yaw measures only that frame's turn.
		YPrevAngle = transform.eulerAngles.y;

		if (shoot)
		{
			// Aiming happens here in Update, keeping the gun's roll and taking pitch and yaw
			// toward the target, with TargetOffsetToUse added for non-dragon targets.
			Vector3 angles = GunsLists[CurrentWeapon].transform.eulerAngles;
			Quaternion r = Quaternion.identity;
			if (Target.GetComponent<DragonController>())
			{
				r = Quaternion.LookRotation(Target.position - GunsLists[CurrentWeapon].transform.position);
			}
			else
			{
				r = Quaternion.LookRotation(Target.position + TargetOffsetToUse - GunsLists[CurrentWeapon].transform.position);
			}
			angles.x = r.eulerAngles.x;
			angles.y = r.eulerAngles.y;
			GunsLists[CurrentWeapon].transform.rotation = Quaternion.Euler(angles);
		}
		else
		{
			GunsLists[CurrentWeapon].transform.localRotation = IniPositions[CurrentWeapon];
		}
	}
	
	void UpdateRotation()
	{
		Vector3 angles = transform.eulerAngles;
		angles.y = Quaternion.LookRotation(Target.position - transform.position).eulerAngles.y;
		// Blends by 6 × deltaTime, about 0.1 at 60 fps, so each frame covers roughly a tenth of
		// the remaining turn.
		angles.y = Mathf.LerpAngle(transform.eulerAngles.y, angles.y, 6 * Time.deltaTime);
		transform.rotation = Quaternion.Euler(angles);
	}

	public void LaunchWeapon(int index)
	{
		CurrentWeapon = index;
		if (CurrentWeapon < WeaponLists.Length && WeaponLists[index] != null)
		{
			WeaponLists[index].gameObject.GetComponent<WeaponLauncher>().Shoot();
		}
	}
	
	public void LaunchWeapon()
	{
		if (CurrentWeapon < WeaponLists.Length && WeaponLists[CurrentWeapon] != null)
		{
			WeaponLists[CurrentWeapon].gameObject.GetComponent<WeaponLauncher>().Shoot();
		}
	}
	
	public void SelectWeapon(int index)
	{
		if (WeaponLists.Length > index && index >= 0)
		{
			WeaponLists[CurrentWeapon].SetActive(false);
			CurrentWeapon = index;
			WeaponLists[CurrentWeapon].SetActive(true);
		}
	}
	
	void OnDisable()
	{
		foreach(GameObject gun in WeaponLists)
		{
			gun.SetActive(false);
		}
	}

	void OnEnable()
	{
		// Only picks the index; unlike HumanoidAI it does not activate the chosen weapon.
		CurrentWeapon = Random.Range(0, WeaponLists.Length);
	}
	
	public void Die()
	{
		shoot = false;
		dead = true;
		ThisAnim.SetBool("dead", true);
		// Keeps the body in place for three seconds so the death animation can play.
		Invoke("DeadNDisappear", 3f);
	}
	
	private void DeadNDisappear()
	{
		gameObject.layer = none;
		GetComponent<Rigidbody>().mass = 1f;
		GetComponent<Rigidbody>().useGravity = true;
		GetComponent<Rigidbody>().isKinematic = false;
		Destroy(navAgent);
		PAIS.PoliceManAIs.Remove(this);
		// Gives back the slot counted when this officer's car was spawned.
		PAIS.count--;
		Destroy(gameObject, 3);
	}
}
