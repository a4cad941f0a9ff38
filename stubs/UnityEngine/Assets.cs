/*
 * Stand-in for Unity's assets and media components: Resources, TextAsset, AudioClip, AudioSource,
 * Animation, Texture2D, AssetBundle, WWW, ParticleSystem, Renderer, Collider and the Android bridge.
 * Not Unity. Assets are files, named by their path without extension, in the Resources folder
 * beside the assemblies or in an asset bundle, which here is a zip archive of such files:
 *   .txt .bytes .json .xml .csv  -> TextAsset
 *   .wav                         -> AudioClip (a blank placeholder: only its length, from the WAV header, is used)
 *   .png                         -> Texture2D (size from the PNG header)
 *   .anim                        -> a prefab GameObject with an Animation; one clip per line, "name length"
 * Audio and animation time run while playing; nothing is rendered or heard. WWW reads file:// URLs
 * and sends http(s) requests to the server that Host.Server names (this machine), keeping the path.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    internal interface ITicking
    {
        void Tick(float deltaTime);
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object[]> s_Loaded = new Dictionary<string, Object[]>(StringComparer.OrdinalIgnoreCase);

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object registered;
            if (Host.s_Resources.TryGetValue(path, out registered) && systemTypeInstance.IsInstanceOfType(registered))
                return registered;
            Object[] assets;
            if (!s_Loaded.TryGetValue(path, out assets))
            {
                assets = ReadAssets(path);
                s_Loaded[path] = assets;
            }
            return assets.FirstOrDefault(a => systemTypeInstance.IsInstanceOfType(a) && !a.m_Destroyed);
        }

        static Object[] ReadAssets(string path)
        {
            string dir = Path.Combine(Host.ResourcesPath, Path.GetDirectoryName(path) ?? string.Empty);
            string baseName = Path.GetFileName(path);
            if (!Directory.Exists(dir))
                return new Object[0];
            return Directory.GetFiles(dir)
                .Where(f => string.Equals(Path.GetFileNameWithoutExtension(f), baseName, StringComparison.OrdinalIgnoreCase))
                .Select(f => AssetFile.Read(baseName, Path.GetExtension(f), File.ReadAllBytes(f)))
                .Where(a => a != null).ToArray();
        }

        /// <summary>
        /// Only drops the cache entries holding the asset, so the next Load of that path reads the
        /// files again and returns a new object; Unity frees the asset's data instead.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload)
        {
            foreach (string key in s_Loaded.Where(e => e.Value.Contains(assetToUnload)).Select(e => e.Key).ToArray())
                s_Loaded.Remove(key);
        }

        /// <summary>
        /// Frees nothing and returns an operation that is already done, whereas Unity unloads
        /// unreferenced assets and completes the operation on a later frame.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation { m_Done = true };
        }
    }

    /// <summary>Turns a file of the stand-in asset format into an asset.</summary>
    internal static class AssetFile
    {
        internal static Object Read(string name, string extension, byte[] data)
        {
            switch (extension.ToLowerInvariant())
            {
                case ".txt":
                case ".bytes":
                case ".json":
                case ".xml":
                case ".csv":
                    return new TextAsset(name, data);
                case ".wav":
                    return AudioClip.FromWav(name, data);
                case ".png":
                    return Texture2D.FromPng(name, data);
                case ".anim":
                    return Animation.PrefabFromText(name, Encoding.UTF8.GetString(data));
                default:
                    return null;
            }
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;

        internal TextAsset(string name, byte[] bytes)
        {
            this.name = name;
            m_Bytes = bytes;
        }

        public byte[] bytes { get { return m_Bytes; } }

        public string text
        {
            get
            {
                string s = Encoding.UTF8.GetString(m_Bytes);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }

        public override string ToString() { return text; }
    }

    public sealed class AudioClip : Object
    {
        float m_Length;
        int m_Frequency = 44100;
        int m_Channels = 1;

        public float length { get { return m_Length; } }
        public int samples { get { return (int)(m_Length * m_Frequency); } }
        public int frequency { get { return m_Frequency; } }
        public int channels { get { return m_Channels; } }
        public bool isReadyToPlay { get { return true; } }

        /// <summary>
        /// Only the length is kept; the 3D and stream arguments are ignored and the clip holds no
        /// sample data, unlike a Unity clip.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
        {
            return new AudioClip { name = name, m_Frequency = frequency, m_Channels = channels, m_Length = (float)lengthSamples / frequency };
        }

        internal static AudioClip FromWav(string name, byte[] data)
        {
            AudioClip clip = new AudioClip { name = name };
            if (data.Length < 44 || Encoding.ASCII.GetString(data, 0, 4) != "RIFF")
                return clip;
            clip.m_Channels = BitConverter.ToInt16(data, 22);
            clip.m_Frequency = BitConverter.ToInt32(data, 24);
            int byteRate = BitConverter.ToInt32(data, 28);
            for (int i = 12; i + 8 <= data.Length;)
            {
                string id = Encoding.ASCII.GetString(data, i, 4);
                int size = BitConverter.ToInt32(data, i + 4);
                if (id == "data")
                {
                    clip.m_Length = byteRate > 0 ? (float)size / byteRate : 0f;
                    break;
                }
                i += 8 + size + (size & 1);
            }
            return clip;
        }
    }

    public sealed class AudioSource : Behaviour, ITicking
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        public bool bypassEffects;
        float m_Time;
        bool m_Playing;

        public bool isPlaying { get { return m_Playing; } }

        public float time
        {
            get { return m_Time; }
            set { m_Time = clip != null ? Mathf.Clamp(value, 0f, clip.length) : value; }
        }

        internal override void EngineOnEnable()
        {
            if (playOnAwake && clip != null && !m_Playing)
                Play();
        }

        public void Play()
        {
            if (clip == null)
                return;
            m_Playing = true;
        }

        public void Pause() { m_Playing = false; }

        public void Stop()
        {
            m_Playing = false;
            m_Time = 0f;
        }

        void ITicking.Tick(float deltaTime)
        {
            if (!m_Playing || clip == null)
                return;
            m_Time += deltaTime * pitch;
            if (m_Time >= clip.length)
            {
                if (loop && clip.length > 0f)
                {
                    m_Time -= clip.length;
                }
                else
                {
                    m_Playing = false;
                    m_Time = 0f;
                }
            }
        }
    }

    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Clamp = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8
    }

    public sealed class AnimationClip : Object
    {
        internal float m_Length;

        public float length { get { return m_Length; } }
        public WrapMode wrapMode { get; set; }
    }

    public sealed class AnimationState
    {
        internal Animation m_Owner;
        internal bool m_Playing;

        public string name { get; internal set; }
        public AnimationClip clip { get; internal set; }
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public float weight { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
        public float length { get { return clip != null ? clip.length : 0f; } }
        public bool enabled { get { return m_Playing; } set { m_Playing = value; } }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }

        public static implicit operator bool(AnimationState state)
        {
            return state != null;
        }
    }

    public sealed class Animation : Behaviour, ITicking
    {
        List<AnimationState> m_States = new List<AnimationState>();
        public AnimationClip clip;
        public bool playAutomatically = true;
        public WrapMode wrapMode;

        internal override void ResetEngineState(GameObject owner)
        {
            base.ResetEngineState(owner);
            m_States = m_States.Select(s => new AnimationState { name = s.name, clip = s.clip, wrapMode = s.wrapMode, m_Owner = this }).ToList();
        }

        public AnimationState this[string name]
        {
            get { return name == null ? null : m_States.FirstOrDefault(s => s.name == name); }
        }

        public bool isPlaying { get { return m_States.Any(s => s.m_Playing); } }

        public bool IsPlaying(string name)
        {
            AnimationState s = this[name];
            return s != null && s.m_Playing;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null)
                return;
            m_States.RemoveAll(s => s.name == newName);
            m_States.Add(new AnimationState { name = newName, clip = clip, m_Owner = this });
        }

        public AnimationClip GetClip(string name)
        {
            AnimationState s = this[name];
            return s != null ? s.clip : null;
        }

        public bool Play()
        {
            if (clip == null)
                return false;
            if (this[clip.name] == null)
                AddClip(clip, clip.name);
            return Play(clip.name);
        }

        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null)
                return false;
            foreach (AnimationState s in m_States)
                if (s != state)
                    s.m_Playing = false;
            if (!state.m_Playing)
                state.time = 0f;
            state.m_Playing = true;
            return true;
        }

        public void CrossFade(string animation)
        {
            Play(animation);
        }

        /// <summary>
        /// fadeLength is ignored, so the clip switches at once with no blending, where Unity fades
        /// the weights over that time.
        /// </summary>
        public void CrossFade(string animation, float fadeLength)
        {
            Play(animation);
        }

        public void Stop()
        {
            foreach (AnimationState s in m_States)
            {
                s.m_Playing = false;
                s.time = 0f;
            }
        }

        public void Stop(string name)
        {
            AnimationState s = this[name];
            if (s != null)
            {
                s.m_Playing = false;
                s.time = 0f;
            }
        }

        internal override void EngineOnEnable()
        {
            if (playAutomatically && clip != null && !isPlaying)
                Play();
        }

        void ITicking.Tick(float deltaTime)
        {
            foreach (AnimationState s in m_States.ToArray())
            {
                if (!s.m_Playing)
                    continue;
                s.time += deltaTime * s.speed;
                if (s.length <= 0f || s.time < s.length)
                    continue;
                WrapMode mode = s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode != WrapMode.Default ? wrapMode : s.clip.wrapMode;
                // PingPong wraps time forward just as Loop does here, while Unity plays the clip
                // back and forth.
                if (mode == WrapMode.Loop || mode == WrapMode.PingPong)
                    s.time %= s.length;
                else if (mode == WrapMode.ClampForever)
                    s.time = s.length;
                else
                {
                    s.m_Playing = false;
                    s.time = 0f;
                }
            }
        }

        internal static GameObject PrefabFromText(string name, string text)
        {
            GameObject prefab = Host.CreatePrefab(name);
            Animation anim = prefab.AddComponent<Animation>();
            foreach (string line in text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0))
            {
                string[] parts = line.Split(' ');
                AnimationClip c = Host.CreateClip(parts[0], parts.Length > 1 ? float.Parse(parts[1], CultureInfo.InvariantCulture) : 1f);
                anim.AddClip(c, c.name);
                if (anim.clip == null)
                    anim.clip = c;
            }
            return prefab;
        }
    }

    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public enum FilterMode
    {
        Point,
        Bilinear,
        Trilinear
    }

    public class Texture : Object
    {
        internal int m_Width, m_Height;
        static int s_NextId = 1;
        readonly int m_Id = s_NextId++;

        public virtual int width { get { return m_Width; } }
        public virtual int height { get { return m_Height; } }
        public FilterMode filterMode { get; set; }

        /// <summary>
        /// Gives an id from a counter, one per texture made here, not a handle to a GPU texture as
        /// in Unity.
        /// </summary>
        public int GetNativeTextureID() { return m_Id; }
    }

    public sealed class Texture2D : Texture
    {
        Color[] m_Pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, false)
        {
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height, format, mipmap, false)
        {
        }

        /// <summary>
        /// format, mipmap and linear are ignored; only the size is kept.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
        {
            m_Width = width;
            m_Height = height;
            m_Pixels = new Color[Math.Max(0, width * height)];
        }

        public Color[] GetPixels() { return (Color[])m_Pixels.Clone(); }
        /// <summary>
        /// Uploads nothing, unlike Unity, which sends the pixels to the graphics card.
        /// </summary>
        public void Apply() { }

        internal static Texture2D FromPng(string name, byte[] data)
        {
            int w = 0, h = 0;
            if (data.Length >= 24 && Encoding.ASCII.GetString(data, 12, 4) == "IHDR")
            {
                w = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
                h = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            }
            return new Texture2D(w, h) { name = name };
        }
    }

    public sealed class AssetBundle : Object
    {
        readonly Dictionary<string, List<Object>> m_Assets = new Dictionary<string, List<Object>>(StringComparer.OrdinalIgnoreCase);
        bool m_Unloaded;

        internal static AssetBundle FromBytes(byte[] data)
        {
            if (data == null)
                return null;
            try
            {
                AssetBundle bundle = new AssetBundle();
                using (ZipArchive zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
                {
                    foreach (ZipArchiveEntry entry in zip.Entries)
                    {
                        MemoryStream ms = new MemoryStream();
                        using (Stream s = entry.Open())
                            s.CopyTo(ms);
                        string name = Path.GetFileNameWithoutExtension(entry.FullName);
                        Object asset = AssetFile.Read(name, Path.GetExtension(entry.FullName), ms.ToArray());
                        if (asset == null)
                            continue;
                        if (!bundle.m_Assets.ContainsKey(name))
                            bundle.m_Assets[name] = new List<Object>();
                        bundle.m_Assets[name].Add(asset);
                    }
                }
                return bundle;
            }
            catch (InvalidDataException)
            {
                return null;
            }
        }

        public static AssetBundleCreateRequest CreateFromMemory(byte[] binary)
        {
            // The bundle is read at once and the request is already done on return; Unity loads it
            // over later frames.
            return new AssetBundleCreateRequest { assetBundle = FromBytes(binary), m_Done = true };
        }

        public Object Load(string name)
        {
            return Load(name, typeof(Object));
        }

        public Object Load(string name, Type type)
        {
            List<Object> list;
            if (m_Unloaded || !m_Assets.TryGetValue(name, out list))
                return null;
            return list.FirstOrDefault(a => type.IsInstanceOfType(a));
        }

        public AssetBundleRequest LoadAsync(string name, Type type)
        {
            return new AssetBundleRequest { asset = Load(name, type), m_Done = true };
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            m_Unloaded = true;
            if (unloadAllLoadedObjects)
                foreach (Object o in m_Assets.Values.SelectMany(l => l))
                    o.m_Destroyed = true;
        }
    }

    public sealed class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public sealed class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }

    public sealed class WWW : IDisposable
    {
        static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
        volatile bool m_Done;
        byte[] m_Bytes;
        string m_Error;

        public WWW(string url)
        {
            this.url = url;
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    m_Bytes = File.ReadAllBytes(new Uri(url).LocalPath);
                }
                catch (Exception e)
                {
                    m_Error = "Couldn't open file " + url + ": " + e.Message;
                }
                m_Done = true;
                return;
            }
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || (uri.Scheme != "http" && uri.Scheme != "https"))
            {
                m_Error = "Unsupported URL";
                m_Done = true;
                return;
            }
            // Every http or https URL goes to Host.Server over plain http, keeping only the path
            // and query, where Unity contacts the URL's own host and scheme.
            string target = "http://" + Host.Server + uri.PathAndQuery;
            Task.Run(async () =>
            {
                try
                {
                    using (HttpResponseMessage response = await s_Client.GetAsync(target))
                    {
                        byte[] body = await response.Content.ReadAsByteArrayAsync();
                        if (response.IsSuccessStatusCode)
                            m_Bytes = body;
                        else
                            m_Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
                catch (Exception e)
                {
                    m_Error = e.GetBaseException().Message;
                }
                m_Done = true;
            });
        }

        public string url { get; private set; }
        public bool isDone { get { return m_Done; } }
        /// <summary>
        /// Only 0 or 1: no partial progress is reported while the request runs, unlike Unity.
        /// </summary>
        public float progress { get { return m_Done ? 1f : 0f; } }
        public string error { get { return m_Done ? m_Error : null; } }
        public byte[] bytes { get { return m_Done ? m_Bytes ?? new byte[0] : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public Texture2D texture { get { return Texture2D.FromPng(string.Empty, bytes); } }
        public AssetBundle assetBundle { get { return m_Done && m_Error == null ? AssetBundle.FromBytes(m_Bytes) : null; } }

        /// <summary>
        /// Does nothing, so a running request still completes, whereas Unity's Dispose aborts it.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public sealed class ParticleSystem : Component, ITicking
    {
        public float duration = 1f;
        public bool loop;
        float m_Time;
        bool m_Playing;

        public bool isPlaying { get { return m_Playing; } }
        public float time { get { return m_Time; } }

        public void Play()
        {
            m_Time = 0f;
            m_Playing = true;
        }

        public void Stop() { m_Playing = false; }

        public void Simulate(float t)
        {
            m_Time = t;
            m_Playing = false;
        }

        void ITicking.Tick(float deltaTime)
        {
            if (!m_Playing)
                return;
            m_Time += deltaTime;
            if (m_Time >= duration && !loop)
                m_Playing = false;
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
    }

    /// <summary>The Android bridge: calls are recorded and logged; a static field of a Java object reads as an
    /// object standing for its value (named class.field), whose calls are recorded too; other static fields read as their default.</summary>
    public class AndroidJavaObject : IDisposable
    {
        protected readonly string m_ClassName;

        /// <summary>
        /// The arguments are ignored and no Java object is created; Unity constructs the Java
        /// instance with them.
        /// </summary>
        public AndroidJavaObject(string className, params object[] args)
        {
            m_ClassName = className;
        }

        protected void Record(string method, object[] args)
        {
            string call = m_ClassName + "." + method + "(" + string.Join(", ", (args ?? new object[0]).Select(a => Convert.ToString(a, CultureInfo.InvariantCulture))) + ")";
            Host.AndroidCalls.Add(call);
            Debug.Log("Android: " + call);
        }

        public void Call(string methodName, params object[] args) { Record(methodName, args); }
        public void CallStatic(string methodName, params object[] args) { Record(methodName, args); }
        public T GetStatic<T>(string fieldName)
        {
            Record(fieldName, null);
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(m_ClassName + "." + fieldName) : default(T);
        }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
