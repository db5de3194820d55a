/*
 * Runs an enemy that starts as a car and switches to robot once it comes within TargetDistance of
 * its target; nothing here switches it back. On the frame the state changes, it sets the bot
 * animator's "to robot" flag. Later, TransformableAI forwards TransformationComplete, which swaps
 * the car model for the HumanoidAI gunner. As a robot it feeds speed and yaw to the humanoid
 * animator and turns toward the target, and in either state it keeps steering the nav agent there.
 * Die picks a car explosion through DamageManager or a humanoid death with delayed physics drop
 * and destruction.
 */
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Serializable record of nav agent and capsule sizes, edited in the Inspector through
/// RobotAI.Properties.
/// </summary>
[System.Serializable]
public class NavAgentProperty
{
	[Header("nav agent")]
	public string name;
	public float height;
	public float radius;
	public float speed;
	public float angularspeed;
	public float StoppingDistance;
	
	[Header("collision capsule")]
	public float CapsuleRadius;
	public float CapsuleHeight;
}

public class RobotAI : MonoBehaviour {
	public TransformStates TransformState;
	/// <summary>
	/// Compared with TransformState to detect the single frame on which the state changes.
	/// </summary>
	private TransformStates LastTransformState;
	public NavAgentProperty[] Properties;

	public Transform Target;
	public NavMeshAgent navAgent;
	private float distance;
	public float TargetDistance;

	public GameObject TransformableBot;
	public Animator TransformableBotAnim;

	public GameObject HumanoidAI;
	public Animator HumanoidAIAnim;
	
	private float YPrevAngle;
	private float m_Yaw;

	[HideInInspector]
	public bool dead;
	public GameObject CarDeadEffect;
	public LayerMask none;

	void Start () {
		TransformState = LastTransformState = TransformStates.car;
	}

	void Update () {
		distance = Vector3.Distance (transform.position, Target.position);
		if (distance < TargetDistance)
		{
			TransformState = TransformStates.robot;
		}

		if (LastTransformState != TransformState)
		{
			switch (TransformState)
			{
				case TransformStates.car:
					//do nothing
					
					break;
					
				case TransformStates.robot:
					TransformableBotAnim.SetBool("to robot", true);
					break;
			}
		}

		switch (TransformState)
		{
			case TransformStates.car:
				//do nothing
				
				break;
				
			case TransformStates.robot:
				if(navAgent)
				{
					// Normalized to the agent's top speed, so velocity 2 with speed 4 gives 0.5.
					HumanoidAIAnim.SetFloat("speed", navAgent.velocity.magnitude / navAgent.speed);
				}

				if (!dead)
				{
					UpdateRotation ();
				}
				
				// Signed heading change since last frame, so going from 350 to 10 degrees gives
				// 20.
				m_Yaw = Mathf.DeltaAngle(YPrevAngle, transform.eulerAngles.y);
				
				HumanoidAIAnim.SetFloat("yaw", m_Yaw);
				break;
		}
		
		
		if(navAgent)
		{
			navAgent.SetDestination (Target.position);
		}
		
		// Updated after the checks so the animator flag is set only on the frame of change.
		LastTransformState = TransformState;
		YPrevAngle = transform.eulerAngles.y;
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

	//externals

	public void TransformationComplete()
	{
		switch (TransformState)
		{
			case TransformStates.car:
				//do nothing

				break;
				
			case TransformStates.robot:
				TransformableBot.SetActive(false);
				HumanoidAI.SetActive(true);
				break;
		}
	}

	public void Die()
	{
		dead = true;
		switch (TransformState)
		{
			case TransformStates.car:
				// A car explodes with CarDeadEffect through DamageManager and is removed after ten
				// seconds.
				GetComponent<DamageManager>().Effect = CarDeadEffect;
				GetComponent<DamageManager>().Dead();
				Destroy(gameObject, 10f);
				break;
				
			case TransformStates.robot:
				HumanoidAI.GetComponent<HumanoidAI>().shoot = false;
				HumanoidAIAnim.SetBool("dead", true);
				// A robot keeps its death pose for ten seconds; DeadNDisappear then destroys it
				// three seconds later, so it is gone about 13 seconds after Die.
				Invoke("DeadNDisappear", 10f);
				break;
		}
	}
	
	private void DeadNDisappear()
	{
		gameObject.layer = none;
		GetComponent<Rigidbody>().mass = 1f;
		GetComponent<Rigidbody>().useGravity = true;
		GetComponent<Rigidbody>().isKinematic = false;
		Destroy(navAgent);
		Destroy (gameObject, 3);
	}

	public enum TransformStates
	{
		car, robot
	}
}
