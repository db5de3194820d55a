using UnityEngine;

/// <summary>
/// The player robot's character: whether it is dead and whether it stands on the ground.
/// </summary>
public class MyThirdPersonCharacter : MonoBehaviour {

	public bool dead;
	public bool m_IsGrounded;
	public float m_GroundCheckDistance = 0.3f;

	void Update () {
		// A short ray down from just above the feet.
		m_IsGrounded = Physics.Raycast(transform.position + (Vector3.up * 0.1f), -Vector3.up, 0.1f + m_GroundCheckDistance);
	}
}
