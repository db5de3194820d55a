/*
 * After ExplosionDelay seconds, finds colliders on DetectLayer within Radius of the offset centre.
 * It pushes each attached rigidbody with force that shrinks with distance, kills animated objects
 * tagged Civilian through DamageManager.Dead, and then destroys its own GameObject.
 */
using UnityEngine;
public class MyExplosion : MonoBehaviour
{
    public Vector3 CenterOffset;
    public float ExplosionDelay;
    public float Radius;

    public LayerMask DetectLayer;

    public float pushForce;

    public forceDirections forceDirection;
    public enum forceDirections { Forward, Up, Forward_Up};

    void Start()
    {
        // Invoke looks the method up by name, so this string must match the method's spelling
        // exactly.
        Invoke("Exlode", ExplosionDelay);
    }

    void Exlode()
    {
 
        Collider[] Colliders = Physics.OverlapSphere(transform.position + CenterOffset, Radius, DetectLayer);

        foreach (Collider col in Colliders)
        {
            // Falloff runs from 1 at the centre toward 0 at the edge: with Radius 10 and a
            // collider 4 away, (10-4)/10 = 0.6 of pushForce. The distance is measured to the
            // collider's transform, not its surface.
            float distance = Radius - Vector3.Distance(col.transform.position, transform.position + CenterOffset);
            distance /= Radius;

            if (col.attachedRigidbody != null)
            {
                // Turns the explosion to face each target at its own height, so transform.forward
                // points horizontally from the centre toward that collider.
                transform.LookAt(new Vector3(col.transform.position.x,transform.position.y, col.transform.position.z));


                switch (forceDirection)
                {
                    case forceDirections.Forward:
                        col.attachedRigidbody.AddForce(transform.forward * (pushForce * distance));
                        col.attachedRigidbody.AddRelativeTorque(col.transform.forward * 100);
                        break;

                    case forceDirections.Up:
                        col.attachedRigidbody.AddForce(transform.up * (pushForce * distance));
                        col.attachedRigidbody.AddRelativeTorque(col.transform.forward * 100);
                        break;

                    case forceDirections.Forward_Up:
                        col.attachedRigidbody.AddForce(transform.forward * (pushForce * distance) + transform.up * (pushForce * distance / 2));
                        col.attachedRigidbody.AddRelativeTorque(col.transform.forward * 100);
                        break;
                }

            }

            //Kill 
            if (col.CompareTag("Civilian"))
            {
                if (col.gameObject.GetComponent<Animator>())
                {
                    col.gameObject.GetComponent<Animator>().applyRootMotion = false;
                    col.gameObject.GetComponent<DamageManager>().Dead();
                }

            }






        }
        Destroy(this.gameObject);
    }
}
