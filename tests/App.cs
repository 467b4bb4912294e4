using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Starts the program as the start command does, against the server stand-in on 127.0.0.1, with a
/// fresh engine, fresh statics and a fresh persistent folder for each test.
/// </summary>
public static class App
{
    static StandInServer server;
    static string synced;
    public static readonly List<string> Log = new List<string>();
    public static string Persistent;
    /// <summary>A copy of the data folder that the test server serves, so that a test can change it.</summary>
    public static readonly string Data = Path.Combine(Path.GetTempPath(), "picturebook-data-" + Guid.NewGuid().ToString("N"));
    public static int Port;

    static readonly Dictionary<FieldInfo, object> initial = new Dictionary<FieldInfo, object>();

    static App()
    {
        Debug.logged += line => { lock (Log) Log.Add(line); };
        Directory.CreateDirectory(Data);
        foreach (var file in Directory.GetFiles(Program.DataFolder())) File.Copy(file, Path.Combine(Data, Path.GetFileName(file)));
        foreach (var type in typeof(MonoBase).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition).Append(typeof(EasyCodeScanner)))
            foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.IsLiteral) initial[f] = f.GetValue(null);
    }

    /// <summary>The program from its first scene, with an empty persistent folder.</summary>
    public static void Start(bool serverUp = true)
    {
        Reset();
        ServerUp(serverUp);
        Host.Start();
    }

    /// <summary>The program from its first scene, with every file already current, run on to the main menu.</summary>
    public static void StartAtMain(Action<DataLocal.data> settings = null)
    {
        if (synced == null)
        {
            Start();
            Run("wait 30");
            synced = Persistent;
        }
        Reset();
        foreach (var file in Directory.GetFiles(synced)) File.Copy(file, Path.Combine(Persistent, Path.GetFileName(file)));
        if (settings != null)
        {
            settings(DataLocal._sole.mData);
            DataLocal._sole.Save();
            ResetStatics(typeof(DataLocal));
        }
        ServerUp(true);
        Host.Start();
        Run("wait 5");
    }

    public static void ServerUp(bool up)
    {
        if (up && server == null)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            server = new StandInServer(Data, Port) { log = line => { lock (Log) Log.Add(line); } };
        }
        else if (!up && server != null)
        {
            server.Dispose();
            server = null;
        }
        Environment.SetEnvironmentVariable("PICTUREBOOK_SERVER", "http://127.0.0.1:" + (up ? Port : 9));
    }

    /// <summary>Runs commands as the start command reads them; returns what the last shows.</summary>
    /// <summary>The program started again on the same persistent folder.</summary>
    public static void Restart()
    {
        Reset(false);
        Host.Start();
    }

    public static string Run(params string[] commands)
    {
        string shown = null;
        foreach (var command in commands) shown = Host.Execute(command);
        return shown;
    }

    public static GameObject Find(string name) => GameObject.Find(name);
    public static bool In<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>().Any();
    public static WebViewObject Web() => UnityEngine.Object.FindObjectsOfType<WebViewObject>().Single();
    public static int Image(string name) => Find(name).GetComponent<UIImage>()._ImageID;
    /// <summary>The notice that shows now, if any.</summary>
    public static string Notice() => Find("Explain")?.GetComponentInChildren<UnityEngine.UI.Text>().text;

    public static bool Logged(string text) { lock (Log) return Log.Any(l => l != null && l.Contains(text)); }

    static void Reset(bool fresh = true)
    {
        Engine.Reset();
        foreach (var type in typeof(MonoBase).Assembly.GetTypes().Append(typeof(EasyCodeScanner))) ResetStatics(type);
        Vuforia.CameraDevice.Instance.Start();
        lock (Log) Log.Clear();
        if (!fresh) return;
        Persistent = Path.Combine(Path.GetTempPath(), "picturebook-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Persistent);
        Environment.SetEnvironmentVariable("PICTUREBOOK_DATA", Persistent);
    }

    /// <summary>Puts a type's statics back as they were when the program started.</summary>
    static void ResetStatics(Type type)
    {
        foreach (var f in initial.Keys.Where(f => f.DeclaringType == type))
            if (!f.IsInitOnly) f.SetValue(null, initial[f]);
            else if (f.GetValue(null) is System.Collections.IList list) list.Clear();
    }

    /// <summary>The book list, reached from the main menu's start with a saved phone and no network.</summary>
    public static void BookList(Action<DataLocal.data> settings = null)
    {
        StartAtMain(s => { s.phone = "13900000000"; settings?.Invoke(s); });
        ServerUp(false);
        Run("click OnclickStart");
        ServerUp(true);
        Run("wait 3");
    }

    /// <summary>The trial book's AR view.</summary>
    public static void TrialAR(Action<DataLocal.data> settings = null)
    {
        BookList(s => { s.tryUse = true; settings?.Invoke(s); });
        Run("click 1/OnclickEnter", "wait 3");
    }
}
