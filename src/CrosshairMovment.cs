/*
 * Each frame reads this object's local position, clamps x to -467.99..993 and y to -82.9938..700,
 * and writes the result with this object's own z onto OriginTransform.
 */
using UnityEngine;

public class CrosshairMovment : MonoBehaviour
{	
	float movementy ;
	float movementx ;
	public Transform OriginTransform;

	public float RotationSpeed = 5f;

	public void Update()
	{
		movementy = transform.localPosition.y;
		movementx = transform.localPosition.x; 
		
		movementx = Mathf.Clamp(movementx,-467.99f,993)   ;
		movementy = Mathf.Clamp(movementy,-82.9938f,700)  ;
		OriginTransform.transform.localPosition = new Vector3( movementx,movementy,transform.localPosition.z);		
	}
}
