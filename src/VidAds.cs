/*
 * Creates and loads a rewarded ad when its object starts; ShowAds shows it only once loaded, and
 * each earned reward adds five hints and writes the new total into the Hint/Text label.
 */
using UnityEngine;
using UnityEngine.UI;
using GoogleMobileAds.Api;

public class VidAds : MonoBehaviour {
    public RewardedAd vidAds;

    void Start () {
        LoadAds();
        }
    public void LoadAds()
    {
        vidAds = new RewardedAd("YOUR_REWARDED_AD_UNIT_ID");
        vidAds.OnUserEarnedReward += HandleUserEarnedReward;
        AdRequest request = new AdRequest.Builder().Build();
        vidAds.LoadAd(request);
    }
    public void ShowAds()
    {
        if (vidAds.IsLoaded())
        {
            vidAds.Show();
        }
    }
    // The video gives as many hints as a first run does.
    void HandleUserEarnedReward(object sender, Reward args)
    {
        PlayerPrefs.SetInt("Hint", PlayerPrefs.GetInt("Hint") + 5);
        // Hint/Text must be active at this point, as Find skips inactive objects.
        GameObject.Find("Hint/Text").GetComponent<Text>().text = string.Empty + PlayerPrefs.GetInt("Hint");
    }
}
