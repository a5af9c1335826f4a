/*
 * Builds the whole game scene in code on a freshly reset engine. First the data folder, language,
 * random seed, sorting layers and phrases are set. Then, between Engine.BeginScene and EndScene,
 * come the prefabs, camera, two canvases, screens, board, overlay and managers. Prefabs, Screens
 * and BoardScene build their objects when constructed and expose the ones others need as fields.
 * BuildManagers runs last and hands those to the manager scripts; it starts with
 * Screens.Controller, which builds the screens' contents and UIController. Helper classes for the
 * board and screens sit below WindinScene.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Prime31.ZestKit;
using UnityEngine;
using UnityEngine.UI;
using static Windin.Host.SceneKit;

namespace Windin.Host
{
    /// <summary>
    /// The game's scene and prefabs, as the Unity project holds them, built in code. Art isn't part of the
    /// build: sprites and clips are blank placeholders named after what they stand for.
    /// </summary>
    public static class WindinScene
    {
        /// <summary>
        /// World units per board cell: cells are spaced by it, their colliders are sized by it, and
        /// Screens.BuildGame uses it to place a score text over each cell.
        /// </summary>
        public const float CellSize = 2.6f;
        /// <summary>
        /// Layer index named Top in Build and set on HighlightManager's object.
        /// </summary>
        private const int Top = 8;

        /// <summary>Builds the scene on a fresh player: saved data from the data folder, language and random seed as given.</summary>
        public static void Build(string dataPath, SystemLanguage? language = null, int? seed = null)
        {
            // Comes first: it drops every object and puts the scripts' statics back before the
            // settings below are applied to them.
            FreshStart();
            // Set before any scene object is built, so saved data is read from and written to the
            // given folder.
            Application.persistentDataPath = dataPath;
            if (language.HasValue) Application.systemLanguage = language.Value;
            // Without a seed, the random state is left as it is.
            if (seed.HasValue) UnityEngine.Random.InitState(seed.Value);
            // Cleared and refilled in this order, so Default, UI and Top get indices 0, 1 and 2 on
            // every build.
            Renderer.SortingLayers.Clear();
            Renderer.SortingLayers.AddRange(new[] { "Default", "UI", "Top" });
            LayerMask.Names[Top] = "Top";
            // Phrases are loaded before any scene object is made.
            LoadPhrases();

            Engine.BeginScene();
            // Made first, because Screens, BuildOverlay and BuildManagers all take it.
            var prefabs = new Prefabs();
            var camera = Node("Main Camera").At(0f, 26.68f);
            // At only placed the camera; this sets the same x and y and z at -10 as well.
            camera.transform.localPosition = new Vector3(0f, 26.68f, -10f);
            camera.tag = "MainCamera";
            // Screens.Camera uses the same 13.34 to turn world units into canvas pixels.
            camera.Add<Camera>(new { m_OrthographicSize = 13.34f });
            camera.Add<CameraController>(new { cameraSlideAnimTime = 1f });

            // Both canvases are screen-sized on the UI sorting layer; OverlayCanvas's order 10
            // puts it above Canvas at 0.
            var overlayCanvas = Canvas("OverlayCanvas", 10);
            var canvas = Canvas("Canvas", 0);
            // Screens makes only the empty panels here; their contents are built later in
            // BuildManagers through ui.Controller, once Managers exists.
            var ui = new Screens(canvas, prefabs);
            var board = new BoardScene(prefabs);
            var managers = Node("Managers");
            BuildOverlay(overlayCanvas, prefabs);
            BuildManagers(managers, prefabs, canvas, overlayCanvas, ui, board);
            Engine.EndScene();
        }

        /// <summary>What a new start of the player process forgets: every object and the scripts' static state.</summary>
        private static void FreshStart()
        {
            Engine.Reset();
            // GameStatics.Restore snapshots the statics on its first call and writes them back on
            // later ones. It reads only types without open generic parameters, and GetTypes lists
            // a generic type only in that open form. So constructed singletons such as
            // GenericSingleton<PieceColorManager> keep their instance field, which is why the next
            // two lines clear it by hand.
            GameStatics.Restore();
            typeof(GenericSingleton<PlayerData<PlayerSavedData>>).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            typeof(GenericSingleton<PieceColorManager>).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        }

        /// <summary>Every phrase file the game ships: a language's phrases, named after it.</summary>
        private static void LoadPhrases()
        {
            // Each embedded resource whose name ends in .txt is loaded as one language, named by
            // the resource name without its last extension. Other resources, such as
            // LocalNotifications.json, are skipped here.
            foreach (var name in typeof(TurnManager).Assembly.GetManifestResourceNames().Where(n => n.EndsWith(".txt")))
                Lean.LeanLocalization.LoadLanguage(Path.GetFileNameWithoutExtension(name), GameData(name));
        }

        /// <summary>A data file the game ships (phrases, notification texts).</summary>
        public static string GameData(string name)
        {
            // Reads the whole embedded resource as text. For a name that isn't embedded,
            // GetManifestResourceStream returns null, which the StreamReader constructor rejects
            // with ArgumentNullException.
            using (var stream = typeof(TurnManager).Assembly.GetManifestResourceStream(name))
            using (var reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }

        private static GameObject Canvas(string name, int order)
        {
            // Screen-sized and given a CanvasScaler; the sorting order passed in decides which
            // canvas draws on top.
            var go = Node(name, ui: true).Size(Screen.width, Screen.height);
            go.Add<Canvas>(new { sortingLayerName = "UI", sortingOrder = order });
            go.Add<CanvasScaler>();
            return go;
        }

        private static void BuildOverlay(GameObject overlayCanvas, Prefabs prefabs)
        {
            var overlay = Node("Overlay", overlayCanvas).Size(Screen.width, Screen.height);
            // Screen-sized Image that starts as fully transparent black, so it covers the canvas
            // without showing and, with false, takes no raycasts.
            var image = overlay.Image("overlayDefault", false);
            image.color = new Color(0f, 0f, 0f, 0f);
            var manager = overlay.Add<OverlayManager>();
            var next = Button(overlay, "NextButton", 0, -700, manager, "OnNextButtonPressed");
            var nextText = Text(next.gameObject, "Text", "next");
            // defaultSprite keeps the sprite the image began with, so OverlayManager has it to
            // hand.
            Wire(manager, new { image, defaultSprite = image.sprite, nextButton = next.gameObject, nextButtonText = nextText });
            // HighlightManager's node is zero-sized and set to layer Top.
            var highlight = Node("HighlightManager", overlayCanvas).Size(0, 0);
            highlight.layer = Top;
            highlight.Add<HighlightManager>();
        }

        private static void BuildManagers(GameObject managers, Prefabs prefabs, GameObject canvas, GameObject overlayCanvas, Screens ui, BoardScene board)
        {
            // Each manager is its own node directly under Managers.
            GameObject Manager(string name) { return Node(name, managers); }

            // Runs first, so UIController is the first node under Managers. Screens.Controller
            // finds Main Camera by name, which works because Build made the camera earlier.
            ui.Controller(managers, board);

            PlaceholderSprites(Manager("SpriteHandler").Add<SpriteHandler>());
            PlaceholderSprites(Manager("WindSpritesHandler").Add<WindSpritesHandler>());
            Manager("PrefabHandler").Add<PrefabHandler>(new { piecePrefab = prefabs.Piece, blockPrefab = prefabs.Block, bombPrefab = prefabs.Bomb });
            Manager("ObjectPool").Add<ObjectPool>();
            Manager("TimerUtility").Add<TimerUtility>();
            Manager("LayerOrderController").Add<LayerOrderController>();
            Manager("TurnManager").Add<TurnManager>(new { dropAnim = prefabs.DropAnim });
            // BoardManager gets BoardScene's cells in creation order, index i standing for row i /
            // Column and column i % Column, and the same DropAnim as the pieces.
            Manager("BoardManager").Add<BoardManager>(new { cellControllers = board.Cells, dropAnim = prefabs.DropAnim });
            // The hand slots' transforms and their shadows, index for index.
            Manager("PlaceableManager").Add<PlaceableManager>(new { handSlots = board.HandSlots.Select(s => s.transform).ToArray(), shadow = board.HandShadows });
            // TutorialHolder gets the tutorial prefabs, the overlay canvas rather than the main
            // one, and the game panel from Screens.
            Manager("TutorialHolder").Add<TutorialHolder>(new
            {
                tutorialCharacter = prefabs.TutorialCharacter,
                tutorialBoard = prefabs.InfoPanel,
                tutorialHand = prefabs.TutorialHand,
                tutorialArrow = prefabs.TutorialArrow,
                tutorialPopUp = prefabs.TutorialPopUp,
                boosterInfoPanel = prefabs.BoosterInfoPanel,
                arrowHolder = prefabs.ArrowHolder,
                inactiveBoosterInfoPanel = prefabs.InactiveBoosterInfoBox,
                undoButton = prefabs.UnDoButton,
                undoPanel = prefabs.UnDoPanel,
                canvas = overlayCanvas.GetComponent<Canvas>(),
                gradientSprite = Sprite("gradientSprite"),
                gamePanel = ui.GamePanel
            });
            // Hand slot 0 is the left one and slot 1 the right one, matching their x of -3.2 and
            // 3.2 in BoardScene.
            Manager("TutorialManager").Add<TutorialManager>(new
            {
                leftHandCell = board.HandSlots[0], rightHandCell = board.HandSlots[1], tent = board.Tent, fire = board.Fire, flag = board.Flag
            });
            var sound = Manager("SoundManager");
            sound.Add<SoundManager>(new
            {
                menuMusic = Audio(sound, "menuMusic", 120f),
                gameAudioSources = new[] { Audio(sound, "gameMusic1", 150f), Audio(sound, "gameMusic2", 150f) }
            });
            // One TMP font set and one Unity font set per language in LanguageParameters.list,
            // each holding empty fonts named after the language.
            Manager("LocalizationManager").Add<LocalizationManager>(new
            {
                tmProFonts = LanguageParameters.list.Select(l => new TMPROFontSet { Language = l, font = new TMPro.TMP_FontAsset { name = l + " TMP font" } }).ToList(),
                unityFonts = LanguageParameters.list.Select(l => new UnityFontSet { Language = l, smallFont = new Font { name = l + " small" }, bigFont = new Font { name = l + " big" } }).ToList()
            });
            Manager("AnalyticsController").Add<AnalyticsController>();
            Manager("PlayServicesManager").Add<PlayServicesManager>();
            Manager("FacebookHandler").Add<FacebookHandler>();
            Manager("Store").Add<Store>();
            Manager("AdController").Add<AdController>();
            // The InterstitialController node is made inline as the grandparent of this
            // RemoveAdsButton. The next line finds it again by name under Managers, so its script
            // can be given the button made here.
            var interstitialAds = Node("RemoveAdsButton", Node("InterstitialRemoveAds", Manager("InterstitialController")));
            interstitialAds.Add<RemoveAdsButton>(new { conversionLocation = CONVERSION_LOCATION.INTERSTITIAL, onButton = false });
            managers.transform.Find("InterstitialController").gameObject.Add<InterstitialController>(new { removeAdsButton = interstitialAds });
            Manager("LifeSystemManager").Add<LifeSystemManager>();
            // Notification texts come from the embedded LocalNotifications.json through GameData.
            Manager("LocalNotificationsManager").Add<LocalNotificationsManager>(new { textasset = new TextAsset(GameData("LocalNotifications.json")) { name = "LocalNotifications" } });
            Manager("RateController").Add<RateController>(new { canvas = overlayCanvas.GetComponent<Canvas>(), ratePanelGo = prefabs.RatePanel, fbPanel = prefabs.FBRemindPanel });
            Manager("RacoonDialogController").Add<RacoonDialogController>();
            // The four booster buttons that Screens built, in bar order.
            Manager("BoosterParameterController").Add<BoosterParameterController>(new { boosterList = ui.Boosters });
            Manager("BoosterPanelManager").Add<BoosterPanelManager>(new
            {
                canvas = overlayCanvas.GetComponent<Canvas>(), lockedBoosterGo = prefabs.LockedBoosterPanel, watchVideoGo = prefabs.TokenRefillPanel,
                warningGo = prefabs.BoosterWarningPanel, claimPanelGo = prefabs.BoosterClaimPanel
            });
            // BoosterSprites fills this handler's sprite tables right after it is added.
            var handler = Manager("BoosterHandler").Add<BoosterHandler>(new { levelUpReward = Sprite("levelUpReward") });
            BoosterSprites(handler);
            var clouds = Manager("BoosterAnimationController");
            clouds.Add<BoosterAnimationController>(new { cloudAnimator = clouds.Animator(Clip("BlackCloud", 0.6f), Clip("Darken", 0.6f)) });
            var actions = Manager("BoosterActionManager");
            actions.Add<BoosterActionManager>(new { animator = actions.Animator(Clip("StillWind", 0.5f)) });
            Manager("UnDoController").Add<UnDoController>();
            // Two particle systems per side from BoardScene.Leaves, looked up by the same four
            // keys the board fills.
            Manager("LeafController").Add<LeafController>(new
            {
                upParticles = board.Leaves["up"], downParticles = board.Leaves["down"], leftParticles = board.Leaves["left"], rightParticles = board.Leaves["right"]
            });
        }

        /// <summary>BoosterHandler's sprite tables: one entry per booster value.</summary>
        private static void BoosterSprites(BoosterHandler handler)
        {
            // Builds one entry of a non-public nested type of BoosterHandler: boosterType, plus
            // each named Sprite field given a sprite named after the booster and the field, such
            // as "Lightning activeSprite". CreateInstance with true also accepts a non-public
            // constructor. GetField without flags finds only public instance fields.
            object Entry(string typeName, Booster booster, params string[] sprites)
            {
                var type = typeof(BoosterHandler).GetNestedType(typeName, BindingFlags.NonPublic);
                var entry = Activator.CreateInstance(type, true);
                type.GetField("boosterType").SetValue(entry, booster);
                foreach (var s in sprites) type.GetField(s).SetValue(entry, Sprite(booster + " " + s));
                return entry;
            }
            // One entry per value of Booster in enum order, so each table covers every value, Undo
            // included, while the bar shows four.
            Array Table(string typeName, params string[] sprites)
            {
                var boosters = (Booster[])Enum.GetValues(typeof(Booster));
                var array = Array.CreateInstance(typeof(BoosterHandler).GetNestedType(typeName, BindingFlags.NonPublic), boosters.Length);
                for (int i = 0; i < boosters.Length; i++) array.SetValue(Entry(typeName, boosters[i], sprites), i);
                return array;
            }
            // boosterSprites and bigBoosterSprites come from separate Table calls, so they are
            // separate arrays whose sprites carry the same names.
            Wire(handler, new
            {
                boosterHolderSprites = Table("BoosterHolderSprites", "activeHolderSprite", "inactiveHolderSprite"),
                boosterSprites = Table("BoosterSprites", "activeSprite", "inactiveSprite"),
                bigBoosterSprites = Table("BoosterSprites", "activeSprite", "inactiveSprite")
            });
        }
    }

    /// <summary>The board in the world: the cells, the hand slots, the tent with the wind's fire and flag, the leaves.</summary>
    internal sealed class BoardScene
    {
        /// <summary>
        /// One controller per cell, index i for row i / Column and column i % Column.
        /// </summary>
        public readonly List<BoardCellController> Cells = new List<BoardCellController>();
        public readonly List<SpriteHighlightItem> HandSlots = new List<SpriteHighlightItem>();
        /// <summary>
        /// Fixed at two entries; the constructor fills one per hand slot.
        /// </summary>
        public readonly GameObject[] HandShadows = new GameObject[2];
        /// <summary>
        /// Keys up, down, left and right, each holding two particle systems.
        /// </summary>
        public readonly Dictionary<string, List<ParticleSystem>> Leaves = new Dictionary<string, List<ParticleSystem>>();
        public SpriteHighlightItem Tent, Fire, Flag;
        public GameObject MainQuad, HowToButton;

        public BoardScene(Prefabs prefabs)
        {
            var board = Node("Board");
            var cells = Node("Cells", board);
            for (int i = 0; i < BoardParameters.Row * BoardParameters.Column; i++)
            {
                int row = i / BoardParameters.Column, column = i % BoardParameters.Column;
                // Cells are centred on row 2, column 2. Row 0, column 0 sits at (-5.2, 5.2), row
                // 2, column 2 at the origin, and y falls as row grows.
                var cell = Node(i.ToString(), cells).At((column - 2) * WindinScene.CellSize, (2 - row) * WindinScene.CellSize);
                cell.tag = "BoardCell";
                cell.SpriteObject("boardTile", -5);
                cell.Add<BoxCollider2D>(new { size = new Vector2(WindinScene.CellSize, WindinScene.CellSize) });
                var highlight = Node("Highlight", cell).Inactive();
                var highlightRenderer = highlight.SpriteObject("highlightDefault", -4);
                var shadow = Node("Shadow", cell).Inactive();
                shadow.SpriteObject("pieceShadow", -3);
                // Highlight and shadow start inactive and reach BoardCellController with the
                // cell's DropDust animator.
                Cells.Add(cell.Add<BoardCellController>(new { highlight, highlightRenderer, shadow, animator = cell.Animator(Clip("DropDust", 0.4f)) }));
            }
            var hand = Node("Hand", board);
            for (int i = 0; i < BoardParameters.Hand; i++)
            {
                // Slot 0 stands at x -3.2 and every later slot at 3.2. HandShadows holds two
                // entries, so this loop expects BoardParameters.Hand to be at most two.
                var slot = Node("HandSlot" + i, hand).At(i == 0 ? -3.2f : 3.2f, -9.4f);
                slot.SpriteObject("handSlot", -5);
                HandSlots.Add(slot.Add<SpriteHighlightItem>());
                slot.Add<HandSlotController>(new { handNumber = i });
                // Each shadow stands 0.8 below its slot.
                HandShadows[i] = Node("HandShadow" + i, hand).At(i == 0 ? -3.2f : 3.2f, -10.2f);
                HandShadows[i].SpriteObject("handShadow", -4);
            }
            // The tent takes taps through its collider. Fire sits to its lower left and the flag
            // on a stick above it. Tent, Fire and Flag each get a SpriteHighlightItem, and
            // TutorialManager receives all three.
            var tent = Node("Tent", board).At(5f, 9.5f);
            tent.SpriteObject("tent", 1);
            tent.Add<BoxCollider2D>(new { size = new Vector2(2.5f, 2f) });
            Tent = tent.Add<SpriteHighlightItem>();
            var flagStick = Node("FlagStick", tent).At(0.8f, 1.2f);
            var fire = Node("Fire", tent).At(-1.5f, -0.5f);
            var fireRenderer = fire.SpriteObject("fireWindEmpty", 2);
            Fire = fire.Add<SpriteHighlightItem>();
            var flag = Node("Flag", flagStick);
            var flagRenderer = flag.SpriteObject("flagWindEmpty", 2);
            Flag = flag.Add<SpriteHighlightItem>();
            tent.Add<TentTapAnimator>(new { flagStick = flagStick.transform });
            // WindController gets the fire and flag renderers, not their highlight items. It
            // receives each wind motion twice, as an animator clip and as an AnimationClip of the
            // same length.
            tent.Add<WindController>(new
            {
                fire = fireRenderer, flag = flagRenderer, animator = tent.Animator(Clip("DirectionChange", 0.5f), Clip("Blow", 0.6f)),
                directionChangeAnim = AnimationClip("windDirectionChange", 0.5f), blowAnim = AnimationClip("windBlow", 0.6f)
            });
            var leaves = Node("Leaves", board);
            // Two particle systems per side, named like "Leaves up 0".
            foreach (var side in new[] { "up", "down", "left", "right" })
                Leaves[side] = Enumerable.Range(0, 2).Select(n => Node("Leaves " + side + " " + n, leaves).Add<ParticleSystem>()).ToList();
            // MainQuad starts inactive; UIController receives it through Screens.Controller.
            MainQuad = Node("MainQuad", board).Inactive();
            MainQuad.SpriteObject("mainQuad", 70);
            // A world-space button at (-6, 10.5) with a circle collider; its Highlight child is
            // given to HowToButton.
            HowToButton = Node("HowToButton", board).At(-6f, 10.5f);
            HowToButton.SpriteObject("howToButton", 1);
            HowToButton.Add<CircleCollider2D>(new { radius = 0.8f });
            HowToButton.Add<SpriteHighlightItem>();
            var howToHighlight = Node("Highlight", HowToButton);
            howToHighlight.SpriteObject("howToHighlight", 0);
            HowToButton.Add<HowToButton>(new { highlightObject = howToHighlight });
        }
    }

    /// <summary>The screens in the main canvas: main menu, settings, game, pause and game over.</summary>
    internal sealed class Screens
    {
        /// <summary>
        /// Panels made in the constructor; their contents come later from Controller.
        /// </summary>
        public readonly GameObject Canvas, MenuPanel, MainMenuPanel, SettingsPanel, GamePanel, GameMenuPanel, PausePanel, GameOverPanel, BackgroundGame, BackgroundMenu, PauseButton;
        public readonly List<BoosterButton> Boosters = new List<BoosterButton>();
        private readonly Prefabs prefabs;
        /// <summary>
        /// Filled by BuildGame and handed to UIController as arrays in Controller.
        /// </summary>
        private readonly List<Text> scoreTexts = new List<Text>(), highscoreTexts = new List<Text>();
        /// <summary>
        /// Set by BuildGameOver and null until then, so Controller wires it only after that call.
        /// </summary>
        private Text newLevelTextReward;

        public Screens(GameObject canvas, Prefabs prefabs)
        {
            Canvas = canvas;
            this.prefabs = prefabs;
            BackgroundGame = Node("BackgroundGame", canvas);
            BackgroundMenu = Node("BackgroundMenu", canvas);
            MenuPanel = Node("MainMenu", canvas);
            MainMenuPanel = Node("MainMenuPanel", MenuPanel);
            SettingsPanel = Node("Settings", canvas);
            // GamePanel, PausePanel and GameOverPanel start inactive, while the menus and settings
            // start active.
            GamePanel = Node("GamePanel", canvas).Inactive();
            GameMenuPanel = Node("GameMenuPanel", canvas);
            PausePanel = Node("PausePanel", canvas).Inactive();
            GameOverPanel = Node("GameOverPanel", canvas).Inactive();
            // PauseButton is a child of the inactive GamePanel, so it is active in the hierarchy
            // only while GamePanel is.
            PauseButton = Node("PauseButton", GamePanel).At(450, 850).Size(140, 140);
        }

        /// <summary>Builds the screens' contents, wired to UIController and the other managers.</summary>
        public void Controller(GameObject managers, BoardScene board)
        {
            // Added before any button so the buttons below can call its methods.
            var controller = Node("UIController", managers).Add<UIController>();
            // Main menu
            Button(MainMenuPanel, "PlayButton", 0, -200, controller, "PlayButtonClick", Self);
            Button(MainMenuPanel, "SettingsButton", -300, -550, controller, "SettingsButtonClick", Self);
            Button(MainMenuPanel, "LeaderboardButton", 300, -550, controller, "OnLeaderBoardPressed", Self);
            var removeAdsHolder = Node("RemoveAdsHolder", MainMenuPanel);
            // The RemoveAdsButton script sits on its own node, while the tappable Button is a
            // sibling that calls it.
            var removeAds = Node("RemoveAdsButton", removeAdsHolder).Add<RemoveAdsButton>(new { conversionLocation = CONVERSION_LOCATION.MAIN_MENU, onButton = true });
            Button(removeAdsHolder, "Button", 0, -800, removeAds, "OnButtonPressed");
            var lives = Node("Lives", MainMenuPanel).At(-350, 820).Size(300, 120);
            // The life HUD's texts and icon are made inside the anonymous object. Its 300 by 120
            // button covers the whole Lives node and calls OnButtonPressed.
            var lifeHud = lives.Add<LifePanelHandler>(new
            {
                info = Text(lives, "Info"), lifeCount = Text(lives, "LifeCount"), AddIcon = Node("AddIcon", lives)
            });
            Button(lives, "LifeButton", 0, 0, lifeHud, "OnButtonPressed", null, 300, 120);
            // These calls fill scoreTexts, highscoreTexts and newLevelTextReward, so they must run
            // before the Wire below.
            BuildSettings(controller);
            BuildGame(controller);
            BuildPause(controller);
            BuildGameOver(controller);
            BuildLifePanel(managers);
            // mainCamera is found by the name Main Camera, which WindinScene.Build gives the
            // camera before Controller runs.
            Wire(controller, new
            {
                backgroundGame = BackgroundGame, backgroundMenu = BackgroundMenu, mainMenuPanel = MainMenuPanel, gameMenuPanel = GameMenuPanel,
                menuPanel = MenuPanel, gamePanel = GamePanel, pausePanel = PausePanel, settingsPanel = SettingsPanel, gameOverPanel = GameOverPanel,
                mainQuad = board.MainQuad, mainCamera = GameObject.Find("Main Camera").transform, pauseButton = PauseButton,
                screenWidth = Screen.width, screenHeight = Screen.height, scoreTexts = scoreTexts.ToArray(), highscoreTexts = highscoreTexts.ToArray(),
                newLevelTextReward
            });
        }

        private void BuildSettings(UIController controller)
        {
            var toast = Node("Toast", SettingsPanel).At(0, -650).Size(600, 120);
            // One toast near the bottom, shared as infoPanel by the battery saver and screen shake
            // settings.
            var info = toast.Add<LightInfoPanel>(new { body = Text(toast, "Body"), background = toast.Image("toast") });
            // Settings are 200 by 140 tiles in a two by two grid: x -200 or 200, y 300 or 0.
            GameObject Setting(string name, float x, float y) { return Node(name, SettingsPanel).At(x, y).Size(200, 140); }
            var soundItem = Setting("Sound", -200, 300).Add<SoundButtonItem>();
            // Each setting's image and Toggle are made inside Wire's object, and the Toggle calls
            // back into the same item.
            Wire(soundItem, new { image = soundItem.gameObject.Image("soundOn"), button = Toggle(soundItem.gameObject, "Toggle", 0, 0, soundItem, "OnButtonClick") });
            var musicItem = Setting("Music", 200, 300).Add<MusicButtonItem>();
            Wire(musicItem, new { image = musicItem.gameObject.Image("musicOn"), button = Toggle(musicItem.gameObject, "Toggle", 0, 0, musicItem, "OnButtonClick") });
            var battery = Setting("BatterySaver", -200, 0).Add<BatterySaverModeButton>();
            Wire(battery, new { image = battery.gameObject.Image("batterySaveModeOff"), button = Toggle(battery.gameObject, "Toggle", 0, 0, battery, "OnButtonPressed"), infoPanel = info });
            var shake = Setting("ScreenShake", 200, 0).Add<ScreenShakeButton>();
            Wire(shake, new { image = shake.gameObject.Image("screenShakeOn"), button = Toggle(shake.gameObject, "Toggle", 0, 0, shake, "OnButtonPressed"), infoPanel = info });
            var restoreHolder = Node("RestoreHolder", SettingsPanel);
            var restore = Node("RestoreButton", restoreHolder).Add<RestorePurchaseButton>();
            Button(restoreHolder, "Button", 0, -300, restore, "OnButtonPressed");
            Button(SettingsPanel, "BackButton", -400, 820, controller, "HomeButtonSettingsClick", Self);
        }

        private void BuildGame(UIController controller)
        {
            PauseButton.Image("pauseButton", true);
            // Wired to UIController.PauseButtonClick, with the PauseButton object passed along in
            // the call.
            PauseButton.Add<Button>().onClick.AddPersistentListener(controller, "PauseButtonClick", PauseButton);
            var scorePanel = Node("ScorePanel", GamePanel).At(0, 780).Size(500, 200);
            scorePanel.Image("scorePanel", true);
            scorePanel.Add<ScorePanelTapAnimator>();
            var scoreBoard = Node("ScoreBoard", scorePanel);
            var scoreText = Text(scoreBoard, "ScoreText", "0");
            // The score text and, two lines on, the best score text are kept for UIController.
            scoreTexts.Add(scoreText);
            var best = Node("Best", scorePanel).At(0, -80);
            var bestText = Text(best, "BestText", "best");
            var bestScoreText = Text(best, "BestScoreText", "0", 120, 0);
            highscoreTexts.Add(bestScoreText);
            var icon = Node("HighscoreIcon", scorePanel).At(-200, 0);
            icon.Image("highscoreIcon");
            var holder = Node("Holder", scorePanel).Size(500, 200);
            // All the layout components are added to scorePanel here. The four scale steps go to
            // 1.2, 0.9, 1.05 and back to 1, at 0.1 s each.
            scorePanel.Add<ScoreAnimatorController>(new
            {
                icon, bestText, scorePanel = scorePanel.transform, fireWorksList = new List<GameObject> { Node("Fireworks", scorePanel).Inactive() },
                Holder = holder.Image("holder"), layout = scorePanel.Add<HorizontalLayoutGroup>(), verticalLayout = scorePanel.Add<VerticalLayoutGroup>(),
                contentSizeFitter = scorePanel.Add<ContentSizeFitter>(), scoreBoard = scoreBoard.transform, scoreText, bestScoreText,
                iconSlideEaseType = EaseType.QuadOut, firstPanelScaleTime = 0.1f, firstScale = 1.2f, secondPanelScaleTime = 0.1f, secondScale = 0.9f,
                thirdPanelScaleTime = 0.1f, thirdScale = 1.05f, fourthPanelScaleTime = 0.1f, fourthScale = 1f
            });
            var texts = Node("ScoreTexts", GamePanel);
            var animators = new List<MatchScoreAnimator>();
            for (int i = 0; i < BoardParameters.Row * BoardParameters.Column; i++)
            {
                int row = i / BoardParameters.Column, column = i % BoardParameters.Column;
                // One score text per cell, placed where the cell's centre falls on the canvas,
                // with the same row and column formula BoardScene uses.
                var point = Camera(new Vector3((column - 2) * WindinScene.CellSize, (2 - row) * WindinScene.CellSize, 0f));
                var text = Tmp(texts, i.ToString(), point.x, point.y);
                animators.Add(text.gameObject.Add<MatchScoreAnimator>());
            }
            Node("ScoreTextManager", GamePanel).Add<ScoreTextManager>(new { animators });
            var boosters = Node("Boosters", GamePanel);
            // Four boosters, Undo not among them, at x -375, -125, 125 and 375 on y -860; Boosters
            // keeps them in this order.
            var order = new[] { Booster.CrossWinds, Booster.WhirlWind, Booster.Lightning, Booster.RainbowBonanza };
            for (int i = 0; i < order.Length; i++) Boosters.Add(BoosterButton(boosters, order[i], -375 + 250 * i, -860));
            Node("BoosterBar", GamePanel).Add<BoosterBar>();
        }

        /// <summary>Where a world point shows on the canvas while the camera is on the board.</summary>
        private static Vector2 Camera(Vector3 world)
        {
            // An orthographic camera of size 13.34 shows 26.68 world units of screen height, so
            // one unit is Screen.height / 26.68 pixels. At a height of 1920 that is about 71.96,
            // and the cell at (-5.2, 5.2) lands near (-374.2, 374.2). The world origin maps to the
            // canvas centre, and the camera's position plays no part.
            float unitsToPixels = Screen.height / (2f * 13.34f);
            return new Vector2(world.x * unitsToPixels, world.y * unitsToPixels);
        }

        private BoosterButton BoosterButton(GameObject parent, Booster booster, float x, float y)
        {
            // A 220 by 160 holder with the booster's icon, named like LightningIcon, a token count
            // at (70, 60) and an inactive glow.
            var go = Node(booster.ToString(), parent).At(x, y).Size(220, 160);
            go.Image("boosterHolder", true);
            go.Add<UIHighlightItem>();
            var icon = Node("Icon", go).Image(booster + "Icon");
            var tokens = Node("TokenHolder", go).At(70, 60);
            tokens.Image("tokenHolder");
            var tokenText = Text(tokens, "TokenText");
            var glow = Node("Glow", go).Inactive();
            glow.Image("boosterGlow");
            var highlighted = go.Add<BoosterHighlighted>(new { glow, animator = go.Animator() });
            var tokenSample = Node("TokenSample", go).Inactive();
            tokenSample.Image("token");
            Node("Image", tokenSample).Image("tokenIcon");
            // The first call adds a HorizontalLayoutGroup to the Boosters node and later calls
            // find it there, so all four buttons share one layout.
            var button = go.Add<BoosterButton>(new
            {
                booster, higlightItem = highlighted, tokenText, icon, locked = Node("Locked", go), unlockedImage = Node("Unlocked", go).Inactive(),
                plusImage = Node("Plus", go).Inactive(), particles = Node("Particles", go).Add<ParticleSystem>(), tokenSample,
                layout = parent.GetComponent<HorizontalLayoutGroup>() ?? parent.Add<HorizontalLayoutGroup>()
            });
            return button;
        }

        private void BuildPause(UIController controller)
        {
            // Continue, restart and home, 250 apart from top to bottom.
            Button(PausePanel, "ContinueButton", 0, 250, controller, "ContinueButtonClick", Self);
            Button(PausePanel, "RestartButton", 0, 0, controller, "RestartButtonClick", Self);
            Button(PausePanel, "HomeButton", 0, -250, controller, "HomeButtonPauseClick", Self);
        }

        private void BuildGameOver(UIController controller)
        {
            // The up panel at y 300 holds the score and XP bar, and the down panel at -500 holds
            // the buttons; sun and fireworks start inactive.
            var up = Node("UpPanel", GameOverPanel).At(0, 300);
            var down = Node("DownPanel", GameOverPanel).At(0, -500);
            var sun = Node("Sun", up).Inactive();
            var fireworks = Node("Fireworks", up).Inactive();
            var xpBar = up.Add<XPBarAnimator>(new
            {
                screenshotImage = Node("Screenshot", up).Image("screenshot"), japaneseSun = sun, scoreText = Text(up, "ScoreText", "0", 0, 0),
                titleText = Text(up, "TitleText", "", 0, 200), bestScoreText = Text(Node("Best", up).At(0, -150), "BestScoreText", "0"),
                character = Node("Character", up).Image("characterWithHeart"), whiteImage = Node("White", up).Image("white"),
                whiteImageAnimationTime = 0.5f, bestScoreAnimationTime = 8f, scoreIncreaseAnimationTime = 1f, fireWorks1 = fireworks
            });
            // xPBarAnimator is given as a typed null, because a member of an anonymous type can't
            // be a bare null. Panel and upPanel both point to the up panel.
            GameOverPanel.Add<UITween>(new
            {
                panel = up, downPanel = down, upPanel = up, slidingTime = 0.3f, firstScalingTime = 0.2f, secondScalingTime = 0.2f,
                thirdScalingTime = 0.2f, firstPanelXScale = 1.1f, fistPanelYScale = 0.9f, secondPanelXScale = 0.95f, secondPanelYScale = 1.05f,
                xPBarAnimator = (XPBarAnimator)null
            });
            Button(down, "ReplayButton", -220, 0, controller, "RestartButtonClickGameOver", Self);
            Button(down, "HomeButton", 220, 0, controller, "HomeButtonOverClick", Self);
            var rate = Node("RateButton", down).At(0, -250).Size(300, 140);
            rate.Image("rateButton", true);
            // This rate button calls only RateButton.OnButtonPressed; no UIController method is
            // wired to it.
            rate.Add<Button>().onClick.AddPersistentListener(rate.Add<RateButton>(), "OnButtonPressed");
            var top = Node("XPBar", up).At(0, -300);
            top.Add<XPBarTopController>(new { slider = top.Add<Slider>(), glow = Node("Glow", top).Image("xpGlow"), strip = Node("Strip", top).Image("xpStrip"), giftPanel = Node("Gift", top) });
            // The NewLevel text is a child of the XP bar, and Controller hands it to UIController
            // as newLevelTextReward.
            newLevelTextReward = Text(top, "NewLevel", "1");
        }

        /// <summary>The life panel: a world-space panel that slides in front of the camera.</summary>
        private void BuildLifePanel(GameObject managers)
        {
            // A root node in the world, not on a canvas, at the camera's height of 26.68 and 30
            // units to its left.
            var panel = Node("LifePanel").At(-30f, 26.68f);
            var content = Node("Content", panel);
            // Texts and images sit on ui nodes under Content, while the two buttons below are
            // world nodes with box colliders.
            var headline = Text(Node("HeadlineHolder", content, ui: true), "Headline");
            var info = Text(Node("InfoHolder", content, ui: true), "Info");
            var handler = panel.Add<LifePanelPopUpHandler>(new
            {
                heartIcon = Node("Heart", content, ui: true).Image("heart"), buttonIcon = Node("ButtonIcon", content, ui: true).Image("doneIcon"),
                character = Node("Character", content, ui: true).Image("characterWithHappiness"), headline, info, countText = Node("Count", content)
            });
            // The done and video buttons are 4 by 1.5 colliders, 3 and 5 below Content's origin,
            // with sprites given "Top". Each button's click calls the LifePanelPopUpHandler.
            var done = Node("DoneButton", content).At(0f, -3f);
            done.Add<BoxCollider2D>(new { size = new Vector2(4f, 1.5f) });
            done.SpriteObject("doneButton", 80, "Top");
            done.Add<Button>().onClick.AddPersistentListener(handler, "OnDoneButtonPressed");
            var video = Node("VideoButton", content).At(0f, -5f);
            video.Add<BoxCollider2D>(new { size = new Vector2(4f, 1.5f) });
            video.SpriteObject("videoButton", 80, "Top");
            video.Add<Button>().onClick.AddPersistentListener(handler, "OnVideoRequested");
        }
    }
}
