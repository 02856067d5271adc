// Stand-in for the Unity engine's platform, asset and network members (UnityEngine), not a rebuild: only the
// members the game's scripts call. Images hold their bytes and the size of their PNG header, and sound is not
// played (playing prints the clip's name).
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>
    /// Gives the scripts platform, storage, asset and web members on plain .NET: PlayerPrefs live
    /// in a JSON file under persistentDataPath, Resources.Load reads files from a Resources folder
    /// beside the program, and WWW runs its request on a task that callers poll through isDone.
    /// </summary>
    public static class Application
    {
        static readonly AssemblyName build = (Assembly.GetEntryAssembly() ?? typeof(Application).Assembly).GetName();

        /// <summary>
        /// A fixed text here, where Unity gives the engine's version.
        /// </summary>
        public static string unityVersion { get { return "stand-in"; } }
        public static string version { get { return build.Version.ToString(); } }
        public static string identifier { get { return build.Name; } }
        public static string persistentDataPath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), identifier); }
        }

        /// <summary>
        /// Only logs the address; Unity opens it in the browser or store.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return RuntimeInformation.OSArchitecture + " " + Environment.MachineName; } }
        public static string deviceName { get { return Environment.MachineName; } }
        public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
        public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
        public static int processorCount { get { return Environment.ProcessorCount; } }
        public static string processorType { get { return RuntimeInformation.ProcessArchitecture.ToString(); } }
    }

    /// <summary>Kept in PlayerPrefs.json under persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, object> Prefs
        {
            get
            {
                if (prefs == null)
                {
                    prefs = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) : new Dictionary<string, object>();
                }
                return prefs;
            }
        }

        static object Get(string key, object defaultValue) { object value; return Prefs.TryGetValue(key, out value) ? value : defaultValue; }
        public static int GetInt(string key, int defaultValue = 0) { return Convert.ToInt32(Get(key, defaultValue)); }
        public static float GetFloat(string key, float defaultValue = 0f) { return Convert.ToSingle(Get(key, defaultValue)); }
        public static string GetString(string key, string defaultValue = "") { return Convert.ToString(Get(key, defaultValue)); }
        /// <summary>
        /// Setters change only memory and the file is written only by Save and DeleteAll, whereas
        /// Unity also writes the prefs when the application quits.
        /// </summary>
        public static void SetInt(string key, int value) { Prefs[key] = value; }
        public static void SetFloat(string key, float value) { Prefs[key] = value; }
        public static void SetString(string key, string value) { Prefs[key] = value; }

        public static void DeleteAll()
        {
            Prefs.Clear();
            Save();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Prefs));
        }
    }

    /// <summary>Loads from the Resources folder copied next to the program.</summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            string file = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            if (file == null) return null;
            Object asset;
            if (typeof(T) == typeof(TextAsset)) asset = new TextAsset { text = File.ReadAllText(file) };
            else if (typeof(T) == typeof(AudioClip)) asset = new AudioClip();
            else
            {
                Texture2D texture = new Texture2D(0, 0);
                if (!texture.LoadImage(File.ReadAllBytes(file))) return null;
                asset = typeof(T) == typeof(Sprite) ? Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f)) : texture;
            }
            asset.name = Path.GetFileName(path);
            return asset as T;
        }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip) { Debug.Log("AudioSource playing: " + clip.name); }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public class Texture2D : Object
    {
        byte[] data;
        public int width, height;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>Takes PNG bytes and reads the size from their header; false for anything else.</summary>
        public bool LoadImage(byte[] bytes)
        {
            // Unlike Unity, which also decodes JPG, only the PNG signature passes; width and
            // height are read from the IHDR fields at bytes 16 and 20.
            if (bytes == null || bytes.Length < 24 || Encoding.ASCII.GetString(bytes, 1, 3) != "PNG") return false;
            data = bytes;
            width = BinaryPrimitives.ReadInt32BigEndian(bytes.AsSpan(16));
            height = BinaryPrimitives.ReadInt32BigEndian(bytes.AsSpan(20));
            return true;
        }

        /// <summary>
        /// Gives back the loaded bytes unchanged, or null if none were loaded, where Unity encodes
        /// the texture's pixels.
        /// </summary>
        public byte[] EncodeToPNG() { return data; }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, name = texture.name };
        }
    }

    /// <summary>
    /// GET, or POST when it has a body. The body goes as JSON, the only body the scripts send (the backend
    /// answers 400 to JSON labelled as a form, Unity's default).
    /// </summary>
    public class WWW
    {
        readonly Task task;
        public bool isDone { get { return task.IsCompleted; } }
        public string error { get; private set; }
        public byte[] bytes { get; private set; }
        public string text { get { return bytes == null ? string.Empty : Encoding.UTF8.GetString(bytes); } }

        public Texture2D texture
        {
            get
            {
                Texture2D image = new Texture2D(8, 8);
                image.LoadImage(bytes);
                return image;
            }
        }

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            // Host.MapUrl may send the request to a local server instead, which Unity does not do.
            HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, Host.MapUrl(url));
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
                request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            }
            foreach (KeyValuePair<string, string> header in headers ?? new Dictionary<string, string>())
            {
                request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            task = Task.Run(async () =>
            {
                try
                {
                    using (HttpResponseMessage response = await Host.Http.SendAsync(request))
                    {
                        bytes = await response.Content.ReadAsByteArrayAsync();
                        if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
                catch (Exception e)
                {
                    error = e.Message;
                }
            });
        }

        public static string EscapeURL(string s) { return Uri.EscapeDataString(s); }
    }
}
