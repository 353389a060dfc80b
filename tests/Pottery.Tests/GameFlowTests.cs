// The game played as a player does (menu, carving, lives, ads, bonus level, tutorial,
// pause), then the rules they rest on: the state flow, lives and the win check, level index and
// bonus levels, the stored level curve, and the score.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test builds a TestGame in a using block, so its scene ends when the block ends. The static
/// helpers read the current game through TestGame.Gameplay and ScoreManager.Instance, so they
/// always refer to the game built most recently, including one made by Restart.
/// </summary>
public class GameFlowTests
{
    /// <summary>
    /// An expression-bodied property is read afresh on each access, so after a Restart it returns
    /// the new game's manager rather than the one from before.
    /// </summary>
    static GameplayManager Gm => TestGame.Gameplay;
    /// <summary>
    /// Like Gm, this reads the singleton on every access and never caches it.
    /// </summary>
    static ScoreManager Score => ScoreManager.Instance;

    /// <summary>A returning player (tutorial done) at a saved level, in a fixed cohort.</summary>
    static TestGame AtLevel(int level, string cohort = "spikes", params (string, object)[] prefs) =>
        new TestGame(null, new (string, object)[] { ("PPKey_DidPlayTutorial", 1), ("PPKey_CurrentLevel", level), ("Dalmevan.Cohort", cohort) }.Concat(prefs).ToArray());

    /// <summary>
    /// True whenever TestGame.Find locates an object by that name; tests use it to check that a
    /// screen, button or background is present or absent.
    /// </summary>
    static bool Shown(string name) => TestGame.Find(name) != null;

    /// <summary>
    /// Unity names an instantiated object after its prefab plus "(Clone)", so this collects the
    /// text of every live floating text spawned from that prefab. Destroyed texts drop out, so the
    /// array length is the number of texts still in flight, which the score test compares with the
    /// gap between CurrentScore and DisplayScore.
    /// </summary>
    static string[] Texts(string prefab) =>
        UnityEngine.Object.FindObjectsOfType<FloatingText>().Where(f => f.name == prefab + "(Clone)").Select(f => f.Text.text).ToArray();

    /// <summary>
    /// Looks up the target model of the level now played by Gm.CurrentLevelIndex on each access, so
    /// after a replay or restart it reflects the level the game actually loaded.
    /// </summary>
    static PotteryModelData Model => LevelDataManager.Instance.GetLevelDataForIndex(Gm.CurrentLevelIndex).TargetModelData;

    /// <summary>
    /// Flattens the keys in order to "time;value;time;value…", the form compared against the stored
    /// PPKey_LevelCurve string. For example, keys (0, 0.8) and (1, 0.6) give "0;0.8;1;0.6".
    /// </summary>
    static string CurveKeys(AnimationCurve curve) => string.Join(";", curve.keys.SelectMany(k => new[] { k.time, k.value }));

    /// <summary>
    /// Takes the horizontal distance of each vertex from the vertical axis, sqrt(x² + z²), and
    /// ignores height. A vertex at (0.6, 2, 0.8) gives 1.
    /// </summary>
    static float[] Radii(Vector3[] rings) => rings.Select(v => Mathf.Sqrt(v.x * v.x + v.z * v.z)).ToArray();

    /// <summary>
    ///     Holds a finger where it carves world height y to `inside` times the target radius, for up to
    ///     `frames` frames (less if a life is lost), then lifts it unless told not to.
    /// </summary>
    static void Hold(TestGame game, float y, float inside, int frames, bool lift = true) =>
        HoldAt(game, TestGame.CarvePoint(inside, y), frames, lift);

    /// <summary>
    /// Press, step frames, then optionally release. The lives count is taken before the press, so
    /// the loop ends on the first frame that finds a life lost, and the caller sees the state right
    /// after the loss. When lift is false the finger stays down, and the caller must call
    /// EngineHost.Release itself.
    /// </summary>
    static void HoldAt(TestGame game, Vector2 pixel, int frames, bool lift = true)
    {
        int lives = Gm.CurrentLives;
        EngineHost.Press(pixel);
        // The loop stops at the frame limit or at the first change in CurrentLives, whichever
        // comes first. A hit on the very first frame therefore ends the hold after one frame.
        for (int i = 0; i < frames && Gm.CurrentLives == lives; i++)
        {
            game.Frames(1);
        }
        if (lift)
        {
            // The extra frame after the release lets the game handle the lift, for example the
            // snap of carved rings back to 95% of the target, before the caller reads anything.
            EngineHost.Release();
            game.Frames(1);
        }
    }

    /// <summary>
    /// A short press and release at a screen pixel, used to dismiss or advance tutorial steps.
    /// </summary>
    static void Tap(TestGame game, float x, float y) => HoldAt(game, new Vector2(x, y), 2);

    /// <summary>Carves too deep (half the target radius) at height y until a life is lost.</summary>
    static void CarveTooDeep(TestGame game, float y)
    {
        int lives = Gm.CurrentLives;
        // Hold ends at the first lost life, so the assert checks that exactly one life went within
        // 300 frames. If carving never gets too deep, the count is unchanged and the assert fails.
        Hold(game, y, 0.5f, 300);
        Assert.Equal(lives - 1, Gm.CurrentLives);
    }

    // The editor's "Game Won" / "Game Over" items: the level ends at the next win check.
    static void FakeEnd(TestGame game, bool win)
    {
        if (win) Gm.FakeSetGameWon(); else Gm.FakeSetGameOver();
        // The fake flags only take effect at the next win check, so half a second passes before
        // the resulting state is asserted.
        game.Wait(0.5f);
        Assert.IsType(win ? typeof(GameStateLevelWon) : typeof(GameStateGameOver), TestGame.CurrentState);
    }

    static void Continue(TestGame game)
    {
        game.Click("ContinueButton");
        // Three frames are enough for the post-over and setup states to hand over to gameplay
        // after the click.
        game.Frames(3);
        Assert.IsType<GameStateGameplay>(TestGame.CurrentState);
    }

    // ===== The game played =====

    [Fact]
    public void StartCommandRunsTheGameAndPrintsTheScreen()
    {
        // A fresh GUID in "N" form (32 hex digits, no hyphens) gives each run its own prefs file,
        // so runs never share saved values.
        string prefs = Path.Combine(Path.GetTempPath(), "pottery-start-" + Guid.NewGuid().ToString("N") + ".json");
        var output = new StringWriter();
        TextReader input = Console.In;
        using (new TestGame()) // the game's statics as at a process start; its scene is then ended
        {
            EngineHost.Reset();
            Environment.SetEnvironmentVariable("POTTERY_PREFS", prefs);
            // The script prints the screen, clicks Play, waits one second and prints again, so
            // exactly two screens appear in the output.
            Console.SetIn(new StringReader("show\nclick PlayButton\nwait 1\nshow\n"));
            Console.SetOut(output);
            try
            {
                Program.Main();
            }
            finally
            {
                Console.SetIn(input);
                Environment.SetEnvironmentVariable("POTTERY_PREFS", null);
            }
        }
        // Splitting on "State: " yields the text before the first screen plus one piece per
        // screen. Two "show" commands therefore give three pieces: screens[1] is the menu and
        // screens[2] the tutorial, since the empty prefs hold no tutorial flag.
        string[] screens = output.ToString().Split("State: ");
        Assert.Equal(3, screens.Length);
        Assert.StartsWith("GameStateMenu", screens[1]);
        Assert.Contains("  PlayButtonLabel: \"Tap to play\"", screens[1]);
        Assert.Contains("  HighScoreMenu: \"0\"", screens[1]);
        Assert.Contains("  VolumeSlider: slider 0.50", screens[1]);
        Assert.StartsWith("GameStateGameplay / GameplaySubStateWaitingForInput", screens[2]);
        Assert.Contains("  LevelText: \"Tutorial\"", screens[2]);
        Assert.Contains("  TutorialStep1Text:", screens[2]);
        Assert.Contains("Clay:   1.00 1.00", screens[2]);
        Assert.Contains("Target: 0.80 0.80", screens[2]);
        Assert.DoesNotContain("Exception:", output.ToString());
        // The prefs file named by POTTERY_PREFS holds the curve-index key after the run, showing
        // that setting up the first level wrote its curve data to that file.
        Assert.Contains("\"PPKey_LevelIndexForCurve\"", File.ReadAllText(prefs));
    }

    [Fact]
    public void LaunchShowsTheMenuWithSavedValuesBannerPrivacyAndCrossPromo()
    {
        // The extra prefs are appended to AtLevel's defaults, so the menu should show the saved
        // best of 120 and a volume of 0.3.
        using var game = AtLevel(1, "spikes", ("PPKey_MaxScore", 120), ("PPKey_Volume", 0.3f));
        Assert.IsType<GameStateMenu>(TestGame.CurrentState);
        Assert.Equal("120", TestGame.Text("HighScoreMenu"));
        Assert.Equal(0.3f, TestGame.Find("VolumeSlider").GetComponent<Slider>().value);
        // At launch the banner is only queued and not yet shown. Half a second later it has been
        // shown exactly once, along with one consent banner and one empty cross-promo check.
        Assert.True(game.Logged("[DalmevanAds] Banner will show after MoPub init"));
        Assert.False(game.Logged("[AdNetwork] Banner shown"));
        game.Wait(0.5f);
        Assert.Equal(1, game.Count("[AdNetwork] Banner shown: example-banner-ad-unit"));
        Assert.Equal(1, game.Count("[DalmevanSauce] Showing GDPR consent banner"));
        Assert.Equal(1, game.Count("No cross-promo campaign to show"));

        // Starting play hides the cross-promo without checking for a campaign again; the count of
        // the "no campaign" message stays at 1.
        game.Play();
        Assert.True(game.Logged("[DalmevanSauce] Hiding cross-promo"));
        Assert.Equal(1, game.Count("No cross-promo campaign to show"));
        FakeEnd(game, win: false);
        // The game-over screen asks for a campaign a second time, raising the count to 2, and both
        // end screens show the saved best.
        Assert.Equal(2, game.Count("No cross-promo campaign to show"));
        Assert.Equal("120", TestGame.Text("HighScoreGameOver"));
        Assert.Equal("120", GameplayUI.Instance.HighScoreGameWon.text);
        Assert.False(game.Logged("Exception:"));
    }

    [Fact]
    public void PlayALevelCarveAndWinPerfectly()
    {
        // The saved level 2 is played as index 2 and shown as "3": the level text is the index
        // plus one.
        using var game = AtLevel(2);
        game.Play();
        Assert.Equal(2, Gm.CurrentLevelIndex);
        Assert.Equal("3", TestGame.Text("LevelText"));

        // Target pot from the level's curve, stored for the level, shown by the reference pot.
        PotteryModelData model = Model;
        // Setting up a level stores its curve keys together with the index they belong to. The
        // curve test relies on this pair to reuse the curve when the same level is replayed.
        Assert.Equal(CurveKeys(model.Curve), PlayerPrefs.GetString("PPKey_LevelCurve"));
        Assert.Equal(2, PlayerPrefs.GetInt("PPKey_LevelIndexForCurve"));
        float[] target = TestGame.TargetRadii();
        Vector3[] rings = model.GetRingVertices();
        for (int i = 0; i < rings.Length; i++)
        {
            // Each target ring's radius is the curve evaluated at the ring's height as a fraction
            // of the pot height, checked to 4 decimal places. A ring at half of PotHeight takes
            // Curve.Evaluate(0.5).
            Assert.Equal(model.Curve.Evaluate(rings[i].y / GameScene.PotHeight), target[i], 4);
        }
        // The reference pot's mesh carries exactly the same radii as the target, so the shown pot
        // matches the win check.
        Assert.Equal(target, Radii(Gm.ReferenceCylinderMeshDeform.GetRingVertices()));
        // Index 2 takes palette 2 because no bonus level comes before it. The palette index skips
        // bonus levels, as the level-index test shows at index 10.
        Assert.Equal(ColorDataManager.Instance.ColorDataSOList[2].ColorData.FrontPotColor, ColorRuntimeManager.Instance.FrontPotReferenceMaterial.color);

        // Holding a finger carves: the score ticks with "+1" texts flying from the finger under
        // the floating text root while the deformation loop sounds, praise words come at the
        // difference milestones, and "Perfect!" at a win without a lost life.
        var ticks = new List<int>();
        var praise = new List<string>();
        var perfect = new List<string>();
        bool loopPlaying = true;
        int scoreBeforeWin = -1;
        // The listener records n only if a matching "+n" text already sits under FloatingTextRoot
        // when the listener runs, and records 0 otherwise. An all-ones list therefore shows that
        // every tick added 1 and spawned its text beforehand.
        Score.OnScoreAdded.AddListener((n, pixel) =>
        {
            bool shown = UnityEngine.Object.FindObjectsOfType<FloatingText>().Any(f => f.name == "ScoreFloatingText(Clone)" && f.Text.text == "+" + n && f.transform.parent.name == "FloatingTextRoot");
            ticks.Add(shown ? n : 0);
            // The flag is AND-accumulated, so one tick heard without the deformation loop playing
            // makes the loop assert fail.
            loopPlaying &= AudioManager.Instance.AudioSourceClayDeformationLoop.isPlaying;
        });
        Gm.OnReportDifferenceAchieved.AddListener(() => praise.AddRange(Texts("FloatingTextWord")));
        // The score is taken just before the win bonus is added, so the bonus can be checked on
        // its own.
        Gm.OnPreGameWon.AddListener(() => scoreBeforeWin = Score.CurrentScore);
        Gm.OnPostGameWon.AddListener(() => perfect.AddRange(Texts("FloatingTextWord")));
        game.Carve();

        Assert.IsType<GameStateLevelWon>(TestGame.CurrentState);
        float progress = GameplayUI.Instance.ProgressSlider.value;
        Assert.InRange(progress, 0.5f, 1f);
        // The progress text is the floor of the slider times 100: 0.876 shows as "87%".
        Assert.Equal(Mathf.FloorToInt(progress * 100) + "%", GameplayUI.Instance.ProgressText.text);
        // After a win, no clay ring is wider than the target ring at the same index.
        Assert.All(TestGame.ClayRadii().Zip(target), p => Assert.True(p.First <= p.Second));
        Assert.True(scoreBeforeWin > 0);
        Assert.All(ticks, n => Assert.Equal(1, n));
        // Every tick added 1 and the score started at 0, so the number of ticks equals the score
        // before the win.
        Assert.Equal(scoreBeforeWin, ticks.Count);
        Assert.True(loopPlaying);
        // Distinct keeps first-appearance order, so the praise words came first as "Awesome!",
        // then "Great!", then "Cool!", matching the three progress sounds.
        Assert.Equal(new[] { "Awesome!", "Great!", "Cool!" }, praise.Distinct());
        Assert.Equal(3, game.Count("Sound: DifferenceProgress"));
        Assert.Equal(3, Gm.CurrentLives);
        // A win adds 10 points per life left: with all 3 lives kept, that is +30 on top of the
        // carving score.
        Assert.Equal(scoreBeforeWin + 10 * 3, Score.CurrentScore);
        // The new best is saved at the win because it exceeds the stored best of 0.
        Assert.Equal(Score.CurrentScore, PlayerPrefs.GetInt("PPKey_MaxScore"));
        Assert.Equal(Score.CurrentScore.ToString(), TestGame.Text("CurrentScoreGameWon"));
        Assert.Equal(Score.CurrentScore.ToString(), TestGame.Text("HighScoreGameWon"));
        Assert.True(Shown("NewRecordGameWon"));
        Assert.Contains("Perfect!", perfect);
        Assert.True(game.Logged("Sound: GameWonPerfect ("));
        Assert.False(game.Logged("Exception:"));
    }

    [Fact]
    public void TooDeepOrAnObstacleCostsALifeAndZeroLivesEndTheGame()
    {
        using var game = AtLevel(5);
        game.Play();
        // Level 5 of the spikes cohort has exactly one spike sphere. Carving happens at a height
        // well away from it: 0.8 if the spike is above 2, otherwise 3.2.
        GameObject sphere = Assert.Single(Gm.SpikeSphereController.SpikeSphereInstanceList);
        float spikeY = sphere.transform.position.y;
        float otherY = spikeY > 2f ? 0.8f : 3.2f;
        var colors = ColorRuntimeManager.Instance;

        CarveTooDeep(game, otherY);
        Assert.True(game.Logged("Did deform too much"));
        // Lives are marked lost from Life1 onward. After one loss, Life1 takes the lost colour and
        // Life2 keeps the normal one.
        Assert.Equal(GameplayUI.Instance.LifeLostColor, TestGame.Find("Life1").GetComponent<Image>().color);
        Assert.Equal(GameplayUI.Instance.LifeNormalColor, TestGame.Find("Life2").GetComponent<Image>().color);
        // The target cylinder blinks away from its default colour on a lost life and is back to
        // the default half a second later.
        Assert.NotEqual(colors.BlinkingDefaultColor, colors.BlinkingTargetCylinderMaterial.color);
        Assert.True(game.Logged("Sound: LifeLost ("));
        Assert.True(game.Logged("Haptic: Warning"));
        game.Wait(0.5f);
        Assert.Equal(colors.BlinkingDefaultColor, colors.BlinkingTargetCylinderMaterial.color);

        // A finger 0.15 outside the spike's path (radius 1.3) is hit as the spike turns by.
        HoldAt(game, TestGame.ScreenPointForWorld(1.45f, spikeY), 900);
        // Lives went 3 → 2 from carving too deep, then 2 → 1 from the spike.
        Assert.Equal(1, Gm.CurrentLives);
        Assert.True(game.Logged("Did hit spike sphere"));
        Assert.Equal(2, game.Count("Sound: LifeLost ("));

        CarveTooDeep(game, otherY);
        // The third loss reaches zero lives and ends the game. Two seconds later the game is still
        // over, so game over does not move on without input.
        Assert.IsType<GameStateGameOver>(TestGame.CurrentState);
        game.Wait(2f);
        Assert.IsType<GameStateGameOver>(TestGame.CurrentState);
        Assert.Equal(1, game.Count("Sound: GameOver ("));
        Assert.Equal(1, game.Count("Haptic: Failure"));
        // The fail event reports index 5 as Level_id 6, the same index-plus-one numbering as the
        // level text.
        Assert.Equal(1, game.Count("Tracker event: Fail {Level_id=6}"));
        Assert.False(game.Logged("Exception:"));
    }

    [Fact]
    public void AfterAWinContinueShowsAPacedInterstitialAndTheNextLevelKeptAcrossARestart()
    {
        using var game = AtLevel(1);
        game.Play();
        FakeEnd(game, win: true);
        game.Click("ContinueButton");
        // The first continue is too early for an interstitial, so the ad layer refuses it and play
        // goes straight on to index 2, which is saved.
        Assert.True(game.Logged("[DalmevanAds] Interstitial ad display conditions not met."));
        game.Frames(3);
        Assert.IsType<GameStateGameplay>(TestGame.CurrentState);
        Assert.Equal(2, Gm.CurrentLevelIndex);
        Assert.Equal(2, PlayerPrefs.GetInt("PPKey_CurrentLevel"));

        game.Wait(30f); // the SDK's delay before a first interstitial
        FakeEnd(game, win: true);
        game.Click("ContinueButton");
        // After the wait, the second continue shows an interstitial, and the game sits in the
        // post-over state until a few frames have passed.
        Assert.True(game.Logged("[AdNetwork] Interstitial shown: example-interstitial-ad-unit"));
        Assert.IsType<GameStatePostOver>(TestGame.CurrentState);
        game.Frames(3);
        Assert.IsType<GameStateGameplay>(TestGame.CurrentState);
        Assert.Equal(3, Gm.CurrentLevelIndex);
        Assert.Equal("4", TestGame.Text("LevelText"));

        // Restart keeps the saved prefs, so the new game opens at index 3. Both games are disposed
        // when the method ends.
        using var next = game.Restart();
        next.Play();
        Assert.Equal(3, Gm.CurrentLevelIndex);
        Assert.False(next.Logged("Exception:"));
    }

    [Fact]
    public void GameOverRetryKeepsTheScoreNoThanksResetsItMenuGoesBack()
    {
        using var game = AtLevel(1);
        game.Play();
        // Carving at 96% of the target on this level scores points without losing a life.
        Hold(game, 2f, 0.96f, 60);
        int score = Score.CurrentScore;
        Assert.True(score > 0);
        FakeEnd(game, win: false);
        game.Frames(1);
        Assert.Equal(score.ToString(), TestGame.Text("CurrentScoreGameOver"));

        game.Click("RetryButton");
        // Retry plays a rewarded video, then replays the same level with 3 lives, clay reset to
        // radius 1, and the score kept.
        Assert.True(game.Logged("[AdNetwork] Rewarded video shown: example-rewarded-video-ad-unit"));
        game.Frames(3);
        Assert.True(game.Logged("[AdNetwork] Rewarded video watched to the end"));
        Assert.IsType<GameStateGameplay>(TestGame.CurrentState);
        Assert.Equal(1, Gm.CurrentLevelIndex);
        Assert.Equal(3, Gm.CurrentLives);
        Assert.All(TestGame.ClayRadii(), r => Assert.Equal(1f, r, 3));
        Assert.Equal(score, Score.CurrentScore);

        FakeEnd(game, win: false);
        game.Click("NoThanksButton");
        // "No thanks" asks for an interstitial that the ad layer refuses, replays the same level,
        // and resets the score to 0.
        Assert.True(game.Logged("[DalmevanAds] Interstitial ad display conditions not met."));
        game.Frames(3);
        Assert.IsType<GameStateGameplay>(TestGame.CurrentState);
        Assert.Equal(1, Gm.CurrentLevelIndex);
        Assert.Equal(0, Score.CurrentScore);
        Assert.Equal("0", TestGame.Text("CurrentScoreGameplay"));

        FakeEnd(game, win: false);
        game.Click("GameOverMenuButton");
        Assert.IsType<GameStateMenu>(TestGame.CurrentState);
        // Going back to the menu removes the reference pot from the scene.
        Assert.False(Shown("ReferencePot"));
        Assert.False(game.Logged("Exception:"));
    }

    [Fact]
    public void EveryFifthLevelIsABonusLevel()
    {
        using var game = AtLevel(3);
        game.Play();
        FakeEnd(game, win: true);
        Continue(game);
        // Winning index 3 leads to index 4, a bonus level. It is shown as "Bonus level 1": bonus
        // levels are numbered among themselves, so index 4 is 1 and index 9 is 2.
        Assert.Equal(4, Gm.CurrentLevelIndex);
        Assert.Equal("Bonus level", TestGame.Text("LevelPrefixText"));
        Assert.Equal("1", TestGame.Text("LevelText"));
        ColorData bonus = ColorDataManager.Instance.ColorDataSOForBonusLevel.ColorData;
        Assert.Equal(bonus.FrontPotColor, ColorRuntimeManager.Instance.CurrentColorData.FrontPotColor);
        Assert.Equal(bonus.FrontPotColor, ColorRuntimeManager.Instance.FrontPotReferenceMaterial.color);
        Assert.True(Shown("BonusBackground"));
        Assert.False(Shown("NormalBackground"));

        int before = Score.CurrentScore;
        // The finger stays down because the check below reads the "+5" floating texts while they
        // are still in flight.
        Hold(game, 2f, 0.96f, 60, lift: false);
        Assert.True(Score.CurrentScore > before);
        // On a bonus level each tick adds 5, so the gain is a multiple of 5.
        Assert.Equal(0, (Score.CurrentScore - before) % 5);
        Assert.Contains("+5", Texts("ScoreFloatingText"));
        Assert.False(game.Logged("Exception:"));
    }

    [Fact]
    public void FirstPlayTutorialStepsIgnoreAreaNoScoringAndSavedSteps()
    {
        // Without the tutorial pref, Play starts the tutorial, which shows no in-game score.
        using var game = new TestGame(null, ("Dalmevan.Cohort", "spikes"));
        game.Play();
        Assert.True(Gm.IsPlayingTutorial);
        Assert.Equal("Tutorial", TestGame.Text("LevelText"));
        Assert.True(Shown("TutorialStep1"));
        Assert.False(Shown("GameplayScore"));
        Vector3 tool = TestGame.Find("Step1Tool").transform.position;
        game.Frames(20);
        // The step 1 tool moves on its own over 20 frames, before any input.
        Assert.NotEqual(tool, TestGame.Find("Step1Tool").transform.position);

        // Step 2 after the first tap; the left side of the screen is ignored.
        HoldAt(game, new Vector2(200f, 900f), 60);
        Assert.False(Shown("TutorialStep1"));
        Assert.True(Shown("TutorialStep2"));
        Assert.All(TestGame.ClayRadii(), r => Assert.Equal(1f, r, 3));

        // Step 3 after the first life loss, held for its timer.
        CarveTooDeep(game, 2f);
        // The tutorial scores nothing: the score stays 0 even after carving.
        Assert.Equal(0, Score.CurrentScore);
        Assert.True(Shown("TutorialStep3"));
        Assert.False(Shown("TutorialStep2"));
        float slider = TestGame.Find("Step3TimeSlider").GetComponent<Slider>().value;
        // Step 3 starts a timer whose slider is partway through.
        Assert.InRange(slider, 0.01f, 0.999f);
        int warnings = game.Count("Haptic: Warning");
        Tap(game, 800f, 900f);
        Assert.True(Shown("TutorialStep3"));
        // A tap before the timer ends does not dismiss step 3; it only triggers one warning
        // haptic.
        Assert.Equal(warnings + 1, game.Count("Haptic: Warning"));
        game.Wait(2f);
        // Once the two seconds have passed the slider reads 0, and the next tap dismisses the
        // step.
        Assert.Equal(0f, TestGame.Find("Step3TimeSlider").GetComponent<Slider>().value);
        Tap(game, 800f, 900f);
        Assert.False(Shown("TutorialStep3"));

        // Step 4 at zero lives.
        CarveTooDeep(game, 2f);
        CarveTooDeep(game, 2f);
        Assert.IsType<GameStateGameOver>(TestGame.CurrentState);
        Assert.True(Shown("TutorialStep4"));
        game.Wait(2.1f);
        Assert.Equal(0f, TestGame.Find("Step4TimeSlider").GetComponent<Slider>().value);
        // Steps 1, 3 and 4 are each stored as 1 in prefs once passed; step 2 is not checked here.
        Assert.Equal(new[] { 1, 1, 1 }, new[] { "TutorialStep1", "TutorialStep3", "TutorialStep4" }.Select(k => PlayerPrefs.GetInt(k)));

        // Passed steps are kept: the replayed tutorial starts without step 1.
        using var again = game.Restart();
        again.Play();
        Assert.True(Gm.IsPlayingTutorial);
        Assert.False(Shown("TutorialStep1"));

        // After the tutorial, level 1 (index 0) for real; step 5 on the first bonus level.
        FakeEnd(again, win: true);
        Continue(again);
        Assert.False(Gm.IsPlayingTutorial);
        Assert.Equal("1", TestGame.Text("LevelText"));
        // Four more wins take the game through indices 1 to 4. Index 4 is the first bonus level,
        // where step 5 appears.
        for (int level = 1; level <= 4; level++)
        {
            FakeEnd(again, win: true);
            Continue(again);
            Assert.Equal(level, Gm.CurrentLevelIndex);
        }
        Assert.True(Shown("TutorialStep5"));
        // While step 5 shows, this flag is set.
        Assert.True(Gm.UseEntireScreehAsIgnoreArea);
        again.Wait(2.1f);
        Assert.Equal(0f, TestGame.Find("Step5TimeSlider").GetComponent<Slider>().value);
        Assert.Equal(1, PlayerPrefs.GetInt("TutorialStep5"));
        // After step 5's timer runs out and the step is saved, a tap dismisses it.
        Tap(again, 800f, 900f);
        Assert.False(Shown("TutorialStep5"));
        Assert.False(again.Logged("Exception:"));
    }

    [Fact]
    public void PauseStopsTheGameResumeGoesOnMenuLeaves()
    {
        using var game = AtLevel(1);
        game.Play();
        // The finger stays down while pausing, to show that a held finger carves nothing while
        // paused.
        Hold(game, 2f, 0.96f, 30, lift: false);
        game.Click("PauseButton");
        Assert.IsType<GameStatePaused>(TestGame.CurrentState);
        // Pausing sets Time.timeScale to 0.
        Assert.Equal(0f, Time.timeScale);
        float[] clay = TestGame.ClayRadii().ToArray();
        int score = Score.CurrentScore;
        float time = Time.time;
        game.Frames(120);
        // After 120 paused frames the clay, the score and Time.time are all unchanged.
        Assert.Equal(clay, TestGame.ClayRadii());
        Assert.Equal(score, Score.CurrentScore);
        Assert.Equal(time, Time.time);
        // The finger is lifted while still paused, so the resumed game starts with no touch held.
        EngineHost.Release();
        game.Frames(1);

        int starts = game.Count("Sound: GameStart (");
        game.Click("ResumeButton");
        Assert.IsType<GameStateGameplay>(TestGame.CurrentState);
        Assert.Equal(1f, Time.timeScale);
        // Resuming does not play the game-start sound again.
        Assert.Equal(starts, game.Count("Sound: GameStart ("));
        Hold(game, 1f, 0.96f, 60);
        Assert.True(Score.CurrentScore > score);

        game.Click("PauseButton");
        game.Click("PauseMenuButton");
        Assert.IsType<GameStateMenu>(TestGame.CurrentState);
        // Leaving through the pause menu goes to the menu and restores timeScale to 1.
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Shown("ReferencePot"));

        // Played again from the menu, the level is won once.
        game.Play();
        game.Carve();
        Assert.IsType<GameStateLevelWon>(TestGame.CurrentState);
        // After a return through the menu and a fresh start, the win is logged and its sound
        // played exactly once.
        Assert.Equal(1, game.Count("Game finished: won True"));
        Assert.Equal(1, game.Count("Sound: GameWon"));
        Assert.False(game.Logged("Exception:"));
    }

    // ===== The rules the game rests on =====

    [Fact]
    public void StateFlow_SetupStartsGameplayWonLevelsGoOnTutorialSkipsAdsTheInterstitialFlag()
    {
        using var game = new TestGame(null, ("Dalmevan.Cohort", "spikes"));
        // The setup state is fetched once so its ShouldShowInterstitial flag can be read as the
        // flow moves on.
        GameStateSetup setup = GameLogic.Instance.GetState<GameStateSetup>();
        int sessions = 0;
        Gm.OnSessionStart.AddListener(() => sessions++);
        game.Click("PlayButton");
        // Play first enters setup; one frame later gameplay starts and fires OnSessionStart once.
        Assert.IsType<GameStateSetup>(TestGame.CurrentState);
        game.Frames(1);
        Assert.IsType<GameStateGameplay>(TestGame.CurrentState);
        Assert.Equal(1, sessions);

        // A lost tutorial offers no video, and "no thanks" replays it without an interstitial.
        FakeEnd(game, win: false);
        // A lost tutorial offers no retry. "No thanks" leaves the flag clear and replays the
        // tutorial in a new session.
        Assert.False(Shown("RetryButton"));
        game.Click("NoThanksButton");
        Assert.False(setup.ShouldShowInterstitial);
        game.Frames(1);
        Assert.IsType<GameStateGameplay>(TestGame.CurrentState);
        Assert.True(Gm.IsPlayingTutorial);
        Assert.Equal(2, sessions);

        // A won tutorial goes on to the first level, in the same session, without an interstitial.
        FakeEnd(game, win: true);
        Continue(game);
        // A won tutorial moves on to index 0 with no interstitial request and no new session.
        Assert.False(game.Logged("EXO - Show Interstitial"));
        Assert.False(Gm.IsPlayingTutorial);
        Assert.Equal(2, sessions);

        // A won level: post-over asks for an interstitial, then sets up the next level.
        FakeEnd(game, win: true);
        game.Click("ContinueButton");
        // Continuing after a won level requests one interstitial, then sets up index 1, still in
        // the same session.
        Assert.Equal(1, game.Count("EXO - Show Interstitial"));
        game.Frames(1);
        Assert.IsType<GameStateGameplay>(TestGame.CurrentState);
        Assert.Equal(1, Gm.CurrentLevelIndex);
        Assert.Equal(2, sessions);

        // Game over: the retry video asks for no interstitial, "no thanks" does; the flag is spent.
        FakeEnd(game, win: false);
        game.Frames(1);
        game.Click("RetryButton");
        game.Frames(3);
        // The retry path adds no interstitial request. "No thanks" adds one, and the flag is clear
        // again right after.
        Assert.Equal(1, game.Count("EXO - Show Interstitial"));
        FakeEnd(game, win: false);
        game.Click("NoThanksButton");
        Assert.Equal(2, game.Count("EXO - Show Interstitial"));
        Assert.False(setup.ShouldShowInterstitial);
        game.Frames(1);
        Assert.IsType<GameStateGameplay>(TestGame.CurrentState);
        Assert.Equal(1, Gm.CurrentLevelIndex);
        // The retry and the "no thanks" replay each start a new session, bringing the total to 4.
        Assert.Equal(4, sessions);
        Assert.False(game.Logged("Exception:"));
    }

    [Fact]
    public void Obstacles_ATurningArcAndAMovingRingCostALifeWhenTheFingerMeetsThemNotBehindTheClay()
    {
        // Level 5 of the "arcs" cohort has one arc; the arc and ring meshes are built a frame
        // after they spawn, and a finger held 0.15 outside their radius (1.1) meets them as they go by.
        using var game = AtLevel(5, "arcs");
        game.Play();
        // Level 5 of the arcs cohort holds exactly one arc. The finger at 1.25 is 0.15 outside its
        // 1.1 radius.
        GameObject arc = Assert.Single(TestGame.Get<ArcSetupableBehaviour>().ArcInstanceList);
        HoldAt(game, TestGame.ScreenPointForWorld(1.25f, arc.transform.position.y), 900);
        Assert.Equal(2, Gm.CurrentLives);

        using var again = AtLevel(1, "rings");
        again.Play();
        // The rings cohort's first ring moves vertically within 30 frames. The finger is then held
        // at the ring's starting height, waiting for the ring to come back past it.
        GameObject ring = TestGame.Get<RingSetupableBehaviour>().RingInstanceList.First();
        float y = ring.transform.position.y;
        again.Frames(30);
        Assert.NotEqual(y, ring.transform.position.y);
        HoldAt(again, TestGame.ScreenPointForWorld(1.25f, y), 900);
        Assert.Equal(2, Gm.CurrentLives);
        // Arc and ring hits log the same "Did hit spike sphere" message as a spike, once per game
        // here.
        Assert.Equal(2, game.Count("Did hit spike sphere") + again.Count("Did hit spike sphere"));

        // A spike held behind the pot, across the finger's line, is not met while the finger carves
        // the clay in front of it.
        using var behind = AtLevel(5);
        behind.Play();
        GameObject sphere = Assert.Single(Gm.SpikeSphereController.SpikeSphereInstanceList);
        // The rotator is disabled and the sphere fixed at −131°, which puts the spike behind the
        // pot, as the z and x checks confirm.
        sphere.GetComponent<ObjectRotatorPhysics>().enabled = false;
        sphere.transform.rotation = Quaternion.Euler(0f, -131f, 0f);
        Vector3 spike = sphere.transform.GetChild(0).position;
        Assert.True(spike.z > 0.7f && spike.x > 0.8f);
        // Carving in front of the hidden spike lowers some clay below 0.9 without a hit or a lost
        // life.
        Hold(behind, spike.y, 0.96f, 240);
        Assert.Equal(3, Gm.CurrentLives);
        Assert.True(TestGame.ClayRadii().Min() < 0.9f);
        Assert.False(behind.Logged("Did hit spike sphere"));
    }

    [Fact]
    public void LivesAndWinCheck_TooDeepLimitSnapBackToTheTargetAndEveryRingInside()
    {
        using var game = AtLevel(1);
        game.Play();

        // A ring is inside when its radius is at most 97% of the target's; a win needs them all.
        MeshDeform clay = Gm.ModifyingMeshController.MeshDeform;
        // ToArray copies the clay rings as they are before any carving, so later deformation does
        // not change the reference.
        Vector3[] rings = clay.GetRingVertices().ToArray();
        // Each built target vertex keeps x and y, and its z is the clay's z divided by 0.97 times
        // factor. So 0.97 × target z equals the clay z × factor: factor 1.001 puts every ring just
        // inside, 0.999 just outside. outsideRing forces one ring to 0.999.
        Vector3[] Target(float factor, int outsideRing = -1) =>
            rings.Select((v, i) => new Vector3(v.x, v.y, v.z / 0.97f * (i == outsideRing ? 0.999f : factor))).ToArray();
        Assert.Equal(1f, clay.PercentageOfRingsInside(Target(1.001f)));
        // With ring 10 just outside and all others inside, the fraction is (n − 1)/n; 30 rings
        // give 29/30.
        Assert.Equal((rings.Length - 1f) / rings.Length, clay.PercentageOfRingsInside(Target(1.001f, outsideRing: 10)));
        Assert.True(clay.PercentageOfRingsInside(Target(0.999f)) < 0.05f);

        // Carving to 90% of the target costs no life; to half of it, one.
        Hold(game, 2f, 0.9f, 120);
        // Carving to 90% of the target costs no life, while carving to half of it costs one and
        // leaves the game in play.
        Assert.Equal(3, Gm.CurrentLives);
        CarveTooDeep(game, 1f);
        Assert.IsType<GameStateGameplay>(TestGame.CurrentState);

        // Lifting the finger puts every ring carved inside the target at 95% of it.
        float[] target = TestGame.TargetRadii();
        float[] carved = TestGame.ClayRadii();
        int snapped = 0;
        for (int i = 0; i < carved.Length; i++)
        {
            if (carved[i] < target[i])
            {
                // On release, each ring that ended inside the target is set to exactly 95% of the
                // target radius there.
                Assert.Equal(0.95f * target[i], carved[i], 4);
                snapped++;
            }
        }
        // The carving at two heights left at least two rings inside the target.
        Assert.True(snapped >= 2);
        Assert.False(game.Logged("Exception:"));
    }

    [Fact]
    public void LevelIndex_SavedLevelSkipsTheTutorialBonusEveryFifthWithItsNumberAndPalette()
    {
        using var game = new TestGame(null, ("PPKey_CurrentLevel", 8), ("Dalmevan.Cohort", "spikes"));
        // A saved level with no tutorial pref sets the tutorial pref at launch, before Play, so
        // the tutorial is skipped.
        Assert.Equal(1, PlayerPrefs.GetInt("PPKey_DidPlayTutorial"));
        game.Play();
        Assert.False(Gm.IsPlayingTutorial);
        Assert.Equal(8, Gm.CurrentLevelIndex);
        Assert.Equal("Level", TestGame.Text("LevelPrefixText"));
        Assert.Equal("9", TestGame.Text("LevelText"));
        // Among indices 0 to 14, only 4, 9 and 14 are bonus levels: each fifth level.
        Assert.Equal(new[] { 4, 9, 14 }, Enumerable.Range(0, 15).Where(Gm.IsIndexBonusLevel));

        FakeEnd(game, win: true);
        Continue(game);
        Assert.Equal(9, PlayerPrefs.GetInt("PPKey_CurrentLevel"));
        Assert.Equal("Bonus level", TestGame.Text("LevelPrefixText"));
        // Index 9 is the second bonus level, so it shows "2" and uses the bonus palette.
        Assert.Equal("2", TestGame.Text("LevelText"));
        Assert.Equal(ColorDataManager.Instance.ColorDataSOForBonusLevel.ColorData.FrontPotColor, ColorRuntimeManager.Instance.FrontPotReferenceMaterial.color);

        // Score x5: the shown score steps by five per "+5" text and catches up.
        int before = Score.CurrentScore;
        Hold(game, 2f, 0.96f, 40);
        game.Wait(1.5f);
        Assert.True(Score.CurrentScore > before);
        // After the finger is lifted and 1.5 seconds pass, the shown score has caught up with the
        // real score.
        Assert.Equal(Score.CurrentScore, Score.DisplayScore);

        // The level after a bonus level takes the next palette: bonus levels are not counted.
        FakeEnd(game, win: true);
        Continue(game);
        Assert.Equal(10, Gm.CurrentLevelIndex);
        Assert.Equal("Level", TestGame.Text("LevelPrefixText"));
        Assert.Equal("11", TestGame.Text("LevelText"));
        var palettes = ColorDataManager.Instance.ColorDataSOList;
        // Index 10 skips the two bonus levels before it (4 and 9), so it takes palette 8 modulo
        // the palette count.
        Assert.Equal(palettes[(10 - 2) % palettes.Count].ColorData.FrontPotColor, ColorRuntimeManager.Instance.FrontPotReferenceMaterial.color);
        Assert.True(Shown("NormalBackground"));
        Assert.False(Shown("BonusBackground"));
        Assert.False(game.Logged("Exception:"));
    }

    [Fact]
    public void LevelCurve_StoredForTheLevelAndReloadedOnReplayAndAfterRestart()
    {
        // A new level's curve is generated once and stored as key times and values; a replay and a
        // restart rebuild the target pot from those stored keys.
        using var game = AtLevel(6);
        game.Play();
        string stored = PlayerPrefs.GetString("PPKey_LevelCurve");

        FakeEnd(game, win: false);
        game.Click("NoThanksButton");
        game.Frames(3);
        // "No thanks" replays index 6, and its stored curve and rebuilt model keys stay the same.
        Assert.Equal(6, Gm.CurrentLevelIndex);
        Assert.Equal(stored, PlayerPrefs.GetString("PPKey_LevelCurve"));
        Assert.Equal(stored, CurveKeys(Model.Curve));
        float[] replayed = TestGame.TargetRadii().ToArray();

        using var again = game.Restart();
        again.Play();
        Assert.Equal(stored, CurveKeys(Model.Curve));
        // After a restart the target radii match the replayed ones within the Close tolerance.
        Assert.Equal(replayed, TestGame.TargetRadii(), new Close());

        FakeEnd(again, win: true);
        Continue(again);
        // Winning sets up index 7, storing its index and a different curve.
        Assert.Equal(7, PlayerPrefs.GetInt("PPKey_LevelIndexForCurve"));
        Assert.NotEqual(stored, PlayerPrefs.GetString("PPKey_LevelCurve"));
        Assert.False(again.Logged("Exception:"));
    }

    /// <summary>
    /// Compares floats within 1e-4. GetHashCode returns 0 for every value, so any two values within
    /// tolerance share a hash.
    /// </summary>
    sealed class Close : IEqualityComparer<float>
    {
        public bool Equals(float a, float b) => Mathf.Abs(a - b) < 1e-4f;
        public int GetHashCode(float f) => 0;
    }

    [Fact]
    public void Score_DisplayTrailsByTextsBestOnlyWhenGreaterPointsPerLifeLeft()
    {
        using var game = AtLevel(1);
        game.Play();

        // Equalling the best (0) is no record and saves nothing.
        FakeEnd(game, win: false);
        Assert.False(Shown("NewRecordGameOver"));
        Assert.False(PlayerPrefs.HasKey("PPKey_MaxScore"));
        game.Click("NoThanksButton");
        game.Frames(3);

        // The shown score trails the score by the "+1" texts in flight, one step per text gone.
        Hold(game, 2f, 0.96f, 40, lift: false);
        // While the finger is down, the shown score lags behind the real score.
        Assert.True(Score.CurrentScore > Score.DisplayScore);
        Assert.Equal(Score.DisplayScore.ToString(), TestGame.Text("CurrentScoreGameplay"));
        EngineHost.Release();
        for (int i = 0; i < 80; i++)
        {
            // On each frame the real score equals the shown score plus the score texts still
            // flying.
            Assert.Equal(Score.CurrentScore, Score.DisplayScore + Texts("ScoreFloatingText").Length);
            game.Frames(1);
        }
        Assert.Equal(Score.CurrentScore, Score.DisplayScore);

        int best = Score.CurrentScore;
        FakeEnd(game, win: false);
        // A score above the stored best shows a record, saves it, and displays it as the high
        // score.
        Assert.True(Shown("NewRecordGameOver"));
        Assert.Equal(best, PlayerPrefs.GetInt("PPKey_MaxScore"));
        Assert.Equal(best.ToString(), TestGame.Text("HighScoreGameOver"));

        // Retried with the score kept: equal to the best is no record.
        game.Frames(1);
        game.Click("RetryButton");
        game.Frames(3);
        FakeEnd(game, win: false);
        // A retry keeps the score, which now equals the best, so no record is shown.
        Assert.False(Shown("NewRecordGameOver"));

        // A win with one life lost: 10 points per life left, not perfect.
        game.Frames(1);
        game.Click("RetryButton");
        game.Frames(3);
        CarveTooDeep(game, 2f);
        int beforeWin = -1;
        Gm.OnPreGameWon.AddListener(() => beforeWin = Score.CurrentScore);
        FakeEnd(game, win: true);
        // One life lost leaves 2, so the win adds 20. The plain win sound plays instead of the
        // perfect one.
        Assert.Equal(beforeWin + 10 * 2, Score.CurrentScore);
        Assert.True(game.Logged("Sound: GameWon ("));
        Assert.False(game.Logged("Sound: GameWonPerfect"));
        Assert.False(game.Logged("Exception:"));
    }
}
