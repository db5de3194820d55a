/*
 * Runs one level's session. Start freezes time behind the play button, and StartGame resumes it
 * and arms the break timer. Update then counts up to TimeDelay, showing a five-second countdown
 * near the end, and at TimeDelay hides the controls, stops time and calls DecideAndShow.
 * DecideAndShow uses the PlayerPrefs counters to pick a rating prompt or a commercial break.
 * closeRate and closeCAdds undo that pause. Other handlers cover pause, resume, restart, fail,
 * success and scene navigation through the GameDialogs singleton.
 */
using System.Collections;
using System.Collections.Generic;
using Analytics;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so other scripts can reach the most recently awakened instance.
    /// </summary>
    public static GameManager instance;

    public GameObject PlayButton;
    public GameObject CAdd;
    public GameObject Rate;

    /// <summary>
    /// Seconds of play between breaks; the countdown starts at TimeDelay - 5.
    /// </summary>
    public float TimeDelay;
    bool GamePlayed;
    float time = 0;

    public GameObject obj1;
    public GameObject obj2;

    public GameObject Controls;

    public int TimerInt = 5;
    public float TimerFlt = 5;
    /// <summary>
    /// Seconds since the countdown number last dropped.
    /// </summary>
    float Timer;

    public Text TimerTxt;
    public Image TimerImg;
    public GameObject TimerParent;
    void Awake()
    {
        instance = this;
    }
    IEnumerator Start()
    {
        if (Camera.main.GetComponent<AudioSource>() != null)
        {
            Camera.main.GetComponent<AudioSource>().Stop();
        }
        // WaitForSeconds runs on scaled time, so timeScale must be nonzero here or the half-second
        // wait would never finish.
        Time.timeScale = 1;
        yield return new WaitForSeconds(0.5f);
        Time.timeScale = 0f;
        PlayButton.SetActive(true);
    }
    void Update()
    {
        if (GamePlayed)
        {
            // For example, with TimeDelay 30 the countdown shows once time passes 25.
            if (time > TimeDelay - 5)
            {
                TimerParent.gameObject.SetActive(true);

                // TimerFlt falls from 5 toward 0 by deltaTime, so the fill goes from full to empty
                // over the five seconds.
                TimerImg.fillAmount = TimerFlt / 5;
                // Once more than one second has built up, the shown number drops by one. TimerFlt
                // is not reduced on that frame.
                if (Timer > 1)
                {
                    Timer = 0;
                    TimerInt -= 1;
                    TimerTxt.text = TimerInt.ToString();
                }
                else
                {
                    Timer += Time.deltaTime;
                    TimerFlt -= Time.deltaTime;
                }

            }
            else
            {
                TimerParent.gameObject.SetActive(false);
            }

            if (time > TimeDelay)
            {
                // Resetting here keeps the break from firing again on the next frame.
                time = 0;
                if (GameDialogs.instance.mobileControls != null)
                {
                    GameDialogs.instance.mobileControls.SetActive(false);
                }
                if (GameDialogs.instance.GameControls != null)
                {
                    GameDialogs.instance.GameControls.SetActive(false);
                }
                GameDialogs.instance.PauseBtn.SetActive(false);
                Controls.SetActive(false);
                DecideAndShow();
            }
            else
            {
                time += Time.deltaTime;
            }
        }
    }

    void DecideAndShow()
    {
        Time.timeScale = 0;
        // Restores the countdown values for the next break.
        TimerFlt = 5;
        TimerInt = 5;
        Debug.Log(PlayerPrefs.GetInt("Break", 0) + " and " + PlayerPrefs.GetInt("Rate Seen", 0));
        // Only at the 4th and 9th break (the counter reads 3 or 8) is a rating prompt possible,
        // and only while fewer than three have been seen. Each path increments Break.
        if (PlayerPrefs.GetInt("Break", 0) == 3 || PlayerPrefs.GetInt("Break", 0) == 8)
        {
            if (PlayerPrefs.GetInt("Rate Seen", 0) < 3)
            {
                PlayerPrefs.SetInt("Rate Seen", PlayerPrefs.GetInt("Rate Seen", 0) + 1);
                PlayerPrefs.SetInt("Break", PlayerPrefs.GetInt("Break", 0) + 1);
                Rate.SetActive(true);
            }
            else
            {
                PlayerPrefs.SetInt("Break", PlayerPrefs.GetInt("Break", 0) + 1);
                CAdd.SetActive(true);
                Invoke("ShowAltAdds", 0.5f);
            }

        }
        else
        {
            PlayerPrefs.SetInt("Break", PlayerPrefs.GetInt("Break", 0) + 1);
            CAdd.SetActive(true);
            Invoke("ShowAltAdds", 0.5f);

        }

    }

    /// <summary>
    /// Setting Rate Seen to 5 keeps it at or above 3, so the rating prompt never shows again.
    /// </summary>
    public void OnRate()
    {
        AGameUtils.rateUsLink();
        closeRate();
        PlayerPrefs.SetInt("Rate Seen", 5);
    }
    /// <summary>
    /// Declining the rating goes straight on to the commercial break.
    /// </summary>
    public void OnLater()
    {
        Rate.SetActive(false);
        CAdd.SetActive(true);
        Invoke("ShowAltAdds", 0.5f);

    }

    public void closeRate()         //turn off Rate
    {
        // Mobile controls come back only while obj1 is active in the hierarchy; game controls come
        // back whenever they exist.
        if (obj1.activeInHierarchy)
        {
            if (GameDialogs.instance.mobileControls != null)
            {
                GameDialogs.instance.mobileControls.SetActive(true);
            }

        }
        if (GameDialogs.instance.GameControls != null)
        {
            GameDialogs.instance.GameControls.SetActive(true);
        }
        Rate.SetActive(false);
        GameDialogs.instance.PauseBtn.SetActive(true);
        Time.timeScale = 1;
    }

    public void closeCAdds()
    {
        if (obj1.activeInHierarchy)
        {
            if (GameDialogs.instance.mobileControls != null)
            {
                GameDialogs.instance.mobileControls.SetActive(true);
            }

        }
        if (GameDialogs.instance.GameControls != null)
        {
            GameDialogs.instance.GameControls.SetActive(true);
        }
        CAdd.SetActive(false);
        GameDialogs.instance.PauseBtn.SetActive(true);
        // Resumes play after the break.
        Time.timeScale = 1;

    }
    public void ShowAltAdds()
    {
        Analytics.MonoSingleton<Flurry>.Instance.LogEvent("Commercial break");
        if (FB.IsInitialized)
        {
            FB.LogAppEvent("Commercial break", 1);
        }
        GameDialogs.instance.ShowAdd();
    }

    public void StartGame()
    {
        GameDialogs.instance.Btn_Main();
        StartTheGamePlay();
    }

    void StartTheGamePlay()
    {
        Time.timeScale = 1;
        GameDialogs.instance.ShowUI();
        GamePlayed = true;
    }

    /// <summary>
    /// Invoke waits on scaled time, so the delay stretches or stops with timeScale.
    /// </summary>
    public void OnFailAfter(float time)
    {
        Invoke("OnFail", time);
    }

    public void OnFail()
    {
        Analytics.MonoSingleton<Flurry>.Instance.LogEvent("Game Over");
        if (FB.IsInitialized)
        {
            FB.LogAppEvent("Game Over", 1);
        }
        GameDialogs.instance.Dia_Failed();
    }

    public void OnSuccess()
    {
        GameDialogs.instance.Dia_Success();
        // Progress only rises: finishing the level at build index 3 stores at least 4 in
        // LevelOpen.
        if (PlayerPrefs.GetInt("LevelOpen") < Application.loadedLevel + 1)
        {
            PlayerPrefs.SetInt("LevelOpen", Application.loadedLevel + 1);
        }
    }
    public void OnTapPause()
    {
        Controls.SetActive(false);
        Time.timeScale = 0;
        GameDialogs.instance.Dia_Paused();
        MoPubAds.showAd(MoPubAds._interstitialOnSelectionId);
    }
    public void OnTapResume()
    {
        Time.timeScale = 1;
        AdsManagerMainMenu.instance.request_smart_banner();
        GameDialogs.instance.Dia_Resume();
    }
    public void OnTapRestart()
    {
        Analytics.MonoSingleton<Flurry>.Instance.LogEvent("Game Restart");
        if (FB.IsInitialized)
        {
            FB.LogAppEvent("Game Restart", 1);
        }
        Time.timeScale = 1;
        GameDialogs.instance.Btn_Restart();
        SceneManager.LoadSceneAsync(SceneManager.GetActiveScene().name);
    }

    public void OnTapMain()
    {
        GameDialogs.instance.Btn_Main();
        SceneManager.LoadScene(2);
    }

    public void OnTapNext()
    {
        GameDialogs.instance.Btn_Next();
        // From build index 4, Next loads scene 2 instead of index 5.
        if (SceneManager.GetActiveScene().buildIndex == 4)
        {
            SceneManager.LoadScene(2);
        }
        else
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
        }
    }

    void OnApplicationQuit()
    {
        PlayerPrefs.SetInt("InventoryStoredToLoad", 1);
    }

}
