// Stand-in for the Unity engine's platform services: time, input, application, screen, debug log,
// Resources, scene manager, Social, Analytics and the event-system interfaces the scripts use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static float timeSinceLevelLoad { get; internal set; }

        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = timeSinceLevelLoad = 0;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
        }
    }

    public enum KeyCode { None = 0, Escape = 27, Space = 32, JoystickButton0 = 330, JoystickButton14 = 344, JoystickButton15 = 345 }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public TouchPhase phase { get; set; }
        internal bool overUI;
    }

    /// <summary>Keys and touches that the host sets hold for one frame.</summary>
    public static class Input
    {
        internal static HashSet<KeyCode> pendingDown = new HashSet<KeyCode>(), pendingUp = new HashSet<KeyCode>();
        internal static List<Touch> pendingTouches = new List<Touch>();
        static HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static List<Touch> touches = new List<Touch>();

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static int touchCount => touches.Count;
        public static Touch GetTouch(int index) => touches[index];
        internal static bool OverUI(int fingerId) => touches.Any(t => t.fingerId == fingerId && t.overUI);

        internal static void BeginFrame()
        {
            (down, pendingDown) = (pendingDown, down);
            (up, pendingUp) = (pendingUp, up);
            (touches, pendingTouches) = (pendingTouches, touches);
        }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            touches.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            pendingDown.Clear();
            pendingUp.Clear();
            pendingTouches.Clear();
        }
    }

    public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, Android = 11 }

    public enum SystemLanguage { Chinese = 6, Dutch = 9, English = 10, French = 14, Italian = 21, Japanese = 22, Korean = 23, Portuguese = 28, Russian = 30, Spanish = 34, Turkish = 37, ChineseSimplified = 40, ChineseTraditional = 41 }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        static string persistent, cache;

        /// <summary>Settable by the host; the folder is made on first use, as on a device.</summary>
        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(persistent); return persistent; }
            set => persistent = value;
        }

        public static string temporaryCachePath
        {
            get { Directory.CreateDirectory(cache); return cache; }
            set => cache = value;
        }

        public static RuntimePlatform platform { get; set; }
        public static SystemLanguage systemLanguage { get; set; }
        public static NetworkReachability internetReachability { get; set; }
        public static int targetFrameRate { get; set; }

        /// <summary>
        /// This stub only writes the URL to the console; Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);

        /// <summary>
        /// This stub only logs and raises the host's flag, leaving the host to end the run; Unity
        /// closes the player.
        /// </summary>
        public static void Quit()
        {
            Console.WriteLine("Application.Quit");
            Host.QuitRequested = true;
        }

        static Application() => Reset();

        internal static void Reset()
        {
            persistent = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity-standin", "persistent");
            cache = Path.Combine(Path.GetTempPath(), "unity-standin", "cache");
            platform = RuntimePlatform.Android;
            systemLanguage = SystemLanguage.English;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            targetFrameRate = -1;
        }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1334 by 750 until the host sets them, whereas Unity's width and height are
        /// read-only and report the real screen or window.
        /// </summary>
        public static int width { get; set; } = 1334;
        public static int height { get; set; } = 750;
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public static class SystemInfo
    {
        public static bool supportsImageEffects => true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    /// <summary>Reads the game's Resources folder, copied beside the program: .xml/.txt give a
    /// TextAsset, .png a Sprite, .ttf a Font.</summary>
    public static class Resources
    {
        public static Object Load(string path)
        {
            // The extensions are tried in the order below, so a .xml file wins over a .txt file of
            // the same name, and only a name is set on the Sprite; Unity loads whatever asset is
            // at the path with its content.
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string name = Path.GetFileName(path);
            if (File.Exists(file + ".xml")) return new TextAsset { name = name, text = File.ReadAllText(file + ".xml") };
            if (File.Exists(file + ".txt")) return new TextAsset { name = name, text = File.ReadAllText(file + ".txt") };
            if (File.Exists(file + ".png")) return new Sprite { name = name };
            if (File.Exists(file + ".ttf")) return new Font { name = name, material = new Material(Shader.Find("GUI/Text Shader")) };
            return null;
        }

        public static T Load<T>(string path) where T : Object => Load(path) as T;
    }

    public static class Social
    {
        /// <summary>
        /// Null until the host sets it, so the members below then throw NullReferenceException;
        /// Unity supplies a default platform.
        /// </summary>
        public static ISocialPlatform Active { get; set; }
        public static ILocalUser localUser => Active.localUser;
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => Active.ReportProgress(achievementID, progress, callback);
        public static void ShowAchievementsUI() => Active.ShowAchievementsUI();
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool, string> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ShowAchievementsUI();
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    public static class Analytics
    {
        /// <summary>
        /// This stub only writes the event to the console and always answers Ok.
        /// </summary>
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Console.WriteLine("Analytics: " + customEventName + " " + string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value)));
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        internal static void Loaded() => sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single);
        internal static void Clear() => sceneLoaded = null;

        public static Scene GetActiveScene() => new Scene { buildIndex = Host.activeScene };

        /// <summary>Inside a frame the load happens at its end; from the host, at once.</summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            if (Host.inFrame) Host.pendingScene = sceneBuildIndex;
            else Host.DoLoadScene(sceneBuildIndex);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem
    {
        /// <summary>
        /// Always present in this stub; in Unity current is set by an EventSystem component in the
        /// scene and can be null.
        /// </summary>
        public static EventSystem current { get; } = new EventSystem();
        public bool IsPointerOverGameObject(int pointerId) => Input.OverUI(pointerId);
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
}
