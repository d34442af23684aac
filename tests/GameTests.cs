/*
 * Plays the example through Program.Main with scripted standard input and captured output, then
 * checks the objects that the last loaded scene leaves in Engine.live, often driving that scene
 * further with Program.Do. Run seeds UnityEngine.Random with 1 first, so the rock waves fall the
 * same way each run. Engine, Program and PlayerPrefs keep static state and a file, which is why
 * the assembly attribute turns off parallel tests.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test plays the example's scenes through its command loop, as a player would.</summary>
public class GameTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so this writer gathers the output of every Run
    /// within one test and of nothing else.
    /// </summary>
    readonly StringWriter output = new StringWriter();

    /// <summary>
    /// Main loads the main menu afresh, which clears the engine, and returns at the end of the
    /// commands, leaving the last scene live for the asserts.
    /// </summary>
    string Run(string commands)
    {
        Random.InitState(1);
        System.Console.SetOut(output);
        System.Console.SetIn(new StringReader(commands));
        Program.Main();
        return output.ToString();
    }

    /// <summary>
    /// Goes through GameObject.Find, so only live, active objects are found; Count below counts
    /// live objects whether active or not.
    /// </summary>
    static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();
    static int Count(string name) => Engine.live.Count(g => g.name == name);
    static int Score => Find<GameController>("GameController").score;
    static int Ammo => Find<shooterController>("shooter").ammoAmount;
    static int Lives => Find<damselController>("damsel").lives;

    /// <summary>
    /// Puts a clone of the controller's rock prefab at a chosen spot, to set up a collision by
    /// hand.
    /// </summary>
    static void Drop(float x, float y) =>
        Object.Instantiate(Find<GameController>("GameController").boulderGameObject, new Vector3(x, y, 0), Quaternion.identity);

    [Fact]
    public void MainMenuShowsTheRecordedHiScore()
    {
        // With the prefs file gone GetInt gives 0, so the menu starts at hi-score 0; after one
        // played game and the return to the menu, it shows that game's final score.
        PlayerPrefs.DeleteAll();
        Assert.Contains("hiscoreText \"hi-score: 0\"", Run(""));
        var final = Regex.Match(Run("press StartBtn\nwait 20\npress MainMenuBtn"), "Final Score: (\\d+)").Groups[1].Value;
        Assert.Contains($"hiscoreText \"hi-score: {final}\"\n", output.ToString());
    }

    [Fact]
    public void ButtonsLoadTheirScenesAfresh()
    {
        // Each command prints one header after the first screen, so the 11 commands give 12 names.
        // The final assert shows that a restart brings back the score, ammo and lives of a new
        // game.
        var scenes = Regex.Matches(Run("press HelpBtn\npress BackBtn\npress CreditBtn\npress BackBtn\npress HelpBtn\npress PlayBtn\n" +
            "wait 0.3\nclick 640 540\npress RestartBtn\nwait 20\npress RestartBtn"), "== (\\w+)").Select(m => m.Groups[1].Value);
        Assert.Equal("main_menu help_menu main_menu credit_menu main_menu help_menu main_scene main_scene main_scene main_scene main_scene main_scene", string.Join(" ", scenes));
        Assert.Equal((0, 10, 3), (Score, Ammo, Lives));
    }

    [Fact]
    public void ExitQuitsTheGame()
    {
        // ExitBtn sets quit, so Main stops before it reads press StartBtn.
        Assert.DoesNotContain("main_scene", Run("press ExitBtn\npress StartBtn"));
        Assert.True(Program.quit);
    }

    [Fact]
    public void RocksFallInWavesAfterTheGrace()
    {
        // wait 1.98 runs 99 steps and leaves no rock; one more step brings two rocks, one of them
        // above the damsel, and a score of 1.
        Run("press StartBtn\nwait 1.98");
        Assert.Equal(0, Count("rock(Clone)"));
        Program.Do("wait 0.02");
        Assert.Equal((2, 1), (Count("rock(Clone)"), Score));
        Assert.Contains(Engine.live, g => g.name == "rock(Clone)" && g.transform.position.x == GameObject.Find("damsel").transform.position.x);
        Find<damselController>("damsel").lives = 100;
        // With lives raised, ten waits of 1.5 s, one spawnRate each, add 10 to the score, and the
        // dialog is seen both shown and hidden.
        var dialogShown = Enumerable.Range(0, 10).Select(_ => { Program.Do("wait 1.5"); return Find<Canvas>("dialog").enabled; }).ToList();
        Assert.Equal(11, Score);
        Assert.Equal(2, dialogShown.Distinct().Count());
        // With one life left, 10 s is enough to end the game; 3 s more leave the score fixed and
        // no rock live.
        Find<damselController>("damsel").lives = 1;
        Program.Do("wait 10");
        var final = Score;
        Program.Do("wait 3");
        Assert.Equal((final, 0), (Score, Count("rock(Clone)")));
    }

    [Fact]
    public void HudShowsScoreAndAmmo()
    {
        // Splitting at each header's == makes item 0 the empty text before the first header, so
        // items 3 and 5 are the screens after wait 0.3 and after wait 1.7, by which time the first
        // wave and the shot show as Score 1 and X: 9.
        var screens = Run("press StartBtn\nwait 0.3\nclick 640 540\nwait 1.7").Split("==");
        Assert.Contains("scoreText \"Score: 0\"\n  bulletText \"X: 10\"", screens[3]);
        Assert.Contains("scoreText \"Score: 1\"\n  bulletText \"X: 9\"", screens[5]);
    }

    [Fact]
    public void ClicksMoveTheShooterAndFire()
    {
        // Pixel y 540 maps to world y 2.5, and y 180 maps to −2.5, since (180/720·2−1)·5 = −2.5.
        Run("press StartBtn\nwait 0.3\nclick 640 540\nclick 640 540");
        var shooter = GameObject.Find("shooter").transform;
        Assert.Equal((-7f, 2.5f, 1, 9), (shooter.position.x, shooter.position.y, Count("bullet(Clone)"), Ammo));
        Assert.Single(Regex.Matches(output.ToString(), "sound: shot"));
        Assert.Equal(10, GameObject.Find("bullet(Clone)").GetComponent<Rigidbody2D>().velocity.x, 3);
        Program.Do("wait 0.2");
        Program.Do("click 640 180");
        Assert.Equal((2.5f, 2, 8), (shooter.position.y, Count("bullet(Clone)"), Ammo));
    }

    [Fact]
    public void NoShotWithAnEmptyClipOrOffTheGround()
    {
        Run("press StartBtn\nwait 0.3");
        var shooter = Find<shooterController>("shooter");
        shooter.ammoAmount = 0;
        Program.Do("click 640 540");
        Assert.Equal((0, 0), (Count("bullet(Clone)"), Ammo));
        Assert.Contains("sound: emptyClip", output.ToString());
        shooter.ammoAmount = 5;
        // isJumping is private, so reflection sets it. While it is set a click fires nothing; once
        // the shooter is put back at y −2.5, a click one step later fires.
        typeof(shooterController).GetField("isJumping", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(shooter, true);
        Program.Do("wait 0.3");
        Program.Do("click 640 180");
        Assert.Equal(0, Count("bullet(Clone)"));
        shooter.transform.position.y = -2.5f;
        Program.Do("wait 0.02");
        Program.Do("click 640 180");
        Assert.Equal(1, Count("bullet(Clone)"));
    }

    [Fact]
    public void BulletBreaksARock()
    {
        Run("press StartBtn\nwait 0.3");
        // The rock starts 1.5 units to the right of the shooter's x of −7, at the height 2.5 that
        // a click at pixel y 540 aims for.
        Drop(-5.5f, 2.5f);
        Program.Do("click 640 540");
        Program.Do("wait 0.1");
        Assert.Equal((100, 10, 0, 1), (Score, Ammo, Count("rock(Clone)"), Count("brokenRock(Clone)")));
        Assert.Contains("sound: breakRock", output.ToString());
        Program.Do("wait 0.5");
        Assert.Equal(0, Count("brokenRock(Clone)"));
    }

    [Fact]
    public void BulletAtTheWallDropsAwayAndBreaksNothing()
    {
        Run("press StartBtn\nwait 0.3\nclick 640 540\nwait 1.6");
        var bullet = GameObject.Find("bullet(Clone)");
        Assert.False(bullet.GetComponent<Collider2D>().enabled);
        Assert.True(bullet.GetComponent<Rigidbody2D>().velocity.x < 0);
        // The stub's physics skips disabled colliders, so a rock dropped right on the spent bullet
        // meets nothing and the score stays 0.
        Drop(bullet.transform.position.x, bullet.transform.position.y);
        Program.Do("wait 0.04");
        Assert.Equal((1, 0), (Count("rock(Clone)"), Score));
    }

    [Fact]
    public void GroundBreaksARockWithoutReward()
    {
        Run("press StartBtn\nwait 0.3");
        // A rock at y −3 has a box from −3.5 to −2.5, already across the ground's top at −3.4, so
        // the first step breaks it.
        Drop(0, -3);
        Program.Do("wait 0.02");
        Assert.Equal((0, 1, 0, 10), (Count("rock(Clone)"), Count("brokenRock(Clone)"), Score, Ammo));
        Program.Do("wait 0.5");
        Assert.Equal(0, Count("brokenRock(Clone)"));
    }

    [Fact]
    public void OnlyARockOnHerHeadCostsALife()
    {
        Run("press StartBtn\nwait 0.3");
        var damsel = GameObject.Find("damsel");
        // The damsel's box spans y −3.5 to −1.5. A rock started at −2.7 sits across her middle and
        // costs nothing, while one started at −1.2 costs a life and tints her until about 0.5 s
        // later.
        Drop(damsel.transform.position.x, -2.7f);
        Program.Do("wait 0.02");
        Assert.Equal(3, Lives);
        Drop(damsel.transform.position.x, -1.2f);
        Program.Do("wait 0.1");
        var sprite = damsel.GetComponent<SpriteRenderer>();
        Assert.Equal((2, 1f, true), (Lives, sprite.color.r, sprite.color.g < 0.9f));
        Program.Do("wait 0.4");
        // Compared as two-decimal strings, so float residue left by the tween does not fail the
        // check.
        Assert.Equal(Color.white.ToString(), sprite.color.ToString());
    }

    [Fact]
    public void TheThirdHitEndsTheGame()
    {
        // A stored record of 1 is beaten and replaced by the final score, while a record of 99999
        // is left alone.
        PlayerPrefs.SetInt("highscore", 1);
        Run("press StartBtn\nwait 20");
        var damsel = GameObject.Find("damsel");
        Assert.Equal((true, -2.5f, RigidbodyConstraints2D.FreezeAll, false), (damsel.GetComponent<CollisionManager>().isDead, damsel.transform.position.y,
            damsel.GetComponent<Rigidbody2D>().constraints, damsel.GetComponent<Animator>().enabled));
        Assert.Equal("Final Score: " + Score, Find<Text>("FinalScoreText").text);
        Assert.NotNull(GameObject.Find("RestartBtn"));
        Assert.NotNull(GameObject.Find("MainMenuBtn"));
        // Find sees only live, active objects, so null here means the HUD object is hidden or gone
        // once the game is over.
        Assert.All(new[] { "scoreText", "bulletText", "bulletSprite" }, name => Assert.Null(GameObject.Find(name)));
        Assert.Contains("dialogText \"~OUCH\"", output.ToString().Split("==").Last());
        Assert.Equal(Score, PlayerPrefs.GetInt("highscore"));
        PlayerPrefs.SetInt("highscore", 99999);
        Run("press StartBtn\nwait 20");
        Assert.Equal(99999, PlayerPrefs.GetInt("highscore"));
    }

    [Fact]
    public void DamselWalksWithinHerBoundsFacingHerWay()
    {
        Run("press StartBtn");
        var damsel = GameObject.Find("damsel");
        damsel.GetComponent<damselController>().lives = 1000;
        var walked = Enumerable.Range(0, 1000).Select(_ =>
        {
            Engine.Step();
            var velocity = damsel.GetComponent<Rigidbody2D>().velocity.x;
            // While she moves, flipX is set exactly when she walks left, and her box is shifted
            // 0.05 toward the way she walks.
            if (velocity != 0) Assert.Equal((velocity < 0, velocity < 0 ? -0.05f : 0.05f), (damsel.GetComponent<SpriteRenderer>().flipX, damsel.GetComponent<Collider2D>().offset.x));
            return damsel.transform.position.x;
        }).ToList();
        // 8.889 is the view's half width, 5·1280/720. The walk must reach below 5 yet stay above
        // 4.5945, and reach past 7 yet stay under 7.939.
        Assert.InRange(walked.Min(), 8.889f / 2 + 0.2f - 0.05f, 5);
        Assert.InRange(walked.Max(), 7, 8.889f - 1 + 0.05f);
    }
}
