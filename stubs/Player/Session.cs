// Stands in for the person at the phone: turns typed commands into taps and clicks, and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public class Session
    {
        public const string Help = "commands: screen | wait SECONDS | tap [X Y] | level N | home | close | retry | reset | slide VALUE"
            + " | debug [reset|reload|console|contour] | ad reward | ad banner show|hide | quit";

        private const BindingFlags Hidden = BindingFlags.Instance | BindingFlags.NonPublic;
        private static readonly FieldInfo NextPoint = typeof(LevelController).GetField("_nextPoint", Hidden);
        private static readonly FieldInfo NextTappablePoint = typeof(LevelController).GetField("_nextTappablePoint", Hidden);
        private static readonly FieldInfo BannerView = typeof(AdMobService).GetField("_bannerView", Hidden);

        private readonly Scene _scene;

        /// <summary>
        /// Set once a warning, error or exception is logged: the game posts those to its log endpoint.
        /// </summary>
        internal bool Posted { get; private set; }

        /// <summary>
        /// A fresh scene over a save folder, after its first frame (Awake and Start have run).
        /// </summary>
        public Session(string persistentDataPath)
        {
            Engine.Reset();
            Application.persistentDataPath = persistentDataPath;
            Application.logMessageReceived += OnLog;
            _scene = Scene.Build();
            Engine.Step();
        }

        private void OnLog(string message, string stackTrace, LogType type)
        {
            Console.Error.WriteLine(type + ": " + message);
            Posted |= type != LogType.Log;

            if (type == LogType.Exception)
            {
                Console.Error.WriteLine(stackTrace);
            }
        }

        /// <summary>
        /// Runs one typed command and returns what it printed (empty when it only acted).
        /// </summary>
        public string Execute(string commandLine)
        {
            var args = commandLine.Split(' ', StringSplitOptions.RemoveEmptyEntries);

            if (args.Length == 0)
            {
                return "";
            }

            try
            {
                switch (args[0])
                {
                    case "screen":
                        return Screen();
                    case "wait":
                        Engine.Run(Number(args, 1));
                        return "";
                    case "tap":
                        // Unity's Input.mousePosition is read-only and follows the pointer. Here
                        // it is written so the tap lands at the given pixel.
                        Input.mousePosition = args.Length > 2
                            ? new Vector3(Number(args, 1), Number(args, 2), 0)
                            : new Vector3(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f, 0);
                        return Click(_scene.TapArea, "the tap area");
                    case "level":
                        return Click(LevelButton((int)Number(args, 1)), "level " + args[1]);
                    case "home":
                        return Click(_scene.Home, "the home button");
                    case "close":
                        return Click(_scene.Close, "the close button");
                    case "retry":
                        return Click(_scene.Retry, "the retry button");
                    case "reset":
                        return Click(_scene.Reset, "the reset button");
                    case "slide":
                        return Slide(Number(args, 1));
                    case "debug":
                        var name = args.Length > 1 ? args[1] : "";
                        return Click(_scene.DebugButtons.GetValueOrDefault(name) ?? throw new FormatException(), "the debug " + (name + " button").Trim());
                    case "ad":
                        return Ad(args.Skip(1).ToArray());
                    case "quit":
                        Engine.Quit();
                        return "saved";
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
            {
                return "bad arguments: " + commandLine;
            }

            return Help;
        }

        private static float Number(string[] args, int index)
        {
            return float.Parse(args[index], CultureInfo.InvariantCulture);
        }

        private static string Click(Button button, string what)
        {
            if (button == null || !button.gameObject.activeInHierarchy)
            {
                return what + " is not on screen";
            }

            // Calls onClick directly, so a button that is not interactable, or is covered by
            // another element, still fires here. Unity's Button ignores a real press when
            // interactable is false.
            Engine.Invoke(() => button.onClick.Invoke());
            Engine.Settle();
            return "";
        }

        private Button LevelButton(int levelId)
        {
            var item = _scene.LevelsList.GetComponentsInChildren<UILevelListLevel>().FirstOrDefault(l => l.LevelId == levelId);
            return item == null ? null : item.GetComponent<Button>();
        }

        /// <summary>
        /// Drags the slide-to-reset to the value and lets go.
        /// </summary>
        private string Slide(float value)
        {
            if (!_scene.SlideToReset.gameObject.activeInHierarchy)
            {
                return "the slide-to-reset is not on screen";
            }

            Engine.Invoke(() =>
            {
                _scene.SlideToReset.Slider.value = value;
                _scene.SlideToReset.OnEndDrag();
            });
            return "";
        }

        /// <summary>
        /// The ad calls that no screen of the game makes: a rewarded video for a star, and the banner.
        /// </summary>
        private static string Ad(string[] args)
        {
            var ads = ExternalServices.AdMob;

            switch (string.Join(" ", args))
            {
                case "reward":
                    var loaded = ads.RewardedAdController.IsLoaded;
                    Engine.Invoke(() => ads.RewardedAdController.Show("reward", () => MainApp.Model.CommandAdRewardForVideo(), null));
                    return loaded ? "" : "no rewarded video loaded";
                case "banner show":
                    ads.LoadBannerAd();
                    ads.BannerAdController.Show();
                    return "";
                case "banner hide":
                    ads.BannerAdController.Hide();
                    return "";
            }

            throw new FormatException();
        }

        /// <summary>
        /// The active UI objects that show something, indented by hierarchy (a short group on one line),
        /// then the open level's points and dot. Positions are screen pixels from the bottom left, as `tap` takes them.
        /// </summary>
        public string Screen()
        {
            var lines = new List<string>();

            foreach (Transform child in _scene.Canvas)
            {
                lines.AddRange(Render(child));
            }

            var banner = BannerView.GetValue(ExternalServices.AdMob) as GoogleMobileAds.Api.BannerView;
            if (banner != null && banner.IsShowing)
            {
                lines.Add("banner ad");
            }

            lines.AddRange(RenderLevel());
            return string.Join(Environment.NewLine, lines);
        }

        private static List<string> Render(Transform node)
        {
            var lines = new List<string>();

            if (!node.gameObject.activeInHierarchy)
            {
                return lines;
            }

            foreach (Transform child in node)
            {
                lines.AddRange(Render(child));
            }

            lines = Collapse(lines);
            var label = Label(node.gameObject);

            if (label == null)
            {
                return lines;
            }

            if (lines.Count == 0)
            {
                return new List<string> { label };
            }

            var inline = label + "(" + string.Join(", ", lines) + ")";
            if (lines.All(l => !l.StartsWith(" ")) && inline.Length <= 120)
            {
                return new List<string> { inline };
            }

            lines = lines.Select(l => "  " + l).ToList();
            lines.Insert(0, label);
            return lines;
        }

        private static List<string> Collapse(List<string> lines)
        {
            var result = new List<string>();

            for (var i = 0; i < lines.Count;)
            {
                var count = 1;
                while (i + count < lines.Count && lines[i + count] == lines[i] && !lines[i].StartsWith(" "))
                {
                    count++;
                }

                result.Add(count > 1 ? lines[i] + " x" + count : lines[i]);
                i += count;
            }

            return result;
        }

        private static string Label(GameObject go)
        {
            var name = go.name.Replace("(Clone)", "");
            var stage = go.GetComponent<UILevelListStage>();
            var level = go.GetComponent<UILevelListLevel>();
            var score = go.GetComponent<UIScreenGameScore>();
            var text = go.GetComponent<TMP_Text>();
            var graphic = go.GetComponent<Graphic>();
            var slider = go.GetComponent<Slider>();

            if (stage != null)
            {
                return "Stage " + stage.StageId;
            }

            if (level != null)
            {
                return "Level " + level.LevelId;
            }

            if (score != null)
            {
                var width = ((RectTransform)score.ProgressBarFg).sizeDelta.x / ((RectTransform)score.transform).sizeDelta.x;
                return "Score bar " + Mathf.RoundToInt(width * 100) + "%";
            }

            if (go.GetComponent<UIScreenMain>() != null || go.GetComponent<UIScreenGame>() != null)
            {
                return name;
            }

            if (slider != null)
            {
                return name + "[slider " + slider.value.ToString("0.##", CultureInfo.InvariantCulture) + "]";
            }

            if (graphic != null && graphic.color.a <= 0)
            {
                return null;
            }

            if (text != null)
            {
                return string.IsNullOrEmpty(text.text) ? null : name + " \"" + text.text + "\"" + Tint(text.color);
            }

            if (go.GetComponent<Button>() != null)
            {
                return name + "[button]";
            }

            return graphic != null ? name + Tint(graphic.color) : null;
        }

        private static string Tint(Color color)
        {
            return color.r > 0.6f && color.g < 0.4f && color.b < 0.4f ? " red"
                : color.g > 0.6f && color.r < 0.4f && color.b < 0.4f ? " green" : "";
        }

        private IEnumerable<string> RenderLevel()
        {
            var level = _scene.Level;

            if (!level.IsActive() || level.LevelViewData == null)
            {
                yield break;
            }

            var data = level.LevelViewData;
            var controller = level.GetController();
            var manual = controller as LevelControllerManual;
            var state = manual != null ? manual.LevelState.ToString() : controller != null ? "Replay" : "None";
            yield return "level " + data.LevelId + ": " + state + ", " + level.PlayerShapes.Length + " segments";

            foreach (var point in data.LevelPoints.OrderBy(p => p.order))
            {
                var behaviour = level.GetLevelPointBehaviour(point.order);
                var look = point.skipPoint ? "skip"
                    : behaviour == null ? "-"
                    : behaviour.StarOn.activeSelf ? "star"
                    : behaviour.StarOff.activeSelf ? "empty star" : "no star";
                yield return "  point " + point.order + " " + At(data.GetWorldPos(point.position, level.Camera)) + " " + look + (point.endPoint ? ", end" : "");
            }

            if (level.CurrentPlayerPoint != null)
            {
                var dot = level.CurrentPlayerPoint.transform.position;
                var line = "  dot " + At(dot);
                var next = controller == null ? null : NextPoint.GetValue(controller) as LevelViewDataPoint;
                var target = controller == null ? null : NextTappablePoint.GetValue(controller) as LevelViewDataPoint;

                if (next != null)
                {
                    line += " -> point " + next.order;
                }

                if (manual != null && target != null)
                {
                    var distance = Vector3.Distance(dot, data.GetWorldPos(target.position, level.Camera));
                    line += string.Format(CultureInfo.InvariantCulture, ", target point {0} at {1:0.00} (near {2:0.00})", target.order, distance, data.NearpointDiameter);
                }

                yield return line;
            }

            if (level.MissText.gameObject.activeInHierarchy && level.MissText.color.a > 0)
            {
                yield return "  MissText \"" + level.MissText.text + "\" " + At(level.MissText.transform.position);
            }

            if (level.TutorialHand.gameObject.activeInHierarchy)
            {
                yield return "  TutorialHand " + At(level.TutorialHand.transform.position);
            }
        }

        private string At(Vector3 world)
        {
            var screen = _scene.Level.Camera.WorldToScreenPoint(world);
            return "(" + Mathf.RoundToInt(screen.x) + "," + Mathf.RoundToInt(screen.y) + ")";
        }
    }
}
