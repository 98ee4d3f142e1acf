/*
 * Builds the game scene in code through a single call to Build. Build first creates one GameObject
 * per manager and sets their links and tuning numbers. BuildWorld then makes the camera, borders,
 * stripe, water, player, enemy template and canvas, and BuildMenus fills that canvas with DoozyUI
 * menus, buttons and event listeners. The static fields hold the managers and key objects so the
 * small factory helpers can reach them without parameters. The helpers read those fields when they
 * run, so gameplay, progress, colorSchemes, charactersManager and canvas must already be set
 * before a menu or colorizer is made. A Starter object is created last to show the first menu.
 */
using System;
using System.Linq;
using DG.Tweening;
using DoozyUI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the scene "Scene" in code, as the scene file would: the world, the menus with their
/// buttons and on-show actions, the game events' listeners and the managers, with plain settings.
/// </summary>
public static class GameScene
{
    /// <summary>
    /// Shared with every helper below. Menu and Colorize bind to this instance's methods, so it
    /// must exist before either is called.
    /// </summary>
    public static Gameplay gameplay;
    public static ProgressManager progress;
    public static Player player;
    public static Enemies enemies;
    public static ColorSchemes colorSchemes;
    public static CharactersManager charactersManager;
    public static GameServicesManager gameServicesManager;
    public static BillingManager billingManager;
    public static GameStats gameStats;
    public static RateApp rateApp;
    public static FirstMenuShower firstMenuShower;
    public static AndroidBackButton androidBackButton;
    public static GameplayDebug gameplayDebug;
    /// <summary>
    /// Set at the end of BuildWorld. Every Menu and every label that BuildWorld places on the
    /// canvas is parented here, so BuildMenus must run after BuildWorld.
    /// </summary>
    public static Transform canvas;

    /// <summary>
    /// Gives each manager its own root GameObject named after its type, for example
    /// "ProgressManager", and returns the added component rather than the object.
    /// </summary>
    static T Manager<T>() where T : Component
    {
        return Make(typeof(T).Name).AddComponent<T>();
    }

    /// <summary>
    /// Central object factory. Children of a UI object get a RectTransform, so everything under the
    /// canvas (and under those children in turn) is UI, while world objects keep a plain Transform.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, bool active = true, float x = 0, float y = 0)
    {
        var obj = parent != null && parent.GetComponent<RectTransform>() != null ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        // Parent is set before the position, so x and y are world coordinates, not offsets from
        // the parent. With the defaults, an object lands at the world origin.
        obj.transform.parent = parent;
        obj.transform.position = new Vector3(x, y, 0);
        // Inactive objects here are the ones shown later by code or by DoozyUI, such as the menus,
        // the player and the enemy template.
        obj.SetActive(active);
        return obj;
    }

    static SpriteRenderer Sprite(string name, Transform parent, float x, float y, string color, bool active = true)
    {
        var sprite = Make(name, parent, active, x, y).AddComponent<SpriteRenderer>();
        // Used for all world sprites. The renderer gets only a tint; no sprite asset is assigned
        // here.
        sprite.color = Color.Hex(color);
        return sprite;
    }

    static Text Label(string name, Transform parent, string text, bool active = true)
    {
        var label = Make(name, parent, active).AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// The actions passed in are stored in the given order, so callers list steps such as hide,
    /// apply settings and show in the order they want. Every button starts with the "ButtonClick"
    /// sound, which JumpTrigger, the checkbox and the pause sound button clear again.
    /// </summary>
    static UIButton Button(string name, Transform parent, string label, params Action[] onClick)
    {
        var button = Make(name, parent).AddComponent<UIButton>();
        button.onClickSound = "ButtonClick";
        button.onClick.AddRange(onClick);
        // A null label adds no Text, which leaves room for callers that add their own Text
        // afterwards, such as the shop, share and coins components.
        if (label != null)
            button.gameObject.AddComponent<Text>().text = label;
        return button;
    }

    /// <summary>
    /// The elementName given here is the key that UIManager.ShowUiElement and HideUiElement look
    /// up. This is why the Show and Hide closures in BuildMenus pass the same strings as the menu
    /// names.
    /// </summary>
    static UIElement Element(GameObject obj, string name)
    {
        var element = obj.AddComponent<UIElement>();
        element.elementName = name;
        return element;
    }

    /// <summary>
    /// Adds a separate UITrigger for each call, so one object can react to the same game event
    /// several times. The challenge select menu does this with three "UpdateMenu" listeners.
    /// </summary>
    static void Listen(GameObject obj, string gameEvent, Action action)
    {
        var listener = obj.AddComponent<UITrigger>();
        listener.gameEvent = gameEvent;
        listener.onTrigger = action;
    }

    /// <summary>
    /// A menu plays the open and close sounds besides its own on-show actions.
    /// </summary>
    static T Menu<T>(string name, params Action[] onShow) where T : Component
    {
        // Menus start inactive under the canvas. Because this reads canvas, Menu can only be used
        // after BuildWorld has created it.
        var obj = Make(name, canvas, false);
        var element = Element(obj, name);
        // Callers later use Insert(0, ...) to put InitMenu and the back-button setter in front.
        // The shop's final on-show order is therefore InitMenu, ShopLengthStart, ShopImpression,
        // SetShopMenu, then PlayMenuOpenSound.
        element.onShow.AddRange(onShow);
        element.onShow.Add(gameplay.PlayMenuOpenSound);
        element.onHide.Add(gameplay.PlayMenuCloseSound);
        return obj.AddComponent<T>();
    }

    /// <summary>
    /// Wires one Colorizer to the shared schemes and progress. colorIndex is used both as the
    /// normal and as the locked index. The locked flag turns on both lockedColorEnabled and
    /// maxByProgress, which a caller may switch off again afterwards.
    /// </summary>
    static Colorizer Colorize(Component target, int colorIndex, bool manual = false, bool locked = false)
    {
        var colorizer = target.gameObject.AddComponent<Colorizer>();
        colorizer.colorSchemes = colorSchemes;
        colorizer.gameplay = gameplay;
        colorizer.progress = progress;
        colorizer.colorIndex = colorIndex;
        colorizer.manualColorIndex = manual;
        colorizer.lockedColorEnabled = colorizer.maxByProgress = locked;
        colorizer.lockedColorIndex = colorIndex;
        colorizer.images = new Image[0];
        // Only a Text or SpriteRenderer target fills a list. Any other component, such as the shop
        // preview's Transform, leaves both lists empty for the caller to fill.
        colorizer.texts = target is Text text ? new[] { text } : new Text[0];
        colorizer.sprites = target is SpriteRenderer sprite ? new[] { sprite } : new SpriteRenderer[0];
        // Each colorizer reacts to the "UpdateColor" game event on its own object, so a colour
        // change reaches every colorized item without a central list.
        Listen(target.gameObject, "UpdateColor", colorizer.OnChallengeIndexChanged);
        return colorizer;
    }

    /// <summary>
    /// Character 0 is the lock, 1 the free one, the others cost coins.
    /// </summary>
    static Characters CharacterSet(GameObject obj, bool sprites)
    {
        var characters = obj.AddComponent<Characters>();
        characters.charactersManager = charactersManager;
        // The set has one entry per character, sized from charactersManager.characterNumber, which
        // must be set first. With 5 entries, objects Character0 to Character4 are made. As sprites
        // they sit at the parent's world position; as labels, entry 0 reads "LOCKED" and the rest
        // read "CHARACTER 1" to "CHARACTER 4".
        characters.characters = Enumerable.Range(0, charactersManager.characterNumber).Select(i => sprites
            ? Sprite("Character" + i, obj.transform, obj.transform.position.x, obj.transform.position.y, "#FFFFFF").gameObject
            : Label("Character" + i, obj.transform, i == 0 ? "LOCKED" : "CHARACTER " + i).gameObject).ToArray();
        return characters;
    }

    static ShopButton MakeShopButton(Transform parent, params Action[] onClick)
    {
        // The label is null, so the button has no Text yet, and the Text added next becomes the
        // one that shows the coin count.
        var button = Button("ShopButton", parent, null, onClick).gameObject.AddComponent<ShopButton>();
        button.coinsText = button.gameObject.AddComponent<Text>();
        button.progress = progress;
        return button;
    }

    /// <summary>
    /// The disabled share button, shown while there is no score, shares nothing.
    /// </summary>
    static ShareButton MakeShareButton(Transform parent, ShareImage shareImage, bool disabled)
    {
        // Both variants share the setup below. Only the enabled one gets click actions, so the
        // disabled one just plays the click sound.
        var button = Button(disabled ? "DisabledShareButton" : "ShareButton", parent, null).gameObject.AddComponent<ShareButton>();
        if (!disabled)
            button.GetComponent<UIButton>().onClick.AddRange(new Action[] { button.OnButtonClick, gameStats.ShareButton });
        button.scoreText = button.gameObject.AddComponent<Text>();
        button.AppleIcon = Label("AppleIcon", button.transform, "APP STORE").gameObject;
        button.AndroidIcon = Label("AndroidIcon", button.transform, "GOOGLE PLAY").gameObject;
        button.progress = progress;
        button.shareImage = shareImage;
        return button;
    }

    /// <summary>
    /// A SoundButton that toggles through its own OnButtonClick and switches between two child
    /// labels for the on and off states.
    /// </summary>
    static SoundButton MakeSoundButton(Transform parent)
    {
        var button = Button("SoundButton", parent, null).gameObject.AddComponent<SoundButton>();
        button.GetComponent<UIButton>().onClick.Add(button.OnButtonClick);
        button.soundOnIcon = Label("SoundOnIcon", button.transform, "SOUND ON").gameObject;
        button.soundOffIcon = Label("SoundOffIcon", button.transform, "SOUND OFF").gameObject;
        return button;
    }

    /// <summary>
    /// Runs in three phases: create every manager, wire their links and tuning values, then build
    /// the world and the menus. Managers are created first so every field is non-null by the time
    /// another object copies or binds to it.
    /// </summary>
    public static void Build()
    {
        progress = Manager<ProgressManager>();
        rateApp = Manager<RateApp>();
        gameStats = Manager<GameStats>();
        Manager<FlurryEvents>();
        firstMenuShower = Manager<FirstMenuShower>();
        charactersManager = Manager<CharactersManager>();
        colorSchemes = Manager<ColorSchemes>();
        gameServicesManager = Manager<GameServicesManager>();
        billingManager = Manager<BillingManager>();
        var volumes = Manager<Volumes>();
        var banner = Manager<Banner>();
        androidBackButton = Manager<AndroidBackButton>();
        gameplay = Manager<Gameplay>();
        // The debug component shares the gameplay object instead of getting its own root.
        gameplayDebug = gameplay.gameObject.AddComponent<GameplayDebug>();

        progress.gameplay = gameplay;
        progress.rateApp = rateApp;
        progress.maxChallengeIndex = 5;
        progress.maxEnemyNumber = 999;
        progress.maxCoinsNumber = 99999;
        rateApp.progress = progress;
        firstMenuShower.gameplay = gameplay;
        firstMenuShower.rateApp = rateApp;
        charactersManager.progress = progress;
        // This must be set before CharacterSet runs in BuildWorld and BuildMenus, because it fixes
        // how many character entries each set creates.
        charactersManager.characterNumber = 5;
        // Prices follow the character index. Index 0 (the lock) and index 1 (the free one) cost 0,
        // and indexes 2, 3 and 4 cost 100, 250 and 500. The array length matches characterNumber,
        // 5.
        charactersManager.characterPrices = new[] { 0, 0, 100, 250, 500 };
        gameServicesManager.progress = progress;
        billingManager.progress = progress;
        // Per-sound volume overrides keyed by sound name. The three entries set 0.5 for the jump
        // and 0.8 for each coin sound.
        volumes.volumes = new[]
        {
            new Volumes.Volume { sound = "PlayerJump", volume = 0.5f },
            new Volumes.Volume { sound = "GetCoin1", volume = 0.8f },
            new Volumes.Volume { sound = "GetCoin2", volume = 0.8f }
        };
        androidBackButton.progressManger = progress;
        androidBackButton.gameplay = gameplay;
        gameplay.progress = progress;
        gameplay.waterLevel = -3.5f;
        gameplayDebug.progress = progress;
        gameplayDebug.charactersManager = charactersManager;
        gameplayDebug.gameplay = gameplay;

        // Nine entries, each naming a colour index. The first three are 1 and the last six are 2.
        colorSchemes.tutorialColorIndexes = new[] { 1, 1, 1, 2, 2, 2, 2, 2, 2 };
        // Each scheme holds three colours converted from hex strings. The locked scheme uses greys
        // in the same three-colour layout as the playable schemes.
        colorSchemes.lockedColorScheme = Scheme("LOCKED", "#808080", "#A0A0A0", "#606060");
        colorSchemes.colorSchemes = new[]
        {
            Scheme("NEON", "#FF358B", "#AEEE00", "#01B0F0"),
            Scheme("SUNSET", "#FF6B35", "#F7C548", "#7B2D8E"),
            Scheme("FOREST", "#2E8B57", "#C5E063", "#8B5A2B"),
            Scheme("OCEAN", "#0077BE", "#40E0D0", "#F4F1DE"),
            Scheme("CANDY", "#FF9AA2", "#B5EAD7", "#C7CEEA")
        };

        // The world must come before the menus: BuildWorld creates player, enemies, the stripe and
        // canvas, which BuildMenus reads.
        BuildWorld(banner);
        BuildMenus();
        // player, enemies and gameStats' links are only set after BuildWorld and BuildMenus. Menu
        // buttons already bind gameStats methods, but its fields are in place before the scene
        // starts running.
        gameplayDebug.player = player;
        gameStats.enemies = enemies;
        gameStats.gameplay = gameplay;
        gameStats.progress = progress;
        // Created last, so the starter's first Update comes after every object built here exists.
        Make("Starter").AddComponent<SceneStarter>().firstMenuShower = firstMenuShower;
    }

    static ColorSchemes.ColorScheme Scheme(string name, params string[] colors)
    {
        // Converts each hex string with Color.Hex, keeping the order, so colors[0] is the first
        // string given.
        return new ColorSchemes.ColorScheme { name = name, colors = colors.Select(Color.Hex).ToArray() };
    }

    static void BuildWorld(Banner banner)
    {
        var camera = Make("Main Camera");
        // The tag lets Camera.main find this camera. The retro screen effects are added to it as
        // components.
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>().backgroundColor = Color.Hex("#101020");
        var screenSettings = camera.AddComponent<ScreenSettings>();
        var oldTVScreen = camera.AddComponent<OLDTVScreen>();
        var oldTVTube = camera.AddComponent<OLDTVTube>();
        var vintageFilter = camera.AddComponent<CameraFilterPack_TV_Vintage>();
        // The background is a child of the camera at its origin, so it follows the camera.
        var background = Sprite("Background", camera.transform, 0, 0, "#101020").gameObject.AddComponent<Background>();
        background.screenSettings = screenSettings;

        var borders = Make("Borders").AddComponent<Borders>();
        borders.screenSettings = screenSettings;
        borders.borderDepth = 1;
        // Each border is an empty child of the Borders object with a BoxCollider2D and the
        // "Border" tag. Size and placement are left to the Borders component, which holds all
        // four.
        Transform Border(string name)
        {
            var border = Make(name, borders.transform);
            border.tag = "Border";
            border.AddComponent<BoxCollider2D>();
            return border.transform;
        }
        borders.topBorder = Border("TopBorder");
        borders.bottomBorder = Border("BottomBorder");
        borders.rightBorder = Border("RightBorder");
        borders.leftBorder = Border("LeftBorder");

        // The stripe's image and its two pivots are created as separate root objects rather than
        // as children of the stripe. The two pivots are placed at world y 6 and 4.625, and the
        // move between them uses the InOutQuad ease.
        var stripe = Make("Stripe", null).AddComponent<Stripe>();
        stripe.imageTransform = new GameObject("StripeImage", typeof(RectTransform)).transform as RectTransform;
        stripe.imageTransform.gameObject.AddComponent<Image>();
        stripe.upPivot = new GameObject("StripeUp", typeof(RectTransform)).transform as RectTransform;
        stripe.upPivot.position = new Vector3(0, 6, 0);
        stripe.downPivot = new GameObject("StripeDown", typeof(RectTransform)).transform as RectTransform;
        stripe.downPivot.position = new Vector3(0, 4.625f, 0);
        stripe.moveType = Ease.InOutQuad;
        stripe.oldTVScreen = oldTVScreen;
        stripe.gameplay = gameplay;
        // The stripe is reachable through gameServicesManager. BuildMenus later reads it back from
        // there for the gameplay menu, so this assignment must come first.
        gameServicesManager.stripe = stripe;

        // Two water sprites share one position. The semi-transparent one starts active and the
        // opaque one inactive, and both are handed to the performance manager below.
        var water = Sprite("WaterWithShader", null, 0, -4.5f, "#1E90FFA0").gameObject;
        var plainWater = Sprite("WaterWithoutShader", null, 0, -4.5f, "#1E90FF", false).gameObject;

        // The player starts inactive. The "Player" and "Enemy" layers used here must exist in the
        // project's layer settings.
        var playerObject = Make("Player", null, false);
        playerObject.tag = "Player";
        playerObject.layer = LayerMask.NameToLayer("Player");
        player = playerObject.AddComponent<Player>();
        player.gameplay = gameplay;
        player.gameServiceManager = gameServicesManager;
        player.objectTransform = playerObject.transform;
        player.body = playerObject.AddComponent<Rigidbody2D>();
        // A kinematic body is not moved by physics forces, so the player's motion comes from its
        // own velocity fields below, while the circle collider of radius 0.3 still registers
        // contacts.
        player.body.isKinematic = true;
        player.collider = playerObject.AddComponent<CircleCollider2D>();
        player.collider.radius = 0.3f;
        player.sprite = Sprite("Sprite", playerObject.transform, 0, 0, "#FFFFFF");
        player.spriteTransform = player.sprite.transform;
        // The sprite gets a manual colorizer at index 1. The player object also listens for
        // "UpdateColor" itself, so one event reaches both components.
        player.colorizer = Colorize(player.sprite, 1, true);
        player.characters = CharacterSet(player.sprite.gameObject, true);
        Listen(playerObject, "UpdateColor", player.UpdateColor);
        // Separate start positions for challenge (y 3) and endless (y 2). In challenge mode the
        // player also starts scaled to 0.2 and takes 0.5 s to grow.
        player.challengeStartPosition = new Vector3(0, 3, 0);
        player.endlessStartPosition = new Vector3(0, 2, 0);
        player.challengeStartScale = new Vector3(0.2f, 0.2f, 1);
        player.challengeStartScaleTime = 0.5f;
        player.maxMoveVelocity = 1.8f;
        player.moveAccelerationTime = 0.5f;
        player.jumpVelocity = 9;
        player.waterJumpVelocity = 3;
        player.maxFallVelocity = 8;
        player.waterFallVelocity = 1.5f;
        player.rotationVelocityUp = 360;
        player.rotationVelocityDown = 180;
        player.topRotationAngle = 30;
        player.bottomRotationAngle = -30;
        player.topContactAngle = 45;
        player.bottomContactAngle = 45;
        player.killScaleTime = 0.3f;

        // The Enemies container starts inactive.
        var enemiesObject = Make("Enemies", null, false);
        enemies = enemiesObject.AddComponent<Enemies>();
        enemies.gameplay = gameplay;
        enemies.progress = progress;
        enemies.colorSchemes = colorSchemes;
        enemies.gameServiceManager = gameServicesManager;
        enemies.firstDeltaTime = 1;
        enemies.tutorialWaveDeltaTime = 1;
        enemies.startDeltaTime = 3;
        enemies.deltaTimeStep = 0.25f;
        enemies.positionXShift = 2.3f;
        enemies.positionY = -4;
        // Ten spawn attempts per enemy, and in endless mode the colour switches every 10 enemies,
        // as the field names state.
        enemies.spawnAttemptNumber = 10;
        enemies.endlessColorSwitchEnemyNumber = 10;
        player.enemies = enemies;

        // This inactive "Enemy" object is not a live enemy. It is stored below as enemyInstance,
        // the template that Enemies works from.
        var pixel = Make("Enemy", enemiesObject.transform, false);
        pixel.tag = "Enemy";
        pixel.layer = LayerMask.NameToLayer("Enemy");
        var enemy = pixel.AddComponent<Enemy>();
        enemy.gameplay = gameplay;
        enemy.enemies = enemies;
        enemy.objectTransform = pixel.transform;
        enemy.body = pixel.AddComponent<Rigidbody2D>();
        // Unlike the player, the enemy body is dynamic with rotation frozen, so physics moves it
        // while the sprite stays upright.
        enemy.body.freezeRotation = true;
        enemy.collider = pixel.AddComponent<BoxCollider2D>();
        enemy.sprite = pixel.AddComponent<SpriteRenderer>();
        enemy.colorizer = Colorize(enemy.sprite, 1, true);
        enemy.killGridForce = pixel.AddComponent<VectorGridForce>();
        enemy.loseGridForce = pixel.AddComponent<VectorGridForce>();
        // Both grid forces are added switched off, so neither acts until the enemy code enables
        // one.
        enemy.killGridForce.enabled = enemy.loseGridForce.enabled = false;
        // Each enemy carries its own gold coin sprite as a child.
        enemy.coinObject = Sprite("Coin", pixel.transform, 0, 0, "#FFD700").gameObject;
        Listen(pixel, "UpdateColor", enemy.UpdateColor);
        enemy.liftAcceleration = 1;
        enemy.antiStackAcceleration = 2;
        enemy.borderKickVelocity = 1;
        enemy.horVelocityLimit = 1;
        enemy.upVelocityLimit = 0.3f;
        enemy.waterVelocityLimit = 1;
        enemy.deadVelocityLimit = 1;
        enemy.growTime = 0.3f;
        enemy.rotationLimit = 10;
        enemy.killAnimationTime = 0.3f;
        // Hide time has a minimum of 0.1 s, a maximum of 0.5 s and a set value of 0.3 s.
        enemy.minHideAnimationTime = 0.1f;
        enemy.maxHideAnimationTime = 0.5f;
        enemy.hideAnimationTime = 0.3f;
        enemies.enemyInstance = pixel;

        gameplay.playerObject = playerObject;
        gameplay.player = player;
        gameplay.enemiesObject = enemiesObject;
        gameplay.enemies = enemies;

        // The performance manager gets every costly effect (the three camera filters and the
        // shaded water) plus the plain water. With lowFrameRate 30 and proof times of 5 s and 2 s,
        // it has what it needs to swap effects for the plain versions.
        var perfomance = Manager<PerfomanceManager>();
        perfomance.progress = progress;
        perfomance.oldTVScreen = oldTVScreen;
        perfomance.oldTVTube = oldTVTube;
        perfomance.vintageFilter = vintageFilter;
        perfomance.waterWithShader = water;
        perfomance.waterWithoutShader = plainWater;
        perfomance.lowFrameRate = 30;
        perfomance.lowFrameRateProofTime = 5;
        perfomance.warningMessageProofTime = 2;
        gameplayDebug.perfomanceManager = perfomance;

        // Created with a RectTransform so that Make gives every child a RectTransform too. Both
        // labels below start hidden.
        canvas = new GameObject("Canvas", typeof(RectTransform)).transform;
        perfomance.perfomanceWarning = Label("PerfomanceWarning", canvas, "SLOW DEVICE: EFFECTS WILL BE TURNED OFF", false).gameObject;
        banner.banner = Label("Banner", canvas, "AD BANNER", false).gameObject;
    }

    static void BuildMenus()
    {
        // Each call returns a closure that shows or hides a UI element by name when invoked, so it
        // can sit in a button's action list. The name must match an elementName set through
        // Element.
        Action Show(string element) => () => UIManager.ShowUiElement(element);
        Action Hide(string element) => () => UIManager.HideUiElement(element);
        var back = androidBackButton;

        // The share image has its own inactive camera and an inactive group of objects drawn only
        // for sharing.
        var shareImage = Make("ShareImage").AddComponent<ShareImage>();
        var shareCamera = Make("ShareCamera", null, false);
        shareCamera.AddComponent<Camera>().backgroundColor = Color.Hex("#101020");
        shareImage.shareCamera = shareCamera.AddComponent<ShareCamera>();
        shareImage.gameObjects = Make("ShareObjects", null, false);
        shareImage.scoreText = Label("ShareScore", shareImage.gameObjects.transform, "");
        shareImage.progress = progress;
        Colorizer SharePixel(int colorIndex)
        {
            // Three sharing pixels use colour indexes 1, 2 and 3, with x = colorIndex - 2. That
            // places them at x -1, 0 and 1, all at y -1, below the share ball at (0, 1).
            var colorizer = Colorize(Sprite("SharePixel" + colorIndex, shareImage.gameObjects.transform, colorIndex - 2, -1, "#FFFFFF"), colorIndex, true);
            // Marks the colorizer as one for the share image, separate from the ones in the live
            // scene.
            colorizer.forSharing = true;
            return colorizer;
        }
        shareImage.colorizer1 = SharePixel(1);
        shareImage.colorizer2 = SharePixel(2);
        shareImage.colorizer3 = SharePixel(3);
        shareImage.characters = CharacterSet(Make("ShareBall", shareImage.gameObjects.transform, true, 0, 1), true);

        var modeSelectMenu = Menu<ModeSelectMenu>("ModeSelectMenu");
        var challengeSelectMenu = Menu<ChallengeSelectMenu>("ChallengeSelectMenu");
        var shopMenu = Menu<ShopMenu>("ShopMenu");
        var pauseMenu = Menu<PauseMenu>("PauseMenu");
        var secondChanceMenu = Menu<SecondChanceMenu>("SecondChanceMenu");
        var continueMenu = Menu<ContinueMenu>("ContinueMenu");
        var rateAppMenu = Menu<RateAppMenu>("RateAppMenu");
        var exitAppMenu = Menu<ExitAppMenu>("ExitAppMenu");
        // The gameplay menu is built without Menu, so it plays no menu open or close sounds. It
        // runs InitMenu and sets the back-button state on show, and clears that state on hide.
        var gameplayMenuObject = Make("GameplayMenu", canvas, false);
        var gameplayMenu = gameplayMenuObject.AddComponent<GameplayMenu>();
        var gameplayMenuElement = Element(gameplayMenuObject, "GameplayMenu");
        gameplayMenuElement.onShow.Add(gameplayMenu.InitMenu);
        gameplayMenuElement.onShow.Add(back.SetGameplayOrPauseMenu);
        gameplayMenuElement.onHide.Add(back.SetUndefinedMenu);
        // Gameplay listens on its own object for two events that switch it between challenge and
        // endless settings.
        Listen(gameplay.gameObject, "SetChallengeSettings", gameplay.SetChallengeSettings);
        Listen(gameplay.gameObject, "SetEndlessSettings", gameplay.SetEndlessSettings);
        gameplay.gameplayMenu = gameplayMenu;
        gameplay.pauseMenu = pauseMenu;
        billingManager.shopMenu = shopMenu;

        // Mode select
        var menu = modeSelectMenu.transform;
        // Inserted at index 0 so InitMenu and the back-button setter run before the open sound
        // that Menu already added.
        modeSelectMenu.GetComponent<UIElement>().onShow.InsertRange(0, new Action[] { modeSelectMenu.InitMenu, back.SetModeSelectMenu });
        Listen(modeSelectMenu.gameObject, "UpdateMenu", modeSelectMenu.UpdateMenu);
        modeSelectMenu.progress = progress;
        modeSelectMenu.gameServicesManager = gameServicesManager;
        // Endless starts straight from mode select: hide this menu, show the gameplay menu, then
        // start endless play.
        Button("EndlessButton", menu, "ENDLESS", Hide("ModeSelectMenu"), Show("GameplayMenu"), gameplay.StartEndlessGameplay);
        // Challenge settings are applied before the challenge select menu is asked to show, and
        // nothing starts yet. The play button there starts the challenge.
        Button("ChallengesButton", menu, "CHALLENGES", Hide("ModeSelectMenu"), gameplay.SetChallengeSettings, Show("ChallengeSelectMenu"));
        modeSelectMenu.shopButton = MakeShopButton(menu, shopMenu.OnOpenedFromMainMenu, gameStats.ShopButtonFromModes, Hide("ModeSelectMenu"), Show("ShopMenu"));
        modeSelectMenu.shareButton = MakeShareButton(menu, shareImage, false);
        // The enabled and disabled share buttons both exist and both are handed to the menu, which
        // decides which one to show.
        modeSelectMenu.disabledShareButton = MakeShareButton(menu, shareImage, true);
        modeSelectMenu.soundButton = MakeSoundButton(menu);
        var leaderboardButton = Button("LeaderboardButton", menu, "LEADERBOARD").gameObject.AddComponent<LeaderboardButton>();
        leaderboardButton.gameServicesManager = gameServicesManager;
        leaderboardButton.GetComponent<UIButton>().onClick.AddRange(new Action[] { leaderboardButton.OnButtonClick, gameStats.LeaderboardButton });
        var achievementsButton = Button("AchievementsButton", menu, "ACHIEVEMENTS").gameObject.AddComponent<AchievmentsButton>();
        achievementsButton.gameServicesManager = gameServicesManager;
        achievementsButton.GetComponent<UIButton>().onClick.AddRange(new Action[] { achievementsButton.OnButtonClick, gameStats.AchievementsButton });
        var moreGamesButton = Button("MoreGamesButton", menu, "MORE GAMES").gameObject.AddComponent<MoreGamesButton>();
        moreGamesButton.GetComponent<UIButton>().onClick.Add(moreGamesButton.OnButtonClick);

        // Challenge select
        menu = challengeSelectMenu.transform;
        // Same pattern as mode select: InitMenu and the back-button setter go in front of the open
        // sound.
        challengeSelectMenu.GetComponent<UIElement>().onShow.InsertRange(0, new Action[] { challengeSelectMenu.InitMenu, back.SetChallengeSelectMenu });
        challengeSelectMenu.gameplay = gameplay;
        challengeSelectMenu.colorSchemes = colorSchemes;
        challengeSelectMenu.progress = progress;
        challengeSelectMenu.gameServicesManager = gameServicesManager;
        challengeSelectMenu.titleText = Label("TitleText", menu, "");
        // The title colorizer is made with locked=true, which also turns on maxByProgress.
        challengeSelectMenu.titleTextColorizer = Colorize(challengeSelectMenu.titleText, 1, false, true);
        challengeSelectMenu.descriptionText = Label("DescriptionText", menu, "");
        // The play button hides the selector, shows the gameplay menu, then starts challenge play,
        // mirroring the endless button.
        var playButton = Button("PlayButton", menu, "PLAY", Hide("ChallengeSelectMenu"), Show("GameplayMenu"), gameplay.StartChallengeGameplay);
        challengeSelectMenu.playButtonElement = playButton;
        challengeSelectMenu.playButtonColorizer = Colorize(playButton.GetComponent<Text>(), 1, false, true);
        // Colorize set both the locked colour and maxByProgress from locked=true. Only
        // maxByProgress is turned off here, so the play button keeps the locked colour option
        // without the progress limit.
        challengeSelectMenu.playButtonColorizer.maxByProgress = false;
        // With sprites=false, the play button gets text labels for each character rather than
        // sprites.
        challengeSelectMenu.playButtonCharacters = CharacterSet(playButton.gameObject, false);
        ArrowButton Arrow(string name, ArrowButton.Type type)
        {
            // Arrows are parented to the challenge menu, show "<" or ">" by type and get their own
            // UIElement named after the button.
            var button = Button(name, challengeSelectMenu.transform, type == ArrowButton.Type.left ? "<" : ">").gameObject.AddComponent<ArrowButton>();
            button.GetComponent<UIButton>().onClick.Add(button.OnButtonClick);
            button.gameplay = gameplay;
            button.progress = progress;
            button.type = type;
            button.buttonElement = Element(button.gameObject, name);
            return button;
        }
        var leftArrow = Arrow("LeftArrowButton", ArrowButton.Type.left);
        var rightArrow = Arrow("RightArrowButton", ArrowButton.Type.right);
        // Three listeners on one object for the same event, so "UpdateMenu" refreshes the menu and
        // both arrows together.
        Listen(challengeSelectMenu.gameObject, "UpdateMenu", challengeSelectMenu.UpdateMenu);
        Listen(challengeSelectMenu.gameObject, "UpdateMenu", leftArrow.UpdateState);
        Listen(challengeSelectMenu.gameObject, "UpdateMenu", rightArrow.UpdateState);
        // The reverse of the challenges button: hide, switch back to endless settings, then show
        // mode select. The back button later reuses this same button.
        var challengeHomeButton = Button("HomeButton", menu, "HOME", Hide("ChallengeSelectMenu"), gameplay.SetEndlessSettings, Show("ModeSelectMenu"));
        challengeSelectMenu.homeButtonObject = challengeHomeButton.gameObject;
        challengeSelectMenu.homeButtonColorizer = Colorize(challengeHomeButton.GetComponent<Text>(), 1);
        challengeSelectMenu.shopButton = MakeShopButton(menu, shopMenu.OnOpenedFromChallengesMenu, gameStats.ShopButtonFromChallenges, Hide("ChallengeSelectMenu"), Show("ShopMenu"));
        challengeSelectMenu.shareButton = MakeShareButton(menu, shareImage, false);
        challengeSelectMenu.disabledShareButton = MakeShareButton(menu, shareImage, true);
        challengeSelectMenu.soundButton = MakeSoundButton(menu);
        // A null label leaves the sign-in button without its own Text. Its two child labels carry
        // the sign-in and sign-out wording, and textUpdateTime is set to 0.5 s.
        var servicesButton = Button("GameServicesButton", menu, null).gameObject.AddComponent<GoogleServicesButton>();
        servicesButton.GetComponent<UIButton>().onClick.Add(servicesButton.OnButtonClick);
        servicesButton.gameServicesManager = gameServicesManager;
        servicesButton.logInText = Label("LogInText", servicesButton.transform, "SIGN IN").gameObject;
        servicesButton.logOutText = Label("LogOutText", servicesButton.transform, "SIGN OUT").gameObject;
        servicesButton.textUpdateTime = 0.5f;
        challengeSelectMenu.gameServicesButtonObject = servicesButton.gameObject;
        var challengeAchievementsButton = Button("AchievementsButton", menu, "ACHIEVEMENTS").gameObject.AddComponent<AchievmentsButton>();
        challengeAchievementsButton.gameServicesManager = gameServicesManager;
        challengeAchievementsButton.GetComponent<UIButton>().onClick.Add(challengeAchievementsButton.OnButtonClick);
        challengeSelectMenu.achievementsButtonObject = challengeAchievementsButton.gameObject;
        // These two debug buttons are built in every build and only call GameplayDebug.
        Button("DebugResetButton", menu, "RESET", gameplayDebug.DebugResetButtonClick);
        Button("DebugPassButton", menu, "PASS", gameplayDebug.DebugPassButtonClick);

        // Shop
        menu = shopMenu.transform;
        // On show, the shop starts its time measure and logs an impression before the back-button
        // setter and the open sound run. The home button ends that time measure.
        shopMenu.GetComponent<UIElement>().onShow.InsertRange(0, new Action[] { shopMenu.InitMenu, gameStats.ShopLengthStart, gameStats.ShopImpression, back.SetShopMenu });
        Listen(shopMenu.gameObject, "UpdateMenu", shopMenu.UpdateMenu);
        shopMenu.gameplay = gameplay;
        shopMenu.progress = progress;
        shopMenu.charactersManager = charactersManager;
        shopMenu.billingManager = billingManager;
        // The preview object has no Text of its own. Its character labels are children, created by
        // CharacterSet.
        var preview = Make("Character", menu);
        shopMenu.characters = CharacterSet(preview, false);
        // Colorize gets a Transform here, so its text and sprite lists start empty. The next line
        // fills texts with each character label's Text, so one colorizer tints all five labels.
        shopMenu.characters.colorizer = Colorize(preview.transform, 1);
        shopMenu.characters.colorizer.texts = shopMenu.characters.characters.Select(character => character.GetComponent<Text>()).ToArray();
        // Both shop arrows share shopMenu.characters with the menu, so stepping with an arrow
        // changes the same set the preview shows.
        ArrowShopButton ShopArrow(string name, ArrowShopButton.Type type)
        {
            var button = Button(name, shopMenu.transform, type == ArrowShopButton.Type.left ? "<" : ">").gameObject.AddComponent<ArrowShopButton>();
            button.GetComponent<UIButton>().onClick.Add(button.OnButtonClick);
            button.characters = shopMenu.characters;
            button.charactersManager = charactersManager;
            button.type = type;
            button.buttonElement = Element(button.gameObject, name);
            return button;
        }
        shopMenu.leftButton = ShopArrow("LeftArrowButton", ArrowShopButton.Type.left);
        shopMenu.rightButton = ShopArrow("RightArrowButton", ArrowShopButton.Type.right);
        // An empty label still adds a Text, and that Text is taken as the price text. The locked
        // and purchase buttons below use the same trick.
        shopMenu.unlockButton = Button("UnlockButton", menu, "", shopMenu.OnUnlockButtonClick).gameObject;
        shopMenu.unlockPriceText = shopMenu.unlockButton.GetComponent<Text>();
        shopMenu.lockedButton = Button("LockedButton", menu, "").gameObject;
        shopMenu.lockedPriceText = shopMenu.lockedButton.GetComponent<Text>();
        shopMenu.selectButton = Button("SelectButton", menu, "SELECT", shopMenu.OnSelectButtonClick).gameObject;
        shopMenu.selectedButton = Button("SelectedButton", menu, "SELECTED").gameObject;
        // Earning coins runs the shop's handler and then the stats call.
        Button("EarnButton", menu, "EARN 50 COINS", shopMenu.OnEarnButtonClick, gameStats.Shop);
        shopMenu.purchaseButton = Button("PurchaseButton", menu, "", shopMenu.OnPurchaseButtonClick).gameObject;
        shopMenu.purchaseButtonText = shopMenu.purchaseButton.GetComponent<Text>();
        shopMenu.purchaseDisabledButton = Button("PurchaseDisabledButton", menu, "", shopMenu.OnPurchaseDisabledButtonClick).gameObject;
        shopMenu.purchaseDisabledButtonText = shopMenu.purchaseDisabledButton.GetComponent<Text>();
        // The message label starts hidden, and its object doubles as the message widget.
        shopMenu.messageText = Label("MessageWidget", menu, "", false);
        shopMenu.messageWidget = shopMenu.messageText.gameObject;
        shopMenu.restorePurchaseButton = Button("RestorePurchaseButton", menu, "RESTORE PURCHASE", shopMenu.OnRestoreButtonClick).gameObject;
        // The lambda wraps ShopLengthEnd so it fits as an Action; it pairs with ShopLengthStart on
        // show. Unlike the other menus, the shop's home button hands the return over to
        // gameplay.HomeButtonClickFromShop instead of showing a menu itself.
        var shopHomeButton = Button("HomeButton", menu, "HOME", Hide("ShopMenu"), () => gameStats.ShopLengthEnd(), gameplay.HomeButtonClickFromShop);
        // CoinsWidget is defined at the end of this class. The gameplay menu makes a second,
        // separate widget below.
        shopMenu.coinsWidget = CoinsWidget(menu);

        // Gameplay
        menu = gameplayMenu.transform;
        gameplayMenu.gameplay = gameplay;
        gameplayMenu.enemies = enemies;
        gameplayMenu.player = player;
        gameplayMenu.stripe = gameServicesManager.stripe;
        // The pause button and the coins widget each get a UIElement, so they can be shown and
        // hidden by name during play.
        gameplayMenu.pauseButtonUIButton = Button("PauseButton", menu, "PAUSE", gameplay.OnPauseButtonClick);
        gameplayMenu.pauseButtonUIElement = Element(gameplayMenu.pauseButtonUIButton.gameObject, "PauseButton");
        gameplayMenu.coinsWidget = CoinsWidget(menu);
        gameplayMenu.coinsWidgetUIElement = Element(gameplayMenu.coinsWidget.gameObject, "CoinsWidget");
        // Only the gameplay copy of the coins widget listens for "UpdateCoinsNumber".
        Listen(gameplayMenu.gameObject, "UpdateCoinsNumber", gameplayMenu.coinsWidget.UpdateCoinsText);
        Listen(gameplayMenu.gameObject, "UpdateTutorial", gameplayMenu.UpdateTutorialText);
        // Both jump triggers call the player's jump and then the tutorial check. They are silent
        // and start inactive, and gameplay holds their objects to switch them on.
        UIButton JumpTrigger(string name)
        {
            var trigger = Button(name, gameplayMenu.transform, null, player.OnJumpButtonClick, enemies.CheckFirstTutorialJump);
            trigger.onClickSound = null;
            trigger.gameObject.SetActive(false);
            return trigger;
        }
        gameplay.jumpTrigger = JumpTrigger("JumpTrigger").gameObject;
        gameplay.jumpTriggerBottom = JumpTrigger("JumpTriggerBottom").gameObject;
        // The score object starts hidden and holds its under text, an over element, a hide element
        // and an accent button. Its delay is 0.3 s.
        var score = Make("Score", menu, false).AddComponent<Score>();
        score.gameplay = gameplay;
        score.delayTime = 0.3f;
        score.scoreElement = Element(score.gameObject, "Score");
        score.scoreUnderText = Label("ScoreUnderText", score.transform, "");
        score.scoreOverElement = Element(Make("ScoreOver", score.transform, false), "ScoreOver");
        score.scoreOverText = Label("ScoreOverText", score.scoreOverElement.transform, "");
        score.scoreOverHideElement = Element(Make("ScoreOverHide", score.transform, false), "ScoreOverHide");
        score.scoreAccent = Make("ScoreAccent", score.transform).AddComponent<UIButton>();
        gameplayMenu.score = score;
        // Enemies and the gameplay menu share the same Score.
        enemies.score = score;
        gameplayMenu.tutorialText = Label("TutorialText", menu, "");
        gameplayMenu.tutorialTextUIButton = gameplayMenu.tutorialText.gameObject.AddComponent<UIButton>();
        // No field keeps the tutorial hand. It is reachable only by its element name
        // "TutorialHand".
        Element(Label("TutorialHand", menu, "TAP", false).gameObject, "TutorialHand");

        // Pause
        menu = pauseMenu.transform;
        // The pause menu adds only InitMenu in front. It sets no back-button state on show, since
        // the gameplay menu's SetGameplayOrPauseMenu covers both.
        pauseMenu.GetComponent<UIElement>().onShow.Insert(0, pauseMenu.InitMenu);
        pauseMenu.gameplay = gameplay;
        // Pause items use colour indexes 1 (title, resume, sound label), 2 (home) and 3 (restart).
        pauseMenu.titleTextColorizer = Colorize(Label("TitleText", menu, "PAUSE"), 1);
        var resumeButton = Button("ResumeButton", menu, "RESUME", gameplay.OnResumeButtonClick);
        pauseMenu.resumeButtonColorizer = Colorize(resumeButton.GetComponent<Text>(), 1);
        pauseMenu.homeButtonColorizer = Colorize(Button("HomeButton", menu, "HOME", pauseMenu.OnHomeButtonClick).GetComponent<Text>(), 2);
        pauseMenu.restartButtonColorizer = Colorize(Button("RestartButton", menu, "RESTART", pauseMenu.OnRestartButtonClick).GetComponent<Text>(), 3);
        pauseMenu.soundButton = MakeSoundButton(menu);
        // The pause sound button drops the shared UIButton click sound and is marked as the pause
        // variant. It gets its own AudioSource with a clip named like the click sound.
        pauseMenu.soundButton.GetComponent<UIButton>().onClickSound = null;
        pauseMenu.soundButton.pauseButton = true;
        pauseMenu.soundButton.audioSource = pauseMenu.soundButton.gameObject.AddComponent<AudioSource>();
        pauseMenu.soundButton.audioSource.clip = new AudioClip { name = "ButtonClick" };
        pauseMenu.soundButtonColorizer = Colorize(Label("SoundLabel", pauseMenu.soundButton.transform, "SOUND"), 1);

        // Second chance and continue
        menu = secondChanceMenu.transform;
        // On show, the second chance menu logs a revive impression before setting the back-button
        // state.
        secondChanceMenu.GetComponent<UIElement>().onShow.InsertRange(0, new Action[] { secondChanceMenu.InitMenu, gameStats.ReviveImpression, back.SetSecondChanceMenu });
        secondChanceMenu.gameplay = gameplay;
        secondChanceMenu.questionTextColorizer = Colorize(Label("QuestionText", menu, "WATCH A VIDEO TO CONTINUE?"), 1, true);
        // Yes runs the menu handler, then the revive stat, then gameplay's answer. No skips the
        // stat.
        secondChanceMenu.yesButton = Button("YesButton", menu, "YES", secondChanceMenu.OnYesButtonClick, gameStats.Revive, gameplay.SecondChanceYesAnswer);
        secondChanceMenu.yesButtonColorizer = Colorize(secondChanceMenu.yesButton.GetComponent<Text>(), 1, true);
        secondChanceMenu.noButton = Button("NoButton", menu, "NO", secondChanceMenu.OnNoButtonClick, gameplay.SecondChanceNoAnswer);
        menu = continueMenu.transform;
        continueMenu.GetComponent<UIElement>().onShow.InsertRange(0, new Action[] { continueMenu.InitMenu, back.SetContinueMenu });
        continueMenu.gameplay = gameplay;
        continueMenu.titleTextColorizer = Colorize(Label("TitleText", menu, "READY?"), 1, true);
        // This button does not show the gameplay menu again, so its on-show back-button setter
        // would not run. The button calls SetGameplayOrPauseMenu itself after resuming play.
        var continueButton = Button("ContinueButton", menu, "CONTINUE", Hide("ContinueMenu"), gameplay.ContinueGameplay, back.SetGameplayOrPauseMenu);
        continueMenu.continueButtonColorizer = Colorize(continueButton.GetComponent<Text>(), 1, true);

        // Rate and exit
        menu = rateAppMenu.transform;
        rateAppMenu.GetComponent<UIElement>().onShow.InsertRange(0, new Action[] { rateAppMenu.InitMenu, back.SetRateAppMenu });
        rateAppMenu.rateApp = rateApp;
        rateAppMenu.firstMenuShower = firstMenuShower;
        rateAppMenu.textColorizer1 = Colorize(Label("Text1", menu, "DO YOU LIKE THE GAME?"), 1);
        rateAppMenu.textColorizer2 = Colorize(Label("Text2", menu, "PLEASE RATE IT"), 2);
        var laterButton = Button("LaterButton", menu, "LATER", rateAppMenu.OnLaterButtonClick);
        rateAppMenu.rateButtonColorizer = Colorize(Button("RateButton", menu, "RATE", rateAppMenu.OnRateAppButtonClick).GetComponent<Text>(), 1);
        // The checkbox clears the click sound and toggles through its own handler between the "[
        // ]" and "[X]" labels. It also holds the later button's Text.
        var checkbox = Button("Checkbox", menu, "DON'T ASK IN THIS VERSION").gameObject.AddComponent<RateCheckbox>();
        checkbox.GetComponent<UIButton>().onClickSound = null;
        checkbox.GetComponent<UIButton>().onClick.Add(checkbox.OnClick);
        checkbox.rateApp = rateApp;
        checkbox.unselectedBox = Label("UnselectedBox", checkbox.transform, "[ ]").gameObject;
        checkbox.selectedBox = Label("SelectedBox", checkbox.transform, "[X]").gameObject;
        checkbox.laterButtonText = laterButton.GetComponent<Text>();
        rateAppMenu.rateCheckbox = checkbox;
        menu = exitAppMenu.transform;
        // The exit menu sets no back-button state on show. Instead, back.returnButton below points
        // at its return button.
        exitAppMenu.GetComponent<UIElement>().onShow.Insert(0, exitAppMenu.InitMenu);
        exitAppMenu.androidBackButton = back;
        // Text1 uses colour index 1 and Text2 uses index 2, the same split as the rate menu.
        exitAppMenu.textColorizer1 = Colorize(Label("Text1", menu, "DO YOU WANT"), 1);
        exitAppMenu.textColorizer2 = Colorize(Label("Text2", menu, "TO QUIT?"), 2);
        Button("QuitButton", menu, "QUIT", exitAppMenu.OnQuitButtonClick);
        var returnButton = Button("ReturnButton", menu, "RETURN", exitAppMenu.OnReturnButtonClick);
        exitAppMenu.returnButtonColorizer = Colorize(returnButton.GetComponent<Text>(), 1);

        // Maps each menu's back action to an existing button, so back does what that button does.
        // On the pause menu it resumes, on second chance it answers no, and on the rate menu it
        // means later.
        back.challengeSelectBackButton = challengeHomeButton;
        back.shopBackButton = shopHomeButton;
        back.gameplayBackButton = gameplayMenu.pauseButtonUIButton;
        back.pauseBackButton = resumeButton;
        back.secondChanceBackButton = secondChanceMenu.noButton;
        back.continueBackButton = continueButton;
        back.rateAppBackButton = laterButton;
        back.returnButton = returnButton;
    }

    /// <summary>
    /// Builds a coins widget whose own Text shows the coins. Both the shop and the gameplay menu
    /// get a separate one.
    /// </summary>
    static CoinsWidget CoinsWidget(Transform parent)
    {
        var widget = Make("CoinsWidget", parent).AddComponent<CoinsWidget>();
        widget.coinsText = widget.gameObject.AddComponent<Text>();
        widget.progress = progress;
        return widget;
    }
}

/// <summary>
/// Once the scene's objects have started, shows the first menu.
/// </summary>
public class SceneStarter : MonoBehaviour
{
    /// <summary>
    /// Set by GameScene.Build when the Starter object is created.
    /// </summary>
    public FirstMenuShower firstMenuShower;

    /// <summary>
    /// Runs once: the first Update comes after the scene objects built alongside it have been
    /// created, and the component then disables itself, so ShowFirstMenu is not called again.
    /// </summary>
    void Update()
    {
        firstMenuShower.ShowFirstMenu();
        enabled = false;
    }
}
