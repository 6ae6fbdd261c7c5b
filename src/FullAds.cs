using UnityEngine;
using GoogleMobileAds.Api;

public class FullAds : MonoBehaviour {
    InterstitialAd interstitial;

    void Start () {
        LoadAds();
        }
    public void LoadAds()
    {
        // Each load replaces the old interstitial, so calling LoadAds right after ShowAds drops
        // the ad that is on screen.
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
