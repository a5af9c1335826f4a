/*
 * Builds, once per scene, every prefab the game scripts spawn or look up: world-space pieces,
 * blocks, bombs and the undo button, canvas panels for the tutorial, boosters, undo, rating and
 * login, and seven objects registered with Resources under the names the scripts load. The
 * constructor makes them in turn and keeps the ones other builders need in readonly fields, which
 * WindinScene hands to the managers. Where a panel has buttons, its script is added before them so
 * they can target it, and Wire or Add then gives the script the nodes built under it. Every piece
 * shares the one DropAnim clip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prime31.ZestKit;
using UnityEngine;
using UnityEngine.UI;
using static Windin.Host.SceneKit;

namespace Windin.Host
{
    /// <summary>
    /// The prefabs the scripts instantiate, and those they load by name from Resources.
    /// </summary>
    internal sealed class Prefabs
    {
        /// <summary>
        /// Field initializers run before the constructor body, so this clip exists when MakePiece
        /// hands it to every piece. WindinScene gives the same instance to TurnManager and
        /// BoardManager.
        /// </summary>
        public readonly AnimationClip DropAnim = AnimationClip("pieceDrop", 0.4f);
        /// <summary>
        /// World-space objects built with Asset rather than UIAsset; WindinScene passes all three
        /// to PrefabHandler.
        /// </summary>
        public readonly GameObject Piece, Block, Bomb;
        /// <summary>
        /// These go to TutorialHolder in WindinScene.BuildManagers, as do UnDoButton and UnDoPanel
        /// below.
        /// </summary>
        public readonly GameObject TutorialCharacter, InfoPanel, TutorialHand, TutorialArrow, TutorialPopUp, BoosterInfoPanel, ArrowHolder, InactiveBoosterInfoBox;
        /// <summary>
        /// UnDoButton is a world-space sprite button, unlike the canvas panels beside it; RatePanel
        /// and FBRemindPanel go to RateController.
        /// </summary>
        public readonly GameObject UnDoButton, UnDoPanel, RatePanel, FBRemindPanel;
        /// <summary>
        /// All four are given to BoosterPanelManager together with the overlay canvas.
        /// </summary>
        public readonly GameObject LockedBoosterPanel, TokenRefillPanel, BoosterWarningPanel, BoosterClaimPanel;

        /// <summary>
        /// Anims makes one node per entry, in this order, for each booster panel that calls it.
        /// </summary>
        private static readonly Booster[] boosters = { Booster.CrossWinds, Booster.WhirlWind, Booster.Lightning, Booster.RainbowBonanza, Booster.Undo };

        public Prefabs()
        {
            // MakePiece's returned controller isn't needed for the plain piece: the controller
            // stays on the prefab itself.
            Piece = Asset("Piece");
            MakePiece(Piece);
            Block = Asset("Block");
            // A block carries two complete pieces, upper and lower, offset vertically by
            // OffsetParameters; BlockController is given the PieceController that MakePiece
            // returns for each.
            var upper = Node("Upper", Block).At(0f, OffsetParameters.upperPieceBlockOffset);
            var lower = Node("Lower", Block).At(0f, OffsetParameters.lowerPieceBlockOffset);
            Block.Add<BoxCollider2D>(new { size = new Vector2(2.2f, 2.4f) });
            Block.Add<BlockController>(new { upperPieceManager = MakePiece(upper), lowerPieceManager = MakePiece(lower), lerpTime = 20f });
            Bomb = Asset("Bomb");
            Bomb.SpriteObject("bomb", 57);
            Bomb.Add<BoxCollider2D>(new { size = new Vector2(2f, 2f) });
            // Animator is called with no clips here, and that animator is the one BombController
            // receives.
            Bomb.Add<BombController>(new { animator = Bomb.Animator(), lerpTime = 20f });

            // UIAsset sizes each tutorial prefab 800 by 400 and adds UIHighlightItem. TutorialHand
            // gets no sprite of its own: its picture sits on the 150 by 150 Image child and its
            // TrailRenderer on the Trail child.
            TutorialCharacter = UIAsset("TutorialCharacter", "tutorialCharacter");
            TutorialPopUp = UIAsset("TutorialPopUp", "tutorialPopUp");
            TutorialArrow = UIAsset("TutorialArrow", "tutorialArrow");
            TutorialHand = UIAsset("TutorialHand", null);
            Node("Image", TutorialHand).Size(150, 150).Image("tutorialHand");
            Node("Trail", TutorialHand).Add<TrailRenderer>();
            BoosterInfoPanel = UIAsset("BoosterInfoPanel", "boosterInfoPanel");
            Text(BoosterInfoPanel, "Text", "Tap a cell to use the booster");
            InfoPanel = MakeInfoPanel();
            ArrowHolder = MakeArrowHolder();
            InactiveBoosterInfoBox = UIAsset("InactiveBoosterInfoBox", "inactiveBoosterInfoBox");
            Text(InactiveBoosterInfoBox, "Text");
            // The Tail node is nested under a node named tail, two levels below the box.
            Node("Tail", Node("tail", InactiveBoosterInfoBox));
            UnDoButton = MakeUnDoButton();
            UnDoPanel = MakeUnDoPanel();
            RatePanel = MakeRatePanel();
            FBRemindPanel = MakeFBRemindPanel();
            LockedBoosterPanel = MakeLockedBoosterPanel();
            TokenRefillPanel = MakeTokenRefillPanel();
            BoosterWarningPanel = UIAsset("BoosterWarningPanel", "boosterWarningPanel");
            // The Body text is created while the anonymous object is evaluated, so it exists
            // before the script is added and can be wired to it in the same call.
            BoosterWarningPanel.Add<BoosterWarningPanel>(new { bodyText = Text(BoosterWarningPanel, "Body") });
            BoosterClaimPanel = UIAsset("BoosterClaimPanel", "boosterClaimPanel");
            // Icon, name and description nodes are built inside the anonymous object before the
            // script is added; the name stands 150 above the centre and the description 100 below.
            BoosterClaimPanel.Add<BoosterClaimPanel>(new
            {
                icon = Node("Icon", BoosterClaimPanel).Image(), nameText = Text(BoosterClaimPanel, "Name", "", 0, 150), descriptionText = Text(BoosterClaimPanel, "Description", "", 0, -100)
            });
            // Runs last; the Resources objects use none of the fields set above.
            MakeResources();
        }

        /// <summary>
        /// A world-space prefab: a bare node passed through Engine.MarkAsset, for objects drawn
        /// with sprites and tapped through colliders.
        /// </summary>
        private static GameObject Asset(string name) { return Engine.MarkAsset(Node(name)); }

        /// <summary>
        /// A canvas prefab, 800 by 400 unless a caller resizes it afterwards. A null sprite adds no
        /// Image, and raycastTarget reaches only that Image. The undo, rate and login panels pass
        /// true.
        /// </summary>
        private static GameObject UIAsset(string name, string sprite, bool raycastTarget = false)
        {
            var go = Engine.MarkAsset(Node(name, ui: true)).Size(800, 400);
            if (sprite != null) go.Image(sprite, raycastTarget);
            go.Add<UIHighlightItem>();
            return go;
        }

        /// <summary>
        /// Passes the same arguments to SceneKit's Button, so its further parameters keep their
        /// defaults.
        /// </summary>
        private static Button Call(GameObject parent, string name, float x, float y, Component target, string method)
        {
            return Button(parent, name, x, y, target, method);
        }

        /// <summary>A piece: its sprite, its explode and rainbow animations, the moving sprite and the lightning.</summary>
        private PieceController MakePiece(GameObject piece)
        {
            // The visible sprite starts as the blue placeholder and reaches PieceController as
            // pieceSprite.
            var sprite = piece.SpriteObject("pieceColorBlue", 0);
            // One explode clip per colour plus one for multicolour, each 0.5 s and firing
            // ExplodePiece. The seventh state is keyed by the MulticolorTransform parameter, lasts
            // 0.6 s, fires MulticolorPieceCreateAnim and runs a PieceControllerState behaviour.
            var animator = piece.Animator(
                Clip("ExplodeBlue", 0.5f, "ExplodePiece"), Clip("ExplodeGreen", 0.5f, "ExplodePiece"), Clip("ExplodeRed", 0.5f, "ExplodePiece"),
                Clip("ExplodePurple", 0.5f, "ExplodePiece"), Clip("ExplodeYellow", 0.5f, "ExplodePiece"), Clip("ExplodeMulti", 0.5f, "ExplodePiece"),
                new AnimatorClip { parameter = "MulticolorTransform", length = 0.6f, events = new[] { "MulticolorPieceCreateAnim" }, behaviours = new StateMachineBehaviour[] { new PieceControllerState() } });
            // Move has its own animator and a second sprite, which starts disabled, so moving a
            // piece can be animated apart from its resting sprite.
            var move = Node("Move", piece);
            var moveAnimator = move.Animator();
            var moveSprite = Node("MoveSprite", move).SpriteObject("pieceColorBlue", 0);
            moveSprite.enabled = false;
            var light = Node("MulticolorLight", piece);
            // Added after every child node exists, since the values passed name those nodes and
            // their components.
            var controller = piece.Add<PieceController>(new
            {
                piece = new Piece(PieceColor.Cyan), pieceSprite = sprite, pieceAnimator = animator, moveAnimSprite = moveSprite, moveAnimator,
                multicolorLightAnimator = light.Animator(Clip("MulticolorLight", 0.5f)), dropAnim = DropAnim
            });
            // HammerController needs the controller just made, so the Lightning node comes after
            // it; its only clip fires HammerAnimationHit.
            var lightning = Node("Lightning", piece);
            lightning.Add<HammerController>(new { pieceController = controller, animator = lightning.Animator(Clip("Lightning", 0.4f, "HammerAnimationHit")) });
            return controller;
        }

        private GameObject MakeInfoPanel()
        {
            // Resized to 900 by 600 after UIAsset's default size.
            var go = UIAsset("TutorialBoard", "textBoard").Size(900, 600);
            // Added before the loop so the Yes and No buttons can target its methods.
            var panel = go.Add<InfoPanel>();
            var body = Text(go, "Body", "", 0, 0);
            var title = Text(go, "Title", "", 0, 200);
            var raccoon = Node("Raccoon", go).At(-350, 250);
            go.Animator(Clip("Drop", 1f), Clip("Match", 1f), Clip("Reset", 0.1f));
            var elements = new List<InfoPanelElements>();
            // One child per InfoPanelType value, each inactive at (0, -150). The Buttons value
            // becomes a node named buttons holding Yes and No buttons, marked Commit and Cancel
            // for ClickListener. Every other value becomes a node named after the value, showing
            // the sprite of that same name.
            foreach (InfoPanelType type in Enum.GetValues(typeof(InfoPanelType)))
            {
                var element = Node(type == InfoPanelType.Buttons ? "buttons" : type.ToString(), go).At(0, -150).Inactive();
                if (type == InfoPanelType.Buttons)
                {
                    Call(element, "YesButton", -200, 0, panel, "OnYesButtonPressed").gameObject.Add<ClickListener>(new { buttontype = ButtonType.Commit });
                    Call(element, "NoButton", 200, 0, panel, "OnNoButtonPressed").gameObject.Add<ClickListener>(new { buttontype = ButtonType.Cancel });
                }
                else element.Image(type.ToString());
                // panelItems keeps the elements in enum order, each type paired with its node.
                elements.Add(new InfoPanelElements { Type = type, go = element });
            }
            // Wired only after the loop, once every element exists. The raccoon's Image is made
            // while this object is built, and the raccoon is the only entry in characters.
            Wire(panel, new { titleText = title, bodyText = body, raccoonImage = raccoon.Image("characterWithHeart"), panelItems = elements, characters = new List<GameObject> { raccoon } });
            return go;
        }

        private GameObject MakeArrowHolder()
        {
            var go = UIAsset("ArrowHolder", null).Size(900, 900);
            // Four clips named after the arrows, each 0.5 s and firing OnDarkenEnd and OnEnd.
            var clips = new[] { "Up", "Down", "Right", "Left" }.Select(p => Clip(p, 0.5f, "OnDarkenEnd", "OnEnd")).ToArray();
            go.Animator(clips);
            var controller = go.Add<DirectionButtonController>();
            // Each arrow is a 200 by 200 button 300 units from the centre. It calls
            // OnButtonPressed with its Direction cast to int, so the up arrow passes
            // (int)Direction.N.
            Button Arrow(string name, float x, float y, Direction direction)
            {
                return Button(go, name, x, y, controller, "OnButtonPressed", (int)direction, 200, 200);
            }
            Wire(controller, new
            {
                upButton = Arrow("UpButton", 0, 300, Direction.N), downButton = Arrow("DownButton", 0, -300, Direction.S),
                rightButton = Arrow("RightButton", 300, 0, Direction.E), leftButton = Arrow("LeftButton", -300, 0, Direction.W)
            });
            return go;
        }

        private GameObject MakeUnDoButton()
        {
            // Taps reach this world-space button through a circle collider of radius 0.8, and it
            // uses SpriteHighlightItem instead of the canvas UIHighlightItem.
            var go = Asset("UnDoButton");
            go.Add<CircleCollider2D>(new { radius = 0.8f });
            go.Add<SpriteHighlightItem>();
            var holder = Node("ButtonHolder", go);
            holder.SpriteObject("undoButton", 62);
            var plus = Node("Plus", go).SpriteObject("undoPlus", 63);
            // The count badge sits at (0.5, 0.5) from the button's centre. Its TextMesh is on a
            // child that gets a MeshRenderer first.
            var count = Node("CountHolder", go).At(0.5f, 0.5f);
            var countImage = count.SpriteObject("undoCountHolder", 63);
            var text = Node("Text", count);
            text.Add<MeshRenderer>();
            // scaleAmount and scaleTimes both hold eight entries, and every time is 0.08 s, so the
            // eight steps take 0.64 s together.
            go.Add<UnDoButtonController>(new
            {
                scaleAmount = new[] { 1.2f, 1f, 1.1f, 1.2f, 1f, 1.2f, 1.05f, 1f }, scaleTimes = Enumerable.Repeat(0.08f, 8).ToArray(),
                plusImage = plus, countHolderImage = countImage, text = text.Add<TextMesh>(), buttonHolder = holder.transform
            });
            return go;
        }

        private GameObject MakeUnDoPanel()
        {
            // raycastTarget true lets the panel's own Image catch raycasts; it is resized to 900
            // by 500.
            var go = UIAsset("UnDoPanel", "undoPanel", true).Size(900, 500);
            var panel = go.Add<UnDoPanelController>();
            Text(go, "Text", "Out of undos! Watch a video to get more.", 0, 100);
            Call(go, "WatchVideoButton", 0, -100, panel, "OnWatchVideoButtonPressed");
            Call(go, "CloseButton", 380, 200, panel, "OnCloseButtonPressed");
            return go;
        }

        private GameObject MakeRatePanel()
        {
            var go = UIAsset("RatePanel", "ratePanel", true);
            var panel = go.Add<RatePanel>();
            // One click runs two listeners: the panel's OnRateButtonPressed through Call, and
            // OnButtonPressed of a RateButton added to the button's own object.
            var rate = Call(go, "RateButton", 0, -80, panel, "OnRateButtonPressed");
            rate.onClick.AddPersistentListener(rate.gameObject.Add<RateButton>(), "OnButtonPressed");
            Call(go, "CloseButton", 330, 160, panel, "OnCloseButtonPressed");
            return go;
        }

        private GameObject MakeFBRemindPanel()
        {
            var go = UIAsset("FBRemindPanel", "fbRemindPanel", true);
            var panel = go.Add<FBRemindPanel>();
            Call(go, "LoginButton", 0, -80, panel, "OnLoginButtonPressed");
            Call(go, "CloseButton", 330, 160, panel, "OnCloseButtonPressed");
            return go;
        }

        private static List<Anim> Anims(GameObject parent)
        {
            // Each call makes a fresh list and fresh inactive nodes, one per entry of boosters,
            // named like CrossWindsAnim. As a result, the locked and refill panels never share
            // nodes.
            return boosters.Select(b => new Anim { booster = b, go = Node(b + "Anim", parent).Inactive() }).ToList();
        }

        /// <summary>A booster panel's body: the scripts centre the panel on its booster, the body stands above it, where its tail points down.</summary>
        private static GameObject Body(GameObject panel, string sprite)
        {
            // The body sits 400 above the panel's centre, at 700 by 500, and its Image takes
            // raycasts.
            var body = Node("Body", panel).At(0, 400).Size(700, 500);
            body.Image(sprite, true);
            return body;
        }

        private GameObject MakeLockedBoosterPanel()
        {
            // The root has no sprite: everything visible is on Body, while the script sits on the
            // root.
            var root = UIAsset("LockedBoosterPanel", null);
            var panel = root.Add<LockedBoosterPanel>();
            var go = Body(root, "lockedBoosterPanel");
            // Price and UnlockText are made as children of this button's object, so they move and
            // show with it.
            var unlockNow = Call(go, "UnlockNowButton", 0, -150, panel, "OnUnlockNowButtonPressed");
            var wood = Node("Wood", go);
            var gold = Node("Gold", go);
            // Every node here is created while the anonymous object is evaluated, before Wire
            // runs. Wood and gold each get a Name text 200 above them, and the single icon is
            // wrapped in a list.
            Wire(panel, new
            {
                anims = Anims(go), unlockDescription = Tmp(go, "UnlockDescription", 0, 50), boosterDescription = Text(go, "BoosterDescription", "", 0, 120),
                tail = Node("Tail", go).transform, purchaseButtonText = Text(unlockNow.gameObject, "Price"), unlockText = Tmp(unlockNow.gameObject, "UnlockText", 0, 40),
                wood, gold, woodName = Text(wood, "Name", "", 0, 200), goldName = Text(gold, "Name", "", 0, 200), spaceGo = Node("Space", go),
                iconImages = new List<Image> { Node("Icon", go).Image() }
            });
            return root;
        }

        private GameObject MakeTokenRefillPanel()
        {
            // The same layout as the locked panel, built on a Body from the tokenRefillPanel
            // sprite.
            var root = UIAsset("TokenRefillPanel", null);
            var panel = root.Add<TokenRefillPanel>();
            var go = Body(root, "tokenRefillPanel");
            var watch = Call(go, "WatchButton", 0, -150, panel, "OnVideoRequested");
            var wood = Node("Wood", go);
            var gold = Node("Gold", go);
            Call(go, "CloseButton", 300, 200, panel, "OnCloseButtonPressed");
            // This script takes lists, and each list holds a single entry here; the Action text is
            // a child of the watch button.
            Wire(panel, new
            {
                woodList = new List<GameObject> { wood }, goldList = new List<GameObject> { gold }, refillButtonText = new List<TMPro.TextMeshProUGUI> { Tmp(go, "Refill", 0, 60) },
                actionText = new List<Text> { Text(watch.gameObject, "Action") }, iconImages = new List<Image> { Node("Icon", go).Image() }, anims = Anims(go),
                woodName = Text(wood, "Name", "", 0, 200), goldName = Text(gold, "Name", "", 0, 200), spaceGo = Node("Space", go), tail = Node("Tail", go).transform
            });
            return root;
        }

        /// <summary>What the scripts load by name from the Resources folder.</summary>
        private void MakeResources()
        {
            // Sized to the whole screen so it covers the canvas, with the loading rotator as a
            // child.
            var locker = UIAsset("ScreenLocker", "screenLocker").Size(Screen.width, Screen.height);
            Node("Rotator", locker).Image("loadingRotator");
            locker.Add<ScreenLocker>();
            // The scripts look the object up by this registered name, not by the variable or node
            // name.
            Resources.Register("ScreenLocker", locker);

            var feedback = UIAsset("ScoreFeedbackPanel", null);
            // Both feedback texts sit at (0, 200), one per kind of feedback, each with a
            // TMPRORaycast; the Badge sits at (0, 100).
            var multi = Node("MultiMatch", feedback).At(0, 200);
            multi.Add<TMPro.TextMeshProUGUI>(new { text = "Multi match!" });
            multi.Add<TMPRORaycast>();
            var cascade = Node("Cascade", feedback).At(0, 200);
            cascade.Add<TMPro.TextMeshProUGUI>(new { text = "Cascade!" });
            cascade.Add<TMPRORaycast>();
            feedback.Add<ScoreFeedbackPanel>(new
            {
                multimatchPanelTm = multi.transform, cascadePanelTm = cascade.transform, badge = Tmp(feedback, "Badge", 0, 100),
                multimatchFadeInEaseType = EaseType.BackOut, multimatchFadeOutEaseType = EaseType.QuadIn, badgeFadeInEaseType = EaseType.BackOut, badgeFadeOutEaseType = EaseType.QuadIn
            });
            Resources.Register("ScoreFeedbackPanel", feedback);

            var howTo = UIAsset("HowToPanel", "howToPanel").Size(1000, 1400);
            var scroll = Node("Scroll", howTo).Size(1000, 1200);
            scroll.Image("howToPages", true);
            // Content is five pages wide. With the pivot on its left edge, page i's centre at x =
            // 500 + 1000 i puts page 0 over 0 to 1000 and page 4 over 4000 to 5000.
            var content = Node("Content", scroll).Size(5000, 1200);
            ((RectTransform)content.transform).pivot = new Vector2(0f, 0.5f);
            string[] pages =
            {
                "Drag blocks from your hand onto empty cells.", "When your hand is empty, the wind blows the upper stones one cell onward.",
                "Three or more stones of one colour side by side clear away.", "Match five to make a rainbow stone: it matches any colour.",
                "Boosters unlock as you score: tap one, then a cell."
            };
            string[] headers = { "Blocks", "Wind", "Matches", "Rainbow", "Boosters" };
            // Five iterations, matching the five entries each in pages and headers.
            for (int i = 0; i < 5; i++) Text(Node("Page" + (i + 1), content).At(500 + 1000 * i, 0).Size(1000, 1200), "Text", pages[i]);
            var scrollRect = scroll.Add<SnappableScrollRect>(new { content = content.transform });
            // IndicatorAndHeader is fetched by name from the game assembly, and a List of it is
            // built through MakeGenericType, so HowToPanel's indicators field receives a list of
            // exactly that type.
            var indicatorType = typeof(HowToPanel).Assembly.GetType("IndicatorAndHeader");
            var indicators = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(indicatorType));
            for (int i = 0; i < 5; i++)
            {
                var indicator = Activator.CreateInstance(indicatorType);
                // The dots sit at x -200, -100, 0, 100 and 200 on y -650. Each header stands 1300
                // above its dot, at y 650 of the panel.
                var dot = Node("Indicator" + i, howTo).At(-200 + 100 * i, -650);
                Wire(indicator, new { image = dot.Image("indicator"), headerText = Text(dot, "Header", headers[i], 0, 1300) });
                indicators.Add(indicator);
            }
            // The script is added after the indicators and before the close button, which calls
            // its CloseButtonCallback.
            var panel = howTo.Add<HowToPanel>();
            Wire(panel, new { scrollRect, indicators, Content = content.transform });
            Call(howTo, "CloseButton", 420, 650, panel, "CloseButtonCallback");
            Resources.Register("HowToPanel", howTo);

            var bubble = UIAsset("GenericBubblePanel", "bubble").Size(500, 250);
            bubble.Add<GenericBubblePanel>(new { text = Text(bubble, "Text") });
            Resources.Register("GenericBubblePanel", bubble);

            var highlighter = Asset("CellHighlighter");
            // A world-space highlighter; its sprite is given "Top", one of the sorting layer names
            // Build registers.
            highlighter.SpriteObject("cellHighlighter", 0, "Top");
            highlighter.Add<CellHighlighter>();
            Resources.Register("CellHighlighter", highlighter);

            // The dialog starts at (-300, 500). The box is a child of the raccoon, 300 right and
            // 150 up, so it follows the raccoon.
            var dialog = UIAsset("RacoonDialog", null).At(-300, 500);
            var raccoon = Node("Raccoon", dialog).Size(300, 300);
            raccoon.Image("raccoon");
            var box = Node("DialogBox", raccoon).At(300, 150).Size(600, 250);
            box.Image("dialogBox");
            dialog.Add<RacoonDialogBox>(new { racoonTm = raccoon.transform, dialogBoxTm = box.transform, dialogText = Text(box, "Text") });
            Resources.Register("RacoonDialog", dialog);

            var praise = UIAsset("RaccoonFeedbackPanel", null);
            var praiseRaccoon = Node("Raccoon", praise).Size(300, 300);
            praiseRaccoon.Image("raccoonHappy");
            // Unlike RacoonDialog, this box is a sibling of the raccoon with no Image of its own,
            // and its text is a TMP text.
            var praiseBox = Node("DialogBox", praise).At(300, 150).Size(500, 200);
            praise.Add<RaccoonFeedback>(new
            {
                initialPosition = new Vector2(-438, 721), racoonTm = praiseRaccoon.transform, dialogBoxTm = praiseBox.transform,
                dialogText = Tmp(praiseBox, "Text"), textHoldDuration = 0.2f, upTranslatePosition = new Vector2(0, 100)
            });
            Resources.Register("RaccoonFeedbackPanel", praise);
        }
    }
}
