/*
 * Opens a store page and logs a custom analytics event when the banner is clicked.
 */
using UnityEngine;

public class BannerAdsButton : MonoBehaviour
{
    public void OnBannerClick()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.belmeto.polymania");
        Fabric.Answers.Answers.LogCustom("PolyMania banner click", null);
    }
}
