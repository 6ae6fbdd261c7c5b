// Does Unity's part for the scripts in src/: builds scene 0, runs its frames and feeds a player's typed input.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

Host.Start();
string line;
// The loop ends when Application.Quit sets Engine.quit or when standard input runs out and
// ReadLine returns null.
while (!Engine.quit && (line = Console.ReadLine()) != null)
{
    Host.Do(line);
}

/// <summary>
/// GameObject.Find matches paths such as Hint/Text against these names and parent links, so
/// renaming or reparenting an object here changes what the scripts find.
/// </summary>
public static class Scene0
{
    static GameObject Make(string name, GameObject parent, params Type[] types)
    {
        GameObject g = new GameObject(name, types);
        g.transform.parent = parent?.transform;
        return g;
    }

    // The two screens that show a result both hold the texts that FinalScore fills in.
    static GameObject Result(string name, GameObject parent)
    {
        GameObject g = Make(name, parent);
        // Find with a path like HighScore/BestScore returns the copy under whichever screen is
        // active, since it skips inactive objects.
        Make("Timer", Make("Time", g), typeof(Text));
        Make("Score", Make("Score", g), typeof(Text));
        Make("BestScore", Make("HighScore", g), typeof(Text));
        return g;
    }

    /// <summary>
    /// Runs inside Engine.Load while Engine.loading is set, so SetActive here sends no OnEnable or
    /// OnDisable; Load then sends OnEnable to every object still active.
    /// </summary>
    public static void Build()
    {
        Sprite star = Resources.Load<Sprite>("star");
        GameObject cam = Make("Main Camera", null, typeof(Camera), typeof(DragCam));
        cam.GetComponent<Camera>().orthographicSize = 5;
        cam.transform.position = new Vector3(0, 0, -10);
        Make("FullAds", null, typeof(FullAds));
        Make("VidAds", null, typeof(VidAds));
        foreach (string sound in new[] { "ClickSounds", "ObjectHitSounds", "LevelCompleteSounds", "GameOverSounds" })
            Make(sound, null, typeof(AudioSource), typeof(ClickSound));

        Home home = Make("Home", null, typeof(Home)).GetComponent<Home>();
        home.HomeMain = Make("HomeMain", null);
        home.HomeScreen = Make("HomeScreen", home.HomeMain);
        home.LevelSelect = Make("LevelSelect", home.HomeMain);
        GameObject lvl = Make("lvl", home.LevelSelect);
        // One level entry per PNG under Resources/bg, named by its number: three files give lvl/1,
        // lvl/2 and lvl/3.
        for (int i = 1; i <= Resources.LoadAll<Sprite>("bg").Length; i++)
        {
            GameObject level = Make(string.Empty + i, lvl);
            Make("lock", level, typeof(Image));
            for (int j = 1; j <= 3; j++)
                Make("star" + j, level, typeof(Image));
        }
        home.ExitScreen = Make("ExitScreen", home.HomeMain);
        home.SoundOff = Make("SoundOff", home.HomeMain);
        home.SoundOn = Make("SoundOn", home.HomeMain);
        home.star = star;
        home.GameScreen = Make("GameScreen", null);

        GameObject game = home.GameScreen;
        Controller c = Make("Controller", game, typeof(Controller)).GetComponent<Controller>();
        c.LevelCompleted = Result("LevelCompleted", game);
        c.GameOverScreen = Result("GameOverScreen", game);
        c.PauseScreen = Make("PauseScreen", game);
        c.AdPopUpScreen = Make("AdPopUpScreen", game);
        c.NotLoaded = Make("NotLoaded", game);
        c.BlackScreen = Make("BlackScreen", game);
        GameObject bg = Make("mainBG", game, typeof(SpriteRenderer), typeof(MultiResolution));
        bg.GetComponent<MultiResolution>().Xside = bg.GetComponent<MultiResolution>().Yside = true;
        c.mainBG = bg.GetComponent<SpriteRenderer>();
        c.mainBG.sprite = Resources.Load<Sprite>("bg/level1");
        c.obj = new GameObject[10];
        c.UIobj = new GameObject[10];
        // Item i and list slot i are made together; slot i sits at x = 2i - 4, so slot 0 is at -4
        // and slot 9 at 14.
        for (int i = 0; i < 10; i++)
        {
            c.obj[i] = Make("obj" + i, game, typeof(SpriteRenderer), typeof(Animation));
            c.UIobj[i] = Make("UIobj" + i, game, typeof(Image));
            c.UIobj[i].transform.position = new Vector3(i * 2 - 4, -4.5f, 0);
        }
        c.Star = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            c.Star[i] = Make("Star" + (i + 1), c.LevelCompleted, typeof(Image), typeof(Animator));
            c.Star[i].GetComponent<Animator>().enabled = false;
        }
        c.StarSprite = star;
        Make("Text", Make("Hint", game), typeof(Text));
        Make("LevelNo", game, typeof(Text));
        Make("Text", Make("Clock", game), typeof(Text));
        Make("Particle", game, typeof(ParticleSystem));
        MoveAround orbit = Make("Orbit", game, typeof(MoveAround)).GetComponent<MoveAround>();
        orbit.transform.position = new Vector3(3, 1, 0);
        orbit.speed = 1;
        orbit.height = 2;

        foreach (GameObject shut in new[] { home.LevelSelect, home.ExitScreen, game, c.LevelCompleted, c.GameOverScreen, c.PauseScreen, c.AdPopUpScreen, c.NotLoaded, c.BlackScreen })
            shut.SetActive(false);
    }
}

public static class Host
{
    /// <summary>
    /// Seconds of game time per simulated frame before Time.timeScale is applied, so one second of
    /// wait is 50 frames.
    /// </summary>
    public const float Step = 0.02f;

    public static void Start()
    {
        Engine.build = Scene0.Build;
        Engine.Load();
        // One idle frame lets every active, enabled script run Start and its first Update before
        // the first command.
        Frame(0, 0, false, false, false);
    }

    static void Frame(float x, float y, bool down, bool held, bool up, bool escape = false)
    {
        Input.mousePosition = new Vector3(x, y, 0);
        Input.down = down;
        Input.held = held;
        Input.up = up;
        Input.escape = escape;
        Engine.Frame(Step);
    }

    /// <summary>
    /// Gives the first object in creation order whose first MonoBehaviour has that type name, or
    /// null; a script that is not the first MonoBehaviour on its object is never found.
    /// </summary>
    public static MonoBehaviour Script(string name) => Engine.objects.Select(g => g.GetComponent<MonoBehaviour>()).FirstOrDefault(b => b != null && b.GetType().Name == name);

    /// <summary>
    /// Accepted commands: tap x y, drag x1 y1 x2 y2, key Escape, press Type.Method with at most one
    /// whole number, wait seconds, and show; numbers carry no sign.
    /// </summary>
    static readonly Regex form = new Regex(@"^(tap( \d+(\.\d+)?){2}|drag( \d+(\.\d+)?){4}|key Escape|press \w+\.\w+( \d+)?|wait \d+(\.\d+)?|show)$");

    public static void Do(string line)
    {
        line = line.Trim();
        string[] w = line.Split(' ');
        float[] n = w.Skip(1).Select(s => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : 0).ToArray();
        string[] call = form.IsMatch(line) && w[0] == "press" ? w[1].Split('.') : null;
        MonoBehaviour script = call == null ? null : Script(call[0]);
        MethodInfo method = script?.GetType().GetMethod(call[1]);
        // Press also fails when no script of that type exists, the method is not public or the
        // argument count differs: press Home.GoTo_SelectedLevel 1 needs exactly one parameter.
        if (!form.IsMatch(line) || call != null && method?.GetParameters().Length != w.Length - 2)
        {
            Console.WriteLine("Cannot read: " + line);
            return;
        }
        switch (w[0])
        {
            case "tap":
                Frame(n[0], n[1], true, true, false);
                Frame(n[0], n[1], false, false, true);
                break;
            case "drag":
                Frame(n[0], n[1], true, true, false);
                // Five held frames move evenly to the end: drag 500 400 500 300 holds at y 380,
                // 360, 340, 320 and 300, then releases there.
                for (int i = 1; i <= 5; i++)
                    Frame(n[0] + (n[2] - n[0]) * i / 5, n[1] + (n[3] - n[1]) * i / 5, false, true, false);
                Frame(n[2], n[3], false, false, true);
                break;
            case "key":
                Frame(0, 0, false, false, false, true);
                break;
            case "press":
                // The frame after the call lets scripts react to it, including a scene reload
                // asked for by SceneManager.LoadScene, which Engine.Frame performs at its end.
                Frame(0, 0, false, false, false);
                // Arguments are passed as int, and DoNotWrapExceptions lets an exception from the
                // script surface as itself rather than inside a TargetInvocationException.
                method.Invoke(script, BindingFlags.DoNotWrapExceptions, null, w.Skip(2).Select(a => (object)int.Parse(a)).ToArray(), null);
                Frame(0, 0, false, false, false);
                break;
            case "wait":
                // Seconds are rounded to whole frames: wait 0.48 runs 24 frames and wait 0.1 runs
                // 5.
                for (int i = 0; i < Math.Round(n[0] / Step); i++)
                    Frame(0, 0, false, false, false);
                break;
            default:
                // Each active object prints as its path from the root, its position to two
                // decimals, its text or else its sprite name, and off when its Image is disabled.
                foreach (GameObject g in Engine.objects.Where(g => g.activeInHierarchy))
                {
                    string path = g.name;
                    for (Transform t = g.transform.parent; t != null; t = t.parent)
                        path = t.gameObject.name + "/" + path;
                    Image image = g.GetComponent<Image>();
                    Sprite sprite = image?.sprite ?? g.GetComponent<SpriteRenderer>()?.sprite;
                    Console.WriteLine(path + " " + g.transform.position + " " + (g.GetComponent<Text>()?.text ?? sprite?.name) + (image?.enabled == false ? " off" : string.Empty));
                }
                break;
        }
    }
}
