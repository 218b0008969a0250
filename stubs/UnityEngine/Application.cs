// Stand-in for the Unity engine (not Unity): application, platform, log, time and device facts.
using System;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event Action quitting;

        /// <summary>
        /// These facts can be set here and otherwise hold fixed defaults (Linux player, version
        /// 1.0, local network reachable). In Unity they are read-only and come from the device and
        /// build.
        /// </summary>
        public static RuntimePlatform platform { get; set; }
        public static int targetFrameRate { get; set; }
        public static string version { get; set; }
        public static string bundleIdentifier { get; set; }
        public static string streamingAssetsPath { get; set; }
        public static string persistentDataPath { get; set; }
        public static NetworkReachability internetReachability { get; set; }

        static Application()
        {
            Reset();
        }

        internal static void Reset()
        {
            logMessageReceived = null;
            quitting = null;
            platform = RuntimePlatform.LinuxPlayer;
            version = "1.0";
            bundleIdentifier = "com.example.game";
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }

        public static void Quit()
        {
            // Only raises quitting; unlike Unity, the process does not end here.
            if (quitting != null) {
                quitting();
            }
        }

        internal static void Log(string condition, string stackTrace, LogType type)
        {
            if (logMessageReceived != null) {
                logMessageReceived(condition, stackTrace, type);
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Write(message, string.Empty, LogType.Log);
        }

        public static void LogWarning(object message)
        {
            Write(message, string.Empty, LogType.Warning);
        }

        public static void LogError(object message)
        {
            Write(message, Environment.StackTrace, LogType.Error);
        }

        /// <summary>Prints to the standard error, as a player log would, and raises logMessageReceived.</summary>
        internal static void Write(object message, string stackTrace, LogType type)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.Error.WriteLine(type + ": " + text + (type == LogType.Exception ? "\n" + stackTrace : ""));
            Application.Log(text, stackTrace, type);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
    }

    public static class Mathf
    {
        public static float Cos(float f)
        {
            return (float)Math.Cos(f);
        }

        public static float Sin(float f)
        {
            return (float)Math.Sin(f);
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        public static float Range(float min, float max)
        {
            return min + (float)random.NextDouble() * (max - min);
        }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return Environment.MachineName; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        /// <summary>
        /// Built from the machine and user names, unlike Unity's identifier taken from the device.
        /// </summary>
        public static string deviceUniqueIdentifier { get { return Environment.MachineName + "-" + Environment.UserName; } }
    }

    public class AndroidJavaObject
    {
        private readonly string className;

        internal AndroidJavaObject(string className)
        {
            this.className = className;
        }

        /// <summary>Prints the call that the Java object would get.</summary>
        public void Call(string methodName, params object[] args)
        {
            Console.WriteLine(className + "." + methodName + "(" + string.Join(", ", args) + ")");
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Call(methodName, args);
        }

        /// <summary>No Java reference is held here, so there is nothing to release.</summary>
        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
            if (Application.platform != RuntimePlatform.Android) {
                throw new Exception("AndroidJavaClass is only available on Android: " + className);
            }
        }

        public T GetStatic<T>(string fieldName) where T : AndroidJavaObject
        {
            // Returns a new object named after the field, whereas Unity returns the Java static
            // field's value.
            return (T)new AndroidJavaObject(fieldName);
        }
    }
}
