// Stand-in for the mobile ads SDK: no ad service, only the members that the scripts call. An ad loads at
// once; showing a loaded ad prints which one was shown and uses it up; destroying one prints it too.
using System;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class Reward : EventArgs
    {
    }

    public class InterstitialAd
    {
        string unitId;
        bool loaded;

        public InterstitialAd(string unitId) => this.unitId = unitId;
        public void LoadAd(AdRequest request) => loaded = true;
        public bool IsLoaded() => loaded;

        public virtual void Show()
        {
            if (!loaded) return;
            loaded = false;
            Console.WriteLine(GetType().Name + " shown: " + unitId);
        }

        public void Destroy()
        {
            Console.WriteLine(GetType().Name + " destroyed: " + unitId);
        }
    }

    public class RewardedAd : InterstitialAd
    {
        public event EventHandler<Reward> OnUserEarnedReward;

        public RewardedAd(string unitId) : base(unitId)
        {
        }

        public override void Show()
        {
            if (!IsLoaded()) return;
            base.Show();
            OnUserEarnedReward?.Invoke(this, new Reward());
        }
    }
}
