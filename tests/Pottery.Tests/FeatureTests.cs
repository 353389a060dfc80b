// Tests of the features (sound, haptics, languages, no-ads, analytics, cohorts, obstacles, test
// panels, editor tools, the SDK as a library) through the scene as the start builds it, then of the
// rules they rest on: interstitial pacing, language files and fallbacks, cohort index, obstacle
// placement, purchase callbacks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Dalmevan.Sauce.Internal.Analytics.Trackers;
using MoreMountains.NiceVibrations;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test opens its own TestGame from the PlayerPrefs pairs it passes, such as NoTutorial,
/// Cohort and Level, and disposes it through using; Restart gives a second game that starts from
/// what the first one saved.
/// </summary>
public class FeatureTests
{
    const string NoAdsId = "com.example.pottery.noads";
    /// <summary>
    /// Covers static and non-public members, so Menu can reach private [ContextMenu] methods and
    /// SdkAsLibrary can read the SDK's private static field.
    /// </summary>
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
    static readonly (string, object) NoTutorial = ("PPKey_DidPlayTutorial", 1);
    /// <summary>
    /// Looked up by full name in the SDK's assembly; SdkAsLibrary reaches its static members only
    /// through reflection, and GetType gives null if the name does not match.
    /// </summary>
    static readonly Type DalmevanAds = typeof(DalmevanSauce).Assembly.GetType("Dalmevan.Sauce.Internal.Ads.DalmevanAds");

    static (string, object) Cohort(string name) => ("Dalmevan.Cohort", name);

    /// <summary>
    /// The index is zero-based while the tracker's Level_id is one more: Level(2) leads to "Start
    /// {Level_id=3}" in the analytics test.
    /// </summary>
    static (string, object) Level(int index) => ("PPKey_CurrentLevel", index);

    static Slider Slider(string name) => TestGame.Find(name).GetComponent<Slider>();

    static T On<T>(string name) where T : Component => TestGame.Find(name).GetComponent<T>();

    static ABTestingManager AB => TestGame.Get<ABTestingManager>();

    /// <summary>
    /// Reads the behaviour list of cohort 4, which the cohort-name test maps to "mixed", whatever
    /// cohort the game runs; First throws when that list holds no T.
    /// </summary>
    static T Behaviour<T>() where T : GameplaySetupableBehaviour => AB.SetupableDataPerCohortList[4].SetupableBehaviourList.OfType<T>().First();

    // Runs a [ContextMenu] item of a component on the named GameObject, or of the Resources asset at
    // that path, as the host's `menu` command does.
    static void Menu(string name, string item)
    {
        // A scene object comes first; only when no GameObject has that name is the name taken as a
        // Resources path. First throws when no method carries the menu item, and Invoke passes no
        // arguments, so only parameterless methods can run; a static one ignores the target.
        GameObject go = TestGame.Find(name);
        object[] targets = go != null ? go.GetComponents<Component>() : new object[] { Resources.Load(name) };
        var (target, method) = targets.SelectMany(t => t.GetType().GetMethods(Any).Select(m => (t, m)))
            .First(p => p.m.GetCustomAttribute<ContextMenu>()?.menuItem == item);
        method.Invoke(target, null);
    }

    // Ends the running level with the "Game Won" or "Game Over" context menu item.
    static void EndLevel(TestGame game, string item)
    {
        // Half a second lets the state machine leave gameplay before the state type is checked.
        Menu("GameplayManager", item);
        game.Wait(0.5f);
        Assert.IsType(item == "Game Won" ? typeof(GameStateLevelWon) : typeof(GameStateGameOver), TestGame.CurrentState);
    }

    // Presses a finger where it carves just inside the target line at `from` (fraction of the pot height) and moves it
    // up a little every frame, so that it keeps carving fresh clay; the finger stays down.
    static void Stroke(TestGame game, float from, int frames)
    {
        // The stroke height follows the pot's current scale; from 0.2 over 6 frames the finger
        // passes 0.20, 0.21 up to 0.25 of that height. Press happens only on the first frame and
        // no Release follows, so the caller must release.
        float top = GameScene.PotHeight * TestGame.Gameplay.CurrentActiveScale;
        for (int i = 0; i < frames; i++)
        {
            float y = top * (from + 0.01f * i);
            Vector2 point = TestGame.CarvePoint(0.96f, y);
            if (i == 0)
            {
                EngineHost.Press(point);
            }
            EngineHost.Move(point);
            game.Frames(1);
        }
    }

    // Asks the SDK for an interstitial (onComplete counted in `calls`); true when one was shown.
    static bool Interstitial(TestGame game, int[] calls, bool ignoreConditions = false)
    {
        // The log is cleared first so Logged sees only what this request printed, and one frame
        // passes for the display to be logged; the callback counter is the caller's.
        game.ClearLog();
        DalmevanSauce.ShowInterstitial(() => calls[0]++, ignoreConditions);
        game.Frames(1);
        return game.Logged("[AdNetwork] Interstitial shown");
    }

    /// <summary>
    /// Four decimals let two runs compare as strings; withRotation false drops the rotation for
    /// runs whose obstacles turn the other way.
    /// </summary>
    static string Layout(IEnumerable<GameObject> objects, bool withRotation = true) => string.Join(" | ", objects.Select(o =>
    {
        Vector3 p = o.transform.position;
        return $"{p.x:F4} {p.y:F4} {p.z:F4}" + (withRotation ? " " + o.transform.rotation : "");
    }));

    /// <summary>
    /// The absolute dot product treats q and -q as the same rotation, and Min keeps a dot that
    /// rounds above 1 from turning Acos into NaN. A dot of about 0.924 gives 2 * 22.5 = 45 degrees.
    /// </summary>
    static float DegreesBetween(Quaternion a, Quaternion b) => 2f * (float)Math.Acos(Math.Min(1f, Math.Abs(a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w))) * Mathf.Rad2Deg;

    // ---- A. The features ----

    [Fact]
    public void VolumeSavedOnLeavingMenu_SoundPerEvent_DeformationLoop()
    {
        using var game = new TestGame(null, NoTutorial, Cohort("spikes"), Level(2));
        AudioManager audio = AudioManager.Instance;
        AudioSource loop = audio.AudioSourceClayDeformationLoop;
        // At volume 0.2 the music plays at 0.6 * 0.2 = 0.12 and the deformation loop at 0.8 * 0.2
        // = 0.16, but the value reaches PlayerPrefs only once Play leaves the menu.
        Slider("VolumeSlider").value = 0.2f;
        Assert.Equal(0.6f * 0.2f, audio.AudioSourceMusic.volume, 4);
        Assert.Equal(0.8f * 0.2f, loop.volume, 4);
        Assert.False(PlayerPrefs.HasKey("PPKey_Volume"));

        game.Play();
        Assert.Equal(0.2f, PlayerPrefs.GetFloat("PPKey_Volume"));
        Assert.True(game.Logged("Sound: GameStart (volume 0.20)"));

        // First carve: the loop plays at the first pitch, then fades out and pauses on release.
        Stroke(game, 0.2f, 6);
        Assert.True(loop.isPlaying);
        Assert.Equal(1f, loop.pitch);
        EngineHost.Release();
        // Twenty frames give the loop time to fade to silence and pause.
        game.Frames(20);
        Assert.Equal(0f, loop.volume);
        Assert.False(loop.isPlaying);
        // The next carve unpauses it one pitch step up and fades it in.
        game.Wait(0.6f);
        Stroke(game, 0.5f, 6);
        Assert.True(loop.isPlaying);
        // The second carve plays at SemitonePitchChange raised to SemitoneOffsets[1]; its volume
        // is still partway through the fade-in, between silence and the full 0.16.
        Assert.Equal(Mathf.Pow(audio.SemitonePitchChange, audio.SemitoneOffsets[1]), loop.pitch, 4);
        Assert.InRange(loop.volume, 0.001f, 0.159f);
        // Twenty more frames of carving let the fade-in reach the full 0.8 * 0.2 = 0.16.
        Stroke(game, 0.56f, 20);
        Assert.Equal(0.16f, loop.volume, 4);
        EngineHost.Release();

        game.Carve();
        Assert.IsType<GameStateLevelWon>(TestGame.CurrentState);
        Assert.True(game.Count("Sound: DifferenceProgress") >= 1);
        // Either won sound is accepted, chosen by whether the last win counted as perfect.
        Assert.True(game.Logged(TestGame.Gameplay.IsLastWinPerfect() ? "Sound: GameWonPerfect" : "Sound: GameWon ("));
        game.Click("ContinueButton");
        game.Frames(4);
        game.ClearLog();
        // The debug lives item is expected to play the life-lost sound at the saved volume before
        // the level is ended as lost.
        Menu("GameplayManager", "Debug Set New Lives");
        Assert.True(game.Logged("Sound: LifeLost (volume 0.20)"));
        EndLevel(game, "Game Over");
        Assert.True(game.Logged("Sound: GameOver"));
        Assert.False(game.Logged("Exception"));

        // The restarted game reads the saved 0.2 back into the slider and the music volume.
        using var again = game.Restart();
        Assert.Equal(0.2f, Slider("VolumeSlider").value);
        Assert.Equal(0.6f * 0.2f, AudioManager.Instance.AudioSourceMusic.volume, 4);
    }

    [Fact]
    public void HapticPerEvent_CarvingVibrationUntilRelease()
    {
        using var game = new TestGame(null, NoTutorial, Cohort("spikes"), Level(1));
        game.Play();
        game.ClearLog();
        game.Carve(passes: 1);
        // One carving pass is expected to give at least three light impacts, and the following
        // idle second none at all.
        Assert.True(game.Count("Haptic: LightImpact") >= 3);
        game.ClearLog();
        game.Wait(1f);
        Assert.False(game.Logged("Haptic:"));

        Menu("GameplayManager", "Debug Set New Lives");
        Assert.True(game.Logged("Haptic: Warning"));
        game.ClearLog();
        EndLevel(game, "Game Won");
        // After a first win exactly one light impact is logged and no success haptic; the next
        // win, after Continue, does log the success haptic, and a loss logs the failure one.
        Assert.Equal(1, game.Count("Haptic: LightImpact"));
        Assert.False(game.Logged("Haptic: Success"));

        game.Click("ContinueButton");
        game.Frames(4);
        game.ClearLog();
        EndLevel(game, "Game Won");
        Assert.True(game.Logged("Haptic: Success"));

        game.Click("ContinueButton");
        game.Frames(4);
        game.ClearLog();
        EndLevel(game, "Game Over");
        Assert.True(game.Logged("Haptic: Failure"));
    }

    [Fact]
    public void LanguageChoiceSavedAndFollowedByTextsFontsAndSprites()
    {
        using var game = new TestGame(null, NoTutorial);
        TextMeshProUGUI title = On<TextMeshProUGUI>("Title");
        Image logo = On<Image>("Logo");
        // With no language saved, English is chosen and stored; the title font and logo sprite
        // follow the language.
        Assert.Equal("en", PlayerPrefs.GetString("language"));
        Assert.Equal("Tap to play", TestGame.Text("PlayButtonLabel"));
        Assert.Equal("LatinFont", title.font.name);
        Assert.Equal("Logo_en", logo.sprite.name);

        // Next steps from English to French, Previous steps back, and SetLanguage switches by id
        // without the buttons; each change updates texts, font and sprite and is saved.
        game.Click("LanguageNextButton");
        Assert.Equal("fr", PlayerPrefs.GetString("language"));
        Assert.Equal("Touchez pour jouer", TestGame.Text("PlayButtonLabel"));
        Assert.Equal("Français", TestGame.Text("LanguageLabel"));
        Assert.Equal("LatinFontAlt", title.font.name);
        Assert.Equal("Logo_fr", logo.sprite.name);
        game.Click("LanguagePrevButton");
        Assert.Equal("Tap to play", TestGame.Text("PlayButtonLabel"));
        Assert.Equal("LatinFont", title.font.name);
        LocalizationRuntimeManager.Instance.SetLanguage("fr");
        Assert.Equal("Touchez pour jouer", TestGame.Text("PlayButtonLabel"));

        game.Play();
        Assert.Equal("Niveau", TestGame.Text("LevelPrefixText"));
        Assert.Equal("Gardez le doigt sur l'argile", TestGame.Text("GameplayHint"));
        game.Click("PauseButton");
        TextMeshProUGUI keyHint = On<TextMeshProUGUI>("KeyHint");
        Assert.Equal("Reprendre ramène au pot", keyHint.text);
        Assert.Equal("LatinFontAlt", keyHint.font.name);
        // A raw key value replaces the localized hint with the given string and switches the label
        // to the input-key font.
        keyHint.GetComponent<LocalizationInputKeyUITextAssign>().SetRawValueExplicit("P");
        Assert.Equal("InputKeyFont", keyHint.font.name);
        Assert.Equal("P", keyHint.text);

        // After a restart the saved French is applied before any click.
        using var again = game.Restart();
        Assert.Equal("Touchez pour jouer", TestGame.Text("PlayButtonLabel"));
        Assert.Equal("LatinFontAlt", On<TextMeshProUGUI>("Title").font.name);
    }

    [Fact]
    public void NoAdsPurchaseUnpaid_Restore_PremiumRemovesAds()
    {
        using var game = new TestGame(null, NoTutorial, Cohort("spikes"));
        game.Wait(0.5f);
        ZalbeViaIAPPurchaseDelegate purchase = ZalbeViaIAPPurchaseDelegate.Instance;
        // The no-ads button must be locked before the store reports initialization: its log line
        // must exist and come earlier. InRange also fails if the store line is missing, since
        // IndexOf then gives -1.
        int locked = game.Log.IndexOf("SetNoAdsButtonInteractable False");
        Assert.InRange(locked, 0, game.Log.IndexOf("[DalmevanIAP] Store initialized"));
        Assert.True(purchase.OpenNoAdsScreenPurchaseButton.interactable);
        Assert.False(purchase.RestorePurchasesRootGameObject.activeSelf);

        game.Click("NoAdsButton");
        Assert.True(purchase.NoAdsScreenCanvas.enabled);
        // While a purchase is pending both dialog buttons are locked; with billing unavailable the
        // purchase ends unpaid and the buttons come back one frame later.
        game.Click("NoAdsBuyButton");
        Assert.False(purchase.BuyButton.interactable || purchase.CancelButton.interactable);
        Assert.True(game.Logged("Purchasing " + NoAdsId + ": billing unavailable, not paid"));
        game.Frames(1);
        Assert.True(purchase.BuyButton.interactable && purchase.CancelButton.interactable);
        Assert.False(DalmevanSauce.IsPremium());

        // Restoring locks its button and shows the blocking canvas until the next frame, when the
        // empty restore is reported.
        purchase.RestorePurchases();
        Assert.False(purchase.RestorePurchasesButton.interactable);
        Assert.True(purchase.DisableScreenCanvas.enabled);
        game.Frames(1);
        Assert.True(game.Logged("Restoring purchases: nothing to restore"));
        Assert.True(purchase.RestorePurchasesButton.interactable);
        Assert.False(purchase.DisableScreenCanvas.enabled);

        // Only test code completes the purchase.
        purchase.OnPurchaseComplete(NoAdsId);
        Assert.True(DalmevanSauce.IsPremium());
        Assert.False(purchase.NoAdsScreenCanvas.enabled);
        Assert.False(purchase.OpenNoAdsScreenPurchaseButton.interactable || purchase.BuyButton.interactable);
        Assert.True(game.Logged("[AdNetwork] Banner destroyed") && game.Logged("[AdNetwork] Interstitial destroyed"));
        // Waiting past 30 seconds takes the time rule out, so the refused interstitial is due to
        // premium alone.
        game.Wait(31f);
        Assert.False(Interstitial(game, new int[1]));
        Assert.True(game.Logged("User is premium, not displaying interstitial"));

        // Premium survives the restart: the no-ads button stays locked and no banner is shown.
        using var again = game.Restart();
        again.Wait(0.5f);
        Assert.False(ZalbeViaIAPPurchaseDelegate.Instance.OpenNoAdsScreenPurchaseButton.interactable);
        Assert.True(again.Logged("User is premium, not displaying banner"));
        Assert.False(again.Logged("Banner shown"));
    }

    [Fact]
    public void AnalyticsTrackersAndGameEventsToTheSdk()
    {
        using var game = new TestGame(null, NoTutorial, Cohort("spikes"), Level(2));
        Assert.True(game.Logged("Tracker event: app_open {"));
        // Thirty-one seconds pass the interstitial time rule, so the Continue after the win is
        // expected to show one.
        game.Wait(31f);
        game.ClearLog();
        game.Play();
        Assert.True(game.Logged("[DalmevanSauce] Game started"));
        Assert.True(game.Logged("Tracker event: Start {Level_id=3}"));
        EndLevel(game, "Game Won");
        Assert.True(game.Logged("Tracker event: Complete {Level_id=3}"));
        Assert.True(game.Logged("[DalmevanSauce] Game finished: won True"));

        game.ClearLog();
        game.Click("ContinueButton");
        game.Frames(4);
        Assert.True(game.Logged("[AdNetwork] Interstitial shown"));
        Assert.True(game.Logged("Tracker event: fs_shown {"));
        Assert.True(game.Logged("Tracker event: Start {Level_id=4}"));
        EndLevel(game, "Game Over");
        Assert.True(game.Logged("Tracker event: Fail {Level_id=4}"));
        Assert.True(game.Logged("[DalmevanSauce] Game finished: won False"));

        // Retry after a loss is expected to show a rewarded video and go straight back to
        // gameplay.
        game.ClearLog();
        game.Click("RetryButton");
        game.Frames(4);
        Assert.True(game.Logged("[AdNetwork] Rewarded video shown"));
        Assert.True(game.Logged("Tracker event: rv_shown {"));
        Assert.IsType<GameStateGameplay>(TestGame.CurrentState);
    }

    [Fact]
    public void CohortFromSdk_OverrideWins_ObstaclesAndCustomBehavioursPerCohort()
    {
        using var game = new TestGame(null, NoTutorial, Cohort("arcs"), Level(6));
        ZalbeViaCohortManager cohorts = ZalbeViaCohortManager.Instance;
        // "arcs" maps to cohort 2, which allows no carve time without losing a life.
        Assert.Equal(2, cohorts.CohortIndex);
        Assert.Equal(0f, TestGame.Gameplay.AllowedCarveTimeWithoutTakingLife);
        // The arcs cohort's ad conditions (60, 30, 5) reach the SDK: no interstitial at 31 s.
        int[] calls = new int[1];
        game.Wait(31f);
        Assert.False(Interstitial(game, calls));
        // The second request comes about 61 seconds after the start and is shown.
        game.Wait(30f);
        Assert.True(Interstitial(game, calls));

        game.Play();
        // Cohort 2 places two arcs and no spike spheres.
        Assert.Equal(2, Behaviour<ArcSetupableBehaviour>().ArcInstanceList.Count);
        Assert.Empty(TestGame.Gameplay.SpikeSphereController.SpikeSphereInstanceList);
        EndLevel(game, "Game Over");
        game.Click("GameOverMenuButton");

        // The inspector override, set before the cohort manager starts, wins over the SDK's cohort.
        cohorts.ShouldOverrideCohortIndex = true;
        cohorts.OverrideCohortIndexValue = 1;
        // Start is run again so that settings that depend on the cohort, such as the allowed carve
        // time, are set for cohort 1; FinalCohortIndex itself follows the override without it, as
        // the cohort-name test shows.
        typeof(ZalbeViaCohortManager).GetMethod("Start", Any).Invoke(cohorts, null);
        Assert.Equal(1, cohorts.FinalCohortIndex);
        Assert.Equal(1f, TestGame.Gameplay.AllowedCarveTimeWithoutTakingLife);
        game.ClearLog();
        game.Play();
        // Cohort 1's behaviour logs a dummy setup and places no arc.
        Assert.True(game.Logged("Dummy SetupForLevelIndex"));
        Assert.Empty(Behaviour<ArcSetupableBehaviour>().ArcInstanceList);
    }

    [Fact]
    public void ObstaclesPerLevel_TurnOrMove_ClearedAtLevelEnd_TapSideKept()
    {
        using var game = new TestGame(null, NoTutorial, Cohort("spikes"), Level(6));
        List<GameObject> spheres = TestGame.Gameplay.SpikeSphereController.SpikeSphereInstanceList;
        game.Play();
        Assert.Equal(2, spheres.Count);
        // Both spheres turn at -90 degrees a second about y, so in half a second the first is
        // expected to turn about 45 degrees, checked between 30 and 60.
        Assert.All(spheres, s => Assert.Equal(-90f, s.GetComponent<ObjectRotatorPhysics>().RotationSpeed.y));
        string layout = Layout(spheres), positions = Layout(spheres, false);
        GameObject first = spheres[0];
        Quaternion before = first.transform.rotation;
        game.Wait(0.5f);
        Assert.InRange(DegreesBetween(before, first.transform.rotation), 30f, 60f);

        EndLevel(game, "Game Over");
        game.Click("GameOverMenuButton");
        // One frame lets the destroyed spheres go; comparing with null uses Unity's object
        // equality, which is true for a destroyed object.
        game.Frames(1);
        Assert.Empty(spheres);
        Assert.True(first == null);
        game.Play();
        // Replaying the same level gives the same positions and rotations.
        Assert.Equal(layout, Layout(spheres));

        // A tap on the left half is remembered and turns the obstacles the other way next run.
        EngineHost.Press(new Vector2(50f, 100f));
        // x = 50 lies on the left half of the screen, which the tracker records as -1.
        game.Frames(2);
        EngineHost.Release();
        game.Frames(1);
        Assert.Equal(-1, TapPositionTracker.Instance.CurrentTapHalfDifference);
        first = spheres[0];
        EndLevel(game, "Game Won");
        game.Frames(1);
        Assert.Empty(spheres);
        Assert.True(first == null);

        using var again = game.Restart();
        Assert.Equal(-1, TapPositionTracker.Instance.CurrentTapHalfDifference);
        spheres = TestGame.Gameplay.SpikeSphereController.SpikeSphereInstanceList;
        again.Play();
        // Positions are compared without rotation because the remembered left tap reverses the
        // turn to +90 degrees a second.
        Assert.Equal(positions, Layout(spheres, false));
        Assert.All(spheres, s => Assert.Equal(90f, s.GetComponent<ObjectRotatorPhysics>().RotationSpeed.y));

        // Other cohorts through the inspector override: a moving ring, then turning arcs.
        EndLevel(again, "Game Over");
        again.Click("GameOverMenuButton");
        ZalbeViaCohortManager.Instance.ShouldOverrideCohortIndex = true;
        ZalbeViaCohortManager.Instance.OverrideCohortIndexValue = 3;
        again.Play();
        // Cohort 3 places a single ring that moves vertically over time.
        GameObject ring = Assert.Single(Behaviour<RingSetupableBehaviour>().RingInstanceList);
        float y = ring.transform.position.y;
        again.Wait(0.5f);
        Assert.NotEqual(y, ring.transform.position.y);
        EndLevel(again, "Game Over");
        again.Click("GameOverMenuButton");
        ZalbeViaCohortManager.Instance.OverrideCohortIndexValue = 2;
        again.Play();
        List<GameObject> arcs = Behaviour<ArcSetupableBehaviour>().ArcInstanceList;
        Assert.Equal(2, arcs.Count);
        // Cohort 2's two arcs turn at 60 degrees a second about y.
        Assert.All(arcs, a => Assert.Equal(60f, a.GetComponent<ObjectRotatorPhysics>().RotationSpeed.y));
    }

    [Fact]
    public void TestPanels()
    {
        using var game = new TestGame(null, NoTutorial, Cohort("spikes"));
        // The haptic panel's mode slider takes the enum's integer value; its labels show the mode
        // name and the delay with two decimals.
        Slider("HapticModeSlider").value = (int)HapticTypes.Warning;
        Slider("HapticDelaySlider").value = 0.5f;
        Assert.Equal("Warning", TestGame.Text("HapticModeText"));
        Assert.Equal("0.50", TestGame.Text("HapticDelayText"));
        game.Play();
        game.ClearLog();
        game.Carve(passes: 1);
        // With the panel set, carving is expected to give between one and five warning haptics
        // instead of light impacts.
        Assert.InRange(game.Count("Haptic: Warning"), 1, 5);
        Assert.False(game.Logged("Haptic: LightImpact"));

        TextMeshProUGUI font = On<TextMeshProUGUI>("TestFont");
        // DefaultFont is appended to the font list, and the test expects Right, Left, Left to go
        // from LatinFont to LatinFontAlt, back to LatinFont, then on to the appended DefaultFont.
        On<TestChangeTMProUIFont>("TestFont").FontAssetList.Add(LocalizationDataManager.Instance.DefaultFontAsset.FontAsset);
        Assert.Equal("LatinFont", font.font.name);
        foreach (var (key, expected) in new[] { (KeyCode.RightArrow, "LatinFontAlt"), (KeyCode.LeftArrow, "LatinFont"), (KeyCode.LeftArrow, "DefaultFont") })
        {
            EngineHost.PressKey(key);
            game.Frames(1);
            Assert.Equal(expected, font.font.name);
        }

        game.ClearLog();
        Slider("FacebookLevelSlider").value = 7f;
        Assert.Equal("7", TestGame.Text("FacebookLevelText"));
        game.Click("FacebookAchievedLevelButton");
        game.Click("FacebookTutorialButton");
        Slider("GALevelSlider").value = 4f;
        game.Click("GALevelFailButton");
        // Without the EXO_FB and EXO_GA symbols the panel buttons only log errors; no tracker
        // event is sent and nothing throws.
        Assert.True(game.Logged("Error: EXO_FB not added to debug symbols") && game.Logged("Error: EXO_GA not added to debug symbols"));
        Assert.False(game.Logged("Tracker event") || game.Logged("Exception"));

        // An invalid entry is put back when another element is selected; a valid one stays.
        ColorInputField color = On<ColorInputField>("ColorInputField");
        IntInputField number = On<IntInputField>("IntInputField");
        // A valid hex code colours the preview and marks the field background as ok; an invalid
        // one marks it not ok, and selecting another element puts the last valid text back.
        EventSystem.current.SetSelectedGameObject(color.gameObject);
        color.InputField.text = "FF0000";
        Assert.Equal(Color.red, color.ImageToColor.color);
        Assert.Equal(color.OkColor, color.InputFieldBGImage.color);
        color.InputField.text = "XYZ";
        Assert.Equal(color.NotOkColor, color.InputFieldBGImage.color);
        EventSystem.current.SetSelectedGameObject(number.gameObject);
        Assert.Equal("FF0000", color.InputField.text);
        Assert.Equal(color.OkColor, color.InputFieldBGImage.color);

        number.InputField.text = "42";
        Assert.Equal("42", TestGame.Text("IntPreview"));
        EventSystem.current.SetSelectedGameObject(color.gameObject);
        EventSystem.current.SetSelectedGameObject(number.gameObject);
        // "0" is marked invalid by the integer field; selecting elsewhere restores the last valid
        // 42 and leaves the colour field untouched.
        number.InputField.text = "0";
        Assert.Equal(number.NotOkColor, number.InputFieldBGImage.color);
        EventSystem.current.SetSelectedGameObject(TestGame.Find("FloatPropertyResetButton"));
        Assert.Equal("42", number.InputField.text);
        Assert.Equal(number.OkColor, number.InputFieldBGImage.color);
        Assert.Equal("FF0000", color.InputField.text);

        FloatSliderProperty property = On<FloatSliderProperty>("FloatProperty");
        // Apply(2, 5) shows 5 and makes 2 the value Reset goes back to; a slider value of 7.6
        // shows as 8.
        property.Apply(2f, 5f);
        Assert.Equal("5", TestGame.Text("FloatPropertyValue"));
        Slider("FloatPropertySlider").value = 7.6f;
        Assert.Equal("8", TestGame.Text("FloatPropertyValue"));
        game.Click("FloatPropertyResetButton");
        Assert.Equal(2f, Slider("FloatPropertySlider").value);
        Assert.Equal("2", TestGame.Text("FloatPropertyValue"));
    }

    [Fact]
    public void EditorContextMenuItems()
    {
        using var game = new TestGame(null, NoTutorial, Cohort("spikes"), Level(3), ("Dalmevan.GDPRConsent.Ads", 1));
        GameplayManager gameplay = TestGame.Gameplay;
        // The random scale must be one of AcceptableScaleList and is applied to the y scale of the
        // first scaled transform.
        Menu("GameplayManager", "Test Set Random Scale");
        Assert.Contains(gameplay.CurrentActiveScale, gameplay.AcceptableScaleList);
        Assert.Equal(gameplay.CurrentActiveScale, gameplay.TransformsToScaleList[0].localScale.y);

        // Generating fills the asset with PresampledCurveCount curves; starting level 3 then uses
        // the curve at index 3.
        Menu("PotteryModel", "Generate Presampled Curves");
        PotteryModelData model = Resources.Load<PotteryModelData>("PotteryModel");
        Assert.Equal(model.PresampledCurveCount, model.PresampledCurvesList.Count);
        game.Play();
        Assert.Same(model.PresampledCurvesList[3], model.Curve);

        Assert.True(PlayerPrefs.HasKey("PPKey_LevelCurve"));
        // Playing saved the level curve; clearing removes both curve keys.
        Menu("GameplayManager", "Clear Curve Player Prefs");
        Assert.False(PlayerPrefs.HasKey("PPKey_LevelCurve") || PlayerPrefs.HasKey("PPKey_LevelIndexForCurve"));
        Menu("GameplayManager", "Debug Set New Lives");
        Assert.Equal(2, gameplay.CurrentLives);
        Material cylinder = ColorRuntimeManager.Instance.BlinkingTargetCylinderMaterial;
        game.Wait(0.5f);
        // Blinking changes the cylinder colour within two frames and is back at the default half a
        // second later.
        Menu("ColorRuntimeManager", "Start Blinking");
        game.Frames(2);
        Assert.NotEqual(ColorRuntimeManager.Instance.BlinkingDefaultColor, cylinder.color);
        game.Wait(0.5f);
        Assert.Equal(ColorRuntimeManager.Instance.BlinkingDefaultColor, cylinder.color);

        SpikeSphereController spikes = gameplay.SpikeSphereController;
        // Resetting an emptied set list refills it with 24 entries.
        spikes.SetList.Clear();
        Menu("SpikeSphereController", "Reset Set List");
        Assert.Equal(24, spikes.SetList.Count);
        game.ClearLog();
        Menu("SpikeSphereController", "TestDataPerIndex");
        Assert.True(game.Logged("level 6 -> data index 2") && game.Logged("level 199 -> data index"));
        Menu("ABTestingManager", "Reset Set List");
        Assert.Equal(24, AB.SetList.Count);

        EndLevel(game, "Game Won");
        game.Click("ContinueButton");
        game.Frames(4);
        EndLevel(game, "Game Over");
        // After a win moved the level on, Reset Level sets both the index and its saved key back
        // to 0.
        Menu("GameplayManager", "Reset Level");
        Assert.Equal(0, gameplay.CurrentLevelIndex);
        Assert.Equal(0, PlayerPrefs.GetInt("PPKey_CurrentLevel"));

        game.ClearLog();
        Menu("AdsManager", "Test Show Interstitial");
        Assert.True(game.Logged("[AdNetwork] Interstitial shown"));
        Menu("GDPR", "Reset GDPR Consent");
        Assert.Equal(0, PlayerPrefs.GetInt("Dalmevan.GDPRConsent.Ads"));
        // Each item must log its line within one frame; the item name goes as the assert message
        // so a failure names it. The banner item expects "already showing" because a banner is
        // already up.
        foreach (var (name, item, expected) in new[]
        {
            ("ABTestingManager", "Test Set Indexing", "[99] => "),
            ("AdsManager", "Show Banner", "Banner is already showing"),
            ("AdsManager", "Show Reward Video", "[AdNetwork] Rewarded video shown"),
            ("AdsManager", "Test Show Rate Box", "RateBox: "),
            ("GDPR", "Show GDPR Banner", "Showing GDPR consent banner"),
            ("GDPR", "Show GDPR", "Showing GDPR settings"),
            ("CohortManager", "ShowDalmevanCohortDebugMenu", "Cohort debug menu: player cohort \"spikes\""),
            ("CrossPromo", "Show Cross Promo", "No cross-promo campaign to show"),
            ("CrossPromo", "Hide Cross Promo", "Hiding cross-promo"),
        })
        {
            game.ClearLog();
            Menu(name, item);
            game.Frames(1);
            Assert.True(game.Logged(expected), item);
        }

        // The texture is written to the working directory; finally deletes it whether or not the
        // asserts pass.
        string png = Path.GetFullPath("GradientTexture.png");
        try
        {
            Menu("CustomGradientData", "Save Gradients As Texture");
            byte[] bytes = File.ReadAllBytes(png);
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, bytes.Take(8));
            // By the PNG layout, 16 bytes in, past the eight-byte signature and the IHDR chunk's
            // length and type, come the big-endian width and height.
            Assert.Equal(new byte[] { 0, 0, 0, 64, 0, 0, 0, 28 }, bytes.Skip(16).Take(8)); // IHDR: 64 x (3 * (8 + 2) - 2)
        }
        finally
        {
            File.Delete(png);
        }
        Assert.False(game.Logged("Exception"));
    }

    [Fact]
    public void EditorToolCalls()
    {
        using var game = new TestGame(null, NoTutorial, Cohort("spikes"));
        CustomGradientData data = Resources.Load<CustomGradientData>("CustomGradientData");
        List<Gradient> gradients = data.Gradients;
        data.SortGradientsByLowestHue(); // green>yellow goes down in hue, red>blue and blue>magenta up
        Assert.Equal(Color.green, gradients[0].Evaluate(0f));
        Assert.Equal(Color.red, gradients[1].Evaluate(0f));
        // Reversing towards lower hue turns the first gradient round, so it now starts at yellow.
        data.ReverseGradientsToLowerHue();
        Assert.Equal(new Color(1f, 1f, 0f), gradients[0].Evaluate(0f));
        data.ReverseGradientsToHigherHue(); // red>blue starts at hue 0 and goes up: reversed too
        Assert.Equal(Color.magenta, gradients[2].Evaluate(0f));
        Assert.Equal(new Color(0f, 0f, 1f), gradients[1].Evaluate(0f));
        // Gradients of equal lowest hue compare equal, so a long list sorts without an error.
        var sorted = ScriptableObject.CreateInstance<CustomGradientData>();
        // Indices divisible by 3 (0, 3 up to 18) take the first gradient and the 13 others the
        // second, giving many ties; List.Sort can throw when a comparer is inconsistent on ties.
        // Sorting by highest hue puts a first-gradient copy at the start and a second-gradient
        // copy at the end.
        sorted.Gradients = Enumerable.Range(0, 20).Select(i => gradients[i % 3 == 0 ? 0 : 1]).ToList();
        sorted.SortGradientsByHighestHue();
        Assert.Equal(CustomGradientUtilities.LowestGradientHue(gradients[0]), CustomGradientUtilities.LowestGradientHue(sorted.Gradients[0]));
        Assert.Equal(CustomGradientUtilities.LowestGradientHue(gradients[1]), CustomGradientUtilities.LowestGradientHue(sorted.Gradients[19]));

        // The preview makes one line per gradient, a two-key one running from y -0.5 to 0.5, and
        // sets the main camera to a black background with orthographic size 1.5; after
        // ClearPreview one frame removes the object.
        CustomGradientLRDisplay.Instance.PreviewGradientsInScene(gradients);
        Transform preview = TestGame.Find("CustomGradientLRDisplay").transform;
        Assert.Equal(3, preview.childCount);
        Assert.Equal(gradients[2].Evaluate(0f), preview.GetChild(2).GetComponent<LineRenderer>().colorGradient.Evaluate(0f));
        LineRenderer twoKeys = preview.GetChild(0).GetComponent<LineRenderer>();
        Assert.Equal(new[] { new Vector3(0f, -0.5f, 0f), new Vector3(0f, 0.5f, 0f) }, new[] { twoKeys.GetPosition(0), twoKeys.GetPosition(1) });
        Assert.Equal(Color.black, Camera.main.backgroundColor);
        Assert.Equal(1.5f, Camera.main.orthographicSize);
        CustomGradientLRDisplay.Instance.ClearPreview();
        game.Frames(1);
        Assert.Null(TestGame.Find("CustomGradientLRDisplay"));

        ColorRuntimeManager colors = ColorRuntimeManager.Instance;
        ColorDataSO asset = ScriptableObject.CreateInstance<ColorDataSO>();
        colors.PickUIImage.color = Color.cyan;
        // Caching from the scene reads the pick colour from the UI image and the other colours
        // from the scene's material and line renderer; caching from the current colour data copies
        // gradients rather than sharing them, and pushing the asset back sets the UI image.
        asset.CacheColorsFromScene();
        Assert.Equal(Color.cyan, asset.ColorData.PickColor);
        Assert.Equal(colors.FrontPotReferenceMaterial.color, asset.ColorData.FrontPotColor);
        Assert.Equal(colors.BackgroundLineRenderer.colorGradient.Evaluate(0.3f), asset.ColorData.BackgroundGradient.Evaluate(0.3f));
        asset.CacheColorsFromCurrentColorData();
        Assert.NotSame(colors.CurrentColorData.BackgroundGradient, asset.ColorData.BackgroundGradient);
        Assert.Equal(colors.CurrentColorData.PotteryGradient.Evaluate(0.3f), asset.ColorData.PotteryGradient.Evaluate(0.3f));
        asset.ColorData.PickColor = Color.magenta;
        asset.SetColorsToColorManagerCurrentColorData();
        Assert.Equal(Color.magenta, colors.PickUIImage.color);

        PotteryModelDisplay display = TestGame.Get<PotteryModelDisplay>();
        LineRenderer outline = display.GetComponent<LineRenderer>();
        // The outline holds each ring twice: the right side at x = |z| going up, then the left
        // side at x = -|z| coming down. With 3 rings, positions 0 to 2 are the right side and
        // position 5 mirrors ring 0.
        Vector3[] rings = display.ModelData.GetRingVertices().OrderBy(v => v.y).ToArray();
        Assert.Equal(2 * rings.Length, outline.positionCount);
        for (int i = 0; i < rings.Length; i++)
        {
            Assert.Equal(new Vector3(Mathf.Abs(rings[i].z), rings[i].y, 0f), outline.GetPosition(i));
            Assert.Equal(new Vector3(-Mathf.Abs(rings[i].z), rings[i].y, 0f), outline.GetPosition(2 * rings.Length - 1 - i));
        }

        // The wall: a polygon around the target outline and the screen's sides, triangulated.
        game.Play();
        Mesh wall = TestGame.Gameplay.CurrentMeshWall.Filter.mesh;
        Vector3[] target = LevelDataManager.Instance.GetLevelDataForIndex(0).TargetModelData.GetRingVertices();
        Assert.Equal("RuntimeGeneratedWallFromCurve", wall.name);
        // The wall has two vertices per target ring plus 4, and V vertices triangulate into V - 2
        // triangles: 10 rings give 24 vertices and 66 triangle indices. Its first vertices are the
        // rings with x = -z, compared in sorted order.
        Assert.Equal(2 * target.Length + 4, wall.vertices.Length);
        Assert.Equal(3 * (wall.vertices.Length - 2), wall.triangles.Length);
        Assert.Equal(target.Select(v => (v.y, -v.z)).OrderBy(p => p), wall.vertices.Take(target.Length).Select(v => (v.y, v.x)).OrderBy(p => p));
        // Made again from an outline with fewer rings, it holds only those.
        Vector3[] fewer = target.Where((v, i) => i % 2 == 0).ToArray();
        // Rebuilding from every other ring replaces the mesh, so no vertex of the longer outline
        // stays.
        TestGame.Gameplay.CurrentMeshWall.CreateMesh(fewer);
        wall = TestGame.Gameplay.CurrentMeshWall.Filter.mesh;
        Assert.Equal(2 * fewer.Length + 4, wall.vertices.Length);
        Assert.Equal(3 * (wall.vertices.Length - 2), wall.triangles.Length);
    }

    [Fact]
    public void SdkAsLibrary()
    {
        using var game = new TestGame(null, NoTutorial, Cohort("spikes"));
        game.Frames(10);
        string log = game.Log;
        // Within ten frames the start-up order must hold: the banner waits for the ad network to
        // initialize, then shows.
        Assert.True(log.IndexOf("Banner will show after MoPub init") < log.IndexOf("[AdNetwork] SDK initialized"));
        Assert.True(log.IndexOf("[AdNetwork] SDK initialized") < log.IndexOf("[AdNetwork] Banner shown: example-banner-ad-unit"));
        Assert.True((bool)DalmevanAds.GetMethod("IsBannerShowing").Invoke(null, null));

        // The mediation is drawn once and kept in PlayerPrefs.
        FieldInfo mediation = DalmevanAds.GetField("_currentMediationType", Any);
        MethodInfo getMediation = DalmevanAds.GetMethod("GetCurrentMediation");
        // Putting the static field back to the enum's zero value makes GetCurrentMediation decide
        // again; with no saved key it draws a value, logs the first launch and saves it, and with
        // the key set to 1 it returns 1 without that log.
        mediation.SetValue(null, Enum.ToObject(mediation.FieldType, 0));
        int drawn = (int)getMediation.Invoke(null, null);
        Assert.True(game.Logged("First time app launch"));
        Assert.Equal(drawn, PlayerPrefs.GetInt("DalmevanAds_MediationType", -1));
        game.ClearLog();
        PlayerPrefs.SetInt("DalmevanAds_MediationType", 1);
        mediation.SetValue(null, Enum.ToObject(mediation.FieldType, 0));
        Assert.Equal(1, (int)getMediation.Invoke(null, null));
        Assert.False(game.Logged("First time app launch"));

        int[] calls = new int[1];
        // Right after start the display conditions are not met; 30 seconds later one is shown.
        // calls reaches 2 after a frame, so onComplete runs for the refused request as well as the
        // shown one.
        Assert.False(Interstitial(game, calls));
        Assert.True(game.Logged("Interstitial ad display conditions not met."));
        game.Wait(30f);
        Assert.True(Interstitial(game, calls));
        Assert.True(game.Logged("Tracker event: fs_shown {"));
        game.Frames(1);
        Assert.Equal(2, calls[0]);

        bool? watched = null;
        // The rewarded video reports true to its callback one frame after it is shown.
        Assert.True(DalmevanSauce.IsRewardedVideoAvailable());
        DalmevanSauce.ShowRewardedVideo(result => watched = result);
        Assert.True(game.Logged("Tracker event: rv_shown {"));
        game.Frames(1);
        Assert.True(watched);

        // The session id is cut from the log taken at start, between "session_id=" and the next
        // comma, and later events must carry the same id. Without consent the idfa field says no
        // consent; after SetConsent(true) it carries the stored value.
        string session = log.Split("session_id=")[1].Split(',')[0];
        Assert.Contains("session_id=" + session + ", platform=android, idfa=no_consent_given", game.Log);
        DalmevanTrackers.SetConsent(true);
        DalmevanTrackers.TrackRvShown();
        Assert.True(game.Logged("idfa=" + PlayerPrefs.GetString("Dalmevan.IDFA") + ","));
        // The cross-promo event carries the game's own bundle id and only the file name of the
        // video path.
        DalmevanTrackers.TrackCrossPromoEvent("promo_click", "com.example.other", "videos/clip.mp4");
        Assert.True(game.Logged("Cross-promo tracker event: promo_click {bundle_id_source_game=com.example.pottery, bundle_id_promoted_game=com.example.other, video_name=clip.mp4, platform=android, session_id=" + session));
    }

    // ---- B. The rules the features rest on ----

    [Fact]
    public void InterstitialDisplayConditions_PacedByTimeAndGames_RewardedVideoRestartsTheWait()
    {
        using var game = new TestGame(null, NoTutorial, Cohort("spikes"));
        int[] calls = new int[1];
        int asked = 0;
        // Counts every request, shown or not, to compare with the callback counter at the end.
        bool Show(bool ignore = false)
        {
            asked++;
            return Interstitial(game, calls, ignore);
        }

        // Refused at 0 and 28 seconds, shown at 30, refused right after since the wait restarts
        // with each display.
        Assert.False(Show());
        game.Wait(28f);
        Assert.False(Show());
        game.Wait(2f);
        Assert.True(Show());
        Assert.False(Show()); // the wait starts again after each display
        // Finished games also count: after the display two finished games are not enough, and the
        // third allows one at once, wins and losses alike.
        DalmevanSauce.OnGameFinished(true, 0f);
        DalmevanSauce.OnGameFinished(false, 0f);
        Assert.False(Show());
        DalmevanSauce.OnGameFinished(true, 0f);
        Assert.True(Show()); // 3 games
        Assert.False(Show());
        // Then time alone again: refused 28 seconds after the last display, shown at 31.
        game.Wait(28f);
        Assert.False(Show());
        game.Wait(3f);
        Assert.True(Show()); // 30 seconds

        // A rewarded video 20 seconds after the display restarts the wait: 15 seconds later, 35
        // after the interstitial, the request is refused, and 31 seconds after the video it is
        // shown. ignoreConditions shows one at once.
        game.Wait(20f);
        DalmevanSauce.ShowRewardedVideo(null);
        game.Frames(1);
        game.Wait(15f);
        Assert.False(Show());
        game.Wait(16f);
        Assert.True(Show());
        Assert.True(Show(ignore: true));
        game.Frames(1);
        // Every request's onComplete has run by the last frame, exactly one per request.
        Assert.Equal(asked, calls[0]);
    }

    [Fact]
    public void LanguageFiles_Parsing_AndFontAndSpriteFallbacks()
    {
        using var game = new TestGame(null, NoTutorial, ("language", "de"));
        // An unknown saved id "de" is logged and falls back to language 0, English, whose tutorial
        // text holds a real line break.
        Assert.True(game.Logged("unknown language id \"de\""));
        Assert.Equal(0, LocalizationRuntimeManager.Instance.CurrentLanugageIndex);
        Assert.Equal("Hold your finger" + Environment.NewLine + "on the side of the clay",
            LocalizationRuntimeManager.Instance.GetCurrentLanguageValueForKey("UI_tutorial_step1"));

        // A unique folder under the output's Resources directory keeps runs apart; the finally
        // block removes it.
        string folder = "LanguageTest" + Guid.NewGuid().ToString("N");
        string path = Path.Combine(AppContext.BaseDirectory, "Resources", folder);
        Directory.CreateDirectory(path);
        LocalizationDataManager manager = ScriptableObject.CreateInstance<LocalizationDataManager>();
        manager.LanguageDataList.Add(new LocalizationDataManager.LanguageData { LanguageID = "xx", RootFolderLocation = folder });
        manager.ReloadData();
        try
        {
            // The comment, even with a delimiter, and the empty line are skipped without error;
            // keys and values are trimmed, so "first ;;  One " gives first = One; _newline_
            // becomes a line break; the second first and B's two are duplicates; "no delimiter
            // here" is reported as not a comment; three parts report a wrong amount of delimiters.
            // B's CRLF endings split like LF.
            File.WriteAllText(Path.Combine(path, "A.txt"), string.Join("\n",
                "# comment ;; with a delimiter", "", "first ;;  One ", "two;;Line1_newline_Line2", "first ;; again",
                "no delimiter here", "a ;; b ;; c"));
            File.WriteAllText(Path.Combine(path, "B.txt"), "third ;; 3\r\ntwo ;; other file");
            game.ClearLog();
            Dictionary<string, string> texts = manager.LoadLanguage(0);
            Assert.Equal(new[] { "first", "third", "two" }, texts.Keys.OrderBy(k => k));
            Assert.Equal("One", texts["first"]);
            Assert.Equal("Line1" + Environment.NewLine + "Line2", texts["two"]);
            Assert.Equal(2, game.Count("Error: Warning line in file")); // duplicates keep the first value
            Assert.Equal(1, game.Count("not a comment"));
            Assert.Equal(1, game.Count("wrong amount of delimited"));
            Assert.False(game.Logged("line 1 "));
        }
        finally
        {
            Directory.Delete(path, true);
        }

        LocalizationDataManager shipped = LocalizationDataManager.Instance;
        // GetFontAsset(language, font): -1 takes the language's own font (French: LatinFontAlt),
        // an invalid font index 3 logs and gives DefaultFont, and an out-of-range language 7 gives
        // LatinFont, the English title's font.
        Assert.Equal("LatinFontAlt", shipped.GetFontAsset(1, -1).FontAsset.name);
        Assert.Equal("DefaultFont", shipped.GetFontAsset(1, 3).FontAsset.name);
        Assert.True(game.Logged("Invalid font index 3"));
        Assert.Equal("LatinFont", shipped.GetFontAsset(7, 0).FontAsset.name);
        // A manager with no font data of its own answers with its DefaultFontAsset.
        Assert.Same(manager.DefaultFontAsset, manager.GetFontAsset(0, -1));
        // An unknown sprite key gives the default localization sprite, and an unknown language id
        // gives the English logo.
        Assert.Same(shipped.DefaultLocalizationSprite, shipped.GetSpriteForIndex("UI_unknown", 1));
        Assert.Equal("Logo_fr", shipped.GetSpriteForIndex("UI_logo", 1).name);
        Assert.Equal("Logo_en", shipped.LanguageSpriteData[0].GetSprite("de").name);
    }

    [Fact]
    public void CohortNameToIndex_EmptyAndUnknownGiveZero_OverrideWins()
    {
        // using var inside the loop disposes each game at the end of its pass, also on continue,
        // so each pass starts fresh. Empty and unknown names map to 0, only the unknown one logs,
        // and of these cohorts only mixed (4) allows one second of carving without losing a life.
        foreach (var (name, index) in new[] { ("", 0), ("unknown", 0), ("rings", 3), ("mixed", 4) })
        {
            using var game = new TestGame(null, NoTutorial, Cohort(name));
            ZalbeViaCohortManager cohorts = ZalbeViaCohortManager.Instance;
            Assert.Equal(index, cohorts.CohortIndex);
            Assert.Equal(name == "unknown", game.Logged("Invalid Cohort Name \"unknown\""));
            Assert.Equal(index == 4 ? 1f : 0f, TestGame.Gameplay.AllowedCarveTimeWithoutTakingLife);
            if (name != "mixed")
            {
                continue;
            }
            cohorts.ShouldOverrideCohortIndex = true;
            cohorts.OverrideCohortIndexValue = 3;
            // FinalCohortIndex follows the override at once, and the next Play sets up the ring
            // behaviour of cohort 3.
            Assert.Equal(3, cohorts.FinalCohortIndex);
            game.ClearLog();
            game.Play();
            Assert.True(game.Logged("Ring SetupForLevelIndex"));
            EndLevel(game, "Game Over");
            game.Click("GameOverMenuButton");
            // An override past the cohort list, 9, is logged and sets up nothing, without
            // throwing.
            cohorts.OverrideCohortIndexValue = 9;
            game.ClearLog();
            game.Play();
            Assert.True(game.Logged("Invalid data index 9"));
            Assert.False(game.Logged("Ring SetupForLevelIndex") || game.Logged("Exception"));
        }
    }

    [Fact]
    public void ObstaclePlacement_DeterministicPerLevel_SkipEmptyWithSeveralBehaviours_CustomListThenSets()
    {
        using var game = new TestGame(null, NoTutorial, Cohort("mixed"), Level(8));
        game.Play();
        GameplayManager gameplay = TestGame.Gameplay;
        var behaviours = AB.SetupableDataPerCohortList[4].SetupableBehaviourList;
        SpikeSphereController spikes = Behaviour<SpikeSphereController>();
        ArcSetupableBehaviour arcs = Behaviour<ArcSetupableBehaviour>();
        RingSetupableBehaviour rings = Behaviour<RingSetupableBehaviour>();

        // A cohort with several behaviours uses each once per block of levels, always the same one
        // for a level, and skips their empty modes.
        var picks = new List<int>();
        // Levels 8 to 11 form one block of four in the four-behaviour cohort, so their picks are 0
        // to 3 in some order; the fifth setup replays level 9 and must repeat its pick. Each setup
        // clears first and gets a frame for the old objects to go.
        for (int level = 8; level < 13; level++)
        {
            gameplay.OnObstacleClear.Invoke();
            gameplay.OnObstacleSetup.Invoke(level == 12 ? 9 : level);
            picks.Add(AB.LastSetupableIndexSetup);
            game.Frames(1);
        }
        gameplay.OnObstacleClear.Invoke();
        Assert.Equal(new[] { 0, 1, 2, 3 }, picks.Take(4).OrderBy(i => i));
        Assert.Equal(picks[1], picks[4]);
        Assert.True(spikes.OverrideSkipEmptyData && arcs.OverrideSkipEmptyData && rings.OverrideSkipEmptyData);
        // With skipping on, none of levels 7 to 206 gets a spike mode with no spheres.
        Assert.All(Enumerable.Range(7, 200), l => Assert.NotEqual(0, spikes.GetModeForLevelIndex(l).SphereCount));
        foreach (int level in new[] { 4, 8, 9 })
        {
            rings.SetupForLevelIndex(level);
            Assert.NotEmpty(rings.RingInstanceList);
            game.Frames(1);
            rings.Clear();
        }
        arcs.SetupForLevelIndex(0); // the custom list comes first: no arc on level 0
        Assert.Empty(arcs.ArcInstanceList);

        // A cohort with one behaviour keeps the empty modes.
        ZalbeViaCohortManager.Instance.ShouldOverrideCohortIndex = true;
        ZalbeViaCohortManager.Instance.OverrideCohortIndexValue = 0;
        // Setting up a level in cohort 0, which has one behaviour, turns skipping off again; the
        // first seven levels then take modes 0, 0, 0, 0, 0, 1, 2 and some later level gets an
        // empty mode.
        gameplay.OnObstacleSetup.Invoke(20);
        game.Frames(1);
        gameplay.OnObstacleClear.Invoke();
        Assert.False(spikes.OverrideSkipEmptyData);
        Assert.Equal(new[] { 0, 0, 0, 0, 0, 1, 2 }, Enumerable.Range(0, 7).Select(l => spikes.SpikeSphereDataList.IndexOf(spikes.GetModeForLevelIndex(l))));
        Assert.Contains(Enumerable.Range(7, 200), l => spikes.GetModeForLevelIndex(l).SphereCount == 0);

        // Cohorts with two, three or five behaviours use each once per block of levels; a cohort
        // with none sets up and clears nothing.
        var extra = new SetupableDataPerCohort();
        AB.SetupableDataPerCohortList.Add(extra);
        ZalbeViaCohortManager.Instance.OverrideCohortIndexValue = 5;
        foreach (int count in new[] { 2, 3, 5 })
        {
            extra.SetupableBehaviourList = behaviours.Concat(behaviours).Take(count).ToList();
            for (int block = 4; block < 8; block++)
            {
                var blockPicks = new List<int>();
                for (int level = block * count; level < (block + 1) * count; level++)
                {
                    gameplay.OnObstacleSetup.Invoke(level);
                    blockPicks.Add(AB.LastSetupableIndexSetup);
                    game.Frames(1);
                    gameplay.OnObstacleClear.Invoke();
                }
                Assert.Equal(Enumerable.Range(0, count), blockPicks.OrderBy(i => i));
            }
        }
        extra.SetupableBehaviourList.Clear();
        game.ClearLog();
        // With an empty list, setup and clear each log once that the behaviour is null.
        gameplay.OnObstacleSetup.Invoke(20);
        gameplay.OnObstacleClear.Invoke();
        Assert.Equal(2, game.Count("Behaviour is null"));

        // Same level, same layout, and the random state of the rest of the game is left as it was.
        UnityEngine.Random.InitState(5);
        float expected = UnityEngine.Random.value;
        gameplay.CurrentActiveScale = 0.8f;
        foreach (var (behaviour, instances) in new (GameplaySetupableBehaviour, List<GameObject>)[]
            { (spikes, spikes.SpikeSphereInstanceList), (arcs, arcs.ArcInstanceList), (rings, rings.RingInstanceList) })
        {
            behaviour.SetSkipEmptyData(true);
            string layout = null;
            for (int run = 0; run < 2; run++)
            {
                UnityEngine.Random.InitState(5);
                behaviour.SetupForLevelIndex(17);
                Assert.Equal(expected, UnityEngine.Random.value);
                Assert.NotEmpty(instances);
                Assert.Equal(layout ?? Layout(instances), Layout(instances));
                layout = Layout(instances);
                game.Frames(1);
                behaviour.Clear();
            }
            // With the clay standing higher, the obstacles stand as much higher.
            Transform clay = spikes.CylinderRootTransform;
            string heights = null;
            foreach (float lift in new[] { 0f, 0.5f })
            {
                clay.position += Vector3.up * lift;
                behaviour.SetupForLevelIndex(17);
                string lifted = string.Join(" ", instances.Select(o => (o.transform.position.y - lift).ToString("F3")));
                Assert.Equal(heights ?? lifted, lifted);
                heights = lifted;
                clay.position -= Vector3.up * lift;
                game.Frames(1);
                behaviour.Clear();
            }
        }
        game.Frames(2);
        Assert.False(game.Logged("Exception"));
    }

    [Fact]
    public void PurchaseCallbacks_ButtonStatesFollowProductAndPremium()
    {
        // Separate using blocks dispose the first game before the premium one starts, as both read
        // the Instance singletons.
        using (var game = new TestGame(null, NoTutorial))
        {
            ZalbeViaIAPPurchaseDelegate purchase = ZalbeViaIAPPurchaseDelegate.Instance;
            Assert.True(purchase.OpenNoAdsScreenPurchaseButton.interactable && purchase.BuyButton.interactable && purchase.CancelButton.interactable);
            game.Click("NoAdsButton");
            game.Click("NoAdsBuyButton");
            game.ClearLog();
            // A failure, whatever the product id, locks both buttons and only on the next frame
            // logs the error and unlocks them.
            purchase.OnPurchaseFailure("com.example.other", PurchaseFailureReason.UserCancelled);
            Assert.False(purchase.BuyButton.interactable || purchase.CancelButton.interactable);
            Assert.False(game.Logged("Error while purchasing no-ads"));
            game.Frames(1);
            Assert.True(game.Logged("Error while purchasing no-ads"));
            Assert.True(purchase.BuyButton.interactable && purchase.CancelButton.interactable);

            // Completing another product grants nothing and leaves the no-ads screen open; during
            // a restore it still ends the restore, hiding the blocking canvas and freeing the
            // restore button.
            purchase.OnPurchaseComplete("com.example.other");
            Assert.False(DalmevanSauce.IsPremium());
            Assert.True(purchase.NoAdsScreenCanvas.enabled && purchase.OpenNoAdsScreenPurchaseButton.interactable);
            purchase.RestorePurchases();
            purchase.OnPurchaseComplete("com.example.other");
            Assert.False(purchase.IsNextPurchaseRestore || purchase.DisableScreenCanvas.enabled);
            Assert.True(purchase.RestorePurchasesButton.interactable);
            Assert.False(DalmevanSauce.IsPremium());
            game.Frames(1);

            // A store that fails to start locks only the button that opens the no-ads screen.
            purchase.OnInitializeFailure(InitializationFailureReason.PurchasingUnavailable);
            Assert.False(purchase.OpenNoAdsScreenPurchaseButton.interactable);
            Assert.True(purchase.BuyButton.interactable);
        }
        using (var premium = new TestGame(null, NoTutorial, ("Dalmevan.Premium", 1)))
        {
            ZalbeViaIAPPurchaseDelegate purchase = ZalbeViaIAPPurchaseDelegate.Instance;
            // A saved premium flag locks all three purchase buttons from the start.
            Assert.True(premium.Logged("Is Premium: True"));
            Assert.False(purchase.OpenNoAdsScreenPurchaseButton.interactable || purchase.BuyButton.interactable || purchase.CancelButton.interactable);
        }
    }
}
