/*
 * The game scene, built in code: Unity would load it from the scene file, which is not part of the
 * scripts. Build creates every GameObject and component the scripts expect under an inactive root,
 * sets the inspector values and references they read, wires the UI buttons and sliders to the
 * methods made for them, builds the prefabs as inactive templates, and then activates the root so
 * that Awake, OnEnable and Start run as when Unity loads the scene. Art is missing: the clay and
 * reference pots are a generated placeholder cylinder, and sprites, fonts, sounds and materials are
 * blank placeholders.
 */
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class GameScene
{
    /// <summary>
    /// These are layer indices; the masks below shift 1 by them. ClayLayer gives 1 &lt;&lt; 8 =
    /// 256, ReferencePotLayer 512 and ObstacleLayer 1024.
    /// </summary>
    public const int ClayLayer = 8;
    public const int ReferencePotLayer = 9;
    public const int ObstacleLayer = 10;

    /// <summary>
    /// The pot runs from y = 0 to y = 4 with radius 1. The tutorial positions and the spike offset
    /// are derived from these values.
    /// </summary>
    public const float PotRadius = 1f;
    public const float PotHeight = 4f;
    /// <summary>
    /// 21 rings of 24 vertices give the placeholder pot 504 vertices.
    /// </summary>
    public const int PotRingCount = 21;
    public const int PotRingVertexCount = 24;

    /// <summary>
    /// Build assigns this before its first AddState call, because AddState and the panels use it as
    /// the parent of every panel.
    /// </summary>
    private static Transform _canvas;

    public static GameObject Build()
    {
        GameObject root = new GameObject("Game");
        // The root stays inactive while it is wired, so no Awake, OnEnable or Start runs on a
        // half-built object.
        root.SetActive(false);
        Transform r = root.transform;
        Transform prefabs = Node("Prefabs", r).transform;
        // The inactive Prefabs node keeps every template under it dormant, even after the root is
        // activated.
        prefabs.gameObject.SetActive(false);

        LocalizationRuntimeManager localization = Node("Localization", r).AddComponent<LocalizationRuntimeManager>();

        //Audio
        AudioManager audio = Node("Audio", r).AddComponent<AudioManager>();
        audio.AudioSourceMusic = Node("Music", audio.transform).AddComponent<AudioSource>();
        // Music plays at 0.6 volume. The other sources keep Unity's default volume.
        audio.AudioSourceMusic.volume = 0.6f;
        audio.AudioSourceEffects = Node("Effects", audio.transform).AddComponent<AudioSource>();
        audio.AudioSourceClayDeformationLoop = Node("ClayDeformationLoop", audio.transform).AddComponent<AudioSource>();
        audio.AudioSourceClayDeformationLoop.clip = Clip("ClayDeformationLoop");
        // A straight line from (0, 0) to (1, 1).
        audio.DeformationVolumeCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        audio.MaxClayDeformationVolumeInitial = 0.8f;
        audio.SFXSessionStart = Sfx("SessionStart");
        audio.SFXGameStart = Sfx("GameStart");
        audio.SFXGameOver = Sfx("GameOver");
        audio.SFXGameWon = Sfx("GameWon");
        audio.SFXGameWonPerfect = Sfx("GameWonPerfect");
        audio.SFXDifferenceProgress = Sfx("DifferenceProgress");
        audio.SFXOnLifeLost = Sfx("LifeLost");

        Camera camera = Node("Main Camera", r).AddComponent<Camera>();
        camera.orthographic = true;
        // An orthographic size of 3.5 shows 7 world units vertically. With the camera at y = 2,
        // the view spans y = -1.5 to 5.5, which covers the pot's 0 to 4.
        camera.orthographicSize = 3.5f;
        camera.transform.position = new Vector3(0f, 2f, -10f);

        //Materials (blank placeholders)
        Material potteryMaterial = NewMaterial("Pottery");
        Material referenceMaterial = NewMaterial("PotteryReference");
        Material wheelMaterial = NewMaterial("PotteryWheel");
        Material frontPotMaterial = NewMaterial("FrontPotReference");
        Material wallMaterial = NewMaterial("PotteryWall");
        Material blinkingMaterial = NewMaterial("BlinkingTargetCylinder");
        Material foregroundMaterial = NewMaterial("Foreground");
        Material obstacleMaterial = NewMaterial("Obstacle");

        //Clay: the modifying mesh, always present like the wheel it turns on
        Mesh potMesh = CreatePotMesh();
        GameObject clay = Node("Clay", r);
        clay.layer = ClayLayer;
        MeshFilter clayFilter = clay.AddComponent<MeshFilter>();
        clayFilter.sharedMesh = potMesh;
        clay.AddComponent<MeshRenderer>().sharedMaterial = potteryMaterial;
        clay.AddComponent<MeshCollider>().sharedMesh = potMesh;
        MeshDeform clayDeform = clay.AddComponent<MeshDeform>();
        clayDeform.MeshFilter = clayFilter;
        clayDeform.UseMeshCollider = true;
        MeshController meshController = clay.AddComponent<MeshController>();
        meshController.MeshDeform = clayDeform;
        // LayerMask is 256 (clay) and DangerCastLayerMask is 256 | 1024 = 1280 (clay and
        // obstacles). DangerDetectLayerMask is 1024 and ReferencePotLayerMask is 512.
        meshController.LayerMask = 1 << ClayLayer;
        meshController.DangerCastLayerMask = (1 << ClayLayer) | (1 << ObstacleLayer);
        meshController.DangerDetectLayerMask = 1 << ObstacleLayer;
        meshController.ReferencePotLayerMask = 1 << ReferencePotLayer;
        // The strength rises linearly from 0.25 at 0 to 1 at 1, and the multiplier below scales it
        // by 0.006.
        meshController.StrenghtCurve = AnimationCurve.Linear(0f, 0.25f, 1f, 1f);
        meshController.StrenghtCurveMultiplier = 0.006f;
        ParticleSystem deformParticle = Node("DeformHitParticle", r).AddComponent<ParticleSystem>();
        meshController.DeformHitParticle = deformParticle;

        MeshRenderer wheel = Node("PotteryWheel", r).AddComponent<MeshRenderer>();
        wheel.sharedMaterial = wheelMaterial;
        LineRenderer backgroundLine = Node("BackgroundLine", r).AddComponent<LineRenderer>();

        //Gameplay root: target pot, wall and obstacles, active while a level is set up
        GameObject gameplayRoot = Node("Gameplay", r);
        gameplayRoot.SetActive(false);
        GameObject referencePot = Node("ReferencePot", gameplayRoot.transform);
        referencePot.layer = ReferencePotLayer;
        MeshFilter referenceFilter = referencePot.AddComponent<MeshFilter>();
        referenceFilter.sharedMesh = potMesh;
        MeshRenderer referenceRenderer = referencePot.AddComponent<MeshRenderer>();
        referenceRenderer.sharedMaterial = referenceMaterial;
        // The reference collider is given no mesh here.
        MeshCollider referenceCollider = referencePot.AddComponent<MeshCollider>();
        MeshDeform referenceDeform = referencePot.AddComponent<MeshDeform>();
        referenceDeform.MeshFilter = referenceFilter;
        MeshRenderer targetCylinder = Node("TargetCylinder", referencePot.transform).AddComponent<MeshRenderer>();
        targetCylinder.sharedMaterial = blinkingMaterial;
        MeshRenderer frontPot = Node("FrontPot", referencePot.transform).AddComponent<MeshRenderer>();
        frontPot.sharedMaterial = frontPotMaterial;

        MeshWall wall = Node("Wall", gameplayRoot.transform).AddComponent<MeshWall>();
        wall.Filter = wall.gameObject.AddComponent<MeshFilter>();
        wall.gameObject.AddComponent<MeshRenderer>().sharedMaterial = wallMaterial;
        // At z = 1.5 the wall stands behind the pot, on the side away from the camera.
        wall.transform.position = new Vector3(0f, 0f, 1.5f);

        //Obstacles
        GameObject spikeSpherePrefab = Node("SpikeSphere", prefabs);
        spikeSpherePrefab.AddComponent<ObjectRotatorPhysics>();
        GameObject spike = Node("Spike", spikeSpherePrefab.transform);
        spike.layer = ObstacleLayer;
        // The spike sits at z = -(1 + 0.15) = -1.15, just outside the pot's radius on the camera
        // side of the sphere's centre.
        spike.transform.localPosition = new Vector3(0f, 0f, -PotRadius - 0.15f);
        // A cube with an edge of 0.3, so its corners lie at ±0.15.
        Mesh spikeMesh = CreateBoxMesh(0.3f);
        spike.AddComponent<MeshFilter>().sharedMesh = spikeMesh;
        spike.AddComponent<MeshRenderer>().sharedMaterial = obstacleMaterial;
        spike.AddComponent<MeshCollider>().sharedMesh = spikeMesh;

        // Arc and Ring share the same obstacle template. Arc rotates while Ring moves.
        GameObject arcPrefab = ObstaclePrefab("Arc", prefabs, obstacleMaterial);
        arcPrefab.AddComponent<ObjectRotatorPhysics>();
        GameObject ringPrefab = ObstaclePrefab("Ring", prefabs, obstacleMaterial);
        ringPrefab.AddComponent<ObjectMoverPhysics>();

        Transform obstacles = Node("Obstacles", gameplayRoot.transform).transform;
        SpikeSphereController spikes = Node("SpikeSphereController", obstacles).AddComponent<SpikeSphereController>();
        spikes.SpikeSpherePrefab = spikeSpherePrefab;
        spikes.CylinderRootTransform = clay.transform;
        // Entries hold zero spheres, one sphere, and two unsynced spheres. The arc and ring lists
        // follow the same zero, one, two pattern.
        spikes.SpikeSphereDataList = new List<SpikeSphereData>
        {
            new SpikeSphereData { SphereCount = 0 },
            new SpikeSphereData { SphereCount = 1, RotationSpeedIndex = 0 },
            new SpikeSphereData { SphereCount = 2, RotationSpeedIndex = 1, Synced = false },
        };
        // ResetSetList is invoked only after the data list is assigned.
        RunContextMenu(spikes, "ResetSetList");
        ArcSetupableBehaviour arcs = Node("ArcSetupableBehaviour", obstacles).AddComponent<ArcSetupableBehaviour>();
        arcs.ArcPrefab = arcPrefab;
        arcs.CylinderRootTransform = clay.transform;
        arcs.ArcModeDataList = new List<ArcModeData>
        {
            new ArcModeData { ArcCount = 0 },
            new ArcModeData { ArcCount = 1, Synced = true, RotationSpeed = 45f },
            new ArcModeData { ArcCount = 2, Synced = false, RotationSpeed = 60f },
        };
        RingSetupableBehaviour rings = Node("RingSetupableBehaviour", obstacles).AddComponent<RingSetupableBehaviour>();
        rings.RingPrefab = ringPrefab;
        rings.CylinderRootTransform = clay.transform;
        rings.RingModeDataList = new List<RingModeData>
        {
            new RingModeData { RingCount = 0 },
            new RingModeData { RingCount = 1, UpDownSpeed = 0.5f },
            new RingModeData { RingCount = 2, UpDownSpeed = 0.8f },
        };
        DummySetupableBehaviour dummy = Node("DummySetupableBehaviour", obstacles).AddComponent<DummySetupableBehaviour>();

        GameObject bonusBackground = Node("BonusBackground", gameplayRoot.transform);
        GameObject normalBackground = Node("NormalBackground", gameplayRoot.transform);

        GameObject levelWonEffect = Node("LevelWonEffect", prefabs);
        levelWonEffect.AddComponent<ParticleSystem>();
        levelWonEffect.AddComponent<GameplayRegisteredObject>();
        // Each copy of the effect is given a 2 second lifetime.
        levelWonEffect.AddComponent<DestroyTimed>().TimeToDestoy = 2f;

        //Gameplay manager
        GameplayManager gameplay = Node("GameplayManager", r).AddComponent<GameplayManager>();
        gameplay.RootObjectToActivate = gameplayRoot;
        gameplay.Camera = camera;
        gameplay.ModifyingMeshController = meshController;
        gameplay.ReferenceCylinderMeshDeform = referenceDeform;
        gameplay.ReferenceMeshFilterList.Add(referenceFilter);
        gameplay.ReferenceMeshCollider = referenceCollider;
        gameplay.ReferenceMeshRenderer = referenceRenderer;
        //Relative to the starting difference: progress is full when the clay is this close to
        //the target (a won pot, every ring just inside, is about a quarter of the start)
        gameplay.MaxDistanceDifference = 0.25f;
        gameplay.UseWall = true;
        gameplay.CurrentMeshWall = wall;
        gameplay.BGLineRenderer = backgroundLine;
        gameplay.PotteryWheelRenderer = wheel;
        gameplay.SpikeSphereController = spikes;
        gameplay.DeformingBigCylinderTransform = clay.transform;
        // The reference pot is the only transform in the list to scale.
        gameplay.TransformsToScaleList.Add(referencePot.transform);
        gameplay.GuideRootObject = wall.gameObject;
        gameplay.BackgroundRootObject = backgroundLine.gameObject;
        gameplay.BonusLevelObjects.Add(bonusBackground);
        gameplay.NormalLevelObjects.Add(normalBackground);

        //Colors
        ColorRuntimeManager colors = Node("ColorRuntimeManager", r).AddComponent<ColorRuntimeManager>();
        colors.UsedInRuntime = true;
        colors.BackgroundLineRenderer = backgroundLine;
        colors.PotteryMaterial = potteryMaterial;
        colors.PotteryReferenceMaterial = referenceMaterial;
        colors.PotteryWheelMaterial = wheelMaterial;
        colors.PotteryParticleSystem = deformParticle;
        colors.FrontPotReferenceMaterial = frontPotMaterial;
        colors.PotteryWallMaterial = wallMaterial;
        colors.BlinkingTargetCylinderMaterial = blinkingMaterial;
        // The blink gradient is built from the component's own danger and default colours as they
        // stand right after AddComponent.
        colors.BlinkGradient = ColorRuntimeManager.GradFromColors(colors.BlinkingDangerColor, colors.BlinkingDefaultColor);
        colors.SculptOnlyRenderer = referenceRenderer;
        colors.SculptOnlyMaterial = NewMaterial("SculptOnly");
        // The no-sculpt material is the reference pot's own material.
        colors.NoSculptOnlyMaterial = referenceMaterial;

        Node("ScoreManager", r).AddComponent<ScoreManager>();
        VibrationManager vibration = Node("VibrationManager", r).AddComponent<VibrationManager>();
        Node("TapPositionTracker", r).AddComponent<TapPositionTracker>();

        //A/B testing: one entry per cohort name
        CustomABTestingBehaviorCarveTimeBeforeTakingLife carveTime = Node("CarveTimeBeforeTakingLife", r).AddComponent<CustomABTestingBehaviorCarveTimeBeforeTakingLife>();
        CustomABTestingBehaviourAdsDisplayConditions adsConditions = Node("AdsDisplayConditions", r).AddComponent<CustomABTestingBehaviourAdsDisplayConditions>();
        ABTestingManager abTesting = Node("ABTestingManager", r).AddComponent<ABTestingManager>();
        // Five cohorts, each with its obstacle behaviours and custom behaviours. For example,
        // "mixed" has all four obstacle behaviours and both custom ones, while "spikes" has no
        // custom behaviour.
        abTesting.SetupableDataPerCohortList = new List<SetupableDataPerCohort>
        {
            Cohort("spikes", new GameplaySetupableBehaviour[] { spikes }),
            Cohort("dummy", new GameplaySetupableBehaviour[] { dummy }, carveTime),
            Cohort("arcs", new GameplaySetupableBehaviour[] { arcs }, adsConditions),
            Cohort("rings", new GameplaySetupableBehaviour[] { rings }),
            Cohort("mixed", new GameplaySetupableBehaviour[] { spikes, arcs, rings, dummy }, carveTime, adsConditions),
        };
        ZalbeViaCohortManager cohorts = Node("CohortManager", r).AddComponent<ZalbeViaCohortManager>();
        // Every cohort name is registered with the cohort manager, in list order.
        for (int i = 0; i < abTesting.SetupableDataPerCohortList.Count; i++)
        {
            cohorts.SpecialCohortNames.Add(abTesting.SetupableDataPerCohortList[i].Name);
        }

        Node("CrossPromo", r).AddComponent<ZalbeViaCrossPromo>();
        Node("DalmevanSauceEventTracking", r).AddComponent<PotteryToDalmevanSauceEventTrackingBridge>();
        GameAnalyticsBridge gameAnalytics = Node("GameAnalytics", r).AddComponent<GameAnalyticsBridge>();
        gameAnalytics.IsSelfInitializing = true;
        gameAnalytics.gameObject.AddComponent<PotteryToGameAnalyticsBridge>().GameAnalyticsBridge = gameAnalytics;
        Node("Facebook", r).AddComponent<FacebookBridge>();
        PotteryModelDisplay modelDisplay = Node("PotteryModelDisplay", r).AddComponent<PotteryModelDisplay>();
        // Level data is read while building, before the root is active, so
        // LevelDataManager.Instance must be usable at that point.
        modelDisplay.ModelData = LevelDataManager.Instance.GetLevelDataForIndex(0).TargetModelData;

        //Game logic and its states, with their panels
        _canvas = Node("Canvas", r, true).transform;
        _canvas.gameObject.AddComponent<Canvas>();
        Node("EventSystem", r).AddComponent<EventSystem>();
        GameLogic logic = Node("GameLogic", r).AddComponent<GameLogic>();
        GameStateMenu menu = AddState<GameStateMenu>(logic, "Menu");
        // Setup and post-over states get no panel.
        GameStateSetup setup = AddState<GameStateSetup>(logic, null);
        GameStateGameplay gameplayState = AddState<GameStateGameplay>(logic, "GameplayPanel");
        GameStateLevelWon won = AddState<GameStateLevelWon>(logic, "LevelWon");
        GameStateGameOver gameOver = AddState<GameStateGameOver>(logic, "GameOver");
        GameStatePostOver postOver = AddState<GameStatePostOver>(logic, null);
        GameStatePaused paused = AddState<GameStatePaused>(logic, "Paused");
        // Menu is the state the game logic starts in.
        logic.InitialState = menu;
        won.PrefabToInstantiateOnWin = levelWonEffect;
        StateMachine subStates = Node("GameplaySubStates", gameplayState.transform).AddComponent<StateMachine>();
        // The gameplay sub-states live on one GameObject, and waiting for input is both the first
        // entry and the initial sub-state.
        subStates.InitialState = subStates.gameObject.AddComponent<GameplaySubStateWaitingForInput>();
        subStates.States.Add(subStates.InitialState);
        subStates.States.Add(subStates.gameObject.AddComponent<GameplaySubStateExecuting>());
        gameplayState.MySubStateMachine = subStates;

        //Menu
        Transform menuPanel = menu.ObjectToActivate.transform;
        TextMeshProUGUI title = Node("Title", menuPanel, true).AddComponent<TextMeshProUGUI>();
        title.text = "Pottery";
        title.gameObject.AddComponent<LocalizationUIFontOnlyAssign>().Text = title;
        // Play moves the game from the menu to the setup state.
        ChangeStateButton("PlayButton", menuPanel, "UI_menu_play", setup);
        Text highScoreMenu = Label("HighScoreMenu", menuPanel, "0");
        Slider volume = NewSlider("VolumeSlider", menuPanel, 0f, 1f);
        // Changing the volume slider calls AudioManager.ChangeVolume with the new value.
        volume.onValueChanged.AddListener(audio.ChangeVolume);
        menu.VolumeSlider = volume;
        NewButton("LanguagePrevButton", menuPanel, "<").onClick.AddListener(localization.SetPrevLanguage);
        LocalizedLabel("LanguageLabel", menuPanel, "UI_menu_language");
        NewButton("LanguageNextButton", menuPanel, ">").onClick.AddListener(localization.SetNextLanguage);
        Image logo = NewImage("Logo", menuPanel, Color.white);
        // The logo's sprite is looked up by the key "UI_logo".
        logo.gameObject.AddComponent<LocalizationSpriteUIImageAssign>().ContentKey = "UI_logo";
        logo.GetComponent<LocalizationSpriteUIImageAssign>().Image = logo;

        ZalbeViaGDPR gdpr = Node("GDPR", r).AddComponent<ZalbeViaGDPR>();
        gdpr.GDPRButtonRootObject = Node("GDPRButtonRoot", menuPanel);
        // The privacy button sits under the GDPR root, and clicking it calls ShowGDPRSettings.
        NewButton("GDPRButton", gdpr.GDPRButtonRootObject.transform, "UI_menu_privacy").onClick.AddListener(gdpr.ShowGDPRSettings);

        //No-ads purchase
        ZalbeViaIAPPurchaseDelegate purchase = Node("NoAdsPurchase", r).AddComponent<ZalbeViaIAPPurchaseDelegate>();
        purchase.OpenNoAdsScreenPurchaseButton = NewButton("NoAdsButton", menuPanel, "UI_menu_noads");
        Canvas noAdsScreen = Node("NoAdsScreen", _canvas, true).AddComponent<Canvas>();
        // The no-ads screen starts disabled. Clicking NoAdsButton enables it and Cancel disables
        // it again, which also decides what Program's Find can reach inside it.
        noAdsScreen.enabled = false;
        purchase.NoAdsScreenCanvas = noAdsScreen;
        purchase.OpenNoAdsScreenPurchaseButton.onClick.AddListener(() => noAdsScreen.enabled = true);
        LocalizedLabel("NoAdsTitle", noAdsScreen.transform, "UI_noads_title");
        purchase.BuyButton = NewButton("NoAdsBuyButton", noAdsScreen.transform, "UI_noads_buy");
        purchase.CancelButton = NewButton("NoAdsCancelButton", noAdsScreen.transform, "UI_noads_cancel");
        purchase.CancelButton.onClick.AddListener(() => noAdsScreen.enabled = false);
        purchase.RestorePurchasesRootGameObject = Node("RestorePurchasesRoot", noAdsScreen.transform);
        purchase.RestorePurchasesButton = NewButton("RestorePurchasesButton", purchase.RestorePurchasesRootGameObject.transform, "UI_noads_restore");
        purchase.RestorePurchasesButton.onClick.AddListener(purchase.RestorePurchases);
        Canvas disableScreen = Node("DisableScreen", _canvas, true).AddComponent<Canvas>();
        // The disable screen also starts disabled; only the purchase delegate holds it.
        disableScreen.enabled = false;
        purchase.DisableScreenCanvas = disableScreen;

        //Gameplay HUD
        GameplayUI ui = Node("GameplayUI", _canvas, true).AddComponent<GameplayUI>();
        // The floating text keys are reset right after the component is added, before the other
        // fields are filled in.
        RunContextMenu(ui, "ResetFloatingTextKeys");
        Transform hud = gameplayState.ObjectToActivate.transform;
        // The pause button passes null as its label, so it gets no label object.
        ChangeStateButton("PauseButton", hud, null, paused);
        GameObject levelTexts = Node("LevelTexts", _canvas, true);
        ui.LevelPrefixText = Label("LevelPrefixText", levelTexts.transform, "");
        ui.LevelText = Label("LevelText", levelTexts.transform, "");
        ui.ProgressSlider = NewSlider("ProgressSlider", hud, 0f, 1f);
        ui.ProgressText = Label("ProgressText", hud, "0%");
        GameObject hudScore = Node("GameplayScore", hud, true);
        ui.CurrentScoreGameplay = Label("CurrentScoreGameplay", hudScore.transform, "0");
        // On the 1080 by 1920 screen, (540, 1800) is the horizontal middle, 120 pixels from the
        // top.
        ui.CurrentScoreGameplay.rectTransform.anchoredPosition = new Vector2(540f, 1800f);
        ui.ScoreFloatingTextTargetTransform = ui.CurrentScoreGameplay.rectTransform;
        // The score scale curve goes from 1 at time 0 to 1.3 at time 1.
        ui.ScaleCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 1.3f));
        GameObject bottomTexts = Node("GameplayBottomTexts", hud, true);
        LocalizedLabel("GameplayHint", bottomTexts.transform, "UI_gameplay_hint");
        ui.FloatingTextScreenMiddleRoot = Node("FloatingTextRoot", _canvas, true).GetComponent<RectTransform>();
        // (540, 960) is the centre of the 1080 by 1920 screen.
        ui.FloatingTextScreenMiddleRoot.anchoredPosition = new Vector2(540f, 960f);
        ui.FloatingTextWordPrefab = FloatingTextPrefab("FloatingTextWord", prefabs, false);
        ui.ScoreFloatingTextWordPrefab = FloatingTextPrefab("ScoreFloatingText", prefabs, true);
        ui.LivesGameObject = Node("Lives", _canvas, true);
        ui.LivesGameObject.SetActive(false);
        // Three life images, Life1 to Life3, start in the UI's normal life colour under the hidden
        // Lives object.
        for (int i = 0; i < 3; i++)
        {
            ui.LivesImageList.Add(NewImage("Life" + (i + 1), ui.LivesGameObject.transform, ui.LifeNormalColor));
        }
        ui.LevelDotsRootRootObject = Node("LevelDotsRoot", _canvas, true);
        ui.LevelDotsRootObject = Node("LevelDots", ui.LevelDotsRootRootObject.transform, true);
        ui.LevelDotsRootObject.SetActive(false);
        // Five level nodes, each with a background image in its deselected colour and a fill image
        // in its inactive colour.
        for (int i = 0; i < 5; i++)
        {
            LevelAreaNode node = Node("LevelNode" + (i + 1), ui.LevelDotsRootObject.transform, true).AddComponent<LevelAreaNode>();
            node.BGImage = NewImage("LevelNode" + (i + 1) + "BG", node.transform, node.BGDeselectedColor);
            node.FillImage = NewImage("LevelNode" + (i + 1) + "Fill", node.transform, node.FillInactiveColor);
            ui.LevelAreaNodeList.Add(node);
        }
        ui.HighScoreMenuText = highScoreMenu;
        // The star lives root is the Lives object itself, and the zones root is the outer level
        // dots root.
        ui.StarsLivesRootGameObject = ui.LivesGameObject;
        ui.ZonesAreasRootGameObject = ui.LevelDotsRootRootObject;

        //Tap and hold finger tool
        TapHoldUI tapHold = Node("TapHoldUI", _canvas, true).AddComponent<TapHoldUI>();
        tapHold.UIRectTransform = Node("TapHoldTool", tapHold.transform, true).GetComponent<RectTransform>();
        tapHold.ToolImage = NewImage("ToolImage", tapHold.UIRectTransform, Color.white);
        ui.TapHoldUI = tapHold;
        // The tap-hold tool image is also handed to the colour manager.
        colors.PickUIImage = tapHold.ToolImage;

        //Level won
        Transform wonPanel = won.ObjectToActivate.transform;
        LocalizedLabel("LevelWonTitle", wonPanel, "UI_won_title");
        GameObject wonScore = Node("WinStateScore", wonPanel, true);
        ui.CurrentScoreGameWon = Label("CurrentScoreGameWon", wonScore.transform, "0");
        ui.HighScoreGameWon = Label("HighScoreGameWon", wonScore.transform, "0");
        ui.NewRecordGameWon = LocalizedLabel("NewRecordGameWon", wonScore.transform, "UI_new_record").gameObject;
        // Continue leads from the level-won panel to the post-over state.
        ChangeStateButton("ContinueButton", wonPanel, "UI_won_continue", postOver);

        //Game over
        Transform gameOverPanel = gameOver.ObjectToActivate.transform;
        TextMeshProUGUI gameOverTitle = Node("GameOverTitle", gameOverPanel, true).AddComponent<TextMeshProUGUI>();
        LocalizationUITextAssignMultipleKey gameOverTitleKeys = gameOverTitle.gameObject.AddComponent<LocalizationUITextAssignMultipleKey>();
        gameOverTitleKeys.Text = gameOverTitle;
        // The title is made of the localized "UI_gameover_title" text followed by a raw "!".
        gameOverTitleKeys.Pieces.Add(new LocalizationUITextAssignMultipleKey.LocalizationPiece { KeyOrRawValue = "UI_gameover_title", IsKey = true });
        gameOverTitleKeys.Pieces.Add(new LocalizationUITextAssignMultipleKey.LocalizationPiece { KeyOrRawValue = "!" });
        ui.LevelPrefixTextGameOver = Label("LevelPrefixTextGameOver", gameOverPanel, "");
        ui.LevelTextGameOver = Label("LevelTextGameOver", gameOverPanel, "");
        GameObject loseScore = Node("LoseStateScore", gameOverPanel, true);
        ui.CurrentScoreGameOver = Label("CurrentScoreGameOver", loseScore.transform, "0");
        ui.HighScoreGameOver = Label("HighScoreGameOver", loseScore.transform, "0");
        ui.NewRecordGameOver = LocalizedLabel("NewRecordGameOver", loseScore.transform, "UI_new_record").gameObject;
        ZalbeViaAdsManager ads = Node("AdsManager", r).AddComponent<ZalbeViaAdsManager>();
        ads.RewardVideoButtonRoot = Node("RetryRoot", gameOverPanel, true);
        ads.RewardVideoButton = NewButton("RetryButton", ads.RewardVideoButtonRoot.transform, "UI_gameover_retry");
        ads.RewardVideoButton.onClick.AddListener(ads.ShowRewardVideo);
        // No Thanks and Menu on the game-over panel call the ads manager and the game-over state
        // directly, not through a state-change effect.
        NewButton("NoThanksButton", gameOverPanel, "UI_gameover_nothanks").onClick.AddListener(ads.SetShowInterstitialAndGoToPostOver);
        NewButton("GameOverMenuButton", gameOverPanel, "UI_pause_menu").onClick.AddListener(gameOver.ResetAndGoToMenu);

        //Pause
        Transform pausePanel = paused.ObjectToActivate.transform;
        LocalizedLabel("PauseTitle", pausePanel, "UI_pause_title");
        ChangeStateButton("ResumeButton", pausePanel, "UI_pause_resume", gameplayState);
        NewButton("PauseMenuButton", pausePanel, "UI_pause_menu").onClick.AddListener(paused.GoToMenu);
        TextMeshProUGUI keyHint = Node("KeyHint", pausePanel, true).AddComponent<TextMeshProUGUI>();
        LocalizationInputKeyUITextAssign keyHintKey = keyHint.gameObject.AddComponent<LocalizationInputKeyUITextAssign>();
        keyHintKey.Text = keyHint;
        // The key hint falls back to "UI_pause_key_hint".
        keyHintKey.NoneKey = "UI_pause_key_hint";

        //Tutorial
        TutorialManager tutorial = Node("TutorialManager", r).AddComponent<TutorialManager>();
        tutorial.LevelTextPrefixGO = ui.LevelPrefixText.gameObject;
        tutorial.GameplayBottomTextRootGO = bottomTexts;
        tutorial.WinStateScoreGO = wonScore;
        tutorial.LoseStateScoreGO = loseScore;
        tutorial.GameplayScoreGO = hudScore;
        tutorial.TutorialPanelRootGOLeft = Node("TutorialPanel", _canvas, true);
        tutorial.TutorialPanelRootGOLeft.SetActive(false);
        Transform tutorialPanel = tutorial.TutorialPanelRootGOLeft.transform;
        tutorial.Step1TopPosition = Node("Step1Top", r).transform;
        // The tool path runs along the pot's left edge, from (-1, 3.2, 0) at 80% of the height
        // down to (-1, 0.8, 0) at 20%.
        tutorial.Step1TopPosition.position = new Vector3(-PotRadius, PotHeight * 0.8f, 0f);
        tutorial.Step1BottomPosition = Node("Step1Bottom", r).transform;
        tutorial.Step1BottomPosition.position = new Vector3(-PotRadius, PotHeight * 0.2f, 0f);
        tutorial.Step1ToolCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
        tutorial.TutorialStep1BeforeTouch = TutorialStep("TutorialStep1", tutorialPanel, "UI_tutorial_step1");
        tutorial.Step1ToolTargetRect = NewImage("Step1Tool", tutorial.TutorialStep1BeforeTouch.transform, Color.white).rectTransform;
        tutorial.TutorialStep2AfterTouch = TutorialStep("TutorialStep2", tutorialPanel, "UI_tutorial_step2");
        tutorial.TutorialStep3AfterLifeLoss = TutorialStep("TutorialStep3", tutorialPanel, "UI_tutorial_step3");
        tutorial.Step3TimeSlider = NewSlider("Step3TimeSlider", tutorial.TutorialStep3AfterLifeLoss.transform, 0f, 1f);
        // The start and end star-life groups sit under Lives and start inactive.
        tutorial.StartStarLifeCanvasGroup = CanvasGroupNode("StartStarLife", ui.LivesGameObject.transform);
        tutorial.TutorialStep4 = TutorialStep("TutorialStep4", tutorialPanel, "UI_tutorial_step4");
        tutorial.Step4TimeSlider = NewSlider("Step4TimeSlider", tutorial.TutorialStep4.transform, 0f, 1f);
        tutorial.EndStarLifeCanvasGroup = CanvasGroupNode("EndStarLife", ui.LivesGameObject.transform);
        tutorial.BlinkCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
        tutorial.TutorialStep5 = TutorialStep("TutorialStep5", tutorialPanel, "UI_tutorial_step5");
        tutorial.Step5TimeSlider = NewSlider("Step5TimeSlider", tutorial.TutorialStep5.transform, 0f, 1f);
        tutorial.Step5BlinkCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
        tutorial.BlackBackgroundObject = Node("BlackBackground", gameplayRoot.transform);
        tutorial.ForegroundObject = Node("Foreground", gameplayRoot.transform);
        tutorial.ColoredForegroundObjectMeshRenderer = tutorial.ForegroundObject.AddComponent<MeshRenderer>();
        tutorial.ColoredForegroundObjectMeshRenderer.sharedMaterial = foregroundMaterial;
        tutorial.ForegroundMaterial = foregroundMaterial;

        //Test panels
        Transform tests = Node("TestPanel", _canvas, true).transform;
        TestVibrationManagerUI testVibration = Node("TestVibration", tests, true).AddComponent<TestVibrationManagerUI>();
        testVibration.VibrationManager = vibration;
        testVibration.ModeText = Label("HapticModeText", testVibration.transform, "");
        testVibration.ModeSlider = NewSlider("HapticModeSlider", testVibration.transform, 0f, 6f);
        // With whole numbers from 0 to 6, the slider has seven positions, and it starts at the
        // current Mode cast to int.
        testVibration.ModeSlider.wholeNumbers = true;
        testVibration.ModeSlider.value = (int)testVibration.Mode;
        testVibration.ModeDelayText = Label("HapticDelayText", testVibration.transform, "");
        testVibration.ModeDelaySlider = NewSlider("HapticDelaySlider", testVibration.transform, 0.05f, 1f);
        testVibration.ModeDelaySlider.value = vibration.ContinuousVibrationDelay;
        TestChangeTMProUIFont testFont = Node("TestFont", tests, true).AddComponent<TestChangeTMProUIFont>();
        testFont.Text = testFont.gameObject.AddComponent<TextMeshProUGUI>();
        testFont.Text.text = "Font test";
        foreach (LocalizationDataManager.LanguageData language in LocalizationDataManager.Instance.LanguageDataList)
        {
            // Each language contributes its native font. The first of these then becomes the test
            // text's font, so at least one language must exist.
            testFont.FontAssetList.Add(language.FontDataAssetList[language.NativeFontIndex].FontAsset);
        }
        testFont.Text.font = testFont.FontAssetList[0];
        TestFacebookEvents testFacebook = Node("TestFacebook", tests, true).AddComponent<TestFacebookEvents>();
        testFacebook.LevelText = Label("FacebookLevelText", testFacebook.transform, "1");
        testFacebook.LevelSlider = NewSlider("FacebookLevelSlider", testFacebook.transform, 1f, 100f);
        testFacebook.LevelSlider.onValueChanged.AddListener(testFacebook.ChangeLevel);
        NewButton("FacebookAchievedLevelButton", testFacebook.transform, "Achieved level").onClick.AddListener(testFacebook.LogAchievedLevel);
        NewButton("FacebookTutorialButton", testFacebook.transform, "Tutorial completed").onClick.AddListener(testFacebook.LogTutorialCompleted);
        TestGAEvents testGA = Node("TestGA", tests, true).AddComponent<TestGAEvents>();
        testGA.LevelSlider = NewSlider("GALevelSlider", testGA.transform, 1f, 100f);
        NewButton("GALevelFailButton", testGA.transform, "Level fail").onClick.AddListener(testGA.LogLevelFail);
        Transform colorRoot = Node("ColorInput", tests, true).transform;
        InputField colorField = Node("ColorInputField", colorRoot, true).AddComponent<InputField>();
        ColorInputField colorInput = colorField.gameObject.AddComponent<ColorInputField>();
        colorInput.InputField = colorField;
        colorInput.InputFieldBGImage = NewImage("ColorInputBG", colorRoot, Color.white);
        colorInput.ImageToColor = NewImage("ColorPreview", colorRoot, Color.white);
        Transform intRoot = Node("IntInput", tests, true).transform;
        InputField intField = Node("IntInputField", intRoot, true).AddComponent<InputField>();
        IntInputField intInput = intField.gameObject.AddComponent<IntInputField>();
        intInput.InputField = intField;
        intInput.InputFieldBGImage = NewImage("IntInputBG", intRoot, Color.white);
        intInput.TextToPreview = Label("IntPreview", intRoot, "");
        FloatSliderProperty floatProperty = Node("FloatProperty", tests, true).AddComponent<FloatSliderProperty>();
        floatProperty.Slider = NewSlider("FloatPropertySlider", floatProperty.transform, 0f, 10f);
        floatProperty.ResetButton = NewButton("FloatPropertyResetButton", floatProperty.transform, "Reset");
        floatProperty.ValueText = Label("FloatPropertyValue", floatProperty.transform, "");
        // Apply is called once with 5 and 5, the middle of the 0 to 10 slider.
        floatProperty.Apply(5f, 5f);

        // As the last child of the root, GameLogic and its states come after every other object in
        // a hierarchy walk in sibling order, such as Program's AllObjects.
        logic.transform.SetAsLastSibling();
        // The Prefabs and Gameplay nodes stay inactive, because their own active flags are off.
        root.SetActive(true);
        return root;
    }

    /// <summary>
    ///     The placeholder pot: PotRingCount rings of PotRingVertexCount vertices from the bottom to
    ///     PotHeight. Each ring's first vertex lies on the -z side. Rings come in the order the
    ///     game expects: the top, the one below it, then rising from the third lowest, then the
    ///     second lowest, the bottom and the third from the top.
    /// </summary>
    public static Mesh CreatePotMesh()
    {
        int n = PotRingCount;
        int k = PotRingVertexCount;
        // ringStart maps a height index to the first vertex of that ring in the vertex array. Ring
        // 0 is height 20, so ringStart[20] = 0; ring 19 is height 0, so ringStart[0] = 19 × 24 =
        // 456.
        int[] ringStart = new int[n];
        int[] heightOrder = GetRingHeightOrder();
        for (int ring = 0; ring < n; ring++)
        {
            ringStart[heightOrder[ring]] = ring * k;
        }

        Vector3[] vertices = new Vector3[n * k];
        Vector2[] uv = new Vector2[n * k];
        for (int h = 0; h < n; h++)
        {
            // The height step is 4 / 20 = 0.2, so h = 10 gives y = 2.
            float y = PotHeight * h / (n - 1);
            for (int v = 0; v < k; v++)
            {
                // The vertices are 15 degrees apart. v = 0 gives (0, y, -1) on the -z side, and v
                // = 6 gives (1, y, 0).
                float angle = 2f * Mathf.PI * v / k;
                vertices[ringStart[h] + v] = new Vector3(Mathf.Sin(angle) * PotRadius, y, -Mathf.Cos(angle) * PotRadius);
                // u runs from 0 to 23/24 without reaching 1, since no seam vertex is duplicated. v
                // is the height fraction.
                uv[ringStart[h] + v] = new Vector2((float)v / k, (float)h / (n - 1));
            }
        }

        // 20 bands of 24 quads, with 6 indices per quad, give 2880 indices.
        int[] triangles = new int[(n - 1) * k * 6];
        int t = 0;
        for (int h = 0; h < n - 1; h++)
        {
            for (int v = 0; v < k; v++)
            {
                int a = ringStart[h] + v;
                // (v + 1) % k wraps the last quad of a band back to vertex 0, closing the ring.
                int b = ringStart[h] + (v + 1) % k;
                int c = ringStart[h + 1] + v;
                int d = ringStart[h + 1] + (v + 1) % k;
                // Seen from the camera side, a, c, b runs clockwise, Unity's front-face winding,
                // so the outer surface faces out. No caps are made, so the top and bottom stay
                // open.
                triangles[t++] = a;
                triangles[t++] = c;
                triangles[t++] = b;
                triangles[t++] = b;
                triangles[t++] = c;
                triangles[t++] = d;
            }
        }

        Mesh mesh = new Mesh();
        mesh.name = "PlaceholderPot";
        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.triangles = triangles;
        // Normals are averaged over the shared vertices, so the side is shaded smoothly around the
        // ring.
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        return mesh;
    }

    /// <summary>
    ///     Height index (0 = bottom) of each ring of the placeholder pot, in ring order.
    /// </summary>
    public static int[] GetRingHeightOrder()
    {
        int n = PotRingCount;
        int[] order = new int[n];
        // For 21 rings the order is 20, 19, then 2 to 17, then 1, 0, 18, and each height from 0 to
        // 20 appears exactly once.
        order[0] = n - 1;
        order[1] = n - 2;
        // Rings 2 to n - 4 sit at their own height index.
        for (int ring = 2; ring <= n - 4; ring++)
        {
            order[ring] = ring;
        }
        order[n - 3] = 1;
        order[n - 2] = 0;
        order[n - 1] = n - 3;
        return order;
    }

    private static Mesh CreateBoxMesh(float size)
    {
        // s is half the edge, so a size of 0.3 puts the corners at ±0.15.
        float s = size * 0.5f;
        Mesh mesh = new Mesh();
        mesh.name = "PlaceholderBox";
        mesh.vertices = new Vector3[]
        {
            new Vector3(-s, -s, -s), new Vector3(s, -s, -s), new Vector3(s, s, -s), new Vector3(-s, s, -s),
            new Vector3(-s, -s, s), new Vector3(s, -s, s), new Vector3(s, s, s), new Vector3(-s, s, s),
        };
        // 12 triangles, two per face, over eight shared corners. Normals are therefore averaged at
        // the corners, not flat per face.
        mesh.triangles = new int[]
        {
            0, 2, 1, 0, 3, 2, 4, 5, 6, 4, 6, 7, 0, 1, 5, 0, 5, 4,
            3, 6, 2, 3, 7, 6, 0, 4, 7, 0, 7, 3, 1, 2, 6, 1, 6, 5,
        };
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        return mesh;
    }

    private static GameObject Node(string name, Transform parent, bool isUI = false)
    {
        GameObject go = new GameObject(name);
        // With false, the child keeps a default local position, rotation and scale under its
        // parent. A null parent leaves it at the scene root.
        go.transform.SetParent(parent, false);
        if (isUI)
        {
            // Adding a RectTransform replaces the plain Transform, which UI components need.
            go.AddComponent<RectTransform>();
        }
        return go;
    }

    private static void RunContextMenu(Component component, string methodName)
    {
        // Only non-public instance methods are searched, by method name, unlike Program's menu
        // command, which matches the [ContextMenu] text.
        component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(component, null);
    }

    private static Material NewMaterial(string name)
    {
        // Every placeholder material uses the Standard shader with its default colour.
        Material material = new Material(Shader.Find("Standard"));
        material.name = name;
        return material;
    }

    private static AudioClip Clip(string name)
    {
        // A silent, non-streamed placeholder of one sample on one channel at 44100 Hz.
        AudioClip clip = AudioClip.Create(name, 1, 1, 44100, false);
        return clip;
    }

    private static AudioSFXData Sfx(string clipName)
    {
        return new AudioSFXData { Clip = Clip(clipName) };
    }

    /// <summary>
    /// The arrays are copied into new lists. No custom behaviours give an empty list.
    /// </summary>
    private static SetupableDataPerCohort Cohort(string name, GameplaySetupableBehaviour[] behaviours, params CustomABTestingBehaviourBase[] customBehaviours)
    {
        return new SetupableDataPerCohort
        {
            Name = name,
            SetupableBehaviourList = new List<GameplaySetupableBehaviour>(behaviours),
            CustomAbTestingBehaviourList = new List<CustomABTestingBehaviourBase>(customBehaviours),
        };
    }

    private static GameObject ObstaclePrefab(string name, Transform prefabs, Material material)
    {
        GameObject go = Node(name, prefabs);
        go.layer = ObstacleLayer;
        // No mesh is assigned to the filter or the collider here.
        go.AddComponent<MeshFilter>();
        go.AddComponent<MeshRenderer>().sharedMaterial = material;
        go.AddComponent<MeshCollider>();
        go.AddComponent<GenerateArcModel>();
        return go;
    }

    private static T AddState<T>(GameLogic logic, string panelName) where T : State
    {
        // The state's GameObject is named after its type and placed under GameLogic.
        T state = Node(typeof(T).Name, logic.transform).AddComponent<T>();
        if (panelName != null)
        {
            // The panel goes under the canvas and starts hidden. States are added to the list in
            // call order.
            state.ObjectToActivate = Node(panelName, _canvas, true);
            state.ObjectToActivate.SetActive(false);
        }
        logic.States.Add(state);
        return state;
    }

    private static GameObject FloatingTextPrefab(string name, Transform prefabs, bool countsAsScoreDisplay)
    {
        GameObject go = Node(name, prefabs, true);
        go.AddComponent<Canvas>();
        Text text = go.AddComponent<Text>();
        FloatingText floatingText = go.AddComponent<FloatingText>();
        // FloatingText is disabled on the template.
        floatingText.enabled = false;
        floatingText.RectTransform = go.GetComponent<RectTransform>();
        floatingText.Text = text;
        floatingText.MyCanvas = go.GetComponent<Canvas>();
        floatingText.GraphicsToColor.Add(text);
        floatingText.Gradient = new Gradient();
        floatingText.PositionCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
        floatingText.ScaleCurve = AnimationCurve.EaseInOut(0f, 1f, 1f, 1f);
        floatingText.ColorCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        floatingText.PositionOffset = new Vector3(0f, 100f, 0f);
        if (countsAsScoreDisplay)
        {
            go.AddComponent<OnDisableRefreshScore>();
        }
        // The lifetime is read from FloatingText's default Duration, plus 0.1 seconds.
        go.AddComponent<DestroyTimed>().TimeToDestoy = floatingText.Duration + 0.1f;
        return go;
    }

    private static Text Label(string name, Transform parent, string text)
    {
        Text label = Node(name, parent, true).AddComponent<Text>();
        label.text = text;
        return label;
    }

    private static Text LocalizedLabel(string name, Transform parent, string key)
    {
        // The label's text starts as the key string itself.
        Text label = Label(name, parent, key);
        LocalizationUITextAssign assign = label.gameObject.AddComponent<LocalizationUITextAssign>();
        assign.UnityText = label;
        assign.ContentKey = key;
        return label;
    }

    private static Image NewImage(string name, Transform parent, Color color)
    {
        Image image = Node(name, parent, true).AddComponent<Image>();
        image.color = color;
        return image;
    }

    private static Button NewButton(string name, Transform parent, string labelKey)
    {
        Button button = Node(name, parent, true).AddComponent<Button>();
        button.gameObject.AddComponent<Image>();
        // A label key starting with "UI_" gets a localized label, any other text gets a plain
        // label, and null gets none.
        if (labelKey != null && labelKey.StartsWith("UI_"))
        {
            LocalizedLabel(name + "Label", button.transform, labelKey);
        }
        else if (labelKey != null)
        {
            Label(name + "Label", button.transform, labelKey);
        }
        return button;
    }

    private static void ChangeStateButton(string name, Transform parent, string labelKey, State state)
    {
        Button button = NewButton(name, parent, labelKey);
        EffectChangeGameState effect = button.gameObject.AddComponent<EffectChangeGameState>();
        effect.GameState = state;
        // A click runs EffectChangeGameState.Execute with the state stored on the button.
        button.onClick.AddListener(effect.Execute);
    }

    private static Slider NewSlider(string name, Transform parent, float min, float max)
    {
        Slider slider = Node(name, parent, true).AddComponent<Slider>();
        slider.minValue = min;
        slider.maxValue = max;
        // Only the range is set; the value stays at the slider's default.
        return slider;
    }

    private static GameObject TutorialStep(string name, Transform parent, string key)
    {
        GameObject step = Node(name, parent, true);
        LocalizedLabel(name + "Text", step.transform, key);
        // Each tutorial step starts hidden.
        step.SetActive(false);
        return step;
    }

    private static CanvasGroup CanvasGroupNode(string name, Transform parent)
    {
        CanvasGroup group = Node(name, parent, true).AddComponent<CanvasGroup>();
        // The group's GameObject starts inactive.
        group.gameObject.SetActive(false);
        return group;
    }
}
