// Stand-in for Unity's Time, Debug, Application, SceneManager, ScriptableObject and inspector attributes.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        static float scaledDelta, fixedStep = 0.02f;
        static bool inFixed;
        public static float timeScale = 1f;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float fixedTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float deltaTime => inFixed ? fixedStep : scaledDelta;
        public static float fixedDeltaTime { get => fixedStep; set => fixedStep = value; }
        /// <summary>
        /// Reads the simulated unscaled clock here, so it grows only as the host steps frames,
        /// unlike Unity, which measures real elapsed time.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        internal static void BeginFrame(float dt)
        {
            frameCount++;
            unscaledTime += dt;
            scaledDelta = dt * timeScale;
            time += scaledDelta;
        }
        internal static void BeginFixed() { fixedTime += fixedStep; inFixed = true; }
        internal static void EndFixed() => inFixed = false;
        internal static void ResetClock() { time = unscaledTime = fixedTime = 0; frameCount = 0; timeScale = 1; }
    }

    public enum LogType { Error, Warning, Log, Exception }

    public static class Debug
    {
        static void Write(LogType t, object m)
        {
            string s = m?.ToString() ?? "Null";
            if (t == LogType.Error || t == LogType.Exception) Host.Errors.Add(s);
            Host.LogHandler?.Invoke(t, s);
        }
        public static void Log(object message) => Write(LogType.Log, message);
        /// <summary>
        /// The context object is ignored in this stub; Unity uses it to point at that object in the
        /// editor.
        /// </summary>
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogException(Exception e) => Write(LogType.Exception, e);
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
    }

    public static class Application
    {
        public static int targetFrameRate = -1;
        /// <summary>
        /// Always true in this stub; Unity gives false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying => true;
        public static string dataPath = Path.Combine(Directory.GetCurrentDirectory(), "Assets").Replace('\\', '/');
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            FillSerialized(so, 0);
            return so;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    public abstract class PropertyAttribute : Attribute { }
    public sealed class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    public sealed class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
    public sealed class SpaceAttribute : PropertyAttribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        /// <summary>
        /// Only the one-type constructor exists here; Unity's RequireComponent also takes two or
        /// three types.
        /// </summary>
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
    public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    public sealed class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } public int order { get; set; } }
    public sealed class ExecuteAlways : Attribute { }
    public sealed class ExecuteInEditMode : Attribute { }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
        public string name { get; }
        public int buildIndex { get; }
    }

    public static class SceneManager
    {
        internal static Scene active = new Scene(null, -1);
        public static Scene GetActiveScene() => active;
        public static void LoadScene(string sceneName) => Host.QueueScene(sceneName);
        public static void LoadScene(int sceneBuildIndex) => Host.QueueScene(Host.SceneName(sceneBuildIndex));
        public static AsyncOperation LoadSceneAsync(string sceneName) => Host.QueueScene(sceneName);
    }
}
