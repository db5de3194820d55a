/*
 * Runs while a freshly spawned officer plays GettingOutOfVehicle. Past 60% of that state it
 * triggers the car's Close. Past 98% it enables the officer's nav agent, collider, PoliceManAI and
 * DamageManager, hands over the target and removes itself.
 */
using UnityEngine;
using UnityEngine.AI;

public class PoliceManKickStart : MonoBehaviour {
	public Animator Anim;
	public NavMeshAgent navAgent;
	public PoliceManAI PolicManAi;
	public CapsuleCollider Cap;
	public DamageManager dam;

	public Transform Target;

	public PoliceCar OriginCar;
	
	void Start () {
	
	}
	
	void Update () {
		if (Anim.GetCurrentAnimatorStateInfo(0).IsName("GettingOutOfVehicle"))
		{
			if (Anim.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.6f)
			{
				OriginCar.CarAnim.SetTrigger("Close");
			}
		}
		if (Anim.GetCurrentAnimatorStateInfo(0).IsName("GettingOutOfVehicle"))
		{
			if (Anim.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.98f)
			{
				navAgent.enabled = true;
				Cap.enabled = true;
				PolicManAi.Target = Target;
				PolicManAi.enabled = true;
				dam.enabled = true;
				Destroy(this);
			}
		}
	}
}
