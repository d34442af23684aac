// The Unity player's part, and no more: it registers the game's four scenes, loads the main menu,
// then reads commands from standard input and prints the screen as text after each. Art and
// sounds are blank placeholders: a sprite is its colour, a clip is its name.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>What a button calls when it is pressed.</summary>
public class Button : Component
{
    /// <summary>
    /// Do calls this directly, with no null check, for the press command; the Button helper below
    /// sets it on each button it makes.
    /// </summary>
    public Action onClick;
}

/// <summary>
/// The static constructor registers all four scene builders before Main first runs. Each builder
/// makes its objects and wires their fields, and LoadScene sends Start only after the builder
/// returns, so every field set in a builder is in place before a script's Start.
/// </summary>
public static class Program
{
    /// <summary>
    /// Set through Application.quitting. Main clears it because the static value outlives one run,
    /// as when the tests call Main again.
    /// </summary>
    public static bool quit;

    static Program()
    {
        // Parsing the command numbers and the 0.00 formats in Show go by the invariant culture, so
        // a point is the decimal mark whatever the machine's locale.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        // Subscribed once here rather than in Main, so calling Main many times adds no extra
        // handlers.
        Application.quitting += () => quit = true;
        SceneManager.scenes["main_menu"] = () =>
        {
            var functions = Menu("hiscoreText", "");
            // hiscore is set after Menu has already added GameFunctions. It still comes before
            // that component's Start, which LoadScene sends once this builder returns.
            functions.hiscore = GameObject.Find("hiscoreText").GetComponent<Text>();
            Button("StartBtn", functions.StartGame);
            Button("HelpBtn", functions.HelpMenu);
            Button("CreditBtn", functions.CreditMenu);
            Button("ExitBtn", functions.ExitApp);
        };
        SceneManager.scenes["help_menu"] = () =>
        {
            var functions = Menu("helpText", "Click to shoot the rocks before they fall on her head; click higher up to raise the gun. A broken rock gives 100 points and a bullet back; the third hit ends the game.");
            Button("PlayBtn", functions.RestartGame);
            Button("BackBtn", functions.MainMenu);
        };
        // The credit screen wires only a back button, to the MainMenu method of its own
        // GameFunctions.
        SceneManager.scenes["credit_menu"] = () => Button("BackBtn", Menu("creditText", "Credits").MainMenu);
        SceneManager.scenes["main_scene"] = MainScene;
    }

    public static void Main()
    {
        quit = false;
        SceneManager.LoadScene("main_menu");
        Show();
        // Reads until the input ends or quit is set; no screen is printed after a command that
        // quits.
        for (string line; !quit && (line = Console.ReadLine()) != null;)
        {
            Do(line);
            if (!quit) Show();
        }
    }

    /// <summary>wait S: run S seconds; click X Y: the left button at screen pixel X Y for one frame, then a step; press NAME: press a button.</summary>
    public static void Do(string line)
    {
        // Repeated spaces give no empty words. A blank line has no words, so FirstOrDefault gives
        // null and the help line is printed. A missing or non-numeric argument to wait or click
        // makes the index or Parse throw.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.FirstOrDefault())
        {
            case "wait":
                // Run rounds to whole 0.02 s steps: wait 0.3 runs 15 steps, while wait 0.01 runs
                // none, because Math.Round takes 0.5 to the even 0.
                Engine.Run(float.Parse(words[1]));
                break;
            case "click":
                // Frame runs Update once with the button down and then releases it, so scripts see
                // the click with no time passing; Step then advances 0.02 s. For the scene camera
                // at the origin, pixel (640, 540) maps to world (0, 2.5): x =
                // (640/1280·2−1)·5·1280/720 = 0, and y = (540/720·2−1)·5 = 2.5.
                Input.Click(float.Parse(words[1]), float.Parse(words[2]));
                Engine.Frame();
                Engine.Step();
                break;
            // Only a live, active object that has a Button qualifies; an unknown name falls
            // through to the help line.
            case "press" when GameObject.Find(words[1])?.GetComponent<Button>() is Button button:
                button.onClick();
                break;
            default:
                Console.WriteLine("commands: wait S | click X Y | press NAME (a button on the screen)");
                break;
        }
    }

    static void Show()
    {
        // Objects print in creation order from Engine.live, which also holds the clones made
        // during play.
        Console.WriteLine($"== {SceneManager.GetActiveScene().name}  t={Time.time:0.00}");
        foreach (var g in Engine.live.Where(Shown))
        {
            var line = "  " + g.name;
            if (g.GetComponent<Text>() is Text text) line += $" \"{text.text}\"";
            else if (g.parent == null) line += $" ({g.transform.position.x:0.00}, {g.transform.position.y:0.00})";
            var sprite = g.GetComponent<SpriteRenderer>();
            // Comparing the two-decimal strings treats a colour within rounding of white as white,
            // so a tint that a tween has added and then taken back hides again despite float
            // residue.
            if (sprite != null && sprite.color.ToString() != Color.white.ToString()) line += " " + sprite.color;
            Console.WriteLine(line);
        }
    }

    /// <summary>Active, and under no hidden canvas.</summary>
    static bool Shown(GameObject g) => g.activeSelf && g.GetComponent<Canvas>() is not { enabled: false } && (g.parent == null || Shown(g.parent));

    /// <summary>
    /// Every object made here is live at once, because the GameObject constructor adds it to
    /// Engine.live; z is always 0.
    /// </summary>
    static GameObject Obj(string name, float x = 0, float y = 0, string tag = "Untagged", GameObject parent = null)
    {
        var g = new GameObject(name) { tag = tag, parent = parent };
        g.transform.position = new Vector3(x, y, 0);
        // Show and Find follow parent links while Kill and Clone walk children, so both links are
        // kept.
        parent?.children.Add(g);
        return g;
    }

    /// <summary>Not live until instantiated.</summary>
    static GameObject Prefab(string name, string tag = "Untagged")
    {
        var g = Obj(name, 0, 0, tag);
        // Taken out of Engine.live, so the prefab gets no messages and no physics, and Find cannot
        // see it; a clone from Instantiate is live because its constructor adds it.
        Engine.live.Remove(g);
        return g;
    }

    static void Body(GameObject g, float gravityScale, float width, float height)
    {
        g.AddComponent<Rigidbody2D>().gravityScale = gravityScale;
        g.AddComponent<Collider2D>().size = new Vector2(width, height);
    }

    static Text Label(string name, string text = "")
    {
        var label = Obj(name).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static GameObject Button(string name, Action onClick)
    {
        var g = Obj(name);
        g.AddComponent<Button>().onClick = onClick;
        return g;
    }

    /// <summary>
    /// Each menu scene gets a camera, its one label and a GameFunctions object that holds its
    /// buttons' handlers.
    /// </summary>
    static GameFunctions Menu(string textName, string text)
    {
        Obj("Main Camera").AddComponent<Camera>().transform.position.z = -10;
        Label(textName, text);
        return Obj("GameFunctions").AddComponent<GameFunctions>();
    }

    static void MainScene()
    {
        Obj("Main Camera").AddComponent<Camera>().transform.position.z = -10;
        // Prefabs come first because the scripts made below hold references to them; none of the
        // prefabs is live, so only their clones play.
        var brokenRock = Prefab("brokenRock");
        brokenRock.AddComponent<SpriteRenderer>();
        var rock = Prefab("rock", "rock");
        // Rocks fall under gravity scale 1 with a 1 by 1 box. The bullet, shooter and damsel use
        // scale 0, so they move only by their set velocity.
        Body(rock, 1, 1, 1);
        rock.AddComponent<SpriteRenderer>();
        var bullet = Prefab("bullet", "bullet");
        var bulletScript = bullet.AddComponent<bulletController>();
        bulletScript.brokenRock = brokenRock;
        bulletScript.breakRockClip = new AudioClip { name = "breakRock" };
        Body(bullet, 0, 0.3f, 0.1f);
        bullet.AddComponent<AudioSource>();

        var controller = Obj("GameController").AddComponent<GameController>();
        var functions = controller.gameObject.AddComponent<GameFunctions>();

        var shooter = Obj("shooter", -7, -2.5f, "shooter");
        var shooterScript = shooter.AddComponent<shooterController>();
        shooterScript.jumpPower = 5;
        shooterScript.bulletGameObject = bullet;
        shooterScript.bulletSpeed = 500;
        shooterScript.ammoAmount = 10;
        shooterScript.shotClip = new AudioClip { name = "shot" };
        shooterScript.emptyClipClip = new AudioClip { name = "emptyClip" };
        Body(shooter, 0, 1, 2);
        shooter.AddComponent<Animator>();
        shooter.AddComponent<AudioSource>();

        var damsel = Obj("damsel", 6, -2.5f, "damsel");
        var damselScript = damsel.AddComponent<damselController>();
        damselScript.damselSpeed = 1;
        damselScript.lives = 3;
        var collisions = damsel.AddComponent<CollisionManager>();
        collisions.damselGameObject = damsel;
        collisions.brokenRock = brokenRock;
        Body(damsel, 0, 1, 2);
        damsel.AddComponent<SpriteRenderer>();
        damsel.AddComponent<Animator>();
        // The Help! speech box is a child with a Canvas; Show hides it and its text whenever that
        // Canvas is disabled.
        var dialog = Obj("dialog", parent: damsel);
        dialog.AddComponent<Canvas>();
        Obj("dialogText", parent: dialog).AddComponent<Text>().text = "Help!";

        // The ground's 2.2-high box at y −4.5 reaches up to −3.4. The shooter's and damsel's 1 by
        // 2 boxes span −3.5 to −1.5, so both overlap the ground from the first step.
        var ground = Obj("ground", 0, -4.5f, "ground");
        ground.AddComponent<Collider2D>().size = new Vector2(20, 2.2f);
        ground.AddComponent<CollisionManager>().brokenRock = brokenRock;
        // The right wall's box spans x 9 to 10.
        Obj("wallRight", 9.5f, 0, "wallRight").AddComponent<Collider2D>().size = new Vector2(1, 12);

        // The controller's fields are set only after every object they name exists; the labels and
        // buttons made here are plain top-level objects.
        controller.boulderGameObject = rock;
        controller.spawnRate = 1.5f;
        controller.damselGameObject = damsel;
        controller.scoreText = Label("scoreText");
        controller.bulletText = Label("bulletText");
        controller.bulletSprite = Obj("bulletSprite");
        controller.bulletSprite.AddComponent<SpriteRenderer>();
        controller.FinalScoreText = Label("FinalScoreText").gameObject;
        controller.RestartBtn = Button("RestartBtn", functions.RestartGame);
        controller.MainMenuBtn = Button("MainMenuBtn", functions.MainMenu);
    }
}
