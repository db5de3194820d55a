using UnityEngine;

public static class AGameUtils
{
    /// <summary>
    /// The game's page in the store.
    /// </summary>
    public static string StoreLink = "market://details?id=com.example.robotcar";

    public static void rateUsLink()
    {
        Application.OpenURL(StoreLink);
    }
}
