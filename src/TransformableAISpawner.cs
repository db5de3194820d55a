/*
 * Spawns RobotAI prefabs at the first spawn point lying strictly between MinDist and MaxDist from
 * the target, at least SpawnDelay seconds apart. In single mode it waits until the last spawn is
 * destroyed or inactive before restarting the timer. Otherwise it spawns on every interval with no
 * limit.
 */
using UnityEngine;

public class TransformableAISpawner : MonoBehaviour {

	public GameObject Target;
	public GameObject RobotAIPrefab;
	public Transform[] SpawnPoints;
	public float MaxDist;
	public float MinDist;
	public float SpawnDelay;
	public bool SpawnSingle;
	
	private GameObject LastSpawnedAI;
	private float time;
	private bool CanCount;
	void Start () {
		LastSpawnedAI = null;
		CanCount = true;
	}
	
	void Update () {
	
		if (SpawnSingle)
		{
			if (LastSpawnedAI == null || !LastSpawnedAI.activeInHierarchy)
			{
				if (!CanCount)
				{
					CanCount = true;
					time = 0;
				}
			}
		}
		
		if (CanCount && time > SpawnDelay)
		{
			time = 0;
			// If no point qualifies, no robot appears but the timer still restarts.
			SpawnAI ();
			
			if (SpawnSingle)
			{
				CanCount = false;
			}
		}
		else
		{
			time += Time.deltaTime;
		}
	}
	
	public void SpawnAI()
	{
		foreach (Transform tran in SpawnPoints)
		{
			float distance = Vector3.Distance (tran.position, Target.transform.position);
			if (distance < MaxDist && distance > MinDist)
			{
				LastSpawnedAI = Instantiate (RobotAIPrefab, tran.position, Quaternion.identity);
				LastSpawnedAI.GetComponent<RobotAI>().Target = Target.transform;
				return;
			}
		}
	}
	
	/// <summary>
	/// Single mode retargets the last spawn and, once present, its humanoid gunner; in multi mode
	/// only later spawns get the new target.
	/// </summary>
	public void SwitchTarget(GameObject NewTarget)
	{
		Target = NewTarget;

		if (SpawnSingle)
		{
			if (LastSpawnedAI != null)
			{
				LastSpawnedAI.GetComponent<RobotAI>().Target = NewTarget.transform;
				if (LastSpawnedAI.GetComponent<RobotAI>().GetComponentInChildren<HumanoidAI>())
				{
					LastSpawnedAI.GetComponent<RobotAI>().GetComponentInChildren<HumanoidAI>().Target = NewTarget.transform;
				}
			}
		}
	}
}
