/*
 * Spawns police cars near the target on a timer and keeps registries of the cars and officers it
 * produced, so that SwitchTarget can retarget them together. In single mode it spawns one car and
 * waits until that car is destroyed or inactive before restarting the timer. In multi mode it
 * keeps spawning while count is below SpawnCount. Cars and officers add themselves to and remove
 * themselves from the lists, and dying officers decrement count.
 */
using UnityEngine;
using System.Collections.Generic;

public class PoliceAISpawner : MonoBehaviour {
	
	public GameObject Target;
	public GameObject[] RobotAIPrefab;
	public Transform[] SpawnPoints;
	public float MaxDist;
	public float MinDist;
	public float SpawnDelay;
	public bool SpawnSingle;
	public int SpawnCount;
	/// <summary>
	/// Raised once for each successful spawn in multi mode and lowered by each officer's
	/// DeadNDisappear.
	/// </summary>
	public int count;
	
	public List<PoliceCar> PoliceCarAIs = new List<PoliceCar>();
	public List<PoliceManAI> PoliceManAIs = new List<PoliceManAI>();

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

		// Stops spawning once count reaches SpawnCount; officers decrement count when they die,
		// which lets spawning resume in multi mode.
		if (count >= SpawnCount)
		{
			CanCount = false;
		}
		else if (!SpawnSingle)
		{
			CanCount = true;
		}

		// time grows only while no spawn happens and is reset on each spawn attempt, so attempts
		// are at least SpawnDelay seconds apart.
		if (CanCount && time > SpawnDelay)
		{
			time = 0;
			bool spawned = SpawnAI ();
			
			if (SpawnSingle)
			{
				CanCount = false;
			}
			else if (spawned)
			{
				// Only successful spawns use up a slot; if no point qualifies, only the timer
				// restarts.
				count++;
			}
		}
		else
		{
			time += Time.deltaTime;
		}
	}
	
	public bool SpawnAI()
	{
		// Takes the first spawn point whose distance to the target lies strictly between MinDist
		// and MaxDist; the chosen prefab must carry a PoliceCar.
		foreach (Transform tran in SpawnPoints)
		{
			float distance = Vector3.Distance (tran.position, Target.transform.position);
			if (distance < MaxDist && distance > MinDist)
			{
				LastSpawnedAI = Instantiate (RobotAIPrefab[Random.Range(0, RobotAIPrefab.Length)], tran.position, Quaternion.identity);
				LastSpawnedAI.GetComponent<PoliceCar>().Target = Target.transform;
				LastSpawnedAI.GetComponent<PoliceCar>().PAIS = this;
				PoliceCarAIs.Add(LastSpawnedAI.GetComponent<PoliceCar>());
				return true;
			}
		}
		return false;
	}
	
	public void SwitchTarget(GameObject NewTarget)
	{
		Target = NewTarget;
		
		// Single mode retargets only the last car, while multi mode retargets every registered car
		// and officer.
		if (SpawnSingle)
		{
			if (LastSpawnedAI != null)
			{
				LastSpawnedAI.GetComponent<PoliceCar>().Target = NewTarget.transform;
			}
		}
		else
		{
			foreach (PoliceCar car in PoliceCarAIs)
			{
				car.Target = NewTarget.transform;
			}
			
			foreach (PoliceManAI man in PoliceManAIs)
			{
				man.Target = NewTarget.transform;
			}
		}
	}
}
