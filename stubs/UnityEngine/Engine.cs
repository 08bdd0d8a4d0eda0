// Stand-in for the Unity engine: rendering, text, GUI, audio, input, physics, files, web and the static helpers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        /// <summary>
        /// Unlike Unity, which sets a vector shorter than 1e-5 to zero, this stub scales any vector
        /// longer than zero.
        /// </summary>
        public void Normalize()
        {
            float length = (float)Math.Sqrt(x * x + y * y + z * z);
            if (length > 0) { x /= length; y /= length; z /= length; }
        }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float left, float top, float width, float height) { x = left; y = top; this.width = width; this.height = height; }
    }

    /// <summary>
    /// This stub's color has no alpha channel; Unity's Color has a fourth component, set to 1 by
    /// the three-argument constructor and by red and green.
    /// </summary>
    public struct Color
    {
        public float r, g, b;
        public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; }
        public static Color red { get { return new Color(1, 0, 0); } }
        public static Color green { get { return new Color(0, 1, 0); } }
    }

    public struct Ray
    {
        public Vector3 origin;
    }

    public struct RaycastHit
    {
        public Collider collider;
    }

    public enum KeyCode { Return, Escape, UpArrow, DownArrow, RightArrow, LeftArrow }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) { return Math.Min(Math.Max(value, min), max); }
        public static int Abs(int value) { return Math.Abs(value); }
        public static float Abs(float f) { return Math.Abs(f); }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp(t, 0f, 1f); }
    }

    public static class Random
    {
        static System.Random generator = new System.Random();
        public static int Range(int min, int max) { return generator.Next(min, max); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogError(object message) { Console.Error.WriteLine("error: " + message); }
    }

    public static class Time
    {
        public static float deltaTime;
        public static float time;
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 800 by 480 screen, where Unity reports the device's actual size.
        /// </summary>
        public static int width = 800;
        public static int height = 480;
        public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
    }

    public enum ScreenOrientation { LandscapeLeft, AutoRotation }

    public static class SystemInfo
    {
        public static string deviceName = Environment.MachineName;
        public static string deviceModel = "PC";
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        /// <summary>
        /// The current folder, where Unity gives a data folder for the application.
        /// </summary>
        public static string persistentDataPath = ".";

        public static NetworkReachability internetReachability
        {
            get
            {
                // Any interface that is up and not loopback counts as a local network, so this
                // stub never reports the carrier network, unlike Unity.
                foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
                    if (nic.OperationalStatus == OperationalStatus.Up && nic.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                        return NetworkReachability.ReachableViaLocalAreaNetwork;
                return NetworkReachability.NotReachable;
            }
        }

        public static void LoadLevel(int index) { LoadLevel(Host.scenes[index].Key); }
        public static void LoadLevel(string name)
        {
            Host.output("load level " + name);
            Host.pendingLevel = name;
        }
        public static void Quit()
        {
            Host.output("quit");
            Host.quit = true;
        }
    }

    // Saved in a file in the data folder, written on each change; each value keeps its type.
    public static class PlayerPrefs
    {
        static string file;
        static Dictionary<string, string> prefs;

        static Dictionary<string, string> Prefs
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "playerprefs.json");
                if (file != path)
                {
                    file = path;
                    prefs = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
                }
                return prefs;
            }
        }

        static void Set(string key, string typedValue)
        {
            Prefs[key] = typedValue;
            File.WriteAllText(file, JsonSerializer.Serialize(prefs));
        }

        static string Get(string key, string type)
        {
            string value;
            return Prefs.TryGetValue(key, out value) && value.StartsWith(type) ? value.Substring(type.Length) : null;
        }

        public static void SetInt(string key, int value) { Set(key, "i:" + value); }
        public static void SetFloat(string key, float value) { Set(key, "f:" + value.ToString("R", CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, "s:" + value); }
        public static int GetInt(string key, int defaultValue)
        {
            string value = Get(key, "i:");
            return value == null ? defaultValue : int.Parse(value);
        }
        public static float GetFloat(string key, float defaultValue)
        {
            string value = Get(key, "f:");
            return value == null ? defaultValue : float.Parse(value, CultureInfo.InvariantCulture);
        }
        public static string GetString(string key, string defaultValue) { return Get(key, "s:") ?? defaultValue; }
        public static void DeleteKey(string key)
        {
            if (Prefs.Remove(key)) File.WriteAllText(file, JsonSerializer.Serialize(prefs));
        }
    }

    public class Texture : Object { }
    public sealed class Font : Object { }
    public sealed class AudioClip : Object { }

    public sealed class Material : Object
    {
        public Texture mainTexture;
        public int renderQueue = 2000;
        public Color? color;
        /// <summary>
        /// The property name is ignored and one color stands for every property, where Unity sets
        /// the named one.
        /// </summary>
        public void SetColor(string propertyName, Color color) { this.color = color; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material = new Material();
        /// <summary>
        /// Both properties give one material here, whereas in Unity reading material makes a copy
        /// for this renderer.
        /// </summary>
        public Material sharedMaterial { get { return material; } }
    }

    public class MeshRenderer : Renderer { }

    public sealed class TextMesh : Component
    {
        public string text = "";
    }

    public sealed class Animation : Component
    {
        public string lastPlayed;
        /// <summary>
        /// Returns true for any name; Unity returns false when there is no clip to play.
        /// </summary>
        public bool Play(string animation)
        {
            lastPlayed = animation;
            return true;
        }
    }

    public sealed class AudioSource : Component
    {
        public AudioClip clip;
        public bool isPlaying;
        public void Play()
        {
            isPlaying = true;
            Host.output("music " + (clip ? clip.name : "none"));
        }
        public void Stop()
        {
            if (isPlaying) Host.output("music stops");
            isPlaying = false;
        }
        public void PlayOneShot(AudioClip clip) { Host.output("sound " + clip.name); }
    }

    public class Collider : Component { }

    public sealed class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
    }

    public sealed class GUITexture : Component { }

    public sealed class GUIStyle
    {
        public Font font;
    }

    public sealed class GUISkin : Object
    {
        public GUIStyle textField = new GUIStyle();
    }

    public static class GUI
    {
        public static GUISkin skin;
        // No keyboard here: the field keeps its text.
        public static string TextField(Rect position, string text, int maxLength) { return text; }
    }

    // A plain orthographic camera looking down +z, one world unit a pixel, centred on the screen.
    public sealed class Camera : Component
    {
        public int cullingMask = -1;

        /// <summary>
        /// The first active camera counts as main here; Unity takes the first enabled camera tagged
        /// MainCamera.
        /// </summary>
        public static Camera main { get { return (Camera)Object.FindObjectOfType(typeof(Camera)); } }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return new Vector3(position.x - transform.position.x + Screen.width / 2, position.y - transform.position.y + Screen.height / 2, position.z - transform.position.z);
        }
        public Ray ScreenPointToRay(Vector3 position)
        {
            Ray ray;
            ray.origin = new Vector3(position.x - Screen.width / 2 + transform.position.x, position.y - Screen.height / 2 + transform.position.y, transform.position.z);
            return ray;
        }
    }

    public static class Physics
    {
        // The nearest active collider whose box holds the ray's point.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            foreach (GameObject go in Host.objects)
            {
                Collider c = go.collider;
                if (!c || !go.active) continue;
                Vector3 size = c is BoxCollider ? ((BoxCollider)c).size : Vector3.one;
                Vector3 p = go.transform.position, s = go.transform.localScale;
                // Only x and y are tested, so the box's depth plays no part, unlike Unity's
                // three-dimensional ray cast.
                if (Math.Abs(ray.origin.x - p.x) <= size.x * s.x / 2 && Math.Abs(ray.origin.y - p.y) <= size.y * s.y / 2
                    && (!hitInfo.collider || p.z < hitInfo.collider.transform.position.z))
                    hitInfo.collider = c;
            }
            return hitInfo.collider;
        }
    }

    public static class Input
    {
        public static Vector3 mousePosition;
        internal static bool mouseButtonDown;
        internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseButtonDown; }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
    }

    public static class Resources
    {
        // The art is missing: a blank placeholder of the asked type, named as asked.
        public static Object Load(string path, Type systemTypeInstance)
        {
            // Never null, unlike Unity, which returns null for a path with no asset.
            Object placeholder = (Object)Activator.CreateInstance(systemTypeInstance);
            placeholder.name = path;
            return placeholder;
        }
    }

    // The stand-in's bundle format: a text file, one asset name a line; blank lines fill it out.
    public sealed class AssetBundle : Object
    {
        string[] assets;

        internal AssetBundle(byte[] bytes)
        {
            assets = Encoding.UTF8.GetString(bytes).Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).ToArray();
            name = assets.Length > 0 ? assets[0] : "";
        }

        // The stand-in's bundles hold no types: the main asset is a texture.
        public Object mainAsset { get { return Load(assets[0], typeof(Texture)); } }
        public bool Contains(string name) { return assets.Contains(name); }
        public Object Load(string name, Type type) { return Contains(name) ? Resources.Load(name, type) : null; }
        /// <summary>
        /// The flag is ignored and only the bundle is marked destroyed; in Unity a true flag also
        /// destroys the objects loaded from it.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            Host.output("bundle " + name + " unloaded");
            destroyed = true;
        }
    }

    // http through HttpClient (the http_proxy setting applies), file:// from disk.
    public sealed class WWW
    {
        Task<byte[]> download;
        string failure;
        AssetBundle bundle;

        public WWW(string url)
        {
            download = Task.Run(() => Fetch(url));
        }

        async Task<byte[]> Fetch(string url)
        {
            try
            {
                if (url.StartsWith("file://")) return File.ReadAllBytes(url.Substring(7));
                string proxy = Environment.GetEnvironmentVariable("http_proxy");
                HttpClientHandler handler = new HttpClientHandler();
                handler.UseProxy = !string.IsNullOrEmpty(proxy);
                if (handler.UseProxy) handler.Proxy = new WebProxy(proxy);
                using (HttpClient client = new HttpClient(handler))
                {
                    HttpResponseMessage response = await client.GetAsync(url);
                    if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                    return await response.Content.ReadAsByteArrayAsync();
                }
            }
            catch (Exception e)
            {
                failure = e.Message;
                return new byte[0];
            }
        }

        public bool isDone { get { return download.IsCompleted; } }
        /// <summary>
        /// Only 0 or 1 here, where Unity reports the fraction downloaded so far.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public string error { get { return isDone ? failure : null; } }
        public byte[] bytes { get { return isDone && failure == null ? download.Result : new byte[0]; } }
        public int size { get { return bytes.Length; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public AssetBundle assetBundle
        {
            get
            {
                if (bundle == null && size > 0) bundle = new AssetBundle(bytes);
                return bundle;
            }
        }
    }
}
