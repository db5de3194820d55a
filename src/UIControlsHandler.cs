/*
 * Drives the mobile control overlay each frame from the player's Animator state. While a car
 * pick-up or throw plays on layer 0, it hides the joysticks, jump, pick, throw, kick and transform
 * controls, and it restores them otherwise. The gun button shows only while unarmed and not in the
 * layer-2 car pick or throw. Those layer-2 states step through a pick-then-throw cycle using
 * pickkick and EnableCarCheck, and while EnableCarCheck is set, a downward raycast decides whether
 * the pick button appears.
 */
using UnityEngine;

public class UIControlsHandler : MonoBehaviour
{

    public Animator Anim;
    public MyThirdPersonCharacter Character;
    public MyThirdPersonUserControl CharacterInput;
    public GameObject TransformBtn;
    public GameObject sprintBtn;
    public GameObject KickBtn;
    public GameObject JumpBtn;
    public GameObject MoveJoystick;
    public GameObject AimJoystick;
    public GameObject CarPickBtn;
    public GameObject CarThrowBtn;
    public GameObject Gunbtn;

    [Header("Car Destruction Menu")]
    public bool EnableCarCheck;
    public LayerMask CarLayer;
    public Vector3 offsetForPickup;
    public Vector3 offsetForKick;

    /// <summary>
    /// This is set when a layer-2 car pick starts and cleared near the end of a throw; while it is
    /// set, the kick button is hidden.
    /// </summary>
    private bool pickkick;

    private void Start()
    {
    }
    private void Update()
    {
        if (pickkick)
        {
            KickBtn.SetActive(false);
        }
        else
        {
            KickBtn.SetActive(true);
        }

        // These layer-0 branches run after the pickkick check, so they can hide the kick button
        // again in the same frame.
        if (Anim.GetCurrentAnimatorStateInfo(0).IsName("CarPickUp"))
        {
            MoveJoystick.SetActive(false);
            AimJoystick.SetActive(false);
            JumpBtn.SetActive(false);
            CarPickBtn.SetActive(false);
            CarThrowBtn.SetActive(false);
            KickBtn.SetActive(false);
            TransformBtn.SetActive(false);
        }
        else if (Anim.GetCurrentAnimatorStateInfo(0).IsName("CarThrow"))
        {
            MoveJoystick.SetActive(false);
            AimJoystick.SetActive(false);
            JumpBtn.SetActive(false);
            CarPickBtn.SetActive(false);
            CarThrowBtn.SetActive(false);
            KickBtn.SetActive(false);
            TransformBtn.SetActive(false);
        }
        else
        {
            if (!MoveJoystick.activeInHierarchy)
            {
                MoveJoystick.SetActive(true);
            }

            if (!AimJoystick.activeInHierarchy)
            {
                AimJoystick.SetActive(true);
            }

            if (!JumpBtn.activeInHierarchy)
            {
                JumpBtn.SetActive(true);
            }
          

            // Transforming is blocked in the air, during the ground attack or front kick, or while
            // layer 2 plays car pick.
            if (Anim.GetCurrentAnimatorStateInfo(0).IsName("Airborne") || Anim.GetCurrentAnimatorStateInfo(0).IsName("KB_GroundAttack")
                || Anim.GetCurrentAnimatorStateInfo(0).IsName("KB_p_MidKickFront_R") || !Character.m_IsGrounded || Anim.GetCurrentAnimatorStateInfo(2).IsName("car pick"))
            {
                TransformBtn.SetActive(false);
            }
            else
            {
                TransformBtn.SetActive(true);
            }
        }


        if (Anim.GetCurrentAnimatorStateInfo(2).IsName("car pick"))
        {
            pickkick = true;
            Gunbtn.SetActive(false);
        }
        else if (Anim.GetCurrentAnimatorStateInfo(2).IsName("car throw"))
        {

            Gunbtn.SetActive(false);
        }
        else
        {
            // While armed, the gun button keeps whatever state it already had; only being unarmed
            // turns it back on.
            if (CharacterInput.armed <= 0)
            {
                Gunbtn.SetActive(true);
            }
           
        }



        if (Anim.GetCurrentAnimatorStateInfo(2).IsName("car pick"))
        {
            // At 90% of the pick clip the throw button appears and pick checks stop, so a held car
            // can't be picked again; the end of the throw clip reverses both and clears pickkick.
            if (Anim.GetCurrentAnimatorStateInfo(2).normalizedTime > 0.9f)
            {
                CarThrowBtn.SetActive(true);
                EnableCarCheck = false;
            }
        }
        if (Anim.GetCurrentAnimatorStateInfo(2).IsName("car throw"))
        {
            if (Anim.GetCurrentAnimatorStateInfo(2).normalizedTime > 0.9f)
            {
                CarThrowBtn.SetActive(false);
                EnableCarCheck = true;
                pickkick = false;
            }
        }

        if (EnableCarCheck)
        {
            CheckCarStatus();
        }

    }

    void CheckCarStatus()
    {

        // The ray starts at offsetForPickup along the character's local right, up and forward axes
        // and goes 7 units straight down. Any hit on CarLayer counts as a car in reach, and the
        // button then shows only while unarmed.
        if (Physics.Raycast(transform.position + (transform.right * offsetForPickup.x + transform.up * offsetForPickup.y + transform.forward * offsetForPickup.z), -transform.up, 7, CarLayer))
        {
            if (CharacterInput.armed <= 0)
            {
                CarPickBtn.SetActive(true);
            }
            else
            {
                CarPickBtn.SetActive(false);
            }
        }
        else
        {
            CarPickBtn.SetActive(false);
        }
    }


    void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        // Red marks the pickup probe and blue the kick probe; each line is 6 units long, while the
        // pickup raycast reaches 7.
        Gizmos.DrawSphere(transform.position + (transform.right * offsetForPickup.x + transform.up * offsetForPickup.y + transform.forward * offsetForPickup.z), .1f);
        Gizmos.DrawLine(transform.position + (transform.right * offsetForPickup.x + transform.up * offsetForPickup.y + transform.forward * offsetForPickup.z), transform.position + (transform.right * offsetForPickup.x + transform.up * offsetForPickup.y + transform.forward * offsetForPickup.z) + -transform.up * 6);

        Gizmos.color = Color.blue;
        Gizmos.DrawSphere(transform.position + (transform.right * offsetForKick.x + transform.up * offsetForKick.y + transform.forward * offsetForKick.z), .1f);
        Gizmos.DrawLine(transform.position + (transform.right * offsetForKick.x + transform.up * offsetForKick.y + transform.forward * offsetForKick.z), transform.position + (transform.right * offsetForKick.x + transform.up * offsetForKick.y + transform.forward * offsetForKick.z) + -transform.up * 6);
    }


}
