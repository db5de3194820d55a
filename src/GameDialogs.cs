/*
 * Shows and hides the player's controls and the three result dialogs. Showing any dialog first
 * hides both control panels and the pause button, and resuming from pause hides the paused dialog
 * and brings them back. Awake publishes the component as a static instance for other scripts to
 * call. The Main, Restart and Next buttons here only close all three dialogs and leave the
 * controls hidden.
 */
using UnityEngine;

/// <summary>
/// Shows and hides the in-game controls and the failed, success and paused dialogs.
/// </summary>
public class GameDialogs : MonoBehaviour
{
    public static GameDialogs instance;

    public GameObject mobileControls;
    public GameObject GameControls;
    public GameObject PauseBtn;

    public GameObject FailedDialog;
    public GameObject SuccessDialog;
    public GameObject PausedDialog;

    void Awake()
    {
        instance = this;
    }

    public void ShowUI()
    {
        SetControls(true);
    }

    void SetControls(bool show)
    {
        // mobileControls and GameControls may be left unassigned, as GameManager allows.
        if (mobileControls != null)
        {
            mobileControls.SetActive(show);
        }
        if (GameControls != null)
        {
            GameControls.SetActive(show);
        }
        // PauseBtn has no null check, unlike the two panels above, so it must always be assigned.
        PauseBtn.SetActive(show);
    }

    void ShowDialog(GameObject dialog)
    {
        SetControls(false);
        dialog.SetActive(true);
    }

    public void Dia_Failed()
    {
        ShowDialog(FailedDialog);
    }

    public void Dia_Success()
    {
        ShowDialog(SuccessDialog);
    }

    public void Dia_Paused()
    {
        ShowDialog(PausedDialog);
    }

    public void Dia_Resume()
    {
        PausedDialog.SetActive(false);
        ShowUI();
    }

    void CloseDialogs()
    {
        FailedDialog.SetActive(false);
        SuccessDialog.SetActive(false);
        PausedDialog.SetActive(false);
    }

    public void Btn_Main()
    {
        CloseDialogs();
    }

    public void Btn_Restart()
    {
        CloseDialogs();
    }

    public void Btn_Next()
    {
        CloseDialogs();
    }

    public void ShowAdd()
    {
        // Only asks MoPubAds for the interstitial unit it names and neither hides nor pauses
        // anything.
        MoPubAds.showAd(MoPubAds._interstitialOnSelectionId);
    }
}
