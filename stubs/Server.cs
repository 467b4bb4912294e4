// Stand-in for the three servers the app talks to, as real HTTP on 127.0.0.1. WWW carries each request
// here with its original host name as the first part of the path:
// - the asset host (assets.example): Version.xml made from the data folder, and its files;
// - the activation host (activation.example): a licence server that always refuses;
// - any other host is the sign-in host (sendsms, appregister, applogin, findpwd), which keeps its
//   accounts in memory and prints each code it sends, as the phone would show it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using LitJson;

/// <summary>
/// A single background thread takes requests one at a time, routes each by the first path segment
/// and builds the reply under a lock, answering 404 with "not found" when neither file bytes nor
/// text come back, as for an unknown page. Sign-in state lives in three maps keyed by phone:
/// sendsms stores a fresh four-digit code, register and findpwd need that code (register also an
/// unknown phone), login takes the kept password or the latest token, and each success issues a new
/// token that replaces the last.
/// </summary>
public sealed class StandInServer : IDisposable
{
    readonly HttpListener listener = new HttpListener();
    readonly string dataDir;
    readonly Dictionary<string, string> codes = new Dictionary<string, string>();
    readonly Dictionary<string, string> passwords = new Dictionary<string, string>();
    readonly Dictionary<string, string> tokens = new Dictionary<string, string>();
    readonly System.Random random = new System.Random();
    public Action<string> log = Console.WriteLine;

    public StandInServer(string dataDir, int port)
    {
        this.dataDir = dataDir;
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    public void Dispose() => listener.Close();

    void Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = listener.GetContext(); }
            catch (Exception) { return; }
            int status = 200;
            string body;
            byte[] bytes = null;
            string[] path = context.Request.Url.AbsolutePath.Trim('/').Split('/', 2);
            string rest = path.Length > 1 ? Uri.UnescapeDataString(path[1]) : string.Empty;
            lock (this)
            {
                if (path[0] == "assets.example")
                {
                    bytes = Asset(rest);
                    body = null;
                }
                else if (path[0] == "activation.example")
                    body = "verify device failed";
                else
                    body = SignIn(rest, Form(context.Request));
            }
            if (bytes == null && body == null) status = 404;
            bytes = bytes ?? Encoding.UTF8.GetBytes(body ?? "not found");
            context.Response.StatusCode = status;
            context.Response.OutputStream.Write(bytes);
            context.Response.Close();
        }
    }

    byte[] Asset(string path)
    {
        const string prefix = "mbar/Android/";
        if (!path.StartsWith(prefix)) return null;
        string name = path.Substring(prefix.Length);
        if (name == "Version.xml") return Encoding.UTF8.GetBytes(VersionXml());
        string file = Path.GetFullPath(Path.Combine(dataDir, name));
        return file.StartsWith(Path.GetFullPath(dataDir) + "/") && File.Exists(file) ? File.ReadAllBytes(file) : null;
    }

    /// <summary>Each file of the data folder with its MD5 bytes written as decimal numbers one after another.</summary>
    string VersionXml()
    {
        var xml = new StringBuilder("<?xml version=\"1.0\"?>\n<ArrayOfFileData>\n");
        foreach (var file in Directory.GetFiles(dataDir).OrderBy(f => f, StringComparer.Ordinal))
        {
            string md5 = string.Concat(MD5.HashData(File.ReadAllBytes(file)).Select(b => b.ToString()));
            string name = Path.GetFileName(file);
            xml.Append($"<FileData><Name>{name}</Name><HttpName>{name}</HttpName><Version>{md5}</Version></FileData>\n");
        }
        return xml.Append("</ArrayOfFileData>\n").ToString();
    }

    static string Form(HttpListenerRequest request)
    {
        string body = new StreamReader(request.InputStream).ReadToEnd();
        foreach (var pair in body.Split('&'))
        {
            string[] kv = pair.Split('=', 2);
            if (kv[0] == "data" && kv.Length == 2) return Uri.UnescapeDataString(kv[1].Replace('+', ' '));
        }
        return string.Empty;
    }

    string SignIn(string page, string data)
    {
        if (page == "sendsms.php")
        {
            string code = random.Next(1000, 10000).ToString();
            codes[data] = code;
            log("[sms to " + data + "] code " + code);
            return "{\"state\":1}";
        }
        JsonData json = JsonMapper.ToObject(data);
        string mobile = (string)json["mobile"];
        string check = json.Keys.Contains("check") ? (string)json["check"] : null;
        string password = json.Keys.Contains("password") ? (string)json["password"] : null;
        bool codeMatches = check != null && codes.TryGetValue(mobile, out var sent) && sent == check;
        switch (page)
        {
            case "appregister.php":
                if (passwords.ContainsKey(mobile)) return State(2);
                if (!codeMatches) return State(3);
                passwords[mobile] = password;
                return Token(mobile);
            case "applogin.php":
                if (password != null)
                    return passwords.TryGetValue(mobile, out var kept) && kept == password ? Token(mobile) : State(2);
                string token = json.Keys.Contains("token") ? (string)json["token"] : null;
                return token != null && tokens.TryGetValue(mobile, out var last) && last == token ? Token(mobile) : State(0);
            case "findpwd.php":
                if (!codeMatches) return State(2);
                passwords[mobile] = password;
                return Token(mobile);
        }
        return null;
    }

    static string State(int state) => "{\"state\":" + state + "}";

    string Token(string mobile)
    {
        tokens[mobile] = Guid.NewGuid().ToString("N");
        return "{\"state\":1,\"token\":\"" + tokens[mobile] + "\"}";
    }
}
