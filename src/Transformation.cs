/*
 * Swaps the player robot for one of several forms through a generic object whose animation plays
 * the change. TransformRobot and TransFormBack activate the generic object and aim the camera at
 * its head. Update waits for that animation to finish, then activates either the robot or the
 * chosen TransformedList entry, copying the pose and retargeting the camera and both AI spawners.
 * currentId, set by TransformRobot, picks the entry in both directions, so TransFormBack relies on
 * an earlier TransformRobot call.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Settings for one transformed form: its control UI, its object and the pivot the camera follows.
/// </summary>
[System.Serializable]
public class Transformed
{
    public GameObject Controls;
    public MonoBehaviour Cam;
    public GameObject TransformedObj;
    public Transform Pivot;
}

public class Transformation : MonoBehaviour {

    //Robot and Cam
    public Transform CameraPivot;
    public FreeLookCam RoboCam;
    public GameObject Robot;
    public GameObject GenericObj;
    public Animator GenericAnim;
    public Transform GenericHead; 
    public Transform RobotHead;

    //Array
    public Transformed[] TransformedList;

    //Other Stuff;
    public GameObject Controls;
    public TransformableAISpawner AISpawnerRobot;
    public PoliceAISpawner AiSpawnerPolice;

    private bool TransformingBack = false;
    private int currentId;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        if (GenericObj.activeInHierarchy)
        {
            // A normalizedTime of 1 or more means the layer-0 clip has played through. Both
            // branches start by deactivating GenericObj, so this block runs only once per
            // transformation.
            if (GenericAnim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
            {
                if (TransformingBack)
                {

                    GenericObj.SetActive(false);
                    Robot.SetActive(true);

                    Robot.transform.position = GenericObj.transform.position;
                    Robot.transform.rotation = GenericObj.transform.rotation;
                    Robot.transform.localScale = GenericObj.transform.localScale;
                    

                    RoboCam.SetTarget(RobotHead.transform);
                    if (Controls)
                    {
                        Controls.SetActive(true);
                    }
                    CameraPivot.transform.position = RobotHead.transform.position;


                    AISpawnerRobot.SwitchTarget(Robot);
                    AiSpawnerPolice.SwitchTarget(Robot);

                }
                else 
                {
                                        
                    GenericObj.SetActive(false);

                    TransformedList[currentId].Controls.SetActive(true);
                    TransformedList[currentId].TransformedObj.SetActive(true);

                    TransformedList[currentId].TransformedObj.transform.position = GenericObj.transform.position + Vector3.up;
                    TransformedList[currentId].TransformedObj.transform.rotation = GenericObj.transform.rotation;

                    RoboCam.SetTarget(TransformedList[currentId].Pivot);

                    AISpawnerRobot.SwitchTarget(TransformedList[currentId].TransformedObj);
                    AiSpawnerPolice.SwitchTarget(TransformedList[currentId].TransformedObj);

                }
                

            }


        }

    }



    public void TransformRobot(int id)
    {

        // armed is read before Arm(0) resets it, so an armed robot waits half a second before the
        // swap begins.
        int arm = Robot.GetComponent<MyThirdPersonUserControl>().armed;

        if (Robot.GetComponent<MyThirdPersonUserControl>() != null)
        {
            Robot.GetComponent<MyThirdPersonUserControl>().Arm(0);
        }

        currentId = id;

        if(arm > 0)
        {
            StartCoroutine(TransformIt_C());
        }
        else
        {
            TransformIt();
        }

    }




    void TransformIt(){
        TransformingBack = false;

        if (Controls)
        {
            Controls.SetActive(false);
        }
        Robot.SetActive(false);

        GenericObj.SetActive(true);


        GenericObj.transform.position = Robot.transform.position;
        GenericObj.transform.rotation = Robot.transform.rotation;
        GenericObj.transform.localScale = Robot.transform.localScale;



        CameraPivot.transform.position = GenericHead.transform.position;
        RoboCam.SetTarget(GenericHead);
    }
    IEnumerator TransformIt_C()
    {
        yield return new WaitForSeconds(.5f);
        TransformIt();
    }


    public void TransFormBack()
    {
        // The pose is copied from the current form so the reverse animation starts where that form
        // stands; Update later moves the robot to the generic object's pose.
        GenericObj.transform.position = TransformedList[currentId].TransformedObj.transform.position;
        GenericObj.transform.rotation = TransformedList[currentId].TransformedObj.transform.rotation;

        RoboCam.SetTarget(GenericHead);
        // This tells Update to restore the robot rather than the form once the animation ends.
        TransformingBack = true;

        GenericObj.SetActive(true);

        //hide the old one
        TransformedList[currentId].Controls.SetActive(false);
        TransformedList[currentId].TransformedObj.SetActive(false);

    }
}
