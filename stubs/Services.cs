// Stand-ins for the ad and analytics services (Facebook SDK, Flurry analytics, MoPub ads and the
// main-menu ads manager). There are no such services here: each logs what it is asked to do.
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        /// <summary>Nothing initializes the SDK here.</summary>
        public static bool IsInitialized => false;

        public static void LogAppEvent(string logEvent, float? valueToSum = null) =>
            Debug.Log("FB event " + logEvent + " " + valueToSum);
    }
}

namespace Analytics
{
    /// <summary>The one object holding T: found in the scene, or made.</summary>
    public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        public static T Instance
        {
            get
            {
                T found = FindObjectOfType<T>();
                return found != null ? found : new GameObject(typeof(T).Name).AddComponent<T>();
            }
        }
    }

    public class Flurry : MonoSingleton<Flurry>
    {
        public void LogEvent(string eventName) => Debug.Log("Flurry event " + eventName);
    }
}

public static class MoPubAds
{
    public static string _interstitialOnSelectionId = "interstitial";

    public static void showAd(string adUnitId) => Debug.Log("MoPub ad shown: " + adUnitId);
}

public class AdsManagerMainMenu : MonoBehaviour
{
    public static AdsManagerMainMenu instance;

    void Awake()
    {
        instance = this;
    }

    public void request_smart_banner() => Debug.Log("Smart banner requested");
}
