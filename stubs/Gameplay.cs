// Stand-ins for the outside gameplay packages the scripts use: a weapon launcher, a damage
// manager, a traffic car, a path follower with its path, and a free-look camera rig. Each does
// the small part of the work that the scripts rely on.
using UnityEngine;

/// <summary>Fires its projectile prefab from its own pose, at most once per FireRate seconds.</summary>
public class WeaponLauncher : MonoBehaviour
{
    public GameObject Projectile;
    public float FireRate = 0.5f;
    float nextShot;

    public void Shoot()
    {
        if (Time.time < nextShot) return;
        nextShot = Time.time + FireRate;
        Instantiate(Projectile, transform.position, transform.rotation);
    }
}

/// <summary>Hit points that fall with damage; at 0 the object dies, leaving its Effect behind.</summary>
public class DamageManager : MonoBehaviour
{
    public GameObject Effect;
    public int HP = 100;

    public void ApplyDamage(int damage)
    {
        HP -= damage;
        if (HP <= 0) Dead();
    }

    public void Dead()
    {
        if (Effect != null) Instantiate(Effect, transform.position, transform.rotation);
        Destroy(gameObject);
    }
}

public class TSSimpleCar : MonoBehaviour
{
    /// <summary>The wreck that replaces this car.</summary>
    public GameObject DeadIts;
}

public class PathManager : MonoBehaviour
{
    public Transform[] waypoints;
}

/// <summary>Walks its object along the path's waypoints at speed, round and round.</summary>
public class hoMove : MonoBehaviour
{
    public PathManager pathContainer;
    public float speed = 2;
    int currentPoint;
    bool moving;

    public void SetPath(PathManager path)
    {
        pathContainer = path;
        currentPoint = 0;
        moving = true;
    }

    public void Start() => moving = true;

    public void Stop() => moving = false;

    void Update()
    {
        if (!moving || pathContainer == null) return;
        Vector3 target = pathContainer.waypoints[currentPoint].position;
        Vector3 toTarget = target - transform.position;
        float step = speed * Time.deltaTime;
        if (toTarget.magnitude <= step)
        {
            transform.position = target;
            currentPoint = (currentPoint + 1) % pathContainer.waypoints.Length;
        }
        else
        {
            transform.position += toTarget.normalized * step;
        }
    }
}

/// <summary>Camera rig that follows the target it is given.</summary>
public class FreeLookCam : MonoBehaviour
{
    public Transform Target;

    public void SetTarget(Transform newTransform) => Target = newTransform;

    void LateUpdate()
    {
        if (Target != null) transform.position = Target.position;
    }
}
