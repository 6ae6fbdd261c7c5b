/*
 * Drives the menu scene. Start sets first-run defaults and honours the Restart flag left by the
 * game scene. The level-select screen shows lock and star state read from PlayerPrefs. Choosing an
 * unlocked level stores its number and swaps the home panel for the game screen.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Home : MonoBehaviour
{
    public GameObject HomeMain, GameScreen,HomeScreen,LevelSelect,ExitScreen;
    public GameObject SoundOff, SoundOn;
    bool once=false,leave=false;
    public Sprite star;
    Animation anim;
    void Start()
    {
        Time.timeScale = 1;
       
        // Level 1 is unlocked on every start, so the first level can be played on a fresh install.
        PlayerPrefs.SetString("LevelLock1", "yes");
        // "once" is 0 only on the first launch, which grants the starting five hints.
        if (PlayerPrefs.GetInt("once") == 0)
        {
            PlayerPrefs.SetInt("once", 1);
			PlayerPrefs.SetInt ("Hint", 5);
        }
        if (PlayerPrefs.GetInt("Restart") == 1)
        {
            PlayerPrefs.SetInt("Restart", 0);
            RestartGame();
        }
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }
    void Update()
    {
		// Escape opens the exit prompt only while the home screen is active.
		if (Input.GetKeyDown (KeyCode.Escape)&&HomeScreen.activeInHierarchy) {
			ExitScreen.SetActive (true);
		}
    }

	public void yesButtonExit(){
		Application.Quit ();
	}

    public void GoTo_LevelSelect()
    {
        LevelSelect.SetActive(true);
        HomeScreen.SetActive(false);
        CheckForAvailability();
    }

    public void GoTo_SelectedLevel(int level)
    {
		// The ad and the click sound play even when the chosen level is locked; only the level
		// change depends on the lock.
		GameObject.Find ("FullAds").GetComponent<FullAds> ().ShowAds ();
        GameObject.Find("FullAds").GetComponent<FullAds>().LoadAds();
        GameObject.Find("ClickSounds").GetComponent<ClickSound>().Audioplay();
        if (PlayerPrefs.GetString("LevelLock" + level) == "yes")
        {
            PlayerPrefs.SetInt("Level", level);
            GameScreen.SetActive(true);
            HomeMain.SetActive(false);
        }
    }
    void RestartGame()
    {
        HomeMain.SetActive(false);
        GameScreen.SetActive(true);
    }

    public void RateButton()
    {
        Application.OpenURL("http://www.amazon.com/gp/mas/dl/android?p=com.examplestudio.HiddenObject.KigsWar");
    }
    public void MoreButton()
    {
        Application.OpenURL("https://play.google.com/store/apps/developer?id=ExampleStudio");
    }
    public void HomeButton()
    {
		GameObject.Find ("FullAds").GetComponent<FullAds> ().ShowAds ();
        GameObject.Find("FullAds").GetComponent<FullAds>().LoadAds();
        SceneManager.LoadScene(0);
    }

    public void CheckForAvailability()
    {
		// Each level i, from 1 to the number of background sprites, needs objects named
		// "lvl/i/lock" and "lvl/i/star1" upward. Stars are filled up to the stored LevelStar
		// count.
		for (int i = 1; i <=Resources.LoadAll<Sprite>("bg").Length; i++)
        {
			if (PlayerPrefs.GetString ("LevelLock" + i) != "yes") {
				GameObject.Find ("lvl/" + i + "/lock").GetComponent<Image> ().enabled = true;
			} else {
				GameObject.Find ("lvl/" + i + "/lock").GetComponent<Image> ().enabled = false;
			}
			for (int j = 1; j <= PlayerPrefs.GetInt ("LevelStar" + i); j++) {
				GameObject.Find ("lvl/"+i+"/star"+j).GetComponent<Image> ().sprite = star;
			}
        }
    }
}
