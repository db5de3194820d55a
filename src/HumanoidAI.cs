/*
 * Drives a transforming robot's humanoid gunner by deciding each frame whether to shoot and, while
 * shooting, firing the current weapon's WeaponLauncher. The shoot flag is shared by three methods:
 * Update sets it and fires, OnAnimatorIK pins the left hand to the weapon's grip, and
 * OnAnimatorMove aims the gun or restores its rest rotation. Target is read from RoboParent only
 * once in Awake, so later retargeting must set Target here directly. OnEnable activates one
 * randomly chosen weapon, and OnDisable hides them all.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class HumanoidAI : MonoBehaviour {
	public Transform Target;
	public Vector3 TargetOffset;
	[HideInInspector]
	public Vector3 TargetOffsetToUse;
	public RobotAI RoboParent;
	public GameObject[] WeaponLists;
	public GameObject[] GunsLists;
	public Transform[] LeftIks;
	/// <summary>
	/// Rest local rotation of each gun, restored on every animator move while not shooting.
	/// </summary>
	private Quaternion[] IniPositions;
	private int CurrentWeapon;
	public bool shoot;

	void Awake()
	{
		// Sized by WeaponLists but filled from GunsLists, so the two arrays must line up index by
		// index and GunsLists must be at least as long.
		IniPositions = new Quaternion[WeaponLists.Length];
		for (int i = 0; i < IniPositions.Length; i++)
		{
			IniPositions[i] = GunsLists[i].transform.localRotation;
		}

		Target = RoboParent.Target;
		TargetOffsetToUse = TargetOffset;
	}

	void Update()
	{
		// Fires using the flag left by the previous frame, before this frame's checks update it.
		if (shoot)
		{
			LaunchWeapon();
		}
		
		// Shooting stops when the target is inactive, dead, or has neither a
		// MyThirdPersonCharacter nor a DragonController; only a live target of a known type
		// reaches the animator check below.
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
				if (!RoboParent.HumanoidAIAnim.GetCurrentAnimatorStateInfo(1).IsName("rifle idle"))
				{
					shoot = false;
				}
				
				if (RoboParent.HumanoidAIAnim.GetCurrentAnimatorStateInfo(1).IsName("rifle idle"))
				{
					// Shooting resumes only once layer 1 of the parent animator is in rifle idle
					// past 10% of its normalized time and the parent robot is alive.
					if (RoboParent.HumanoidAIAnim.GetCurrentAnimatorStateInfo(1).normalizedTime > 0.1f && !RoboParent.dead)
					{
						shoot = true;
					}
				}
			}
		}
	}

	void OnAnimatorIK(int layer)
	{
		if (shoot)
		{
			// Uses the left-hand anchor of the current weapon, so LeftIks must line up with
			// WeaponLists.
			RoboParent.HumanoidAIAnim.SetIKPosition(AvatarIKGoal.LeftHand, LeftIks[CurrentWeapon].position);
			RoboParent.HumanoidAIAnim.SetIKPositionWeight(AvatarIKGoal.LeftHand, 1);
		}
	}
	
	void OnAnimatorMove()
	{
		if (shoot)
		{
			// Keeps the gun's current roll and takes only pitch and yaw from a look rotation
			// toward the aim point.
			Vector3 angles = GunsLists[CurrentWeapon].transform.eulerAngles;
			Quaternion r = Quaternion.identity;
			// Dragons are aimed at their pivot; other targets are aimed at pivot plus
			// TargetOffsetToUse.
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
			// Hides the old weapon before switching, so only one stays active.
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
		// The integer overload excludes the upper bound, so with three weapons the index is 0, 1
		// or 2.
		CurrentWeapon = Random.Range(0, WeaponLists.Length);
		WeaponLists[CurrentWeapon].SetActive(true);
	}
}
