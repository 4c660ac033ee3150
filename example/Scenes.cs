/*
 * Assembles every scene and prefab of the game from code and stands in for the physics and the
 * touch screen during a ride. Register wraps each prefab builder in Engine.Prefab, keeps the
 * results in static fields and maps each scene name to a builder method, with one Level builder
 * shared by all worlds. The scene builders attach the game's scripts to generated objects and wire
 * them to each other: panels, dialogs, the store, the HUD, pickups and terrain. Click and Press
 * hook buttons and event triggers to those scripts' methods. Reach, Tap and Pointer send trigger
 * messages and pointer events directly, with no physics step or raycast involved.
 */
using System;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds in code what the game's scene and prefab files would hold, and plays the physics' part in a ride.
/// Art is blank. Register after every Engine.Reset: the prefabs are made anew.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Each name is both a scene registered to Level and a Resources path under Worlds/ loaded by
    /// the menu; the array order is the world carousel's order, so easyone is Item0.
    /// </summary>
    public static readonly string[] worlds = { "easyone", "mountains" };
    /// <summary>
    /// Set by Register and read by the scene builders when a scene is built, so a scene loaded
    /// before Register finds them null.
    /// </summary>
    public static GameObject serverManagerPrefab, rustyPrefab, oldjohnnyPrefab;

    public static void Register(string serverUrl)
    {
        serverManagerPrefab = Engine.Prefab(() => Obj("ServerManager").AddComponent<ServerManager>().gameObject);
        // The URL is written on the prefab object returned by Engine.Prefab, outside the builder
        // lambda.
        serverManagerPrefab.GetComponent<ServerManager>().serverUrl = serverUrl;
        // A price of 0 makes rusty the free vehicle and oldjohnny costs 15000; each parts and
        // tiers array has four entries, as many as the four upgrade slots MainMenu builds.
        rustyPrefab = Engine.Prefab(() => Vehicle("rusty", 0, new[] { 0, 1, 2, 3 }, new[] { 1, 1, 1, 1 }));
        oldjohnnyPrefab = Engine.Prefab(() => Vehicle("oldjohnny", 15000, new[] { 0, 1, 2, 4 }, new[] { 2, 2, 2, 2 }));
        // Only oldjohnny gets this ratio; rusty keeps whatever CarScript starts with.
        oldjohnnyPrefab.GetComponent<CarScript>().minFuelConsumptionRatio = 0.5f;
        Engine.RegisterScene("Loader", Loader);
        Engine.RegisterScene("Main", MainMenu);
        Engine.RegisterScene("GameUI", GameUI);
        // Every world name maps to the same Level builder, so both worlds build the same track.
        foreach (var world in worlds) Engine.RegisterScene(world, Level);
    }

    #region Helpers
    /// <summary>
    /// Every object gets a RectTransform so that Rect and the row prefab can cast its transform;
    /// SetParent with false keeps local values, and a null parent leaves the object at the scene
    /// root. Panels opened later are built with active false.
    /// </summary>
    public static GameObject Obj(string name, Transform parent = null, bool active = true)
    {
        var g = new GameObject(name, typeof(RectTransform));
        g.transform.SetParent(parent, false);
        g.SetActive(active);
        return g;
    }

    public static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component
    {
        return Obj(name, parent, active).AddComponent<T>();
    }

    static RectTransform Rect(string name, Transform parent, float width, float height = 100, bool active = true)
    {
        var rect = (RectTransform)Obj(name, parent, active).transform;
        rect.sizeDelta = new Vector2(width, height);
        return rect;
    }

    static Text Label(string name, Transform parent) { return Add<Text>(name, parent); }

    /// <summary>
    /// The button also carries a Text whose caption is its own name; a null onClick leaves the
    /// button with no listener so a caller can add one once its target exists.
    /// </summary>
    static Button Click(string name, Transform parent, UnityAction onClick)
    {
        var button = Add<Button>(name, parent);
        button.gameObject.AddComponent<Text>().text = name;
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    /// <summary>
    /// Reuses an EventTrigger already on the object, so repeated calls add entries to one trigger
    /// instead of adding a second component; the event data is ignored and the action takes no
    /// arguments.
    /// </summary>
    static void Press(GameObject target, EventTriggerType type, UnityAction action)
    {
        var trigger = target.GetComponent<EventTrigger>() ?? target.AddComponent<EventTrigger>();
        var entry = new EventTrigger.Entry { eventID = type };
        entry.callback.AddListener(data => action());
        trigger.triggers.Add(entry);
    }

    /// <summary>
    /// A fresh texture of the given size, with a sprite covering all of it and its pivot centred;
    /// nothing is drawn on it.
    /// </summary>
    static Sprite Blank(int width, int height) { return Sprite.Create(new Texture2D(width, height), new UnityEngine.Rect(0, 0, width, height), new Vector2(0.5f, 0.5f)); }

    /// <summary>
    /// Names are the base name plus index, so 10 marks become Mark0 to Mark9.
    /// </summary>
    static GameObject[] Children(Transform parent, int count, string name)
    {
        return Enumerable.Range(0, count).Select(i => Obj(name + i, parent)).ToArray();
    }
    #endregion

    #region Prefabs
    /// <summary>
    /// Both vehicles get a RustyScript, differing only in the arguments and fields set here; the
    /// root is tagged Player and every part hangs under it.
    /// </summary>
    static GameObject Vehicle(string identifier, int price, int[] parts, int[] tiers)
    {
        var root = new GameObject(identifier) { tag = "Player" };
        var car = root.AddComponent<RustyScript>();
        car.identifier = identifier;
        car.price = price;
        car.preview = Blank(200, 100);
        car.upgradeParts = parts;
        car.upgradePriceTiers = tiers;
        car.chassis = new GameObject("chassis");
        car.chassis.transform.SetParent(root.transform);
        car.chassis.AddComponent<Rigidbody2D>();
        // Reach passes the chassis's Collider2D, this polygon, as the argument of each pickup's
        // trigger message.
        car.chassis.AddComponent<PolygonCollider2D>();
        car.chassis.AddComponent<SpringJoint2D>();
        car.chassis.AddComponent<SpringJoint2D>();
        var material = new PhysicsMaterial2D();
        // The wheels share one PhysicsMaterial2D and sit one unit either side of the root, half a
        // unit below it.
        car.frontWheel = Wheel("wheel_front", root, material, new Vector3(1, -0.5f));
        car.rearWheel = Wheel("wheel_rear", root, material, new Vector3(-1, -0.5f));
        foreach (var axel in new[] { "axel_front", "axel_rear" }) new GameObject(axel).AddComponent<HingeJoint2D>().transform.SetParent(root.transform);
        new GameObject("dust").AddComponent<ParticleSystem>().transform.SetParent(root.transform);
        new GameObject("smoke").AddComponent<ParticleSystem>().transform.SetParent(root.transform);
        car.character = new GameObject("driver");
        car.character.transform.SetParent(car.chassis.transform);
        // The driver hangs off the chassis with one hinge joint as its only joint in
        // characterJoints.
        car.characterJoints = new Joint2D[] { car.character.AddComponent<HingeJoint2D>() };
        var head = new GameObject("head");
        head.transform.SetParent(car.character.transform);
        head.AddComponent<CircleCollider2D>();
        // The head's collider reports to the vehicle root, not to the chassis it rides on.
        head.AddComponent<HeadCollisionScript>().car = root;
        return root;
    }

    static GameObject Wheel(string name, GameObject root, PhysicsMaterial2D material, Vector3 position)
    {
        var wheel = new GameObject(name);
        wheel.transform.SetParent(root.transform);
        wheel.transform.localPosition = position;
        // Reach sets this rigidbody's angular velocity on the rear wheel, so a wheel without it
        // makes Reach throw.
        wheel.AddComponent<Rigidbody2D>();
        wheel.AddComponent<CircleCollider2D>().sharedMaterial = material;
        return wheel;
    }

    /// <summary>A pickup: a trigger, and a first child whose clip flies it to the car and then destroys it.</summary>
    static GameObject Pickup<T>(string name) where T : CollectableScript
    {
        var root = new GameObject(name);
        // The collider is a trigger, which makes a pickup respond to OnTriggerEnter2D, the message
        // Reach sends.
        root.AddComponent<CircleCollider2D>().isTrigger = true;
        root.AddComponent<T>();
        var sprite = new GameObject("sprite");
        sprite.transform.SetParent(root.transform);
        // The clip lasts 0.5 and ends with the Destroy event, handled by the DestroyScript on the
        // same child.
        sprite.AddComponent<Animation>().clip = new AnimationClip { length = 0.5f, endEvent = "Destroy" };
        sprite.AddComponent<DestroyScript>().objectToDestroy = root;
        sprite.AddComponent<SpriteRenderer>();
        sprite.AddComponent<RotatorScript>();
        return root;
    }
    #endregion

    #region Scenes
    static void Loader()
    {
        // Each manager is a lazily made prefab, except the server manager, which is the shared one
        // from Register carrying the server URL.
        var loader = Obj("Loader").AddComponent<Loader>();
        loader.serverManager = serverManagerPrefab;
        loader.storeManager = Engine.Prefab(() => Obj("StoreManager").AddComponent<StoreManager>().gameObject);
        loader.adManager = Engine.Prefab(() => Obj("AdManager").AddComponent<AdManager>().gameObject);
        loader.audioManager = Engine.Prefab(() =>
        {
            var audio = Obj("AudioManager").AddComponent<AudioManagerImpl>();
            audio.audioMixer = new AudioMixer { name = "Mixer" };
            // All six snapshots point at the one mixer created just above.
            AudioMixerSnapshot Snapshot(string name) { return new AudioMixerSnapshot { name = name, audioMixer = audio.audioMixer }; }
            audio.audioOnSnapshot = Snapshot("on");
            audio.audioOffSnapshot = Snapshot("off");
            audio.menuSnapshot = Snapshot("menu");
            audio.gameplaySnapshot = Snapshot("gameplay");
            audio.pausedSnapshot = Snapshot("paused");
            audio.wastedSnapshot = Snapshot("wasted");
            // Music sources are kept in this order: menu music at index 0, ride music at index 1.
            audio.musicSources = new[] { Add<AudioSource>("menuMusic", audio.transform), Add<AudioSource>("rideMusic", audio.transform) };
            audio.clickAudioSource = Add<AudioSource>("click", audio.transform);
            return audio.gameObject;
        });
        var overlay = Add<Canvas>("LoaderCanvas");
        var sceneLoader = Add<SceneLoader>("SceneLoader", overlay.transform);
        var animator = sceneLoader.gameObject.AddComponent<Animator>();
        // OnAnimationEnd is reached only through this animator event; the scene wires no other
        // call to it.
        animator.AddEvent("loaded=true", "OnAnimationEnd");
    }

    static void MainMenu()
    {
        var canvas = Add<Canvas>("Canvas").transform;
        var menu = Add<MenuScript>("Menu");
        menu.canvas = canvas;
        var camera = Add<Camera>("MenuCamera");
        var menuCamera = Add<MenuCameraScript>("MenuCameraRig");
        menuCamera.camera = camera;

        // The panels, bottom to top: the last active one takes the keys first.
        menu.worldPanel = Obj("WorldPanel", canvas, false);
        // The cast gives each lambda a delegate type, so Select yields the IEnumerable of Func
        // that Carousel takes; each world item gets its World from Resources, a lock icon and a
        // friends leaderboard.
        var worldScroll = Carousel(menu.worldPanel.transform, worlds.Select(w => (Func<Transform, SelectableScript>)(item =>
        {
            var script = item.gameObject.AddComponent<WorldScript>();
            script.world = Resources.Load<World>("Worlds/" + w);
            script.lockIcon = Obj("lock", item);
            Leaderboard(item, w);
            return script;
        })));
        // The menu camera follows the world carousel's content, not the car carousel's.
        menuCamera.imageHolder = worldScroll.content.gameObject;
        Click("Leaderboard", menu.worldPanel.transform, menu.ShowLeaderboard);

        menu.carPanel = Obj("CarPanel", canvas, false);
        Carousel(menu.carPanel.transform, new[] { rustyPrefab, oldjohnnyPrefab }.Select(p => (Func<Transform, SelectableScript>)(item =>
        {
            var script = item.gameObject.AddComponent<VehicleScript>();
            script.prefab = p;
            script.lockIcon = Obj("lock", item);
            return script;
        })));
        // Escape on this Back button returns from the car panel to the world panel, as a click on
        // it does.
        Click("Back", menu.carPanel.transform, () => menu.Navigate(menu.worldPanel)).gameObject.AddComponent<KeyboardButtonScript>().keys = new[] { KeyCode.Escape };

        menu.upgradePanel = Obj("UpgradePanel", canvas, false);
        menu.vehiclePreviewImage = Add<Image>("Preview", menu.upgradePanel.transform);
        // No sliders are built; the four UpgradeScripts below carry the upgrade display.
        menu.upgradeSliders = new Slider[0];
        Click("Start", menu.upgradePanel.transform, menu.StartGame);
        Click("Back", menu.upgradePanel.transform, () => menu.Navigate(menu.carPanel)).gameObject.AddComponent<KeyboardButtonScript>().keys = new[] { KeyCode.Escape };

        var header = Obj("Header", canvas).transform;
        menu.jamsText = Label("Jams", header);
        menu.coinsText = Label("Coins", header);
        // The language entry is a plain 50-wide RectTransform with no Button.
        menu.languageButton = Rect("Language", header, 50);
        // Created before the header button whose lambda captures it and filled in further down.
        var settings = Obj("Settings", canvas, false);
        Click("SettingsButton", header, () => menu.Show(settings));
        // Built with no listener because the gift panel does not exist yet; the listener that
        // shows it is added once that panel is made.
        menu.freeGiftButton = Click("FreeGift", header, null);
        // This is the caption Text that Click put on the button itself.
        menu.freeGiftText = menu.freeGiftButton.GetComponent<Text>();
        menu.freeGiftAnimator = menu.freeGiftButton.gameObject.AddComponent<Animator>();
        menu.freeGiftPopUpTransform = Rect("FreeGiftPopUp", header, 300, 200, false);
        Click("FreeGiftInfo", header, menu.ShowFreeGiftPopUp);
        Click("Facebook", header, menu.OpenFacebook);
        Click("Invite", header, menu.Invite);

        // The converter's storeScript stays unset until the store is built and assigned below.
        var converter = menu.converterScript = Add<ConverterScript>("Converter", canvas, false);
        converter.jamsText = Label("Jams", converter.transform);
        Click("Convert", converter.transform, converter.Convert);
        Click("Close", converter.transform, () => menu.Hide(converter.gameObject)).gameObject.AddComponent<KeyboardButtonScript>().keys = new[] { KeyCode.Escape };

        // Slots 0 to 3 in order, each with Name, Level and Price labels and Plus and Minus
        // buttons; all four share the converter, and Program reads nameText and levelText from
        // them.
        menu.upgradeScripts = Enumerable.Range(0, 4).Select(slot =>
        {
            var upgrade = Add<UpgradeScript>("Upgrade" + slot, menu.upgradePanel.transform);
            upgrade.slot = slot;
            upgrade.converterScript = converter;
            upgrade.nameText = Label("Name", upgrade.transform);
            upgrade.levelText = Label("Level", upgrade.transform);
            upgrade.priceText = Label("Price", upgrade.transform);
            Click("Plus", upgrade.transform, upgrade.Upgrade);
            Click("Minus", upgrade.transform, upgrade.Downgrade);
            return upgrade;
        }).ToArray();

        var overheated = menu.overheatedScript = Add<OverheatedScript>("Overheated", canvas, false);
        overheated.temperatureGauge = Add<TemperatureGaugeScript>("Gauge", overheated.transform);
        // The gauge's ten indicators are plain children Mark0 to Mark9.
        overheated.temperatureGauge.indicators = Children(overheated.temperatureGauge.transform, 10, "Mark");
        overheated.watchAdButton = Click("WatchAd", overheated.transform, overheated.WatchAd);
        overheated.jamsText = Label("Jams", overheated.transform);
        Click("UseJams", overheated.transform, overheated.UseJams);
        Click("Close", overheated.transform, () => menu.Hide(overheated.gameObject)).gameObject.AddComponent<KeyboardButtonScript>().keys = new[] { KeyCode.Escape };

        // The store opens over the converter and the cool-down dialog, so it takes the keys first.
        var store = Add<StoreScript>("Store", canvas, false);
        // Each iteration's lambda captures its own product variable, so every button buys its own
        // id.
        foreach (var product in new[] { "jams_small", "jams_medium", "jams_large", "premium" }) Click(product, store.transform, () => store.Buy(product));
        Click("Close", store.transform, () => menu.Hide(store.gameObject)).gameObject.AddComponent<KeyboardButtonScript>().keys = new[] { KeyCode.Escape };
        // Both dialogs share the one store.
        converter.storeScript = overheated.storeScript = store;

        var gift = Add<FreeGiftScript>("FreeGiftPanel", canvas, false);
        menu.dailyGift = gift.gameObject;
        gift.jamsText = Label("Jams", gift.transform);
        gift.doubleButton = Click("Double", gift.transform, gift.WatchAd);
        Click("Close", gift.transform, () => menu.Hide(gift.gameObject));
        // Added here, after the gift panel exists.
        menu.freeGiftButton.onClick.AddListener(() => menu.Show(gift.gameObject));

        menu.friendRewardPanel = Obj("FriendReward", canvas, false);
        menu.friendRewardTitleText = Label("Title", menu.friendRewardPanel.transform);
        Click("Close", menu.friendRewardPanel.transform, () => menu.Hide(menu.friendRewardPanel));

        menu.quitPanel = Obj("Quit", canvas, false);
        menu.ratePanel = Obj("Rate", canvas, false);
        // The stars panel starts hidden inside the hidden Rate panel, so it stays unseen even when
        // Rate is shown.
        menu.rateStarsPanel = Add<RateStarsPanel>("RateStars", menu.ratePanel.transform, false);
        var stars = Add<StarsScript>("Stars", menu.rateStarsPanel.transform);
        stars.parentPanel = menu.rateStarsPanel;
        foreach (var star in Children(stars.transform, 5, "Star"))
        {
            star.AddComponent<Image>();
            var script = star.AddComponent<StarScript>();
            script.emptySprite = Blank(10, 10);
            script.fullSprite = Blank(10, 10);
        }

        // The version line is also the hidden trigger of the mediation test suite.
        Click("Version", settings.transform, menu.ShowMediationTestSuite);
        var settingsScript = settings.AddComponent<SettingsScript>();
        settingsScript.playerIdText = Label("PlayerId", settings.transform);
        // Finds the Text that Click put on the Version button, so the Version button must be
        // created first; otherwise Find returns null and GetComponent on it throws.
        settingsScript.versionText = settings.transform.Find("Version").GetComponent<Text>();
        var audioSettings = settings.AddComponent<AudioSettingsScript>();
        audioSettings.musicToggle = Add<Toggle>("MusicOff", settings.transform);
        // The new toggle value is ignored; each change just calls the toggle method.
        audioSettings.musicToggle.onValueChanged.AddListener(on => audioSettings.ToggleMusic());
        audioSettings.sfxToggle = Add<Toggle>("SfxOff", settings.transform);
        audioSettings.sfxToggle.onValueChanged.AddListener(on => audioSettings.ToggleSfx());
        var quality = settings.AddComponent<QualityScript>();
        Click("QualityUp", settings.transform, quality.IncreaseQuality);
        Click("QualityDown", settings.transform, quality.DecreaseQuality);
        // The receiver is evaluated first, so the FPS object already exists when Find looks it up
        // and gets a Text assigned as its display.
        Add<FPS>("FPS", settings.transform).text = settings.transform.Find("FPS").gameObject.AddComponent<Text>();
        Click("Close", settings.transform, () => menu.Hide(settings)).gameObject.AddComponent<KeyboardButtonScript>().keys = new[] { KeyCode.Escape };

        var modal = Add<ModalPanel>("Modal", canvas);
        var popUp = Obj("PopUp", modal.transform, false);
        modal.panelGameObject = popUp;
        modal.popUpTransform = (RectTransform)popUp.transform;
        modal.animator = popUp.AddComponent<Animator>();
        // OnHideAnimationEnd is reached through this hide event on the pop-up's animator.
        modal.animator.AddEvent("hide", "OnHideAnimationEnd");
        popUp.AddComponent<ModalNestedPanel>();
        modal.titleText = Label("Title", popUp.transform);
        modal.messageText = Label("Message", popUp.transform);
        modal.yesButton = Click("Yes", popUp.transform, null);
        var yesKey = modal.yesButton.gameObject.AddComponent<KeyboardButtonScript>();
        yesKey.keys = new[] { KeyCode.Return };
        // Return presses Yes without consuming other keys; the Yes and No buttons get no click
        // listener here.
        yesKey.consumeAllKeys = false;
        modal.noButton = Click("No", popUp.transform, null);
        modal.noButton.gameObject.AddComponent<KeyboardButtonScript>().keys = new[] { KeyCode.Escape };
    }

    /// <summary>A snapping carousel: a ScrollRect view over items 200 wide, with its select button.</summary>
    static ScrollRect Carousel(Transform panel, System.Collections.Generic.IEnumerable<Func<Transform, SelectableScript>> items)
    {
        // The view and its content are both 600 wide and each item 200, with a gap of 20 given to
        // ScrollRectScript.
        var view = Rect("Carousel", panel, 600);
        var scroll = view.gameObject.AddComponent<ScrollRect>();
        scroll.content = Rect("Content", view, 600);
        var carousel = view.gameObject.AddComponent<ScrollRectScript>();
        carousel.gap = 20;
        int i = 0;
        // The factories run in order on Item0, Item1 and so on; the SelectableScript each returns
        // is not kept here.
        foreach (var item in items) item(Rect("Item" + i++, scroll.content, 200));
        // Select is placed on the panel beside the carousel; Program finds the car panel's Select
        // button by that name.
        carousel.selectButton = Click("Select", panel, carousel.Select).gameObject;
        scroll.onValueChanged.AddListener(carousel.OnScroll);
        return scroll;
    }

    static void Leaderboard(Transform parent, string world)
    {
        var board = Add<LeaderboardScript>("Friends", parent);
        board.world = world;
        // One row prefab is built per call, so each world's leaderboard has its own.
        var row = Engine.Prefab(() =>
        {
            var script = Add<LeaderboardRowScript>("Row");
            ((RectTransform)script.transform).sizeDelta = new Vector2(400, 60);
            script.positionText = Label("Position", script.transform);
            script.nameText = Label("Name", script.transform);
            script.scoreText = Label("Score", script.transform);
            script.photoImage = Add<Image>("Photo", script.transform);
            return script.gameObject;
        });
        // Three rows, each a child holding a NestedPrefabScript that points at that world's row
        // prefab.
        board.rows = Children(board.transform, 3, "Row");
        foreach (var r in board.rows) r.AddComponent<NestedPrefabScript>().prefab = row;
        board.connectPrompt = Obj("Connect", board.transform);
        board.invitePrompt = Obj("Invite", board.transform);
        board.loginButton = Add<Button>("Login", board.transform);
        Label("Caption", board.loginButton.transform);
        board.loginButton.onClick.AddListener(board.Login);
    }

    static void GameUI()
    {
        var ui = Add<UIScript>("UI");
        // The HUD root carries both the EventSystem tag and an EventSystem component.
        ui.tag = "EventSystem";
        ui.gameObject.AddComponent<EventSystem>();
        var hud = ui.transform;
        ui.metersText = Label("Meters", hud);
        ui.coinsText = Label("Coins", hud);
        ui.fuelGauge = Add<FuelGaugeScript>("Fuel", hud);
        Children(ui.fuelGauge.transform, 4, "Bar");
        ui.fuelLowWarning = Obj("FuelLow", hud, false);
        ui.speedometer = Add<SpeedometerScript>("Speedometer", hud);
        ui.speedometer.needle = Obj("Needle", ui.speedometer.transform);
        ui.speedometer.odometerText = Label("Odometer", ui.speedometer.transform);
        ui.progressImage = Add<Image>("Progress", hud);
        ui.bestProgressImage = Add<Image>("Best", hud);
        // Gas is created by the first call and found by name for the second, so its PointerDown
        // and PointerUp entries land on one EventTrigger; Program's pointer-down and pointer-up on
        // Gas reach GoPressed here. Brake is built the same way.
        Press(Obj("Gas", hud), EventTriggerType.PointerDown, () => ui.GoPressed(true));
        Press(hud.Find("Gas").gameObject, EventTriggerType.PointerUp, () => ui.GoPressed(false));
        Press(Obj("Brake", hud), EventTriggerType.PointerDown, () => ui.StopPressed(true));
        Press(hud.Find("Brake").gameObject, EventTriggerType.PointerUp, () => ui.StopPressed(false));
        Click("Pause", hud, ui.Pause);
        ui.refuelAdButton = Click("RefuelAd", hud, ui.RefuelByAd);
        ui.refuelJamsButton = Click("RefuelJams", hud, ui.RefuelByJams);
        ui.refuelJamsText = Label("RefuelJamsPrice", ui.refuelJamsButton.transform);

        ui.pausePanel = Obj("PausePanel", hud, false);
        Click("Resume", ui.pausePanel.transform, ui.Resume);
        Click("GiveUp", ui.pausePanel.transform, ui.GiveUp);
        Click("Menu", ui.pausePanel.transform, ui.Menu);

        // Both the pause and game-over panels hold a button named Menu, so a lookup for Menu must
        // be scoped to one panel, as Program does.
        ui.gameOverPanel = Obj("GameOver", hud, false);
        ui.titleText = Label("Title", ui.gameOverPanel.transform);
        ui.gameOverMetersText = Label("Meters", ui.gameOverPanel.transform);
        ui.gameOverCoinsText = Label("Coins", ui.gameOverPanel.transform);
        ui.gameOverAdButton = Click("WatchAd", ui.gameOverPanel.transform, ui.WatchGameOverAd);
        Click("Menu", ui.gameOverPanel.transform, ui.Menu);
    }

    static void Level()
    {
        var level = new GameObject("Level").AddComponent<LevelManager>();
        new GameObject("End").transform.SetParent(level.transform);
        // End is the level's only child, so GetChild(0) is it; it sits at x 400, near the
        // terrain's right end at 410.
        level.transform.GetChild(0).localPosition = new Vector3(400, 0);
        level.testCarPrefab = rustyPrefab;
        level.targetCoinValue = 1500;
        level.particleColor = new Color(0.5f, 0.4f, 0.3f);
        level.coinAudioClip = new AudioClip();
        level.fuelCanAudioClip = new AudioClip();
        level.deadAudioClip = new AudioClip();
        level.sfxAudioSource = level.gameObject.AddComponent<AudioSource>();
        level.engineAudioSource = level.gameObject.AddComponent<AudioSource>();
        level.camera = new GameObject("Camera");
        level.camera.AddComponent<Camera>();
        level.camera.AddComponent<CameraScript>();

        var spawner = level.coinSpawner = new GameObject("Coins").AddComponent<CoinSpawner>();
        spawner.bronzeCoinPrefab = Engine.Prefab(() => Pickup<CoinScript>("Bronze"));
        spawner.silverCoinPrefab = Engine.Prefab(() => Pickup<CoinScript>("Silver"));
        spawner.goldCoinPrefab = Engine.Prefab(() => Pickup<CoinScript>("Gold"));
        // Three groups of five placeholders, 4 apart at height 1; the group at 30 holds x 30, 34,
        // 38, 42 and 46.
        foreach (var x in new[] { 30, 120, 250 })
        {
            var group = new GameObject("Group" + x).AddComponent<CoinGroup>();
            group.transform.SetParent(spawner.transform);
            for (int i = 0; i < 5; i++)
            {
                var placeholder = new GameObject("Placeholder").AddComponent<CoinPlaceholder>();
                placeholder.transform.SetParent(group.transform);
                placeholder.transform.position = new Vector3(x + i * 4, 1);
            }
        }

        var fuelCan = Engine.Prefab(() => Pickup<FuelCanScript>("FuelCan"));
        foreach (var x in new[] { 60, 200 })
        {
            // The cans are instantiated straight into the scene at x 60 and 200, each pointed at
            // this level.
            var can = Object.Instantiate(fuelCan, new Vector3(x, 1), Quaternion.identity);
            can.GetComponent<FuelCanScript>().levelManager = level;
        }

        var terrain = new GameObject("Terrain").AddComponent<TerrainScript>();
        terrain.points = new[] { new Vector2(-10, 0), new Vector2(150, 4), new Vector2(410, 0) };
        // The rect starts at (-10, -10) and is 420 by 14, covering x -10 to 410 and y -10 to 4,
        // the full span and peak of the three points.
        terrain.bounds = new UnityEngine.Rect(-10, -10, 420, 14);
        new GameObject("Ice").AddComponent<IceScript>().transform.position = new Vector3(90, 2);

        var cow = new GameObject("Cow").AddComponent<CowScript>();
        cow.transform.position = new Vector3(170, 3);
        cow.spawnPrefab = Engine.Prefab(() =>
        {
            var pieces = new GameObject("CowPieces");
            // Pieces spawned by the cow get a timeTillDestroy of 3.
            pieces.AddComponent<DestroyScriptAfterTime>().timeTillDestroy = 3;
            return pieces;
        });

        var crate = new GameObject("Crate").AddComponent<SleepingObject>();
        crate.transform.position = new Vector3(140, 5);
        crate.gameObject.AddComponent<MeshRenderer>();
        crate.gameObject.AddComponent<BoxCollider2D>();
        crate.gameObject.AddComponent<Rigidbody2D>();
        var rocks = new GameObject("Rocks").AddComponent<SleepingDynamicObject>();
        rocks.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
        var rock = new GameObject("Rock");
        rock.transform.SetParent(rocks.transform);
        rock.AddComponent<CircleCollider2D>();
        rock.AddComponent<Rigidbody2D>().isKinematic = true;
    }
    #endregion

    #region Physics
    /// <summary>
    /// Plays the physics for the ride's car: moves its chassis to x, spins the rear wheel at the given speed
    /// (0..1) and sends the trigger of each pickup the chassis has reached.
    /// </summary>
    public static void Reach(float x, float speed = 0.5f)
    {
        // Only the first CarScript found is moved, so the ride must hold just one car; y is kept
        // and only x changes.
        var car = Object.FindObjectOfType<CarScript>();
        car.chassis.transform.position = new Vector3(x, car.chassis.transform.position.y);
        // Negative angular velocity turns the wheel clockwise, which rolls it to the right; the
        // default speed 0.5 gives half of referenceWheelAngularVelocity.
        car.rearWheel.GetComponent<Rigidbody2D>().angularVelocity = -speed * car.referenceWheelAngularVelocity;
        var collider = car.chassis.GetComponent<Collider2D>();
        // Every pickup with a collider at or behind x gets the message, so one already reached is
        // sent it again on each call until it is destroyed.
        foreach (var pickup in Object.FindObjectsOfType<CollectableScript>())
            if (pickup.GetComponent<Collider2D>() && pickup.transform.position.x <= x) pickup.SendMessage("OnTriggerEnter2D", collider);
    }

    /// <summary>A pointer press and release on a button, as a tap on the screen.</summary>
    public static void Tap(Component target)
    {
        // Only the click event is sent, with no down or up, which is enough to fire a Button's
        // onClick.
        ExecuteEvents.Execute(target.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
    }

    public static void Pointer<T>(Component target, ExecuteEvents.EventFunction<T> handler) where T : IEventSystemHandler
    {
        // Sends one chosen event; holding a control takes a separate down and up, as Program does
        // with Gas.
        ExecuteEvents.Execute(target.gameObject, new PointerEventData(EventSystem.current), handler);
    }

    public static bool Loaded(string scene) { return SceneManager.GetSceneByName(scene).isLoaded; }
    #endregion
}
