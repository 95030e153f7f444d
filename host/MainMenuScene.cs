using UnityEngine;
using static Kit;

/// <summary>
/// The scenes' shared content: the cars, in the same order in the shop and in the race.
/// </summary>
internal static partial class Scenes
{
    internal sealed class Car
    {
        internal string name;
        internal int price, lives, handling, acceleration, deceleration, topSpeed, minimumSpeed, maximumSpeed;
    }

    internal static readonly Car[] Cars =
    {
        new Car { name = "Sedan", price = 0, lives = 3, handling = 2, acceleration = 1, deceleration = 1, topSpeed = 30, minimumSpeed = 20, maximumSpeed = 40 },
        new Car { name = "Coupe", price = 2000, lives = 4, handling = 3, acceleration = 2, deceleration = 2, topSpeed = 34, minimumSpeed = 22, maximumSpeed = 44 },
        new Car { name = "Sport", price = 5000, lives = 5, handling = 4, acceleration = 3, deceleration = 2, topSpeed = 38, minimumSpeed = 25, maximumSpeed = 50 },
    };

    private static VehicleProperties Vehicle(GameObject go, Car car)
    {
        return Add<VehicleProperties>(go, ("vehicleType", VehicleProperties.VehicleTypes.Player), ("lifeCount", car.lives),
            ("handling", car.handling), ("rotationAccuracy", 10), ("acceleration", car.acceleration), ("deceleration", car.deceleration),
            ("topSpeed", car.topSpeed), ("minimumSpeed", car.minimumSpeed), ("maximumSpeed", car.maximumSpeed));
    }

    /// <summary>A menu panel whose Animation clips hand on to the next menu through their events.</summary>
    private static Animation Panel(string name, GameObject parent, params (string clip, string[] events)[] clips)
    {
        Animation anim = Anim(Obj(name, parent));
        foreach ((string clip, string[] events) in clips) Clip(anim, clip, 0.5f, events);
        return anim;
    }

    private static (string, string[]) On(string clip, params string[] events) { return (clip, events); }

    private static UILabel[] MoreCoinsButtons(GameObject panel)
    {
        var prices = new UILabel[5];
        string[] packs = { "10K", "25K", "50K", "100K", "250K" };
        for (int i = 0; i < packs.Length; i++) prices[i] = Label("Price" + packs[i], Button("ButtonCoins" + packs[i], panel));
        return prices;
    }

    internal static void MainMenu()
    {
        var localization = Add<Localization>(Obj("Localization"));
        localization.languages = new[] { new TextAsset("Play = Play\nShop = Shop") { name = "English" }, new TextAsset("Play = Oyna\nShop = Magaza") { name = "Turkish" } };

        GameObject uiCameraGO = Obj("UICamera");
        Add<Camera>(uiCameraGO);
        Add<CameraResizer>(uiCameraGO);
        var uiCamera = Add<UICamera>(uiCameraGO, ("useTouch", false));

        GameObject door = Obj("GarageDoor");
        Animation doorAnim = Anim(door);
        Clip(doorAnim, "animDoor", 1f);

        GameObject cameraGO = Obj("Main Camera", z: -10, tag: "MainCamera");
        Add<Camera>(cameraGO);
        Animation camAnim = Anim(cameraGO, true);
        Clip(camAnim, "animCameraIntro", 0.5f, "CameraInitial");
        Clip(camAnim, "animCameraStart", 1.5f, "PlayMenuBringIn");
        Clip(camAnim, "animBringInToShop", 1f, "ShopMenuBringIn");
        Clip(camAnim, "animDismissToShop", 1f, "PlayMenuBringIn");
        Clip(camAnim, "animBringInToItems", 1f, "ItemsMenuBringIn");
        Clip(camAnim, "animDismissToItems", 1f, "PlayMenuBringIn");
        Clip(camAnim, "animBringInToOptions", 1f, "OptionsMenuBringIn");
        Clip(camAnim, "animDismissToOptions", 1f, "PlayMenuBringIn");

        GameObject ui = Obj("UI Root", y: 1000);

        Animation play = Panel("PlayMenu", ui, On("animPlayBringIn", "SetInputAvailable"),
            On("animPlayDismissForShop", "CameraBringInToShop"), On("animPlayDismissForItems", "CameraBringInToItems"),
            On("animPlayDismissForOptions", "CameraBringInOptions"), On("animPlayDismissForHighscore", "HighscoreMenuBringIn"));
        foreach (string b in new[] { "ButtonPlay", "ButtonShop", "ButtonOptions", "ButtonHighscore" }) Button(b, play.gameObject);
        GameObject login = Button("ButtonFacebookLogin", play.gameObject);
        GameObject logout = Button("ButtonFacebookLogout", play.gameObject);

        Animation shop = Panel("ShopMenu", ui, On("animShopBringIn", "SetLockedSprite", "SetInputAvailable"),
            On("animShopDismiss", "CameraDismissToShop"), On("animShopDismissForMoreCoins", "MoreCoinsMenuBringIn"));
        GameObject s = shop.gameObject;
        var next = Button("ButtonNext", s).GetComponent<UIButton>();
        var prev = Button("ButtonPrev", s).GetComponent<UIButton>();
        GameObject buy = Button("ButtonBuyCar", s), select = Button("ButtonSelect", s), shopPlay = Button("ButtonShopPlay", s);
        Button("ButtonShopBack", s);
        Button("ButtonMoreCoins", s);
        UILabel carName = Label("CarName", s), carLives = Label("CarLives", s), shopCoins = Label("ShopCoins", s);
        GameObject priceText = Obj("PriceText", s);
        UILabel price = Label("Price", priceText);
        GameObject selectedSign = Obj("SelectedCarSign", s);
        var lockedBig = Add<UISprite>(Obj("LockedBig", s));
        var lockedSmall = Add<UISprite>(Obj("LockedSmall", s));
        GameObject accelerationBar = Obj("AccelerationBar", s), decelerationBar = Obj("DecelerationBar", s), handlingBar = Obj("HandlingBar", s);
        foreach (GameObject bar in new[] { accelerationBar, decelerationBar, handlingBar }) Add<UITiledSprite>(bar);

        Animation items = Panel("ItemsMenu", ui, On("animItemsBringIn", "SetInputAvailable"), On("animItemsDismiss", "CameraDismissToItems"));
        Button("ButtonBuyFog", items.gameObject);
        Button("ButtonBuyShield", items.gameObject);
        Button("ButtonItemsBack", items.gameObject);
        UILabel fogCount = Label("FogCount", items.gameObject), shieldCount = Label("ShieldCount", items.gameObject), itemsCoins = Label("ItemsCoins", items.gameObject);

        GameObject confirm = Obj("MenuMoreCoinsConfirm", ui, active: false);
        Button("ButtonMenuMoreCoinsMenuApply", confirm);
        Button("ButtonMenuMoreCoinsMenuCancel", confirm);

        Animation options = Panel("OptionsMenu", ui, On("animOptionsBringIn", "SetInputAvailable"), On("animOptionsDismiss", "CameraDismissToOptions"));
        GameObject music = Button("Music", options.gameObject), sound = Button("Sound", options.gameObject);
        var musicBox = Add<UICheckbox>(music);
        var soundBox = Add<UICheckbox>(sound);
        GameObject language = Obj("Language", options.gameObject);
        Box(language, 1, 1, 1);
        Add<UIPopupList>(language);
        Add<LanguageSelection>(language);
        Button("PlayerName", options.gameObject);
        Button("ButtonOptionsBack", options.gameObject);

        Animation highscore = Panel("HighScoreMenu", ui, On("animHighScoreBringIn", "SetInputAvailable"), On("animHighScoreDismiss", "PlayMenuBringIn"));
        GameObject h = highscore.gameObject;
        var nextPage = Button("ButtonNextPage", h).GetComponent<UIButton>();
        var prevPage = Button("ButtonPrevPage", h).GetComponent<UIButton>();
        Button("ButtonHighScoreBack", h);
        UILabel bestScore = Label("BestScore", h);
        UILabel[] names = Labels(h, "Name", "1", "2", "3", "4", "5");
        UILabel[] scores = Labels(h, "Score", "1", "2", "3", "4", "5");

        Animation moreCoins = Panel("MoreCoinsMenu", ui, On("animMoreCoinsBringIn", "SetInputAvailable"),
            On("animMoreCoinsDismiss", "DisableMoreCoinsMenu", "ShopMenuBringIn"), On("animMoreCoinsDismissForItems", "ItemsMenuBringInFromMoreCoins"));
        UILabel[] prices = MoreCoinsButtons(moreCoins.gameObject);
        Button("ButtonMoreCoinsBack", moreCoins.gameObject);
        UILabel moreCoinsCoins = Label("MoreCoinsCoins", moreCoins.gameObject);

        GameObject rate = Obj("RateGameMenu", ui, active: false);
        Button("ButtonRateYes", rate);
        Button("ButtonRateLater", rate);

        Label("LoadingLabel", Obj("LoadingPanel", ui), "Loading");

        foreach (Animation a in new[] { camAnim, play, shop, items, options, highscore, moreCoins })
            Add<AnimationEvents>(a.gameObject, ("cameraAnim", camAnim), ("garageDoor", doorAnim), ("playMenuAnim", play), ("optionsMenuAnim", options),
                ("shopMenuAnim", shop), ("highscoreMenuAnim", highscore), ("itemsMenuAnim", items), ("moreCoinsMenuAnim", moreCoins));

        GameObject garage = Obj("Garage");
        var cars = new GameObject[Cars.Length];
        for (int i = 0; i < Cars.Length; i++)
        {
            cars[i] = Obj(Cars[i].name, garage, active: i == 0);
            Vehicle(cars[i], Cars[i]);
            Add<ShopAttributes>(cars[i], ("price", Cars[i].price), ("carName", Cars[i].name));
            Body(cars[i]);
        }
        GameObject carView = Obj("CarViewCamera", garage);
        Add<Camera>(carView);
        Add<UIViewport>(carView, ("sourceCamera", cameraGO.GetComponent<Camera>()), ("topLeft", Obj("ViewTopLeft", garage, -2, 1).transform),
            ("bottomRight", Obj("ViewBottomRight", garage, 2, -1).transform));

        PopupCamera(uiCamera);

        GameObject managers = Obj("Managers");
        Add<TopListScript>(managers, ("nameLabels", names), ("scoreLabels", scores));
        Add<MainMenuButtonManager>(managers, ("camAnim", camAnim), ("garageDoor", doorAnim), ("playMenuAnim", play), ("optionsMenuAnim", options),
            ("shopMenuAnim", shop), ("highScoreMenuAnim", highscore), ("itemsMenuAnim", items), ("moreCoinsMenuAnim", moreCoins),
            ("musicButton", musicBox), ("soundFxButton", soundBox), ("buttonShopPrev", prev), ("buttonShopNext", next),
            ("buttonHighscoreNext", nextPage), ("buttonHighscorePrev", prevPage), ("rateGameMenu", rate));
        Add<GameManager>(managers, ("uiCamera", uiCamera), ("loadingPanel", GameObject.Find("LoadingPanel")));
        Add<ShopManager>(managers, ("priceTextGO", priceText), ("priceLabel", price), ("lifeCountLabel", carLives), ("carNameLabel", carName),
            ("accelerationLabelT", accelerationBar.transform), ("decelerationLabelT", decelerationBar.transform), ("handlingLabelT", handlingBar.transform),
            ("selectedCarSign", selectedSign), ("buyCarButton", buy), ("selectCarButton", select), ("shopPlayButton", shopPlay),
            ("lockedSpriteBig", lockedBig), ("lockedSpriteSmall", lockedSmall), ("menuMoreCoinsConfirmMenu", confirm), ("itemsMenu", items.gameObject),
            ("carPrefabsArray", cars));
        Add<PurchaseControls>(managers, ("totalCoinsLabels", new[] { shopCoins, itemsCoins, moreCoinsCoins }));
        Add<PowerUpControls>(managers, ("fogCountLabels", new[] { fogCount }), ("shieldCountLabels", new[] { shieldCount }));
        Add<SoundManager>(managers, ("music", Audio(Obj("MusicPlayer"), "menuMusic", 60f)));
        Add<ScoreManager>(managers, ("bestScoreLabel", bestScore));
        Add<IABManager>(managers, ("isInitialize", true), ("publicKey", "store-public-key"), ("priceLabels", prices), ("priceLabelsItems", new UILabel[0]));
        Add<FacebookSceneClient>(managers, ("loginButton", login), ("logoutButton", logout));
        Add<AdMobManager>(managers, ("publisherID", "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX"), ("iosPublisherID", "ca-app-pub-XXXXXXXXXXXXXXXX/XXXXXXXXXX"),
            ("bannerPosition", AdMobLocation.BottomCenter), ("bannerType", AdMobBanner.SmartBanner), ("isInit", true), ("testDevices", new[] { "device-0001" }));
        Add<Loading>(managers);
    }

    /// <summary>The house-ad popup: its own camera, hidden window and buttons, far from the menus.</summary>
    private static void PopupCamera(UICamera uiCamera)
    {
        GameObject popupCamera = Obj("PopupCamera", y: -1000);
        Add<Camera>(popupCamera).enabled = false;
        Animation anim = Anim(popupCamera);
        Clip(anim, "popup_coming", 0.5f);
        Clip(anim, "popup_going", 0.5f);
        GameObject background = Obj("PopupBackground", popupCamera, z: 6);
        GameObject window = Obj("PopupWindow", popupCamera, z: 5);
        var text = Add<TextMesh>(Obj("PopupText", window, 0, 1));
        GameObject yes = Obj("PopupYes", window, -2, -1);
        GameObject no = Obj("PopupNo", window, 2, -1);
        Box(yes, 1.5f, 0.8f, 0.5f);
        Box(no, 1.5f, 0.8f, 0.5f);
        GameObject icon = Obj("PopupIcon", window, -3, 1);
        GameObject banner = Obj("PopupBanner", window, 0, 2.5f);
        foreach (GameObject image in new[] { icon, banner })
        {
            Body(image);
            Add<Geometry>(image);
            Box(image, 1, 1, 0.5f);
        }
        Add<Popup>(popupCamera, ("bgObj", background), ("popupObj", window), ("Text", text), ("TextYes", Add<TextMesh>(yes)),
            ("TextNo", Add<TextMesh>(no)), ("Icon", icon), ("Banner", banner), ("pubUICam", uiCamera));
    }
}
