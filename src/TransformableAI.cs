/*
 * Passes TransformationComplete on to the parent RobotAI.
 */
using UnityEngine;

public class TransformableAI : MonoBehaviour {

	public RobotAI RoboParent;

	public void TransformationComplete()
	{
		RoboParent.TransformationComplete();
	}
}
