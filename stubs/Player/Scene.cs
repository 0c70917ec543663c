// Stands in for the game's scene and prefab files: builds every scene object in code, as the editor would hold them.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Builds the camera, app, level and canvas roots and fills every serialized field the game's
    /// components read, as an editor scene would. It keeps the level, the levels list, the canvas
    /// and the buttons it creates in public fields. Prefabs are made as children of one inactive
    /// holder, and each root stays inactive until Build switches them all on in a fixed order.
    /// </summary>
    internal class Scene
    {
        public LevelBehaviour Level;
        public LevelsList LevelsList;
        public Button TapArea;
        public Button Home;
        public Button Close;
        public Button Retry;
        public Button Reset;
        public UIScreenGameResetButtonNew SlideToReset;
        public Dictionary<string, Button> DebugButtons = new Dictionary<string, Button>();
        public Transform Canvas;

        private GameObject _prefabs;

        /// <summary>
        /// Every root is built inactive and turned on once its fields are set, the app first, so that
        /// MainApp.Awake runs before any other script.
        /// </summary>
        public static Scene Build()
        {
            var scene = new Scene();
            var prefabs = new GameObject("Prefabs");
            // Prefabs are active children of this inactive holder, so in Unity's terms their
            // scripts never wake where they lie, while copies made from them under active parents
            // do.
            prefabs.SetActive(false);
            scene._prefabs = prefabs;

            var cameraRoot = Root("Main Camera");
            cameraRoot.tag = "MainCamera";
            cameraRoot.transform.position = new Vector3(0, 0, -10);
            var camera = cameraRoot.AddComponent<Camera>();

            var app = Root("App");
            app.AddComponent<ExternalServices>();
            app.AddComponent<AdMobService>();
            app.AddComponent<ApplogsService>();
            app.AddComponent<AppsFlyerService>();
            app.AddComponent<FacebookService>();
            var main = app.AddComponent<MainApp>();

            var level = Root("Level");
            main.LevelBehaviour = scene.Level = scene.BuildLevel(level, camera);

            // The canvas root holds only a RectTransform, with none of the Canvas, CanvasScaler or
            // GraphicRaycaster components a Unity canvas carries, so its 1080 by 1920 size is set
            // by hand below.
            var canvas = Root("Canvas", typeof(RectTransform));
            scene.Canvas = canvas.transform;
            main.UI = scene.BuildCanvas(canvas);

            foreach (var root in new[] { cameraRoot, app, level, canvas })
            {
                root.SetActive(true);
            }

            return scene;
        }

        private LevelBehaviour BuildLevel(GameObject root, Camera camera)
        {
            var level = root.AddComponent<LevelBehaviour>();
            level.Camera = camera;
            level.Speed = 100;
            level.Background = Child("Background", root).transform;

            var content = Child("Content", root);
            content.SetActive(false);
            level.Content = content.transform;
            level.ContourParent = Child("Contour", content).transform;
            level.ShapePoints = Child("ShapePoints", content).transform;
            level.PlayerParent = Child("PlayerShapes", content).transform;
            level.ContourMaterial = new Material();
            level.PlayerMaterial = new Material();

            level.ContourShapePrefab = Prefab("ContourShape");
            level.ContourShapePrefab.AddComponent<MeshRenderer>();
            level.PlayerShapePrefab = Prefab("PlayerShape");
            level.PlayerShapePrefab.AddComponent<MeshRenderer>();
            level.PlayerPointPrefab = Prefab("Dot");
            level.PlayerPointPrefab.AddComponent<SpriteRenderer>();

            var point = Prefab("Point").AddComponent<LevelPoint>();
            point.StarOn = Sprite("StarOn", point.gameObject).gameObject;
            point.StarOff = Sprite("StarOff", point.gameObject).gameObject;
            point.Near = Sprite("Near", point.gameObject).transform;
            level.ContourPointPrefab = point.gameObject;

            level.Particles1 = Particles("Trail", content, false);
            level.Particles2 = Particles("HitSparks", content, false);
            level.FinishedParticle = Particles("Finished", content, false);

            var hand = Sprite("TutorialHand", content).gameObject;
            hand.SetActive(false);
            level.TutorialHand = hand.AddComponent<TutorialHandAnim>();

            level.MissText = Child("MissText", content).AddComponent<TextMeshPro>();
            level.MissText.text = "MISS";
            return level;
        }

        private UIManager BuildCanvas(GameObject canvas)
        {
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(1080, 1920);
            var ui = canvas.AddComponent<UIManager>();

            var main = Ui("ScreenMain", canvas);
            ui.ScreenMain = main.AddComponent<UIScreenMain>();
            ui.TotalStars = Text("TotalStars", main, "0");
            var list = Ui("LevelsList", main).AddComponent<LevelsList>();
            list.Content = Ui("Content", list.gameObject).transform;
            list.StagePrefab = StagePrefab();
            ui.ScreenMain.LevelsList = LevelsList = list;

            ui.ScreenGame = BuildGameScreen(Ui("ScreenGame", canvas));
            ui.ScreenGame.gameObject.SetActive(false);

            ui.Loading = Image("Loading", canvas).gameObject;
            Text("LoadingText", ui.Loading, "Loading...");
            ui.Loading.SetActive(false);

            BuildDebug(Ui("Debug", canvas));
            return ui;
        }

        private UIScreenGame BuildGameScreen(GameObject screen)
        {
            ((RectTransform)screen.transform).sizeDelta = new Vector2(1080, 1920);
            var game = screen.AddComponent<UIScreenGame>();
            // TapArea has no Graphic, which Unity's raycaster needs before a pointer can hit a
            // button, so its onClick fires only when invoked from code.
            TapArea = Button("TapArea", screen, game.OnTap);

            var score = Ui("Score", screen).AddComponent<UIScreenGameScore>();
            ((RectTransform)score.transform).sizeDelta = new Vector2(800, 40);
            score.ProgressBarBg = Ui("ProgressBarBg", score.gameObject).transform;
            ((RectTransform)score.ProgressBarBg).sizeDelta = new Vector2(800, 40);
            score.ProgressBarFg = Image("ProgressBarFg", score.gameObject).transform;
            ((RectTransform)score.ProgressBarFg).sizeDelta = new Vector2(0, 40);
            var slots = Ui("StarsCollected", score.gameObject);
            score.Star1 = Goal(score.gameObject, 1, out score.Star1Full, out score.Star1Empty);
            score.Star2 = Goal(score.gameObject, 2, out score.Star2Full, out score.Star2Empty);
            score.Star3 = Goal(score.gameObject, 3, out score.Star3Full, out score.Star3Empty);
            score.StarsCollected1 = Image("StarSlot1", slots).gameObject;
            score.StarsCollected2 = Image("StarSlot2", slots).gameObject;
            score.StarsCollected3 = Image("StarSlot3", slots).gameObject;
            foreach (Transform slot in slots.transform)
            {
                Image("StarFull", slot.gameObject);
            }
            score.ScoreHolder = Ui("ScoreHolder", score.gameObject).transform;
            score.StarPrefab = Image("FlyingStar", _prefabs).transform;
            score.ScoreAchievedParticle = Particles("ScoreParticles", score.gameObject, true);

            var tapToPlay = Ui("TapToPlay", screen).AddComponent<UIScreenGameTapToPlay>();
            tapToPlay.Icon = Image("TapIcon", tapToPlay.gameObject);
            Text("TapToPlayText", tapToPlay.gameObject, "TAP TO PLAY");
            tapToPlay.VideoAdIcon = Image("VideoAdIcon", tapToPlay.gameObject).gameObject;

            var home = Image("HomeButton", screen).gameObject.AddComponent<UIScreenGameHomeButton>();
            Home = Button(home.gameObject, home.OnClick);
            home.NotifyIcon = Image("NotifyIcon", home.gameObject).gameObject;
            var close = Image("CloseButton", screen).gameObject.AddComponent<UIScreenGameCloseButton>();
            Close = Button(close.gameObject, close.OnClick);
            var retry = Image("RetryButton", screen).gameObject.AddComponent<UIScreenGameRetryButton>();
            Retry = Button(retry.gameObject, retry.OnClick);
            var reset = Image("ResetButton", screen).gameObject.AddComponent<UIScreenGameResetButton>();
            Reset = Button(reset.gameObject, reset.OnClick);

            SlideToReset = Ui("SlideToReset", screen).AddComponent<UIScreenGameResetButtonNew>();
            SlideToReset.Slider = SlideToReset.gameObject.AddComponent<Slider>();
            SlideToReset.SliderKnob = Image("Knob", SlideToReset.gameObject).gameObject;
            var slideToReset = SlideToReset;
            slideToReset.Slider.onValueChanged.AddListener(value => slideToReset.OnSliderValueChaned());

            game.TutorialTop = (RectTransform)Image("TutorialTop", screen).transform;
            game.TutorialBottom = (RectTransform)Image("TutorialBottom", screen).transform;
            game.TutorialWait = Text("TutorialWait", screen, "Wait for it...");
            game.TutorialTapNow = Text("TutorialTapNow", screen, "TAP NOW!").gameObject;
            game.TutorialTutorialText = Text("TutorialText", screen, "Tap when the dot reaches the point").gameObject;
            game.TextAwesome = Text("TextAwesome", screen, "AWESOME!").gameObject;

            game.AwesomeParticlePrefab = Particles("Confetti", screen, false);
            Child("ConfettiPieces", game.AwesomeParticlePrefab.gameObject);

            game.AutoplayCoinsHolder = Ui("AutoplayCoinsHolder", screen).transform;
            game.AutoplayCoinsPrefab = Ui("AutoplayCoins", _prefabs);
            Text("CoinsText", game.AutoplayCoinsPrefab, "");
            return game;
        }

        private UILevelListStage StagePrefab()
        {
            var stage = Ui("Stage", _prefabs).AddComponent<UILevelListStage>();
            stage.Unlocked = Ui("Unlocked", stage.gameObject);
            stage.Content = Ui("Levels", stage.Unlocked).transform;
            stage.Buyable = Image("Buyable", stage.gameObject).gameObject;
            stage.CoinsPrice = Text("CoinsPrice", stage.Buyable, "");
            stage.Locked = Image("Locked", stage.gameObject).gameObject;

            var level = Ui("Level", _prefabs).AddComponent<UILevelListLevel>();
            var go = level.gameObject;
            Button(go, level.OnClick);
            level.CoinsElement = Text("Reward", go, "").gameObject;
            level.Progress = Text("Progress", go, "");
            level.Stars = Ui("Stars", go).transform;
            for (var i = 0; i < 3; i++)
            {
                var star = Ui("Star" + (i + 1), level.Stars.gameObject);
                Image("StarEmpty", star);
                Image("StarFull", star);
            }
            level.PlayButton = Button(Image("PlayButton", go).gameObject, level.OnClick);
            level.PlayLevelImage = Image("PlayIcon", level.PlayButton.gameObject);
            level.PlayLevelImageBig = Image("PlayIconBig", level.PlayButton.gameObject);
            level.FinishedButton = Image("Finished", go).transform;
            level.Lines = (RectTransform)Ui("BestAttempt", go).transform;
            level.Lines.sizeDelta = new Vector2(200, 300);
            level.LineImagePrefab = (RectTransform)Image("Line", _prefabs).transform;
            level.Question = Image("Question", go).gameObject;
            level.VideoAdIcon = Image("VideoAdIcon", go).gameObject;
            level.LockImage = Image("Lock", go);
            level.LockImageBig = Image("LockBig", level.LockImage.gameObject).transform;
            level.LockStarImage = Image("LockStar", level.LockImage.gameObject);
            level.LockPrice = Text("LockPrice", level.LockImage.gameObject, "");
            level.ParticleSystem = Particles("UnlockParticles", go, false);
            stage.LevelPrefab = level;
            return stage;
        }

        private void BuildDebug(GameObject root)
        {
            var debug = Child("DebugBehaviour", root).AddComponent<DebugBehaviour>();
            DebugButtons[""] = Button(Image("DebugToggle", root).gameObject, debug.OnToggle);
            debug.ToggleButton = DebugButtons[""].gameObject;
            debug.ButtonList = Ui("DebugButtons", root);
            DebugButtons["reset"] = Button(Image("ResetProgress", debug.ButtonList).gameObject, debug.OnReset);
            DebugButtons["reload"] = Button(Image("ReloadDefinitions", debug.ButtonList).gameObject, debug.OnReloadDefinitions);
            DebugButtons["console"] = Button(Image("Console", debug.ButtonList).gameObject, debug.OnUnlockAll);
            DebugButtons["contour"] = Button(Image("Contour", debug.ButtonList).gameObject, debug.ToggleContour);
            debug.ButtonList.SetActive(false);
            debug.OnScreenConsole = Image("OnScreenConsole", root).gameObject;
            Text("ConsoleText", debug.OnScreenConsole, "");
            debug.OnScreenConsole.SetActive(false);
        }

        /// <summary>
        /// A goal's marker on the score bar, with its full and empty star.
        /// </summary>
        private static Transform Goal(GameObject score, int goal, out Transform full, out Transform empty)
        {
            var marker = Ui("Goal" + goal, score);
            full = Image("Goal" + goal + "Star", marker).transform;
            empty = Image("Goal" + goal + "Empty", marker).transform;
            return marker.transform;
        }

        private static GameObject Root(string name, params Type[] components)
        {
            var go = new GameObject(name, components);
            go.SetActive(false);
            return go;
        }

        private GameObject Prefab(string name)
        {
            return Child(name, _prefabs);
        }

        private static GameObject Child(string name, GameObject parent)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        private static GameObject Ui(string name, GameObject parent)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        private static Image Image(string name, GameObject parent)
        {
            var image = Ui(name, parent).AddComponent<Image>();
            image.sprite = new Sprite();
            return image;
        }

        private static TextMeshProUGUI Text(string name, GameObject parent, string text)
        {
            var label = Ui(name, parent).AddComponent<TextMeshProUGUI>();
            label.text = text;
            return label;
        }

        private static SpriteRenderer Sprite(string name, GameObject parent)
        {
            var sprite = Child(name, parent).AddComponent<SpriteRenderer>();
            sprite.sprite = new Sprite();
            return sprite;
        }

        private static ParticleSystem Particles(string name, GameObject parent, bool active)
        {
            var particles = Child(name, parent).AddComponent<ParticleSystem>();
            particles.gameObject.SetActive(active);
            return particles;
        }

        private static Button Button(string name, GameObject parent, UnityEngine.Events.UnityAction onClick)
        {
            return Button(Ui(name, parent), onClick);
        }

        private static Button Button(GameObject go, UnityEngine.Events.UnityAction onClick)
        {
            var button = go.AddComponent<Button>();
            button.onClick.AddListener(onClick);
            return button;
        }
    }
}
