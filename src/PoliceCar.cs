/*
 * Drives a police car toward its target until it is within TargetDistance and stops moving. At
 * that point it opens its door and spawns a PoliceMan prefab at SpawnPoint, wired to the same
 * target and spawner. On the next frame it removes its nav agent and this component.
 */
using UnityEngine;
using UnityEngine.AI;

public class PoliceCar : MonoBehaviour {

	public Transform Target;
	public NavMeshAgent navAgent;
	public Animator CarAnim;
	private float distance;
	public float TargetDistance;
	private bool ReachedOnce;
	private Vector3 PrevPos;
	/// <summary>
	/// Set when the officer spawns; the next Update then tears down the car's AI, so the officer is
	/// created only once.
	/// </summary>
	private bool StopThisNonsense;
	
	public GameObject PoliceMan;
	public Transform SpawnPoint;

	[HideInInspector]
	public PoliceAISpawner PAIS;
	
	void Start () {
		StopThisNonsense = false;
	}
	
	void Update () {
		if (StopThisNonsense)
		{
			Destroy(navAgent);
			PAIS.PoliceCarAIs.Remove(this);
			Destroy(this);
			return;
		}
		
		distance = Vector3.Distance (transform.position, Target.position);
		// A distance exactly equal to TargetDistance leaves ReachedOnce as it was.
		if (distance < TargetDistance)
		{
			ReachedOnce = true;
		}
		else if (distance > TargetDistance)
		{
			ReachedOnce = false;
		}
		
		if (ReachedOnce)
		{
			// Stopped means the car has not moved since last frame; PrevPos is recorded at the end
			// of every Update.
			if (Vector3.Distance (PrevPos, transform.position) <= 0)
			{
				StopThisNonsense = true;
				CarAnim.SetTrigger("Open");
				GameObject KickStart = Instantiate (PoliceMan, SpawnPoint.position, SpawnPoint.rotation);
				KickStart.GetComponent<PoliceManKickStart>().Target = Target;
				KickStart.GetComponent<PoliceManKickStart>().PolicManAi.PAIS = PAIS;
				PAIS.PoliceManAIs.Add(KickStart.GetComponent<PoliceManKickStart>().PolicManAi);
				KickStart.GetComponent<PoliceManKickStart>().OriginCar = this;
			}
		}
		
		if(navAgent)
		{
			navAgent.SetDestination (Target.position);
		}
		
		PrevPos = transform.position;
	}
}
