// The board scene (GameScene): GameManager and its top bar (score, goal, star bar), the BubbleBoard with the
// launcher (Alena, the moves count), PrefabManager with the prefabs the pools copy (the bubble, the ball, the
// bubble sprites and the animations by the ids the code asks for, the creatures and effects), the Topline
// (ceiling), the side walls and the buckets below, the aiming line (DrawLine), the in-game booster buttons, and
// StateController with the goal banner and the popups (complete, game over, pause, quit, out of moves, extra
// bubbles at start, tutorial hint, help clip). Popups start closed, as the code's checks of their activeSelf
// expect. World layout (GameManager.Start): bubble radius R = 7.2 / 11 ≈ 0.65, the screen spans x ±3.6 and
// y ±6.4; the launcher sits at (0, -1.6).
using System;
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Builds the scene in dependency order: managers and prefab tables first, then the board
    /// parts, the aiming line, the top bar, the boosters, the tutorial, the state controller with
    /// its popups, and last the cart and gift controllers. Each object is wired into its fields as
    /// it is made.
    /// </summary>
    static void GameScene()
    {
        // Unwired Text/Image/Button/Toggle fields get the first such component of the scene: these, on an object
        // that stays off, so no wired text is shared.
        Make("Unwired", null, typeof(RectTransform), typeof(Text), typeof(Image), typeof(Button), typeof(Toggle)).SetActive(false);

        // The game manager and its quest counter share one object. The board later receives that
        // GameObject as GM, not the GameManager component.
        GameObject gm = Make("GameManager", null, typeof(GameManager), typeof(InGameQuestCounter));
        var game = gm.GetComponent<GameManager>();
        // The board and its MultiResolution component share one object. It is the parent of the
        // booster sparkle and flash, the first-bubble effect and the light bubble made further
        // down.
        GameObject boardObject = Make("BubbleBoard", null, typeof(BubbleBoard), typeof(MultiResolution));
        var board = boardObject.GetComponent<BubbleBoard>();
        Make("PoolManager", null, typeof(PoolManager));
        var prefabs = Make("PrefabManager", null, typeof(PrefabManager)).GetComponent<PrefabManager>();
        // Fills the PrefabManager's sprite and animation tables by array position, so an id the
        // pools ask for is an index into SpriteNames or AnimationNames.
        Board.Prefabs(prefabs);

        // The game manager holds the same PrefabManager whose tables were just filled.
        game.m_prefabManager = prefabs;
        // The bubble and ball prefabs get their parts from the BubblePrefab and BallPrefab setups
        // below; the first argument is only the prefab's name.
        game.bubble = StubEngine.Prefab("Bubble", Board.BubblePrefab);
        game.ball = StubEngine.Prefab("Ball", Board.BallPrefab);
        // GM takes the GameObject that holds GameManager and InGameQuestCounter, not the
        // GameManager component itself.
        board.GM = gm;
        // Set at run time, empty in the scene: the balls in the launcher, the ball a booster is readied on.
        board.firedBall = board.waitBall = board.postBall = Board.None();
        // A Ball made with new rather than AddComponent, so it sits on no GameObject.
        board.effball = new Ball();

        // The ceiling, the walls and the buckets.
        GameObject topline = Make("Topline", null, typeof(Topline), typeof(SpriteRenderer), typeof(BoxCollider2D));
        topline.layer = LayerMask.NameToLayer("TopCollider");
        var ceiling = topline.GetComponent<BoxCollider2D>();
        // A trigger, so contact is reported without a physical bounce.
        ceiling.isTrigger = true;
        // Worked: with the object at y 4.5, a height of 2 and an offset of 1, the box spans y 4.5
        // to 6.5 and x ±3.6, the full screen width.
        ceiling.size = new Vector2(7.2f, 2f);
        ceiling.offset = new Vector2(0f, 1f);   // the line is the collider's lower edge
        topline.transform.position = new Vector3(0f, 4.5f, 0f);
        // The board keeps the whole Topline object, not just its collider.
        board.topLine = topline;
        // These wall transforms are handed to DrawLine further down, so they must exist before the
        // aiming line is wired.
        Transform left = Board.Wall("LeftWall", -1f);
        Transform right = Board.Wall("RightWall", 1f);
        // Buckets fills board.bucket and board.buck; the game manager's bucket below copies
        // board.bucket, so that copy must stay after this call.
        Board.Buckets(board);

        // The launcher: Alena, the moves count, the bottom bar the banner pushes up.
        board.bottomBar = Make("BottomBar", null);
        // The bar is placed before its children, and their positions below are world positions.
        // With an unscaled bar the counter sits 0.3 below it, Alena 0.2 above and the dragon level
        // with it, and moving the bar moves them all.
        board.bottomBar.transform.position = new Vector3(0f, -2.6f, 0f);
        GameObject moves = Make("BallNumber", board.bottomBar.transform, typeof(TextMesh), typeof(MeshRenderer), typeof(Animator));
        moves.transform.position = new Vector3(-1.2f, -2.9f, 0f);
        // The moves count is a world-space TextMesh, not a UI Text.
        board.ballNumber = moves.GetComponent<TextMesh>();
        board.alena = Make("Alena", board.bottomBar.transform, typeof(SkeletonAnimation)).GetComponent<SkeletonAnimation>();
        board.alena.transform.position = new Vector3(-0.9f, -2.4f, 0f);
        board.alena.loop = true;
        board.alena.AnimationName = "dung im";
        // game.bottmbar and board.bottomBar name the same object.
        game.bottmbar = board.bottomBar;
        game.bucket = board.bucket;
        game.dragon = Make("Dragon", board.bottomBar.transform, typeof(SkeletonAnimation), typeof(BoxCollider2D)).GetComponent<SkeletonAnimation>();
        // The dragon's collider is a trigger, so it reports contact without pushing anything.
        game.dragon.GetComponent<BoxCollider2D>().isTrigger = true;
        game.dragon.transform.position = new Vector3(1.5f, -2.6f, 0f);
        game.directArrow = Make("DirectArrow", board.bottomBar.transform);

        // The booster being readied (its sparkle and the flash behind it).
        board.activeItem = Closed("ActiveBooster", boardObject.transform, typeof(ParticleSystem));
        board.bgItem = Closed("BoosterFlash", boardObject.transform, typeof(SpriteRenderer));

        // The aiming line, from the launcher.
        var line = Make("DrawLine", null, typeof(DrawLine)).GetComponent<DrawLine>();
        // Placed at the launcher, so the line starts where the ball sits.
        line.transform.position = new Vector3(0f, -1.6f, 0f);
        // Three widths for each of the two lines, the second at half the first: 20 against 10.
        line.lineWidths = new List<float> { 20f, 20f, 20f };
        line.lineWidths_2 = new List<float> { 10f, 10f, 10f };
        line.totalShortLength = 6f;
        line.totalLongLength = 20f;
        line.baseScreenHeigh = 1280f;
        // DrawLine.Init moves each wall's inner face in by half a bubble, from x ±3.6 to about
        // ±3.27 (0.6545 / 2 ≈ 0.327).
        line.leftCollider = left;
        line.rightCollider = right;
        // Three markers built alike by Marker; only their names and the fields that hold them
        // differ.
        line.rootLineParticle = Board.Marker("RootMarker", line.transform);
        line.reflectLineParticle = Board.Marker("BounceMarker", line.transform);
        line.topLineParticle = Board.Marker("TipMarker", line.transform);
        // Five colours; the two texture arrays below have the same count, five each, named Line10
        // to Line14 and Line20 to Line24.
        line.effectColors = new[] { Color.blue, Color.red, Color.yellow, Color.green, Color.magenta };
        line.line1Textures = Board.Textures("Line1", 5);
        line.line2Textures = Board.Textures("Line2", 5);

        // The top bar: goal, score, level, the star bar and its flags, the goal icons by mode.
        Transform ui = Make("UI", null, typeof(RectTransform), typeof(Canvas)).transform;
        Transform top = Make("TopBar", ui, typeof(RectTransform)).transform;
        // topbar1 is the TopBar object; TopBar2 is a separate, empty bar under the canvas.
        game.topbar1 = top.gameObject;
        game.topbar2 = Make("TopBar2", ui, typeof(RectTransform));
        game.tartget = Label("Target", top);
        game.scoretxt = Label("Score", top);
        game.levltxt = Label("Level", top);
        // targetPos is the top bar's transform itself.
        game.targetPos = top;
        // One goal icon per game mode, named after the mode. Enum.GetNames returns names ordered
        // by the enum's underlying values, so IconTargets[(int)mode] lines up when those values
        // run 0, 1, 2 and on.
        string[] modes = Enum.GetNames(typeof(GlobalData.GameMode));
        game.IconTargets = new GameObject[modes.Length];
        for (int i = 0; i < modes.Length; i++)
            game.IconTargets[i] = Closed(modes[i] + "Goal", top);
        game.LightOnTarget = Closed("LightOnTarget", top, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        // A fill of 0 starts the star bar empty.
        game.Starbar = Make("StarBar", top, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        game.Starbar.fillAmount = 0f;
        // Three stars, and each of the three arrays holds one object per star at the same index.
        game.StarTargetFlags = new GameObject[3];
        game.EffectStar = new GameObject[3];
        game.StarDisplay = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            // The flags are children of the star bar, each with a closed Star child; the effect
            // and display stars hang from the top bar and start closed.
            game.StarTargetFlags[i] = Make("StarFlag" + (i + 1), game.Starbar.transform, typeof(RectTransform));
            Closed("Star", game.StarTargetFlags[i].transform);
            game.EffectStar[i] = Closed("EffectStar" + (i + 1), top);
            game.StarDisplay[i] = Closed("StarDisplay" + (i + 1), top);
        }
        game.FirstBubbleEffect = Closed("FirstBubbleEffect", boardObject.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        game.LightBubble2 = Make("LightBubble", boardObject.transform);
        // The win background starts closed, with a sky and a curtain image under it.
        game.winBg = Closed("WinBackground", null);
        Make("Sky", game.winBg.transform);
        Make("Curtain", game.winBg.transform, typeof(RectTransform), typeof(Image));
        game.bg1 = Make("Background", null);

        // The in-game booster buttons.
        Transform boosterBar = Make("Boosters", ui, typeof(RectTransform)).transform;
        // Seven buttons in this fixed order. The three named fields below pick by index, so
        // reordering the array changes which button each holds.
        board.boosters = new List<BoosterItem>();
        foreach (CoinManager.BoosterType kind in new[] { CoinManager.BoosterType.RAINBOW, CoinManager.BoosterType.FIREBUBBLE,
                     CoinManager.BoosterType.LAVA, CoinManager.BoosterType.SUPERAIM, CoinManager.BoosterType.FAIRY,
                     CoinManager.BoosterType.MORPHING_WAND, CoinManager.BoosterType._10EXTRAL })
            board.boosters.Add(Booster(kind, boosterBar));
        board.boosterRainbow = board.boosters[0];
        board.boosterFireball = board.boosters[1];
        board.boosterLava = board.boosters[2];

        // The tutorial hint and the help clip.
        var tutorial = Make("Tutorial", ui, typeof(RectTransform), typeof(TutorialController)).GetComponent<TutorialController>();
        game.tutorial = tutorial;
        // The tutorial popup starts closed; its text, image and frame are its children.
        tutorial.PopupTutorial = Closed("PopupTutorial", tutorial.transform);
        tutorial.text_tutorial = Label("Text", tutorial.PopupTutorial.transform);
        tutorial.Image_tutorial = Make("Image", tutorial.PopupTutorial.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        tutorial.Frametutorial = Make("Frame", tutorial.PopupTutorial.transform, typeof(RectTransform), typeof(Image));
        // Frametutorial is the frame object and Frame_tutorial the Image on it.
        tutorial.Frame_tutorial = tutorial.Frametutorial.GetComponent<Image>();
        // The help clip starts closed and is held by the board, with two frame objects and a
        // gift-name label under it.
        var help = Closed("HelpClip", ui, typeof(HelpClip)).GetComponent<HelpClip>();
        board.help = help;
        help.frames = new[] { Make("Frame1", help.transform), Make("Frame2", help.transform) };
        help.giftname = Label("GiftName", help.transform);

        // StateController: the goal banner, the pause button and the popups.
        Transform popups = Make("Popups", ui, typeof(RectTransform)).transform;
        var state = Make("StateController", ui, typeof(RectTransform), typeof(StateController)).GetComponent<StateController>();
        // Popups and their backgrounds go under the Popups object, made before the StateController
        // so each one exists when it is wired.
        state.popupBackEnd = Closed("PopupBackground", popups);
        // The pause button sits on the top bar, not among the popups.
        state.pausebtn = Make("PauseButton", top, typeof(RectTransform), typeof(Button)).GetComponent<Button>();
        // The goal banner starts closed; its goal texts are closed children of it.
        state.GoalPopups = Closed("GoalBanner", popups);
        // By the code's index: 0 CLASSIC, 1 WHEEL, 2 SAVE, 3 HIT.
        string[] goals = { "ClearTheTop", "FreeTheGhost", "SaveTheAnimals", "DefeatMorgana" };
        // Sized from goals, so adding a goal name adds one entry and one child.
        state.TargetText = new GameObject[goals.Length];
        for (int i = 0; i < goals.Length; i++)
            state.TargetText[i] = Closed(goals[i], state.GoalPopups.transform);
        state.rateMenu = Closed("RateMenu", popups);
        state.morphingConfirm = Closed("MorphingConfirm", popups);
        state.DailyTaskComplete = Closed("DailyTaskComplete", popups, typeof(RectTransform));
        // The complete and game-over popups are built by the helpers below, which also wire the
        // game manager's score labels. Both the controller and its object are kept.
        state.completePopupController = Board.CompletePopup(popups, game);
        state.completed = state.completePopupController.gameObject;
        state.gameoverPopupController = Board.GameOverPopup(popups, game);
        state.gameover = state.gameoverPopupController.gameObject;
        // The pause popup starts closed and gets one open Panel child as its popup.
        state.pausePopupController = Closed("PausePopup", popups, typeof(PausePopupController)).GetComponent<PausePopupController>();
        state.pausePopupController.popup = Make("Panel", state.pausePopupController.transform, typeof(RectTransform));
        // The goal label sits on the top bar although StateController holds it.
        state.goalText_gamescene = Label("Goal", top);
        var quit = Closed("QuitLevelPopup", popups, typeof(QuitLevelPopupController)).GetComponent<QuitLevelPopupController>();
        // The curve runs from 0 at time 0 to 1 at time 1, easing at both ends; at time 0.5 it
        // gives 0.5.
        quit.animCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
        // The quit popup's background is a closed sibling under Popups, not a child of the quit
        // popup.
        quit.backgroundBG = Closed("Background", popups);
        // Both heart objects start open inside the closed popup.
        quit.enableLife = Make("Hearts", quit.transform);
        quit.disableLife = Make("NoHearts", quit.transform);

        // The shop side: the backdrop the popups share, the buy-booster popup, the out-of-moves offer, the
        // extra-bubbles offer at start, the aim-booster gift.
        var cart = Make("CartController", ui, typeof(RectTransform), typeof(CartController)).GetComponent<CartController>();
        // The map's controllers: empty here.
        cart.levelSelectController = new LevelSelectController();
        cart.potions = new PotionController();
        cart.quest = new QuestController();
        // One closed backdrop, shared below with the out-of-moves offer, the extra-bubbles offer
        // and the gift controller.
        cart.bg = Closed("Backdrop", popups);
        // A single coin label, on the top bar.
        cart.coinNumbers = new[] { Label("Coins", top) };
        cart.BuyBoosterPopup = Closed("BuyBooster", popups, typeof(BuyBoosterController));
        var buyBooster = cart.BuyBoosterPopup.GetComponent<BuyBoosterController>();
        // Three price labels and three count labels, paired by index under the buy-booster popup.
        buyBooster.itemPrices = new Text[3];
        buyBooster.itemTotal = new Text[3];
        for (int i = 0; i < 3; i++)
        {
            buyBooster.itemPrices[i] = Label("Price" + (i + 1), cart.BuyBoosterPopup.transform);
            buyBooster.itemTotal[i] = Label("Count" + (i + 1), cart.BuyBoosterPopup.transform);
        }
        cart._icon = Make("Icon", cart.BuyBoosterPopup.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        cart._desc = Label("Description", cart.BuyBoosterPopup.transform);
        // Both offers receive the same backdrop object as the cart.
        cart.outOffMoveController = Board.OutOfMovesPopup(popups, cart.bg);
        cart.extraBubbleStartGameController = Board.ExtraBubblesPopup(popups, cart.bg);
        // The gift controller shares the cart's backdrop and puts both its buttons, open, on the
        // top bar.
        var gift = Make("GiftController", ui, typeof(RectTransform), typeof(GiftController)).GetComponent<GiftController>();
        gift.bg = cart.bg;
        gift.giftPopup = Closed("AimBoosterGift", popups);
        gift.btnEnableGiftClick = Make("GiftButton", top, typeof(RectTransform), typeof(Button));
        gift.btnDisableGiftClick = Make("GiftButtonOff", top, typeof(RectTransform), typeof(Button));
        gift.animCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
    }

    // The parts of the board scene.
    static class Board
    {
        /// <summary>
        /// Used here only for the bubble collider, at Radius / 2 ≈ 0.327.
        /// </summary>
        const float Radius = 7.2f / 11f;

        // A reference the scene leaves empty (None): an object that is gone, so the code's null checks see none.
        internal static GameObject None()
        {
            // Unity's overloaded == treats a destroyed object as null, so a field holding this
            // reads as null to the code's checks although the reference is not a C# null.
            var none = new GameObject("None");
            UnityEngine.Object.DestroyImmediate(none);
            return none;
        }

        /// <summary>
        /// Makes count 1×1 textures named by name and index: Textures("Line1", 5) gives Line10 to
        /// Line14.
        /// </summary>
        internal static Texture[] Textures(string name, int count)
        {
            var list = new Texture[count];
            for (int i = 0; i < count; i++)
                list[i] = new Texture2D(1, 1) { name = name + i };
            return list;
        }

        // A marker of the aiming line: two particle systems (the colour and its 30% glow).
        internal static GameObject Marker(string name, Transform parent)
        {
            GameObject marker = Make(name, parent);
            Make("Particles", marker.transform, typeof(ParticleSystem));
            Make("Glow", marker.transform, typeof(ParticleSystem));
            return marker;
        }

        // A side wall: its inner face on the screen edge (DrawLine.Init moves it in by half a bubble).
        internal static Transform Wall(string name, float side)
        {
            // A solid collider, not a trigger, on the BorderCollider layer.
            GameObject wall = Make(name, null, typeof(BoxCollider2D));
            wall.layer = LayerMask.NameToLayer("BorderCollider");
            // One unit wide and 30 tall, well past the screen's 12.8 height.
            wall.GetComponent<BoxCollider2D>().size = new Vector2(1f, 30f);
            // Worked: side 1 puts the centre at x 4.1, so the inner face is at 4.1 − 0.5 = 3.6,
            // the screen edge; side −1 mirrors it to −3.6.
            wall.transform.position = new Vector3(side * 4.1f, 0f, 0f);
            return wall.transform;
        }

        // The buckets at the bottom, pink at the sides, violet between, blue in the middle, with the rims between
        // them; below them the floor that ends a drop.
        internal static void Buckets(BubbleBoard board)
        {
            // The Bucket component and its Animator sit on the parent, and each bucket and rim
            // below is placed relative to it.
            GameObject buckets = Make("Buckets", null, typeof(Bucket), typeof(Animator));
            buckets.transform.position = new Vector3(0f, -5.6f, 0f);
            board.bucket = buckets;
            board.buck = buckets.GetComponent<Bucket>();
            // Five tags, mirrored about the middle; each bucket gets its tag as both name and tag.
            string[] tags = { "PinkBucket", "VioletBucket", "BlueBucket", "VioletBucket", "PinkBucket" };
            for (int i = 0; i < tags.Length; i++)
            {
                GameObject bucket = Trigger(tags[i], buckets.transform, new Vector2(1.4f, 0.4f));
                bucket.tag = tags[i];
                // Worked: i from 0 to 4 gives x −2.88, −1.44, 0, 1.44, 2.88. With widths of 1.4
                // the row spans about ±3.58, and neighbours leave 0.04 gaps.
                bucket.transform.localPosition = new Vector3((i - 2) * 1.44f, 0f, 0f);
                // Rims go only between buckets, so five buckets get four rims.
                if (i > 0)
                {
                    GameObject rim = Trigger("Rim", buckets.transform, new Vector2(0.04f, 0.8f));
                    rim.tag = "BucketBounce";
                    // Worked: i from 1 to 4 gives x −2.16, −0.72, 0.72, 2.16, the midpoints of the
                    // 0.04 gaps, which the 0.04-wide rims fill. At local y 0.3 with height 0.8
                    // they span local y −0.1 to 0.7.
                    rim.transform.localPosition = new Vector3((i - 2.5f) * 1.44f, 0.3f, 0f);
                }
            }
            // World-placed with no parent: at y −6.3, 0.4 high and 9 wide, it spans y −6.5 to −6.1
            // across the screen's lower edge at −6.4, and x ±4.5.
            GameObject floor = Trigger("BottomCollider", null, new Vector2(9f, 0.4f));
            floor.tag = "BottomCollider";
            floor.transform.position = new Vector3(0f, -6.3f, 0f);
        }

        /// <summary>
        /// Every bucket, rim and the floor is a box trigger made here; a null parent leaves the
        /// object at the root.
        /// </summary>
        static GameObject Trigger(string name, Transform parent, Vector2 size)
        {
            GameObject go = Make(name, parent, typeof(BoxCollider2D));
            var box = go.GetComponent<BoxCollider2D>();
            box.size = size;
            box.isTrigger = true;
            return go;
        }

        // The bubble: a trigger circle on the Bubble layer, tagged BubbleActive, with a kinematic body until it drops.
        internal static void BubblePrefab(GameObject bubble)
        {
            bubble.tag = "BubbleActive";
            bubble.layer = LayerMask.NameToLayer("Bubble");
            var b = bubble.AddComponent<Bubble>();
            b._transform = bubble.transform;
            b._collider = bubble.AddComponent<CircleCollider2D>();
            b._collider.isTrigger = true;
            // Worked: 0.6545 / 2 ≈ 0.327, so two bubbles whose centres are 0.6545 apart just
            // touch.
            b._collider.radius = Radius / 2f;
            b._rigidbody = bubble.AddComponent<Rigidbody2D>();
            b._rigidbody.isKinematic = true;
            b.gearAnchor = new Bubble();   // set when a gear chain turns it
        }

        // The ball in the launcher: one sprite a colour (ball1 … ball6), a small trigger circle, a kinematic body.
        internal static void BallPrefab(GameObject ball)
        {
            ball.AddComponent<Ball>();
            // Six children, ball1 to ball6, each with its own SpriteRenderer under the Ball.
            for (int i = 1; i <= 6; i++)
                Make("ball" + i, ball.transform, typeof(SpriteRenderer));
            ball.AddComponent<CircleCollider2D>().isTrigger = true;
            ball.AddComponent<Rigidbody2D>().isKinematic = true;
        }

        // By PoolManager's sprite ids (getABubbleByID maps the colours onto them).
        static readonly string[] SpriteNames =
        {
            "BlueBubble", "RedBubble", "YellowBubble", "GreenBubble", "MagentaBubble", "ElectricBubble", "MorganaShield",
            "GhostBubble", "LavaBubble", "RainbowBubble", "FireBubble", "Cloud", "SleepyBubble", "BlackBubble",
            "SpiralBubble", "FrogBubble", "Plus3Bubble", "MiceBubble", "BirdBubble", "Sprite19", "FrobbleBubble",
            "MonsterBubble", "GearBubble", "BombBubble", "Ice",
        };

        // By Const.ANIMATION_* (index 0 unused).
        static readonly string[] AnimationNames =
        {
            "Animation0", "Explosion", "CloudExplosion", "LavaExplosion", "LavaEffect", "LightExplosion", "LightEffect",
            "SleepyExplosion", "BucketExplosion", "Score", "StartEffect", "Shiny", "TenBubbles", "BubbleLighting",
            "GlassTenBubbles", "MorganaLighting", "Bat", "MorphingGlow", "MorphingFlash", "SpiralExplosion",
            "Plus3Explosion", "BubbleInFireExplosion", "FireBallExplosion", "RainbowExplosion", "StarSpiral",
            "MorganaBrokeShield", "MonsterAppear", "MonsterIdle", "MonsterExplosion", "GearRabbit", "BombLighting",
        };

        /// <summary>
        /// The arrays are sized from the name lists, 25 sprites and 31 animations, and each
        /// prefab's index is its id, so inserting a name shifts every id after it.
        /// </summary>
        internal static void Prefabs(PrefabManager prefabs)
        {
            prefabs.spritePrefabs = new GameObject[SpriteNames.Length];
            for (int i = 0; i < SpriteNames.Length; i++)
                prefabs.spritePrefabs[i] = StubEngine.Prefab(SpriteNames[i], SpritePrefab(i));
            prefabs.animPrefabs = new GameObject[AnimationNames.Length];
            for (int i = 0; i < AnimationNames.Length; i++)
                prefabs.animPrefabs[i] = StubEngine.Prefab(AnimationNames[i], AnimationPrefab(i));
            // The top-star prefab gets its parts from Star, the same parts the start-effect
            // animation gets.
            prefabs.topstarPrefab = StubEngine.Prefab("TopStar", star => Star(star));
            prefabs.activeBoosterItem = StubEngine.Prefab("ActiveBooster", go => go.AddComponent<ParticleSystem>());
            prefabs.activeBoosterBg = StubEngine.Prefab("BoosterFlash", go => go.AddComponent<SpriteRenderer>());
            // These prefabs get no setup action, only a name.
            prefabs.fairyPrefab = StubEngine.Prefab("Fairy", null);
            prefabs.fairyMagicPrefab = StubEngine.Prefab("FairyMagic", null);
            prefabs.handMidas = StubEngine.Prefab("MorphingHand", null);
            prefabs.raibowEff = StubEngine.Prefab("RainbowCircle", null);
            prefabs.effPreWin = StubEngine.Prefab("PreWin", null);
            prefabs.effSkyPrefab = StubEngine.Prefab("WinSky", null);
            prefabs.effFireWorkPrefab = StubEngine.Prefab("Fireworks", null);
            prefabs.effCongratPrefab = StubEngine.Prefab("Congratulations", null);
            prefabs.effStarPrefab = StubEngine.Prefab("StarBurst", null);
        }

        // A star over the top row: its avatar; the bubble it hides under is set when the level is laid out.
        static void Star(GameObject star)
        {
            // hook and anim are made with new, on no GameObject.
            var topStar = star.AddComponent<TopStar>();
            topStar.avatar = Make("Avatar", star.transform, typeof(SpriteRenderer));
            topStar.hook = new Bubble();
            topStar.anim = new MAnimation();
        }

        // A bubble's look: its sprite (with an Animator for the spiral's states) and one child effect.
        static Action<GameObject> SpritePrefab(int id)
        {
            return sprite =>
            {
                sprite.AddComponent<SpriteRenderer>();
                sprite.AddComponent<Animator>();
                Make("Effect", sprite.transform, typeof(SpriteRenderer));
            };
        }

        // A pooled animation: MAnimation with its Animator, a sprite and one child effect (whose own child holds the
        // particles the start effect sorts), the score label's digits, Spine skeletons where the code reads one.
        static Action<GameObject> AnimationPrefab(int id)
        {
            return anim =>
            {
                // The Animator is stored in MAnimation's anim field as it is added.
                var m = anim.AddComponent<MAnimation>();
                m.anim = anim.AddComponent<Animator>();
                anim.AddComponent<SpriteRenderer>();
                GameObject effect = Make("Effect", anim.transform, typeof(SpriteRenderer));
                // The particles are a grandchild: the prefab, then Effect, then Particles with its
                // renderer.
                Make("Particles", effect.transform, typeof(ParticleSystem), typeof(ParticleSystemRenderer));
                // The score animation also gets a Label with four digit renderers and ten digit
                // sprites, where Number[d] is named d; for example Number[7] is named "7".
                if (id == Const.ANIMATION_SCORE)
                {
                    var label = anim.AddComponent<Label>();
                    label.N1 = Make("N1", anim.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
                    label.N2 = Make("N2", anim.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
                    label.N3 = Make("N3", anim.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
                    label.N4 = Make("N4", anim.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
                    label.Number = new Sprite[10];
                    for (int i = 0; i < 10; i++)
                        label.Number[i] = new Sprite { name = i.ToString() };
                }
                // The start effect also carries TopStar's parts, added by Star.
                if (id == Const.ANIMATION_START_EFFECT)
                    Star(anim);
                // && binds tighter than ||, so the last test is an inclusive id range from
                // MONSTER_APPEAR to GEARRABBIT. Any id Const places in that range gets a skeleton
                // with AnimationName "animation".
                if (id == Const.ANIMATION_MORPHINGWAND_GLOW || id == Const.ANIMATION_MORPHINGWAND_FLASH
                    || id == Const.ANIMATION_SPIRAL_EXPLOSION || id >= Const.ANIMATION_MONSTER_APPEAR && id <= Const.ANIMATION_GEARRABBIT)
                    anim.AddComponent<SkeletonAnimation>().AnimationName = "animation";
                // GEARRABBIT falls in that range, so its prefab has both a skeleton and
                // RabbitGear.
                if (id == Const.ANIMATION_GEARRABBIT)
                    anim.AddComponent<RabbitGear>();
            };
        }

        /// <summary>
        /// The popup starts closed. Its parts are open children, except the three stars and the
        /// hand, which start closed.
        /// </summary>
        internal static CompletePopupController CompletePopup(Transform parent, GameManager game)
        {
            var popup = Closed("CompletePopup", parent, typeof(RectTransform), typeof(CompletePopupController)).GetComponent<CompletePopupController>();
            Transform t = popup.transform;
            popup.animCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
            popup.popupBG = Make("Popup", t);
            popup.backgroundBG = Make("Background", t);
            popup.titleBG = Make("Title", t);
            popup.titleText = Make("TitleText", t);
            popup.starBackground = Make("Stars", t);
            popup.stars = new GameObject[3];
            for (int i = 0; i < 3; i++)
                popup.stars[i] = Closed("Star" + (i + 1), popup.starBackground.transform);
            popup.scoreTxt = Make("Score", t, typeof(RectTransform), typeof(Text));
            // The game manager's win score is the Text on this popup's Score child, and its
            // video-coins label is made here too, so the manager and the popup share those
            // objects.
            game.txtWinScore = popup.scoreTxt.GetComponent<Text>();
            game.coinVideo = Label("VideoCoins", t);
            popup.continueBtn = Make("Next", t, typeof(RectTransform), typeof(Button));
            popup.continueWithBoosterBtn = Make("NextWithBooster", t, typeof(RectTransform), typeof(Button), typeof(Animator));
            popup.handObj = Closed("Hand", t);
            return popup;
        }

        internal static GameOverPopupController GameOverPopup(Transform parent, GameManager game)
        {
            // Built closed like the complete popup; its score label is shared with the game
            // manager as loseScoretxt.
            var popup = Closed("GameOverPopup", parent, typeof(RectTransform), typeof(GameOverPopupController)).GetComponent<GameOverPopupController>();
            Transform t = popup.transform;
            popup.animCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
            popup.backgroundBG = Make("Background", t);
            popup.titleBG = Make("Title", t);
            popup.scoreText = Make("ScoreTitle", t);
            popup.score = Label("Score", t);
            game.loseScoretxt = popup.score;
            popup.replayBtn = Make("Replay", t, typeof(RectTransform), typeof(Button));
            popup.replayWithBoosterBtn = Make("ReplayWithBooster", t, typeof(RectTransform), typeof(Button), typeof(Animator));
            popup.exitBtn = Make("Exit", t, typeof(RectTransform), typeof(Button));
            popup.heartAnimation = Make("Heart", t);
            return popup;
        }

        // The out-of-moves offer: its gifts for coins or by video, the sale-off pack, and the extra-moves button
        // (a BoosterItem of type _4EXTRAL that the purchase goes through).
        internal static OutOffMoveController OutOfMovesPopup(Transform parent, GameObject backdrop)
        {
            // The offer object starts open and its Popup child starts closed. Inside Popup, the
            // Store and Bought panels start closed, while Offer and SaleOff start open.
            var offer = Make("OutOfMoves", parent, typeof(RectTransform), typeof(OutOffMoveController)).GetComponent<OutOffMoveController>();
            Transform t = offer.transform;
            offer.bg = backdrop;
            // Nine gift icons named Gift0 to Gift8.
            offer.giftIconSprs = new Sprite[9];
            for (int i = 0; i < 9; i++)
                offer.giftIconSprs[i] = new Sprite { name = "Gift" + i };
            offer.popup = Closed("Popup", t, typeof(RectTransform));
            Transform p = offer.popup.transform;
            offer.popup2 = Make("Offer", p, typeof(RectTransform));
            offer.currCoin = Make("Coins", p, typeof(RectTransform));
            offer.gift1 = Make("Gift1", offer.popup2.transform, typeof(RectTransform));
            offer.imgGift1 = Make("Icon", offer.gift1.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            offer.numGift1 = Label("Count", offer.gift1.transform);
            offer.gift2 = Make("Gift2", offer.popup2.transform, typeof(RectTransform));
            offer.imgGift2 = Make("Icon", offer.gift2.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            offer.numGift2 = Label("Count", offer.gift2.transform);
            offer.txtPrice = Label("Price", offer.popup2.transform);
            // This BoosterItem is kept in no field of the offer; its type is set right after it is
            // made.
            var buy = Make("BuyMoves", offer.popup2.transform, typeof(RectTransform), typeof(Button), typeof(BoosterItem)).GetComponent<BoosterItem>();
            buy.type = CoinManager.BoosterType._4EXTRAL;
            offer.video = Make("Video", offer.popup2.transform, typeof(RectTransform), typeof(Button));
            offer.girl = Make("Girl", offer.popup2.transform, typeof(RectTransform));
            offer.StorePopup = Closed("Store", p, typeof(RectTransform));
            offer.giftBuyed = Closed("Bought", p, typeof(RectTransform));
            // The Bought panel holds two gift slots, each with an icon, a count and a name, with
            // Plus between them.
            offer.giftBuyed1 = Make("Gift1", offer.giftBuyed.transform, typeof(RectTransform));
            offer.imgGiftBuyed1 = Make("Icon", offer.giftBuyed1.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            offer.numGiftBuyed1 = Label("Count", offer.giftBuyed1.transform);
            offer.nameBuyed1 = Label("Name", offer.giftBuyed1.transform);
            offer.plusBuyed = Make("Plus", offer.giftBuyed.transform, typeof(RectTransform));
            offer.giftBuyed2 = Make("Gift2", offer.giftBuyed.transform, typeof(RectTransform));
            offer.imgGiftBuy2 = Make("Icon", offer.giftBuyed2.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            offer.numGiftBuyed2 = Label("Count", offer.giftBuyed2.transform);
            offer.nameBuyed2 = Label("Name", offer.giftBuyed2.transform);
            offer.saleoffPopup = Make("SaleOff", p, typeof(RectTransform));
            offer.saleOffImage = Make("Image", offer.saleoffPopup.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            offer.saleOffBtnTxt = Label("Price", offer.saleoffPopup.transform);
            return offer;
        }

        internal static ExtraBubbleStartGameController ExtraBubblesPopup(Transform parent, GameObject backdrop)
        {
            // Starts closed. Its Popup carries an Animator, and a Gift panel beside it starts
            // closed with its own bubbles label.
            var offer = Closed("ExtraBubbles", parent, typeof(RectTransform), typeof(ExtraBubbleStartGameController)).GetComponent<ExtraBubbleStartGameController>();
            Transform t = offer.transform;
            offer.bg = backdrop;
            offer.popup = Make("Popup", t, typeof(RectTransform), typeof(Animator));
            offer.imgBooster = Make("Booster", offer.popup.transform, typeof(RectTransform));
            offer.txtNumBubble = Label("Bubbles", offer.popup.transform);
            offer.txtPrice = Label("Price", offer.popup.transform);
            offer.closeBtn = Make("Close", offer.popup.transform, typeof(RectTransform), typeof(Button));
            offer.btnCoin = Make("BuyWithCoins", offer.popup.transform, typeof(RectTransform), typeof(Button));
            offer.btnVideo = Make("WatchVideo", offer.popup.transform, typeof(RectTransform), typeof(Image), typeof(Button));
            offer.notificationToggle = Make("ShowAgain", offer.popup.transform, typeof(RectTransform), typeof(Toggle)).GetComponent<Toggle>();
            offer.gift = Closed("Gift", t, typeof(RectTransform));
            offer.txtNumBubbleGift = Label("Bubbles", offer.gift.transform);
            return offer;
        }
    }
}
