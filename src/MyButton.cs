/*
 * Turns pointer presses on a UI element into Input-style button queries. The pointer events record
 * the held state and the frame numbers of the last press and release, and the getters compare
 * those frames with the current one.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MyButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{

    private bool state = false;
    private int lastPressed = -1;
    private int LastReleased = -1;

    private void Update()
    {
    }

    /// Generic Members

    public bool GetButton_
    {
        get
        {
            return state;
        }
    }
    public bool GetButtonDown_
    {
        get
        {
            // This is true only on the frame after the press: pressed at frame 100, it reads true
            // while Time.frameCount is 101, and -1 means never pressed.
            return lastPressed == -1 ? false : lastPressed - Time.frameCount == -1;
        }
    }
    public bool GetButtonUp_
    {
        get
        {
            return LastReleased == -1 ? false : LastReleased == Time.frameCount - 1;
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        state = false;
        LastReleased = Time.frameCount;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        state = true;
        lastPressed = Time.frameCount;
    }

    /// Unity's Button Functions

    public bool GetButton()
    {
        return state;
    }

    public bool GetButtonDown()
    {
        return GetButtonDown_;
    }

    public bool GetButtonUp()
    {
        return GetButtonUp_;
    }
}
