/*
 * Runs one hidden-object level: it loads the current level's background and ten sprites from
 * Resources, places each sprite from coordinates encoded in its name, and lets the player tap them
 * against a countdown. Update handles input, the timer, completion and game over, and it shares
 * foundObj, wrongTap, timer and popUp with the coroutines and the UI button handlers. The level
 * number, hints, unlocks, stars and best scores are stored in PlayerPrefs. Every navigation button
 * reloads scene 0, where the Restart flag picks the screen that appears.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Controller : MonoBehaviour
{
    public GameObject LevelCompleted;
    public GameObject GameOverScreen;
    public GameObject PauseScreen;

    public GameObject AdPopUpScreen;
    public GameObject NotLoaded;

    public SpriteRenderer mainBG;
    public GameObject[] obj;

    /// <summary>
    /// UIobj[i] is the panel entry for obj[i]. The first five start visible, and entries 5 to 9 are
    /// revealed one at a time as objects are found.
    /// </summary>
    public GameObject[] UIobj;


    public GameObject[] Star;
    public Sprite StarSprite;


    public GameObject BlackScreen;

    /// <summary>
    /// wrongTap counts consecutive hits on colliders that match no collectible object, and a
    /// correct find resets it.
    /// </summary>
    int foundObj = 0, wrongTap = 0;
    bool complete = false, gameOver = false, hitTrue = false;
    /// <summary>
    /// While popUp is true, Update returns before handling taps or ticking the timer, so the clock
    /// is frozen while the ad popup is shown.
    /// </summary>
    bool popUp;

    int[] Xpos = new int[10];
    int[] Ypos = new int[10];
    public float timer = 180f;

    private string minutes;
    private string seconds;


    Sprite[] sp = new Sprite[10];
    private float Mpos;

    void Start()
    {
			// "Watch" is 0 only until this sets it, so the ad offer appears by itself just once.
			if (PlayerPrefs.GetInt ("Watch") == 0) {
				PlayerPrefs.SetInt ("Watch", 1);
				AdPopUpScreen.SetActive (true);
				popUp = true;
			}
        // With no hints left, HintButton takes its else branch and opens the ad popup.
        if (PlayerPrefs.GetInt("Hint") <= 0)
        {
            HintButton();

        }
        GameObject.Find("Hint/Text").GetComponent<Text>().text = string.Empty+PlayerPrefs.GetInt("Hint");
        GameObject.Find("LevelNo").GetComponent<Text>().text = string.Empty + PlayerPrefs.GetInt("Level");
        mainBG.sprite = Resources.Load<Sprite>("bg/level" + PlayerPrefs.GetInt("Level"));

        sp = Resources.LoadAll<Sprite>("display/display " + PlayerPrefs.GetInt("Level"));
        for (int i = 0; i < 10; i++)
        {
            // Each name must hold two integers separated by 'x', giving a position in a 1024 by
            // 768 frame measured from the top-left. For example, "512x384" on a 1920 by 1080
            // screen gives x = 960 and y = 1080 - 540 = 540. The loop needs at least ten sprites
            // and ten obj and UIobj entries.
            string[] num = sp[i].name.Split('x');
            Xpos[i] = int.Parse(num[0]);
            Ypos[i] = int.Parse(num[1]);
            obj[i].GetComponent<SpriteRenderer>().sprite = sp[i];
            obj[i].transform.position = ScreenToWorld(GetXPos(Xpos[i]), setYpos(Ypos[i]));
            // The raycast in Update hits this collider, and with a scale of 2 its 0.25 radius
            // covers 0.5 world units.
            obj[i].AddComponent<CircleCollider2D>();
            obj[i].GetComponent<CircleCollider2D>().radius = 0.25f;
            obj[i].transform.localScale = new Vector3(2f, 2f,1);
            UIobj[i].GetComponent<Image>().sprite = sp[i];
            if (i > 4)
            {
                UIobj[i].SetActive(false);
            }
        }
    }
    bool watchAds;
    IEnumerator WaitForVidAds()
    {
        yield return new WaitForSeconds(10f);
        AdPopUpScreen.SetActive(true);
        popUp = true;
    }

    void Update()
    {

        // Once per scene, as soon as hints reach zero, WaitForVidAds reopens the popup ten seconds
        // later.
        if (!watchAds && PlayerPrefs.GetInt("Hint") <= 0)
        {
            watchAds = true;
            StartCoroutine("WaitForVidAds");

        }


        if (Input.GetMouseButtonDown(0))
        {
            // Screen.height * 60 / 473 is integer arithmetic, so the result is truncated. On a
            // screen 946 pixels high, taps in the bottom 120 pixels are ignored.
            Mpos = Screen.height * 60 / 473;
            if (Input.mousePosition.y < Mpos)
            {
                return;
            }
        }
        if (popUp)
        {
            return;
        }
        if (Input.GetMouseButtonDown(0) && !complete && !gameOver)
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit2D hit = Physics2D.Raycast(ray.origin, ray.direction, Mathf.Infinity);
            // Taps on empty space return no hit, so they never count as wrong taps.
            if (hit)
            {

                for (int i = 0; i < 10; i++)
                {
                    // Matching is by GameObject name. An object can be collected only while its
                    // panel entry UIobj[i] is active.
                    if (hit.collider.gameObject.name == obj[i].name)
                    {

                        if (UIobj[i].activeInHierarchy)
                        {
                            obj[i].SetActive(false);
                            UIobj[i].GetComponent<Image>().enabled = false;
                            foundObj++;
                            wrongTap = 0;

                            hitTrue = true;
                            GameObject.Find("Particle").transform.position = obj[i].transform.position;
                            GameObject.Find("Particle").GetComponent<ParticleSystem>().Play();
                            GameObject.Find("ObjectHitSounds").GetComponent<ClickSound>().Audioplay();
                            // Each find reveals the next hidden entry in the found entry's slot.
                            // The first find shows UIobj[5] and the fifth shows UIobj[9]; the
                            // sixth to tenth finds reveal nothing.
                            if (foundObj < 6)
                            {
                                UIobj[4 + foundObj].SetActive(true);
                                UIobj[4 + foundObj].transform.position = UIobj[i].transform.position;
                            }
                        }
                    }
                }
                if (hitTrue)
                {
                    hitTrue = false;
                }
                else
                {
                    wrongTap++;
                }
            }
            // Five wrong taps in a row start the penalty. WaitTimer zeroes the count at once, so
            // the penalty is not restarted every frame.
            if (wrongTap > 4)
            {
                StartCoroutine("WaitTimer");
            }

        }

        // The complete flag keeps the completion coroutine from starting twice and also stops the
        // countdown.
        if (foundObj == 10 && !complete)
        {
            complete = true;
            StartCoroutine("LevelCompleteMethod");
        }

        // Once the timer drops below zero the display stops updating, so the clock stays at its
        // last reading of zero or more.
        if (timer < 0 && (!gameOver))
        {
            gameOver = true;
            GameOverMethod();
        }
        else
        {
            if (!gameOver && !complete)
                timer -= Time.deltaTime;
            if (timer < 0)
                return;
            // For example, a timer of 95.7 shows "01 : 35".
            minutes = Mathf.Floor(timer / 60).ToString("00");
            seconds = Mathf.Floor(timer % 60).ToString("00");
            GameObject.Find("Clock/Text").GetComponent<Text>().text = minutes + " : " + seconds;
        }
    }

    /// <summary>
    /// The black overlay stays up for two scaled seconds, then five seconds come off the timer. The
    /// wait does not advance while timeScale is 0.
    /// </summary>
    IEnumerator WaitTimer()
    {
        wrongTap = 0;
        BlackScreen.SetActive(true);
        yield return new WaitForSeconds(2f);
        timer -= 5f;
        BlackScreen.SetActive(false);
    }
    IEnumerator LevelCompleteMethod()
    {
        GameObject.Find("LevelCompleteSounds").GetComponent<ClickSound>().Audioplay();
        LevelCompleted.SetActive(true);
        // Level n+1 is unlocked by storing "yes", which Home checks before it starts a level.
        PlayerPrefs.SetString("LevelLock" + (PlayerPrefs.GetInt("Level") + 1), "yes");
        yield return new WaitForSeconds(1f);
        // Stars come from the time left: 100 s or more gives 3, 70 up to just under 100 gives 2,
        // and anything less gives 1. Finishing with 85 s left stores 2.
        if (timer >= 100)
        {
            PlayerPrefs.SetInt("LevelStar" + PlayerPrefs.GetInt("Level"), 3);
        }
        else if (timer >= 70)
        {
            PlayerPrefs.SetInt("LevelStar" + PlayerPrefs.GetInt("Level"), 2);
        }
        else
        {
            PlayerPrefs.SetInt("LevelStar" + PlayerPrefs.GetInt("Level"), 1);
        }
        FinalScore();
        for (int i = 0; i < PlayerPrefs.GetInt("LevelStar" + PlayerPrefs.GetInt("Level")); i++)
        {
            Star[i].GetComponent<Image>().sprite = StarSprite;
            Star[i].GetComponent<Animator>().enabled = true;
            yield return new WaitForSeconds(0.5f);
        }

        
        // A ready video ad is shown first, otherwise the interstitial is shown. A new interstitial
        // is requested either way.
        if(GameObject.Find("VidAds").GetComponent<VidAds>().vidAds.IsLoaded())
        {
            GameObject.Find("VidAds").GetComponent<VidAds>().ShowAds();
        }
        else
        {
            GameObject.Find("FullAds").GetComponent<FullAds>().ShowAds();
        }
        GameObject.Find("FullAds").GetComponent<FullAds>().LoadAds();


    }

    void FinalScore()
    {
        int score;
        // After game over, each found object is worth 10 points. On completion the score is whole
        // seconds left times objects found, so 95.7 s with ten objects gives 950.
        if (gameOver)
        {
            score = 10 * foundObj;
        }
        else
        {
            score = (int)timer * foundObj;
        }
        // The best score for a level only ever rises.
        if (PlayerPrefs.GetInt("BestScore" + PlayerPrefs.GetInt("Level")) < score)
        {
            PlayerPrefs.SetInt("BestScore" + PlayerPrefs.GetInt("Level"), score);
        }
        // Elapsed time is measured from a fixed 180 seconds, so a timer of 95.7 displays "01 :
        // 24".
        GameObject.Find("Time/Timer").GetComponent<Text>().text = string.Empty+Mathf.Floor((180 - timer) / 60).ToString("00") + " : " + Mathf.Floor((180 - timer) % 60).ToString("00");
        GameObject.Find("Score/Score").GetComponent<Text>().text = string.Empty+score;
        GameObject.Find("HighScore/BestScore").GetComponent<Text>().text = string.Empty+PlayerPrefs.GetInt("BestScore" + PlayerPrefs.GetInt("Level"));
    }

    /// <summary>
    /// Update sets gameOver before calling this, which makes FinalScore use the flat 10-per-object
    /// rule.
    /// </summary>
    public void GameOverMethod()
    {
        GameObject.Find("GameOverSounds").GetComponent<ClickSound>().Audioplay();
        GameOverScreen.SetActive(true);
		FinalScore ();
        GameObject.Find("FullAds").GetComponent<FullAds>().ShowAds();
        GameObject.Find("FullAds").GetComponent<FullAds>().LoadAds();


    }
    public float setYpos(float val)
    {
        // Reference y grows downward while Unity screen y grows upward, so the scaled value is
        // subtracted from Screen.height.
        return (Screen.height - ((Screen.height * val) / 768));
    }
    public float GetXPos(float val)
    {
        return (Screen.width * val) / 1024;
    }
    public float GetYPos(float val)
    {
        return (Screen.height * val) / 768;
    }
    public Vector3 ScreenToWorld(float x, float y)
    {
        // The z value of 9 is the distance in front of the camera at which the point is placed.
        return (Camera.main.ScreenToWorldPoint(new Vector3(x, y, 9)));
    }

    public Vector3 WtoS(float x, float y)
    {
        return (Camera.main.ScreenToWorldPoint(new Vector3(x, y, 9)));
    }


    public void HomeButton()
    {
        // timeScale survives a scene load, so it is reset here in case the game was paused.
        Time.timeScale = 1f;
        SceneManager.LoadScene(0, LoadSceneMode.Single);
    }
    public void ReplayButton()
    {
        Time.timeScale = 1f;
        // Restart = 1 makes Home.Start skip the menus and open the game screen.
        PlayerPrefs.SetInt("Restart", 1);
        SceneManager.LoadScene(0, LoadSceneMode.Single);
    }
    public void NextButton()
    {
        // The level count is the number of background sprites, so pressing Next on the last level
        // replays it.
        if (PlayerPrefs.GetInt("Level") < Resources.LoadAll<Sprite>("bg").Length)
        {
            PlayerPrefs.SetInt("Level", PlayerPrefs.GetInt("Level") + 1);
        }
        PlayerPrefs.SetInt("Restart", 1);
        SceneManager.LoadScene(0, LoadSceneMode.Single);
    }
    public void PauseButton()
    {
        PauseScreen.SetActive(true);
        // With timeScale at 0, Time.deltaTime is zero, so the countdown and the WaitForSeconds
        // coroutines stop until ResumeButton runs.
        Time.timeScale = 0;
    }
    public void ResumeButton()
    {
        PauseScreen.SetActive(false);
        Time.timeScale = 1;
    }


    public void HintButton()
    {
        if (PlayerPrefs.GetInt("Hint") > 0)
        {
            // The hint animates the first still-active object in array order, then uses up one
            // hint.
            for (int i = 0; i < 10; i++)
            {
                if (obj[i].activeInHierarchy)
                {
                    obj[i].GetComponent<Animation>().Play();
                    break;
                }
            }
            PlayerPrefs.SetInt("Hint", PlayerPrefs.GetInt("Hint") - 1);
            GameObject.Find("Hint/Text").GetComponent<Text>().text = string.Empty+PlayerPrefs.GetInt("Hint");
        }
        else
        {
            popUp = true;
            AdPopUpScreen.SetActive(true);
        }
    }

    public void ClosePopUp()
    {
        AdPopUpScreen.SetActive(false);
        NotLoaded.SetActive(false);
        popUp = false;
    }


    public void YesButton()
    {
        if (GameObject.Find("VidAds").GetComponent<VidAds>().vidAds.IsLoaded())
        {
            ClosePopUp();
            GameObject.Find("VidAds").GetComponent<VidAds>().ShowAds();
        }
        else
        {
            // If the video is not ready, the popup is swapped for the not-loaded notice and a new
            // load starts. ClosePopUp hides both screens and re-enables input.
            AdPopUpScreen.SetActive(false);
            NotLoaded.SetActive(true);
            GameObject.Find("VidAds").GetComponent<VidAds>().LoadAds();

        }
    }

}
