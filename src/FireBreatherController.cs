/*
 * Calls Shoot on the assigned WeaponLauncher every frame.
 */
using UnityEngine;

public class FireBreatherController : MonoBehaviour {
	
	public WeaponLauncher gun;

	void Start () {
	
	}
	
	void Update () {
		gun.Shoot();
	}
}
