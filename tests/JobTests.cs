/*
 * Each fact drives scene 0 with the same commands a typed session uses, then checks object state,
 * PlayerPrefs and printed lines. xUnit builds a new instance for each fact, so the constructor
 * gives it a fresh log, restores the screen width, deletes the prefs file and starts the host
 * again. Count reads what the engine and ad classes print, such as shown ads or played sounds. The
 * helpers turn level 1 items into taps by index. Engine, Time and PlayerPrefs are static, so
 * anything not reset here carries over to the next fact.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The jobs of ../shared/JOBS.md, each run through the example's scene 0 from empty PlayerPrefs.
public class JobTests
{
    readonly StringWriter log = new StringWriter();

    public JobTests()
    {
        Console.SetOut(log);
        Screen.width = 1024;
        PlayerPrefs.DeleteAll();
        Host.Start();
    }

    /// <summary>
    /// Looked up anew on each use, because a scene reload replaces every object and a kept
    /// reference would point into the old scene.
    /// </summary>
    static Home Home => (Home)Host.Script("Home");
    static Controller Game => (Controller)Host.Script("Controller");
    /// <summary>
    /// Throws when the path's object is inactive, since Find then returns null.
    /// </summary>
    static string Text(string path) => GameObject.Find(path).GetComponent<Text>().text;
    /// <summary>
    /// Matches line starts, so InterstitialAd shown does not count the RewardedAd shown lines that
    /// a rewarded ad prints under its own type name.
    /// </summary>
    int Count(string line) => log.ToString().Split('\n').Count(l => l.StartsWith(line));

    static void Do(params string[] lines)
    {
        foreach (string line in lines)
            Host.Do(line);
    }

    /// <summary>
    /// Opens level 1, lets a second pass and closes the popup that a level start opens, so the
    /// clock can run.
    /// </summary>
    static void Play() => Do("press Home.GoTo_SelectedLevel 1", "wait 1", "press Controller.ClosePopUp");

    // Level 1 lists its items by name: x = 100, 300, ... and y = 100 or 600 from the top.
    static void Tap(int item) => Do("tap " + (100 + item / 2 * 200) + " " + (item % 2 == 0 ? 668 : 168));

    static void ClockStandsUntil(string button)
    {
        // Needs the clock stopped on entry: one second must leave the timer unchanged, and the
        // frames around the button press must then lower it.
        float timer = Game.timer;
        Do("wait 1");
        Assert.Equal(timer, Game.timer);
        Do("press Controller." + button);
        Assert.True(Game.timer < timer);
    }

    static void Complete(float secondsLeft)
    {
        for (int i = 0; i < 9; i++)
            Tap(i);
        // The timer is set just before the tenth find, so secondsLeft decides the outcome: 100
        // gives three stars, 70 two and 69.9 one in the facts below.
        Game.timer = secondsLeft;
        Tap(9);
    }

    [Fact]
    public void HomeStartGivesHintsOnceAndReopensTheGameAfterARestart()
    {
        Assert.Equal("yes", PlayerPrefs.GetString("LevelLock1"));
        Assert.Equal(5, PlayerPrefs.GetInt("Hint"));
        PlayerPrefs.SetInt("Hint", 2);
        PlayerPrefs.SetInt("Level", 1);
        PlayerPrefs.SetInt("Restart", 1);
        // Restart 1 with Level 1 stored makes a new start open the game screen directly and clear
        // Restart, while the five first-run hints are not added again.
        Host.Start();
        Assert.Equal(2, PlayerPrefs.GetInt("Hint"));
        Assert.Equal(0, PlayerPrefs.GetInt("Restart"));
        Assert.True(Home.GameScreen.activeInHierarchy);
        Assert.False(Home.HomeMain.activeInHierarchy);
    }

    [Fact]
    public void LevelSelectShowsLocksAndStars()
    {
        PlayerPrefs.SetInt("LevelStar1", 2);
        Do("press Home.GoTo_LevelSelect");
        Assert.False(Home.HomeScreen.activeInHierarchy);
        Assert.False(GameObject.Find("lvl/1/lock").GetComponent<Image>().enabled);
        Assert.True(GameObject.Find("lvl/2/lock").GetComponent<Image>().enabled);
        Assert.Equal(new[] { "star", "star", null }, new[] { 1, 2, 3 }.Select(j => GameObject.Find("lvl/1/star" + j).GetComponent<Image>().sprite?.name));
    }

    [Fact]
    public void ChoosingALevelOpensItOnlyWhenUnlocked()
    {
        Do("press Home.GoTo_SelectedLevel 2");
        Assert.False(Home.GameScreen.activeInHierarchy);
        Do("press Home.GoTo_SelectedLevel 1");
        Assert.Equal(1, PlayerPrefs.GetInt("Level"));
        Assert.False(Home.HomeMain.activeInHierarchy);
        Assert.Equal(2, Count("InterstitialAd shown"));
        Assert.Equal(2, Count("Sound plays: ClickSounds"));
    }

    [Fact]
    public void EscapeAsksToExitOnlyFromTheHomeScreen()
    {
        Do("key Escape", "press Home.yesButtonExit");
        Assert.True(Home.ExitScreen.activeInHierarchy);
        Assert.True(Engine.quit);
        // Load rebuilds the scene but does not clear Engine.quit, which stays true for the rest of
        // this fact.
        Host.Start();
        Do("press Home.GoTo_LevelSelect", "key Escape");
        Assert.False(Home.ExitScreen.activeInHierarchy);
    }

    [Fact]
    public void RateAndMoreOpenTheStores()
    {
        Do("press Home.RateButton", "press Home.MoreButton");
        Assert.Equal(1, Count("Opens http://www.amazon.com/gp/mas/dl/android?p="));
        Assert.Equal(1, Count("Opens https://play.google.com/store/apps/developer?id="));
    }

    [Fact]
    public void HomeButtonOnTheMenuShowsAnAdAndLoadsSceneZero()
    {
        Home before = Home;
        Do("press Home.HomeButton");
        Assert.NotSame(before, Home);
        Assert.Equal(1, Count("InterstitialAd shown"));
    }

    [Fact]
    public void LevelStartPlacesTheItemsByTheirNamesAndAsksForAVideoOnce()
    {
        Do("press Home.GoTo_SelectedLevel 1");
        Assert.Equal("1", Text("LevelNo"));
        Assert.Equal("5", Text("Hint/Text"));
        Assert.Equal("level1", Game.mainBG.sprite.name);
        // Complete() finds all ten at the spots their names give.
        Assert.Equal(0.5f, Game.obj[0].GetComponent<CircleCollider2D>().radius * Game.obj[0].transform.localScale.x);
        Assert.Equal(Enumerable.Range(0, 10).Select(i => i < 5), Game.UIobj.Select(u => u.activeInHierarchy));
        Assert.True(Game.AdPopUpScreen.activeInHierarchy);
        // Replay reloads scene 0 and reopens the level, this time without the popup.
        Do("press Controller.ReplayButton", "wait 0.1");
        Assert.False(Game.AdPopUpScreen.activeInHierarchy);
    }

    [Fact]
    public void TappingAListedItemCollectsItAndListsTheNextInItsSlot()
    {
        Play();
        Tap(0);
        Assert.False(Game.obj[0].activeInHierarchy);
        Assert.False(Game.UIobj[0].GetComponent<Image>().enabled);
        Assert.Equal(Game.obj[0].transform.position, GameObject.Find("Particle").transform.position);
        Assert.Equal(1, Count("Particles play: Particle"));
        Assert.Equal(1, Count("Sound plays: ObjectHitSounds"));
        Assert.Equal(Game.UIobj[0].transform.position, GameObject.Find("UIobj5").transform.position);
    }

    [Fact]
    public void TapsUnderThePopupOnAnUnlistedItemOrInTheBottomBandCollectNothing()
    {
        Do("press Home.GoTo_SelectedLevel 1");
        Tap(0);
        Assert.True(Game.obj[0].activeInHierarchy);
        // While the popup is open, the tap collects nothing and the clock still holds its full 180
        // seconds.
        Assert.Equal(180, Game.timer);
        Do("press Controller.ClosePopUp");
        Tap(5);
        Assert.True(Game.obj[5].activeInHierarchy);
        // The camera moves 1.3 up, so item 1 shows at y = 68, inside the band.
        Do("drag 500 400 500 300", "tap 100 68");
        Assert.True(Game.obj[1].activeInHierarchy);
    }

    [Fact]
    public void FiveWrongTapsInARowBlackOutAndCostFiveSeconds()
    {
        Play();
        for (int i = 0; i < 5; i++)
            Do("tap 500 400");
        for (int i = 0; i < 4; i++)
            Tap(9);
        Tap(0);
        for (int i = 0; i < 4; i++)
            Tap(9);
        Assert.False(Game.BlackScreen.activeInHierarchy);
        Tap(9);
        Assert.True(Game.BlackScreen.activeInHierarchy);
        float before = Game.timer;
        Do("wait 2.1");
        Assert.False(Game.BlackScreen.activeInHierarchy);
        // The 2.1 seconds of blackout run the clock down by 2.1, plus the five-second cost,
        // compared to one decimal place.
        Assert.Equal(before - 7.1f, Game.timer, 1);
    }

    [Fact]
    public void TheClockRunsDownAndRunningOutEndsTheGame()
    {
        PlayerPrefs.SetInt("BestScore1", 50);
        Do("press Home.GoTo_SelectedLevel 1", "press Controller.ClosePopUp", "wait 0.48");
        // After about half a second, the 180-second clock shows 02 : 59.
        Assert.Equal("02 : 59", Text("Clock/Text"));
        Tap(0);
        Tap(1);
        Do("wait 180");
        Assert.Equal(1, Count("Sound plays: GameOverSounds"));
        Assert.Equal("00 : 00", Text("Clock/Text"));
        Assert.Equal("20", Text("GameOverScreen/Score/Score"));
        Assert.Equal("50", Text("HighScore/BestScore"));
        Assert.Equal("03 : 00", Text("Time/Timer"));
        Assert.Equal(2, Count("InterstitialAd shown"));
    }

    [Fact]
    public void TheTenthFindCompletesTheLevel()
    {
        Play();
        Complete(100);
        Assert.Equal(1, Count("Sound plays: LevelCompleteSounds"));
        // The next level is unlocked at the tenth find itself; stars, scores and the video are
        // checked after the three-second wait.
        Assert.Equal("yes", PlayerPrefs.GetString("LevelLock2"));
        Do("wait 3");
        Assert.Equal(3, PlayerPrefs.GetInt("LevelStar1"));
        Assert.All(Game.Star, s => Assert.True(s.GetComponent<Animator>().enabled && s.GetComponent<Image>().sprite == Game.StarSprite));
        Assert.Equal("1000", Text("LevelCompleted/Score/Score"));
        Assert.Equal("1000", Text("HighScore/BestScore"));
        Assert.Equal(1, Count("RewardedAd shown"));
    }

    [Fact]
    public void FewerSecondsLeftGiveFewerStarsAndWithoutAVideoAnInterstitial()
    {
        Play();
        Complete(70);
        Do("wait 3");
        Assert.Equal(2, PlayerPrefs.GetInt("LevelStar1"));
        // Yes on the replayed level's popup shows the rewarded ad, and a shown ad is no longer
        // loaded until it is loaded again.
        Do("press Controller.ReplayButton", "wait 0.1", "press Controller.YesButton");
        Complete(69.9f);
        Do("wait 3");
        Assert.Equal(1, PlayerPrefs.GetInt("LevelStar1"));
        Assert.Equal(2, Count("InterstitialAd shown"));
    }

    [Fact]
    public void AHintPlaysTheFirstUnfoundItem()
    {
        Play();
        Tap(0);
        Do("press Controller.HintButton");
        // obj0 is already found, so the hint goes to obj1, and the count drops from 5 to 4 both on
        // screen and in PlayerPrefs.
        Assert.Equal(1, Count("Animation plays: obj1"));
        Assert.Equal("4", Text("Hint/Text"));
        Assert.Equal(4, PlayerPrefs.GetInt("Hint"));
    }

    [Fact]
    public void WithoutHintsTheAdPopupOpensAndOpensAgainTenSecondsLater()
    {
        PlayerPrefs.SetInt("Watch", 1);
        PlayerPrefs.SetInt("Hint", 0);
        Do("press Home.GoTo_SelectedLevel 1");
        Assert.True(Game.AdPopUpScreen.activeInHierarchy);
        Do("press Controller.ClosePopUp", "press Controller.HintButton");
        Assert.True(Game.AdPopUpScreen.activeInHierarchy);
        // The popup stays closed through 9.5 seconds and is open again by 10.
        Do("press Controller.ClosePopUp", "wait 9.5");
        Assert.False(Game.AdPopUpScreen.activeInHierarchy);
        Do("wait 0.5");
        Assert.True(Game.AdPopUpScreen.activeInHierarchy);
    }

    [Fact]
    public void TheVideoGivesHintsAndWhenNotLoadedIsLoadedAgain()
    {
        PlayerPrefs.SetInt("Hint", 0);
        Do("press Home.GoTo_SelectedLevel 1", "press Controller.YesButton");
        Assert.False(Game.AdPopUpScreen.activeInHierarchy);
        Assert.Equal("5", Text("Hint/Text"));
        // Six hints with five in stock: the last one opens the popup again, and Yes then finds the
        // video used up.
        for (int i = 0; i < 6; i++)
            Do("press Controller.HintButton");
        Do("press Controller.YesButton");
        Assert.True(Game.NotLoaded.activeInHierarchy);
        Assert.True(GameObject.Find("VidAds").GetComponent<VidAds>().vidAds.IsLoaded());
        ClockStandsUntil("ClosePopUp");
        Assert.False(Game.NotLoaded.activeInHierarchy);
    }

    [Fact]
    public void PauseStopsTheClockUntilResume()
    {
        Play();
        Do("press Controller.PauseButton");
        ClockStandsUntil("ResumeButton");
        Assert.False(Game.PauseScreen.activeInHierarchy);
    }

    [Fact]
    public void HomeReplayAndNextLoadSceneZeroAgain()
    {
        Play();
        Do("press Controller.PauseButton", "press Controller.HomeButton");
        // Time.timeScale is static and not reset by a reload, so Home must set it back to 1.
        Assert.Equal(1, Time.timeScale);
        Assert.False(Home.GameScreen.activeInHierarchy);
        Do("press Home.GoTo_SelectedLevel 1", "press Controller.NextButton", "wait 0.1");
        Assert.Equal("2", Text("LevelNo"));
        Do("press Controller.NextButton", "wait 0.1");
        Assert.Equal("2", Text("LevelNo"));
        Do("press Controller.ReplayButton", "wait 0.1");
        Assert.True(Home.GameScreen.activeInHierarchy);
    }

    [Fact]
    public void DraggingMovesTheCameraInsideItsLimitsAndAReleasePastOneSnapsBack()
    {
        Transform cam = Camera.main.transform;
        Do("drag 500 400 500 300");
        Assert.Equal(1000 / 768f, cam.position.y, 3);
        Do("drag 500 400 500 100");
        // Each drag pixel moves the camera 10 / 768 units the other way: 100 pixels down gives y
        // 1.302, and 300 more would reach 5.208, past the upper limit of 1.495.
        Assert.Equal(new Vector3(0, 1.495f, -10), cam.position);
        Do("drag 500 100 500 700");
        // 600 pixels up would reach 1.495 - 7.8125 = -6.32, so the lower limit of -1.495 holds.
        Assert.Equal(new Vector3(0, -1.495f, -10), cam.position);
        Do("drag 500 400 500 350");
        Assert.Equal(-1.495f + 500 / 768f, cam.position.y, 3);
        cam.position = new Vector3(0, 1.5f, -10);
        Do("tap 500 400");
        Assert.Equal(1.495f, cam.position.y);
        cam.position = new Vector3(0, -1.5f, -10);
        Do("tap 500 400");
        Assert.Equal(-1.495f, cam.position.y);
    }

    [Fact]
    public void TheDecorationCirclesTheCameraAndGetsItsSpeedBackWhenDisabled()
    {
        Do("press Home.GoTo_SelectedLevel 1", "wait 0.98");
        MoveAround orbit = GameObject.Find("Orbit").GetComponent<MoveAround>();
        // Here t = 1 + 50 × 0.02 = 2, so the expected position is x ≈ 3 × -0.416 = -1.248 and y ≈
        // 2 × 0.909 = 1.819.
        float t = 1 + 50 * Host.Step;
        Assert.Equal(3 * MathF.Cos(t), orbit.transform.position.x, 3);
        Assert.Equal(2 * MathF.Sin(t), orbit.transform.position.y, 3);
        orbit.speed = 4;
        orbit.gameObject.SetActive(false);
        // SetActive(false) sends OnDisable, which must bring the speed back to 1.
        Assert.Equal(1, orbit.speed);
    }

    [Fact]
    public void TheBackgroundFitsTheViewOnBothSidesWidthOrHeight()
    {
        Screen.width = 1280;
        // The view is 10 × 1280 / 768 = 16.67 by 10 units and the background 10.24 by 7.68, giving
        // scales of 1.628 across and 1.302 up; a single side uses its own factor on both axes.
        float width = 10 * 1280 / 768f / 10.24f, height = 10 / 7.68f;
        foreach (var (x, y, sx, sy) in new[] { (true, true, width, height), (true, false, width, width), (false, true, height, height) })
        {
            Host.Start();
            MultiResolution fit = Game.mainBG.GetComponent<MultiResolution>();
            fit.Xside = x;
            fit.Yside = y;
            Do("press Home.GoTo_SelectedLevel 1");
            Assert.Equal(sx, Game.mainBG.transform.localScale.x, 3);
            Assert.Equal(sy, Game.mainBG.transform.localScale.y, 3);
        }
    }

    [Fact]
    public void TheInterstitialShowsOnlyWhenLoaded()
    {
        FullAds ads = GameObject.Find("FullAds").GetComponent<FullAds>();
        ads.ShowAds();
        // The second show finds the ad used up and prints nothing; LoadAds must destroy the old ad
        // before loading one that can be shown.
        ads.ShowAds();
        Assert.Equal(1, Count("InterstitialAd shown"));
        ads.LoadAds();
        Assert.Equal(1, Count("InterstitialAd destroyed"));
        ads.ShowAds();
        Assert.Equal(2, Count("InterstitialAd shown"));
    }
}
