using UnityEngine;

/// <summary>
/// A dragon the AI can shoot at.
/// </summary>
public class DragonController : MonoBehaviour {

	public bool dead;
}
