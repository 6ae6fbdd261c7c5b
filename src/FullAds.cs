/*
 * Manages one Google Mobile Ads interstitial. LoadAds destroys any previous instance before
 * requesting a new one, and ShowAds does nothing until it has loaded.
 */
using UnityEngine;
using GoogleMobileAds.Api;

public class FullAds : MonoBehaviour {
    InterstitialAd interstitial;

    void Start () {
        LoadAds();
        }
    public void LoadAds()
    {
        if (interstitial != null)
            interstitial.Destroy();
        interstitial = new InterstitialAd("YOUR_INTERSTITIAL_AD_UNIT_ID");
        AdRequest request = new AdRequest.Builder().Build();
        interstitial.LoadAd(request);
    }
    public void ShowAds()
    {
        if (interstitial.IsLoaded())
        {
            interstitial.Show();
        }
    }
}
