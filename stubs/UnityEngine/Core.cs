/*
 * Stand-in for Unity's static services and value types: Time, Debug, Input, Application (level
 * loads, platform, OpenURL, reachability, persistent data folder), Screen, SystemInfo,
 * RenderSettings, Random, Mathf, Vector2, Vector3, Quaternion and Color. Not Unity: only the members
 * the game calls; the values come from UnityEngine.Host.
 */
using System;
using System.IO;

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
        LinuxPlayer = 13
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public enum DeviceOrientation
    {
        Unknown,
        Portrait,
        PortraitUpsideDown,
        LandscapeLeft,
        LandscapeRight,
        FaceUp,
        FaceDown
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Return = 13,
        Escape = 27,
        Space = 32,
        Menu = 319
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Time
    {
        /// <summary>
        /// Every frame lasts exactly Host.FrameTime here, so deltaTime never varies, unlike Unity,
        /// which measures how long the last frame took.
        /// </summary>
        public static float deltaTime { get { return Host.FrameTime; } }
        public static float time { get { return Host.s_Time; } }
        /// <summary>
        /// Returns the same stepped game time as time, not wall-clock seconds as in Unity, so it
        /// does not move within a frame.
        /// </summary>
        public static float realtimeSinceStartup { get { return Host.s_Time; } }
        public static int frameCount { get { return Host.s_Frame; } }
        public static int renderedFrameCount { get { return Host.s_Frame; } }
    }

    public static class Debug
    {
        public static bool isDebugBuild { get { return Host.DebugBuild; } }

        public static void Log(object message) { Host.Write(Convert.ToString(message), false); }
        public static void LogWarning(object message) { Host.Write("Warning: " + message, false); }
        public static void LogError(object message) { Host.Write("Error: " + message, true); }
        public static void LogException(Exception exception) { Host.Write("Exception: " + exception, true); }
    }

    public static class Input
    {
        public static DeviceOrientation deviceOrientation { get { return Host.Orientation; } }

        public static bool GetKeyDown(KeyCode key)
        {
            return Host.s_KeysDown.Contains(key);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// A plain field in this stub: setting it changes nothing on any device, whereas Unity's
        /// property tells the system whether the screen may dim.
        /// </summary>
        public static int sleepTimeout = SleepTimeout.SystemSetting;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Built from the machine name here, so every run on one computer gets the same readable
        /// value, unlike Unity's identifier, which the platform derives from the device.
        /// </summary>
        public static string deviceUniqueIdentifier { get { return "device-" + Environment.MachineName.ToLowerInvariant(); } }
    }

    public static class RenderSettings
    {
        public static bool fog;
        public static Color fogColor = Color.gray;
        public static float fogStartDistance;
        public static float fogEndDistance = 300f;

        internal static void Reset()
        {
            fog = false;
            fogColor = Color.gray;
            fogStartDistance = 0f;
            fogEndDistance = 300f;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal string m_Level;
        internal bool m_Additive;
        internal int m_ReadyFrame;
        internal bool m_Done;

        public bool isDone { get { return m_Done; } }
        /// <summary>
        /// Only 0 or 1 in this stub; Unity reports values in between while a load is under way.
        /// </summary>
        public float progress { get { return m_Done ? 1f : 0f; } }
    }

    public static class Application
    {
        internal static string s_LoadedLevelName = string.Empty;

        /// <summary>
        /// Read from the host settings, which default to Android, not from the system the code runs
        /// on as in Unity.
        /// </summary>
        public static RuntimePlatform platform { get { return Host.Platform; } }
        /// <summary>
        /// A host setting, not a measurement of the network as in Unity.
        /// </summary>
        public static NetworkReachability internetReachability { get { return Host.InternetReachability; } }
        public static string loadedLevelName { get { return s_LoadedLevelName; } }
        public static bool isLoadingLevel { get { return Host.IsLoadingLevel; } }

        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(Host.PersistentDataPath);
                return Host.PersistentDataPath;
            }
        }

        /// <summary>Scene files are not part of the stand-in: the load unloads what is not kept and records the level at the end of the frame.</summary>
        public static void LoadLevel(string name)
        {
            Host.RequestLevel(name, false, false);
        }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            return Host.RequestLevel(name, false, true);
        }

        public static AsyncOperation LoadLevelAdditiveAsync(string name)
        {
            return Host.RequestLevel(name, true, true);
        }

        public static void OpenURL(string url)
        {
            // Only records and logs the URL; nothing is opened, unlike Unity, which hands it to
            // the system.
            Host.OpenedUrls.Add(url);
            Debug.Log("OpenURL: " + url);
        }
    }

    public static class Random
    {
        static System.Random s_Random = new System.Random(0);
        static int s_Seed;

        public static int seed
        {
            get { return s_Seed; }
            set
            {
                s_Seed = value;
                s_Random = new System.Random(value);
            }
        }

        /// <summary>
        /// NextDouble never yields 1, so 1 is never returned here, while Unity's value includes 1.
        /// </summary>
        public static float value { get { return (float)s_Random.NextDouble(); } }

        public static float Range(float min, float max)
        {
            // max itself is never returned here, unlike Unity, where this float overload includes
            // max.
            return min + (float)s_Random.NextDouble() * (max - min);
        }

        /// <summary>max is exclusive, as in Unity.</summary>
        public static int Range(int min, int max)
        {
            return max <= min ? min : s_Random.Next(min, max);
        }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;
        public const float Epsilon = float.Epsilon;

        public static float Abs(float f) { return Math.Abs(f); }
        public static int Abs(int i) { return Math.Abs(i); }
        public static float Min(float a, float b) { return a < b ? a : b; }
        public static int Min(int a, int b) { return a < b ? a : b; }
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static int Max(int a, int b) { return a > b ? a : b; }
        public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Cos(float f) { return (float)Math.Cos(f); }
        public static float Round(float f) { return (float)Math.Round(f); }
        public static int RoundToInt(float f) { return (int)Math.Round(f); }
        public static float Floor(float f) { return (float)Math.Floor(f); }
        public static float Sign(float f) { return f >= 0f ? 1f : -1f; }
        public static float Clamp01(float value) { return value < 0f ? 0f : value > 1f ? 1f : value; }
        public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
        public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
        public static float Repeat(float t, float length) { return t - Floor(t / length) * length; }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 zero { get { return new Vector2(0f, 0f); } }
        public static Vector2 one { get { return new Vector2(1f, 1f); } }

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }

        public override string ToString() { return "(" + x.ToString("F1") + ", " + y.ToString("F1") + ")"; }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public Vector3(float x, float y) { this.x = x; this.y = y; z = 0f; }

        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
        public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
        public static Vector3 back { get { return new Vector3(0f, 0f, -1f); } }
        public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
        public static Vector3 down { get { return new Vector3(0f, -1f, 0f); } }
        public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
        public static Vector3 left { get { return new Vector3(-1f, 0f, 0f); } }

        public float sqrMagnitude { get { return x * x + y * y + z * z; } }
        public float magnitude { get { return (float)Math.Sqrt(sqrMagnitude); } }
        public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
        public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).sqrMagnitude < 1e-10f; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
        public override bool Equals(object other) { return other is Vector3 && this == (Vector3)other; }
        public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }
        public static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
        public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
        public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

        public override string ToString() { return "(" + x.ToString("F1") + ", " + y.ToString("F1") + ", " + z.ToString("F1") + ")"; }
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Vector3 u = new Vector3(q.x, q.y, q.z);
            Vector3 t = 2f * Vector3.Cross(u, v);
            return v + q.w * t + Vector3.Cross(u, t);
        }

        public static Quaternion Inverse(Quaternion q)
        {
            float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
            if (n < 1e-10f)
                return identity;
            return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
        }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            Vector3 n = axis.normalized;
            float half = angle * Mathf.Deg2Rad * 0.5f;
            float s = Mathf.Sin(half);
            return new Quaternion(n.x * s, n.y * s, n.z * s, Mathf.Cos(half));
        }

        /// <summary>Rotation about z, then x, then y, in degrees, as Unity applies Euler angles.</summary>
        public static Quaternion Euler(Vector3 euler)
        {
            return AngleAxis(euler.y, Vector3.up) * AngleAxis(euler.x, Vector3.right) * AngleAxis(euler.z, Vector3.forward);
        }

        public static Quaternion Euler(float x, float y, float z)
        {
            return Euler(new Vector3(x, y, z));
        }

        public static Quaternion LookRotation(Vector3 forward)
        {
            return LookRotation(forward, Vector3.up);
        }

        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            // upwards is ignored: the result is yaw and pitch against world up with no roll,
            // whereas Unity turns the rotation so that its up leans toward upwards.
            Vector3 f = forward.normalized;
            if (f.sqrMagnitude < 1e-10f)
                return identity;
            float yaw = (float)Math.Atan2(f.x, f.z) * Mathf.Rad2Deg;
            float pitch = (float)Math.Asin(Mathf.Clamp(-f.y, -1f, 1f)) * Mathf.Rad2Deg;
            return Euler(pitch, yaw, 0f);
        }

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
            float dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
            if (dot < 0f)
            {
                b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
                dot = -dot;
            }
            float wa, wb;
            if (dot > 0.9995f)
            {
                wa = 1f - t;
                wb = t;
            }
            else
            {
                float theta = (float)Math.Acos(dot);
                float s = (float)Math.Sin(theta);
                wa = (float)Math.Sin((1f - t) * theta) / s;
                wb = (float)Math.Sin(t * theta) / s;
            }
            Quaternion r = new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb);
            float n = (float)Math.Sqrt(r.x * r.x + r.y * r.y + r.z * r.z + r.w * r.w);
            return n < 1e-10f ? identity : new Quaternion(r.x / n, r.y / n, r.z / n, r.w / n);
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }

        public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
        public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }
        public static Color clear { get { return new Color(0f, 0f, 0f, 0f); } }

        public static bool operator ==(Color x, Color y) { return x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a; }
        public static bool operator !=(Color x, Color y) { return !(x == y); }
        public override bool Equals(object other) { return other is Color && this == (Color)other; }
        public override int GetHashCode() { return r.GetHashCode() ^ g.GetHashCode() << 2 ^ b.GetHashCode() >> 2 ^ a.GetHashCode() >> 1; }
    }
}

namespace UnityEngine
{
    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }
}
