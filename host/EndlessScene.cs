using System.Linq;
using UnityEngine;
using static Kit;

/// <summary>
/// The race ("Endless"): the road, traffic, obstacles, coins and magnet, the player's car, the HUD
/// and the race menus.
/// </summary>
internal static partial class Scenes
{
    private static readonly float[] Lanes = { -1.6f, 0f, 1.6f };

    private static GameObject Menu(string name, GameObject parent, params string[] buttons)
    {
        GameObject menu = Obj(name, parent, active: false);
        foreach (string b in buttons) Button(b, menu);
        return menu;
    }

    private static GameObject Player(Car car)
    {
        GameObject p = Engine.Prefab("Player" + car.name);
        p.tag = "Player";
        Box(p, 1.2f, 1, 2);
        AudioSource motor = Audio(p, "motor", 2f);
        Vehicle(p, car);
        GameObject nitro = Obj("Nitro", p, active: false);
        GameObject shield = Obj("Shield", p, active: false);
        GameObject body = Obj("Body", p);
        Body(body);
        Animation crash = Anim(body);
        foreach (string clip in new[] { "animRightHit", "animLeftHit", "animFastCrash", "animGeneralCrash1", "animGeneralCrash2",
            "animBarrierCrash1", "animBarrierCrash2", "animBarrierCrash3", "animRoadCrashLeft", "animRoadCrashRight" })
            Clip(crash, clip, 1f, "StartRespawnProtection");
        Clip(crash, "animRespawn", 0.5f);
        Add<RespawnController>(body);
        BoxCollider coins = Box(Obj("CoinsCollider", p, tag: "CoinsCollider"), 1.33f, 1, 3);
        Box(Obj("SparkLeft", p, -0.8f, tag: "Spark"), 0.3f, 1, 2);
        Box(Obj("SparkRight", p, 0.8f, tag: "Spark"), 0.3f, 1, 2);
        Box(Obj("ScoreCollider", p, tag: "Score"), 5, 1, 0.5f);
        ParticleSystem[] sparks = new[] { "LeftSpark", "RightSpark", "LeftSparkBig", "RightSparkBig" }.Select(n => Add<ParticleSystem>(Obj(n, p))).ToArray();
        var controls = Add<PlayerControls>(p, ("nitroGO", nitro), ("accidentAnim", crash), ("coinsCollider", coins), ("shieldGO", shield),
            ("audioClips", new[] { Sound("motor", 2), Sound("nitro", 2), Sound("trafficCrash", 1), Sound("roadblockCrash", 1), Sound("slowDown", 1) }),
            ("leftSparkParticle", sparks[0]), ("rightSparkParticle", sparks[1]), ("leftSparkParticleBig", sparks[2]), ("rightSparkParticleBig", sparks[3]),
            ("sparkAudio", Audio(Obj("SparkSound", p), "spark", 0.5f)));
        controls.enabled = false;
        Add<MotorSoundController>(p, ("playerAudio", motor));
        return p;
    }

    private static GameObject Traffic(string name, bool isLongVehicle, float length)
    {
        GameObject t = Engine.Prefab(name);
        t.tag = "Traffic";
        Box(t, 1.2f, 1, length);
        Audio(t, "trafficMotor", 2f).loop = true;
        Add<VehicleProperties>(t, ("vehicleType", VehicleProperties.VehicleTypes.Traffic), ("topSpeed", 15), ("isLongVehicle", isLongVehicle));
        GameObject body = Obj("Body", t);
        Body(body);
        var visibility = Add<VisibilityControls>(body);
        Animation accident = Anim(body);
        foreach (string clip in new[] { "animPowerfulHit1", "animPowerfulHit2", "animPowerfulHit3", "animWeakHit" }) Clip(accident, clip, 1f);
        GameObject signals = Obj("Signals", t);
        Animation signalAnim = Anim(signals);
        Clip(signalAnim, "animLeftSignal", 0.5f);
        Clip(signalAnim, "animRightSignal", 0.5f);
        MeshRenderer left = Body(Obj("LeftSignal", signals, -0.5f)), right = Body(Obj("RightSignal", signals, 0.5f));
        left.enabled = right.enabled = false;
        GameObject lane = Obj("LaneTrigger", t);
        Box(lane, 0.8f, 1, 3, length / 2 + 1.5f);
        Add<LaneChangingControls>(lane, ("parentT", t.transform), ("visibilityControls", visibility));
        Add<TrafficControls>(t, ("leftSignalRenderer", left), ("rightSignalRenderer", right), ("accidentAnimation", accident), ("signalAnimation", signalAnim));
        return t;
    }

    private static GameObject Road(string name)
    {
        GameObject r = Engine.Prefab(name);
        r.tag = "Road";
        Box(r, 6, 1, 60, 30);
        Body(r);
        GameObject sign = Obj("TunnelSign", r, active: false);
        Box(Obj("BarrierLeft", r, -3, tag: "Roadblock"), 0.5f, 1, 60, 30);
        Box(Obj("BarrierRight", r, 3, tag: "Roadblock"), 0.5f, 1, 60, 30);
        Add<RoadProperties>(r, ("length", 60), ("creationCount", 6), ("lanesXPosition", Lanes), ("tunnelSign", sign));
        return r;
    }

    private static GameObject Obstacle(GameObject parent, string name, ObstacleProperties.ObstacleTypes type, float length, params (string, object)[] values)
    {
        GameObject o = Obj(name, parent, active: false, tag: "Obstacle");
        Box(o, 1.2f, 1, length, length / 2);
        Body(o);
        Set(Add<ObstacleProperties>(o, ("obstacleType", type), ("length", length)), values);
        return o;
    }

    private static GameObject CoinGroup(string name, float x)
    {
        GameObject group = Engine.Prefab(name);
        group.transform.position = new Vector3(x, 0, 0);
        for (int i = 0; i < 5; i++) Obj("CoinPlace" + i, group, 0, 0.5f, i * 3);
        return group;
    }

    internal static void Endless()
    {
        GameObject lamp = Obj("TrafficLamp", active: false);
        Clip(Anim(lamp), "animTrafficLamp", 2f);
        GameObject cameraGO = Obj("Main Camera", null, 0, 3, 2, tag: "MainCamera");
        Add<Camera>(cameraGO, ("farClipPlane", 150f));
        Clip(Anim(cameraGO), "animGameStart", 2f);
        Add<CameraMovement>(cameraGO, ("carInterval", 5f), ("trafficLamp", lamp));

        GameObject uiCameraGO = Obj("UICamera");
        Add<Camera>(uiCameraGO);
        var uiCamera = Add<UICamera>(uiCameraGO, ("useTouch", false));

        GameObject ui = Obj("UI Root", y: 1000);
        Animation hud = Anim(Obj("HUD", ui));
        Clip(hud, "animHudBringIn", 0.5f);
        Clip(hud, "animHudDismiss", 0.5f);
        GameObject h = hud.gameObject;
        UILabel score = Label("Score", h, "0"), speed = Label("Speed", h, "0"), speedText = Label("SpeedText", h, "km/h"), lives = Label("Lives", h);
        GameObject pause = Button("ButtonPause", h);
        Add<UIButtonKeyBinding>(pause, ("keyCode", KeyCode.Menu));
        var shieldButton = Button("ButtonShield", h).GetComponent<UIButton>();
        var fogButton = Button("ButtonFog", h).GetComponent<UIButton>();
        UILabel hudFog = Label("HudFogCount", h), hudShield = Label("HudShieldCount", h);
        GameObject speedUp = Obj("SpeedUpSign", h, active: false);
        Clip(Anim(speedUp), "animSpeedUp", 1f);
        Label("SpeedUpLabel", speedUp, "SPEED UP");
        TweenScale speedScale = Add<TweenScale>(speed.gameObject), textScale = Add<TweenScale>(speedText.gameObject);
        TweenColor speedColor = Add<TweenColor>(speed.gameObject), textColor = Add<TweenColor>(speedText.gameObject);
        speedScale.enabled = textScale.enabled = speedColor.enabled = textColor.enabled = false;
        GameObject warnings = Obj("RoadWarnings", h, active: false);
        Label("RoadWarningLabel", warnings, "Lane closed ahead");
        GameObject warning = Obj("WarningSign", h);
        var warningSprite = Add<UISprite>(warning);
        warningSprite.enabled = false;
        Clip(Anim(warning), "animWarning", 1.5f);
        Add<WarningController>(warning, ("warningLabel", warningSprite));
        GameObject magnetBar = Obj("MagnetBar", h, active: false);
        var magnetFill = Add<UISprite>(Obj("MagnetFill", magnetBar));

        GameObject pauseMenu = Menu("PauseMenu", ui, "ButtonResume", "ButtonRestart", "ButtonPauseMainMenu");
        Clip(Anim(pauseMenu, true), "animPauseBringIn", 0.3f, "PauseMenuBringIn");
        Add<AnimationEvents>(pauseMenu, ("pauseMenu", pauseMenu));
        GameObject restartConfirm = Menu("RestartConfirmMenu", ui, "ButtonRestartApply", "ButtonRestartCancel");
        GameObject mainMenuConfirm = Menu("MainMenuConfirmMenu", ui, "ButtonMainMenuApply", "ButtonMainMenuCancel");
        GameObject gameOver = Menu("GameOverMenu", ui, "ButtonRepair", "ButtonReplay", "ButtonMainMenu");
        UILabel currentScore = Label("CurrentScore", gameOver), bestScore = Label("GameOverBestScore", gameOver);
        UILabel coinsLabel = Label("GameOverCoins", gameOver), repairPrice = Label("RepairPrice", gameOver);
        GameObject repairConfirm = Menu("RepairCarConfirmMenu", ui, "ButtonRepairCarApply", "ButtonRepairCarCancel");
        GameObject moreCoinsConfirm = Menu("MoreCoinsConfirmMenu", ui, "ButtonMoreCoinsMenuApply", "ButtonMoreCoinsMenuCancel");
        GameObject moreCoins = Menu("MoreCoinsMenu", ui, "ButtonMoreCoinsGameBack");
        UILabel[] prices = MoreCoinsButtons(moreCoins);
        UILabel moreCoinsCoins = Label("GameMoreCoinsCoins", moreCoins);
        GameObject items = Menu("ItemsMenu", ui, "ButtonBuyFogGame", "ButtonBuyShieldGame", "ButtonGameItemsBack");
        UILabel itemsFog = Label("ItemsFogCount", items), itemsShield = Label("ItemsShieldCount", items), itemsCoins = Label("GameItemsCoins", items);
        GameObject moreCoinsConfirmItems = Menu("MoreCoinsConfirmMenuItems", ui, "ButtonItemsMoreCoinsMenuApply", "ButtonItemsMoreCoinsMenuCancel");
        GameObject moreCoinsItems = Menu("MoreCoinsMenuItems", ui, "ButtonMoreCoinGameItemsBack");
        UILabel[] itemsPrices = MoreCoinsButtons(moreCoinsItems);
        UILabel moreCoinsItemsCoins = Label("GameItemsMoreCoinsCoins", moreCoinsItems);
        GameObject overlay = Obj("BlackMenuOverlay", ui, active: false);
        GameObject postWall = Menu("PostWallMenu", ui, "ButtonFacebookYes", "ButtonFacebookNo", "ButtonFacebookClose");
        Add<UIButtonActivate>(postWall.transform.FindChild("ButtonFacebookClose").gameObject, ("target", postWall), ("state", false));
        GameObject loading = Obj("LoadingPanel", ui);
        Label("LoadingLabel", loading, "Loading");

        GameObject tunnel = Obj("Tunnel", active: false, tag: "Road");
        Box(tunnel, 6, 1, 150, 75);
        Body(tunnel);
        BoxCollider speedUpTrigger = Box(Obj("SpeedUp", tunnel, z: 10, tag: "SpeedUp"), 6, 1, 1);
        Box(Obj("WallLeft", tunnel, -3, tag: "Roadblock"), 0.5f, 1, 150, 75);
        Box(Obj("WallRight", tunnel, 3, tag: "Roadblock"), 0.5f, 1, 150, 75);
        Add<RoadProperties>(tunnel, ("length", 150), ("creationCount", 1), ("lanesXPosition", Lanes), ("tunnelSign", Obj("TunnelSign", tunnel, active: false)));

        GameObject obstacleParent = Obj("Obstacles");
        GameObject narrowing = Obstacle(obstacleParent, "LaneNarrowing", ObstacleProperties.ObstacleTypes.LaneNarrowing, 30, ("laneNumber", 2));
        Box(Obj("WarningZone", narrowing, tag: "Warning"), 6, 1, 20, -10);
        GameObject[] obstacles =
        {
            Obstacle(obstacleParent, "SpeedUpLane", ObstacleProperties.ObstacleTypes.SpeedUp, 20, ("speedUpValue", 10), ("speedIncreaseRate", 1f)),
            Obstacle(obstacleParent, "SlowDownLane", ObstacleProperties.ObstacleTypes.SlowDown, 20, ("slowDownValue", 8), ("speedDecreaseRate", 1f)),
            Obstacle(obstacleParent, "Roadblock", ObstacleProperties.ObstacleTypes.Roadblock, 2),
            narrowing,
        };

        GameObject coinsRoot = Obj("Coins");
        Audio(coinsRoot, "coin", 0.3f);
        var coins = new GameObject[10];
        for (int i = 0; i < coins.Length; i++)
        {
            coins[i] = Obj("Coin" + i, coinsRoot, active: false);
            Box(coins[i], 0.6f, 0.6f, 0.6f);
            Body(coins[i]);
            Add<CoinsControls>(coins[i]);
        }
        var particle = Add<ParticleSystem>(Obj("CoinsParticle"));

        GameObject magnet = Obj("Magnet", active: false);
        Box(magnet, 1, 1, 1);
        Audio(magnet, "magnet", 0.5f);
        Body(Obj("Graphics", magnet));
        Add<PickupProperties>(magnet, ("type", PickupProperties.Types.Magnet));

        GameObject trafficPoint = Engine.Prefab("TrafficPoint");
        Label("ScoreLabel", trafficPoint);
        GameObject scoreCoin = Engine.Prefab("ScoreCoin");
        Audio(scoreCoin, "scoreCoin", 0.5f);

        GameObject managers = Obj("Managers");
        Add<TopListScript>(managers, ("nameLabels", new UILabel[0]), ("scoreLabels", new UILabel[0]));
        Add<GameManager>(managers, ("gameOverMenu", gameOver), ("pauseMenu", pauseMenu), ("itemsMenu", items), ("pauseButton", pause),
            ("currentScoreLabel", currentScore), ("bestScoreLabel", bestScore), ("coinsLabel", coinsLabel), ("blackMenuOverlay", overlay),
            ("uIAnimation", hud), ("uiCamera", uiCamera), ("moreCoinsMenu", moreCoins), ("restartConfirmMenu", restartConfirm),
            ("mainMenuConfirmMenu", mainMenuConfirm), ("repairCarConfirmMenu", repairConfirm), ("moreCoinsConfirmMenu", moreCoinsConfirm),
            ("moreCoinsConfirmMenuItems", moreCoinsConfirmItems), ("moreCoinsMenuItems", moreCoinsItems), ("loadingPanel", loading));
        Add<PurchaseControls>(managers, ("totalCoinsLabels", new[] { moreCoinsCoins, itemsCoins, moreCoinsItemsCoins }), ("repairCarLabel", repairPrice), ("repairCarPrice", 500));
        Add<PowerUpControls>(managers, ("fogCountLabels", new[] { hudFog, itemsFog }), ("shieldCountLabels", new[] { hudShield, itemsShield }),
            ("fogButton", fogButton), ("shieldButton", shieldButton));
        Add<SoundManager>(managers, ("music", Audio(Obj("MusicPlayer"), "raceMusic", 60f)));
        Add<ScoreManager>(managers, ("scoreLabel", score), ("trafficPointPrefab", trafficPoint), ("scoreCoinPrefab", scoreCoin),
            ("trafficPointsXPos", new[] { -125f, 0f, 125f }));
        Add<IABManager>(managers, ("isInitialize", false), ("priceLabels", prices), ("priceLabelsItems", itemsPrices));
        Add<FacebookSceneClient>(managers, ("postWallMenu", postWall));
        Add<InGameUIManager>(managers, ("speedLabel", speed), ("speedTextTweenScale", textScale), ("speedLabelTweenScale", speedScale),
            ("speedTextTweenColor", textColor), ("speedLabelTweenColor", speedColor), ("speedUpGo", speedUp), ("lifeCountLabel", lives), ("roadWarnings", warnings));
        Add<MistControls>(managers);
        Add<PickupControls>(managers, ("magnetProgressBar", magnetBar), ("magnetFilledSprite", magnetFill));
        Add<ObstacleGenerator>(managers, ("obstacles", obstacles));
        Add<CoinsGenerator>(managers, ("coinsArray", coins), ("coinsPositionsArray", new[] { CoinGroup("CoinsLine", 0), CoinGroup("CoinsLeft", -1.6f) }),
            ("coinsParticle", particle));
        Add<PickupGenerator>(managers, ("generationRate", 100), ("magnetGO", magnet));
        Add<TrafficGenerator>(managers, ("distanceToPlayer", 50f), ("spawnRate", new Vector2(3, 5)), ("trafficMinimumSpeed", 12f),
            ("vehiclesPrefabs", new[] { Traffic("TrafficSedan", false, 2), Traffic("TrafficTruck", true, 4) }));
        Add<RoadGenerator>(managers, ("roadPrefabsArray", new[] { Road("Road1"), Road("Road2"), Road("Road3") }), ("tunnelPrefab", tunnel),
            ("lanePositions", new Vector3(-1.6f, 0, 1.6f)), ("tunnelSpeedUpCollider", speedUpTrigger));
        Add<PlayerGenerator>(managers, ("playerPrefabsArray", Cars.Select(Player).ToArray()));
        Add<Loading>(managers);
    }
}
