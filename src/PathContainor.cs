/*
 * Registers itself as the static instance, then spawns the first civilian prefab at the first
 * path's first waypoint and gives that path to its hoMove.
 */
using UnityEngine;

public class PathContainor : MonoBehaviour {

    public PathManager[] Paths;
    public GameObject[] civilian;
    public static PathContainor instance;

    // Use this for initialization
    void Start () {
        
        instance = this;
        
        GameObject myPosObj = Paths[0].waypoints[0].gameObject;
        GameObject civ =  Instantiate(civilian[0], myPosObj.transform.position, civilian[0].transform.rotation);
        civ.GetComponent<hoMove>().SetPath(Paths[0]);
    }
}
