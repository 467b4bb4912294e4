// Stand-in for the Unity engine's WWW, WWWForm and AssetBundle. Requests are real HTTP, made when the
// WWW is created, so a run repeats exactly. The setting PICTUREBOOK_SERVER (for example
// http://127.0.0.1:8765) carries every http(s) request to the server stand-in, keeping the original
// host name as the first part of the path. file:/// reads a local file.
// A placeholder asset bundle is a text file: "#bundle", then one line an object, "path: Component ..."
// ("field=seconds" after a component gives it an AudioClip of that length).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
    }

    public class WWW
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        AssetBundle bundle;
        public string url { get; }
        public byte[] bytes { get; } = new byte[0];
        public string error { get; }
        public bool isDone => true;
        public string text => Encoding.UTF8.GetString(bytes);

        public WWW(string url) : this(url, null) { }
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            try
            {
                if (url.StartsWith("file://"))
                {
                    bytes = File.ReadAllBytes("/" + url.Substring("file://".Length).TrimStart('/'));
                    return;
                }
                string server = Environment.GetEnvironmentVariable("PICTUREBOOK_SERVER");
                var uri = new Uri(url);
                string target = string.IsNullOrEmpty(server) ? url : server.TrimEnd('/') + "/" + uri.Host + uri.PathAndQuery;
                using var response = form == null ? client.GetAsync(target).Result : client.PostAsync(target, new FormUrlEncodedContent(form.fields)).Result;
                bytes = response.Content.ReadAsByteArrayAsync().Result;
                if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = (e.InnerException ?? e).Message;
            }
        }

        public Texture2D texture => Texture2D.FromPng(bytes);
        public AssetBundle assetBundle => bundle ?? (bundle = AssetBundle.Parse(text));

        /// <summary>The clip's length comes from the WAV header of the bytes.</summary>
        public AudioClip GetAudioClip(bool threeD, bool stream)
        {
            var clip = new AudioClip { name = Path.GetFileName(url) };
            if (bytes.Length < 44 || Encoding.ASCII.GetString(bytes, 0, 4) != "RIFF") return clip;
            int byteRate = BitConverter.ToInt32(bytes, 28);
            for (int i = 12; i + 8 <= bytes.Length; i += 8 + BitConverter.ToInt32(bytes, i + 4))
                if (Encoding.ASCII.GetString(bytes, i, 4) == "data") clip.length = (float)BitConverter.ToInt32(bytes, i + 4) / byteRate;
            return clip;
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object[] allAssets { get; internal set; }
    }

    public class AssetBundle : Object
    {
        GameObject root;

        internal static AssetBundle Parse(string text)
        {
            if (!text.StartsWith("#bundle")) return null;
            var bundle = new AssetBundle();
            return Engine.BuildAsset(() =>
            {
                foreach (var line in text.Split('\n').Skip(1).Where(l => l.Contains(':')))
                {
                    string[] parts = line.Split(':', 2);
                    string[] path = parts[0].Trim().Split('/');
                    if (bundle.root == null) bundle.root = new GameObject(path[0]);
                    Transform t = bundle.root.transform;
                    foreach (var part in path.Skip(1))
                    {
                        Transform child = t.Find(part);
                        if (child == null) { child = new GameObject(part).transform; child.SetParent(t); }
                        t = child;
                    }
                    Component last = null;
                    foreach (var token in parts[1].Split(' ', StringSplitOptions.RemoveEmptyEntries))
                    {
                        string[] kv = token.Split('=');
                        if (kv.Length == 2)
                            last.GetType().GetField(kv[0]).SetValue(last, new AudioClip { name = path[0] + "." + kv[0], length = float.Parse(kv[1]) });
                        else
                            last = t.gameObject.AddComponent(AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                                .SelectMany(a => a.GetExportedTypes()).First(x => x.Name == token && typeof(Component).IsAssignableFrom(x)));
                    }
                }
                return bundle;
            });
        }

        /// <summary>
        /// T filters nothing here. The result is always the bundle's root object, or an empty
        /// array, whatever type was asked for, and it is already done.
        /// </summary>
        public AssetBundleRequest LoadAllAssetsAsync<T>() where T : Object =>
            new AssetBundleRequest { allAssets = root == null ? new Object[0] : new Object[] { root }, isDone = true };
        /// <summary>
        /// Unload(false) does nothing here. Unload(true) only sets the root's destroyed flag, and
        /// the bundle stays usable, whereas Unity can no longer load from a bundle once it is
        /// unloaded.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects && root != null) root.destroyed = true;
        }
    }
}
