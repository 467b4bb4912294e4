// Stand-in for the Unity player's services: Application, Screen, Debug, GUI, Input, SystemInfo, and the
// camera, physics, audio, animation and texture components that src/ calls. There is no renderer:
// textures keep their size, and a screen capture is a blank image of the screen's size.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform { WindowsEditor, LinuxPlayer, Android, IPhonePlayer }
    public enum TextAnchor { UpperLeft, MiddleCenter }
    public enum TextureFormat { RGB24 }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public static class Application
    {
        /// <summary>The Linux player: never the Windows editor.</summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static bool quitting { get; internal set; }
        /// <summary>The folder named by PICTUREBOOK_DATA, else ./persistent.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Path.GetFullPath(Environment.GetEnvironmentVariable("PICTUREBOOK_DATA") ?? "persistent");
                Directory.CreateDirectory(path);
                return path;
            }
        }
        public static AsyncOperation LoadLevelAsync(string name)
        {
            var op = new AsyncOperation();
            Engine.LoadScene(name, op);
            return op;
        }
        /// <summary>
        /// Only sets quitting and logs a line; unlike Unity's player, which closes the application,
        /// the process keeps running.
        /// </summary>
        public static void Quit() { quitting = true; Debug.Log("Application.Quit"); }
    }

    public static class Screen
    {
        /// <summary>
        /// Unlike Unity, where width and height are read-only and follow the display, these are
        /// plain fields that start at 1024 by 768 and change only when assigned.
        /// </summary>
        public static int width = 1024, height = 768;
        public static int sleepTimeout;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Unity gives a fixed identifier for the device. This one is built from the machine name's
        /// string hash, and .NET randomizes that hash per process, so it can differ from run to
        /// run.
        /// </summary>
        public static string deviceUniqueIdentifier => Environment.MachineName.GetHashCode().ToString("x8");
    }

    public static class Debug
    {
        /// <summary>Every line the engine logs; the host prints them.</summary>
        public static event Action<string> logged;
        public static void Log(object message) => logged?.Invoke(message?.ToString());
        public static void LogError(object message) => logged?.Invoke("Error: " + message);
        public static void LogException(Exception e) => logged?.Invoke("Exception: " + e);
    }

    /// <summary>What the immediate-mode GUI draws this frame, and the label the host clicked.</summary>
    public static class GUI
    {
        public static readonly List<string> drawn = new List<string>();
        public static string clicked;
        internal static void BeginFrame() => drawn.Clear();
        public static string TextField(Rect rect, string text) { drawn.Add("[text] " + text); return text; }
        public static bool Button(Rect rect, string label)
        {
            drawn.Add("[button] " + label);
            if (clicked != label) return false;
            clicked = null;
            return true;
        }
    }

    public struct Touch
    {
        public Vector2 position, deltaPosition;
        public TouchPhase phase;
    }

    /// <summary>Touches and the mouse, as the host sets them for the coming frame.</summary>
    public static class Input
    {
        public static Touch[] touches = new Touch[0];
        public static int touchCount => touches.Length;
        public static Vector3 mousePosition;
        /// <summary>
        /// These always give 0 and false. Unlike Unity, no axis or mouse button ever reports input;
        /// only the touches and mousePosition that the host assigns carry input.
        /// </summary>
        public static float GetAxis(string name) => 0;
        public static bool GetMouseButton(int button) => false;
        public static bool GetMouseButtonDown(int button) => false;
        public static bool GetMouseButtonUp(int button) => false;
    }

    public class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5, fieldOfView = 60;
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera");
        /// <summary>
        /// Always projects as a perspective camera. orthographic and orthographicSize are ignored
        /// here, whereas Unity casts parallel rays for an orthographic camera.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 p)
        {
            float t = MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2), h = Screen.height / 2f;
            var local = new Vector3((p.x - Screen.width / 2f) / h * t, (p.y - h) / h * t, 1);
            return new Ray(transform.position, transform.rotation * local);
        }
    }

    public class Collider : Component
    {
        public float radius = 0.5f;
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
    }

    public static class Physics
    {
        /// <summary>The nearest collider that the ray crosses; colliders are spheres scaled with their object.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
        {
            hit = new RaycastHit();
            foreach (var c in Object.FindObjectsOfType<Collider>())
            {
                Vector3 s = c.transform.lossyScale, to = c.transform.position - ray.origin;
                float r = c.radius * Math.Max(s.x, Math.Max(s.y, s.z)), along = Vector3.Dot(to, ray.direction);
                float miss = (to - ray.direction * along).magnitude;
                if (along < 0 || miss > r || along > maxDistance || hit.collider != null && along >= hit.distance) continue;
                hit.collider = c;
                hit.distance = along;
            }
            return hit.collider != null;
        }
    }

    public class AudioClip : Object
    {
        public float length;
    }

    public class AudioListener : Behaviour { }

    /// <summary>Plays for the clip's length, unless it loops.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1;
        float startedAt = float.NaN;
        public bool isPlaying => clip != null && !float.IsNaN(startedAt) && (loop || Time.time - startedAt < clip.length);
        public void Play() { startedAt = Time.time; if (clip != null) Debug.Log("play " + clip.name); }
        public void Stop() => startedAt = float.NaN;
    }

    public class Animator : Behaviour
    {
        public string state;
        /// <summary>
        /// Switches state at once and ignores transitionDuration, where Unity blends into the new
        /// state over that time.
        /// </summary>
        public void CrossFade(string stateName, float transitionDuration) => state = stateName;
    }

    public class Shader : Object
    {
        /// <summary>
        /// Always returns a new shader, even for a name that Unity would not find and would answer
        /// with null.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }
    public class Material : Object { public Shader shader; }
    public class Renderer : Component { public Material material; }

    public class Font : Object
    {
        public static Font CreateDynamicFontFromOSFont(string name, int size) => new Font { name = name };
    }

    public class Texture2D : Object
    {
        public int width { get; }
        public int height { get; }
        public Texture2D(int width, int height, TextureFormat format = TextureFormat.RGB24, bool mipmap = false) { this.width = width; this.height = height; }
        /// <summary>The PNG's real size, read from its header; null when the bytes are no PNG.</summary>
        internal static Texture2D FromPng(byte[] b) =>
            b.Length > 24 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G'
                ? new Texture2D(b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19], b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23]) : null;
        /// <summary>
        /// Empty: no pixels are copied. Unity reads them from the active render target.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
        /// <summary>A real PNG of the texture's size; with no renderer every pixel is black.</summary>
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
                for (int y = 0; y < height; y++) z.Write(new byte[1 + width * 3]);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Chunk(png, "IHDR", BigEndian(width).Concat(BigEndian(height)).Concat(new byte[] { 8, 2, 0, 0, 0 }).ToArray());
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        static byte[] BigEndian(int v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] body = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            uint crc = 0xFFFFFFFF;
            foreach (byte b in body)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            s.Write(BigEndian(data.Length));
            s.Write(body);
            s.Write(BigEndian((int)~crc));
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        /// <summary>
        /// rect and pivot are ignored and only the texture is kept, unlike Unity, where the sprite
        /// covers just the given rect.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture };
    }
}
