using UnityEngine;

/// <summary>
/// The player robot's input; armed is the weapon in hand, 0 when unarmed.
/// </summary>
public class MyThirdPersonUserControl : MonoBehaviour {

	public int armed;

	public void Arm(int weapon)
	{
		armed = weapon;
	}
}
