using System;
using System.IO;
using System.Net;
using UnityEngine;

/// <summary>
/// Starts the server stand-in (or finds it running), then the program from its first scene, and
/// reads commands from standard input until it ends.
/// </summary>
public static class Program
{
    public static void Main()
    {
        if (Environment.GetEnvironmentVariable("PICTUREBOOK_SERVER") == null)
        {
            Environment.SetEnvironmentVariable("PICTUREBOOK_SERVER", "http://127.0.0.1:8765");
            try { new StandInServer(DataFolder(), 8765); }
            catch (HttpListenerException) { Console.WriteLine("server stand-in already running on 127.0.0.1:8765"); }
        }
        Debug.logged += line => Console.WriteLine("log: " + line);
        Host.Start();
        string command;
        while (!Application.quitting && (command = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + command);
            try { Console.Write(Host.Execute(command)); }
            catch (Exception e) { Console.WriteLine(e.Message); }
        }
    }

    /// <summary>The data folder that the asset host serves: ./data, or the one above the program.</summary>
    public static string DataFolder()
    {
        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            if (File.Exists(Path.Combine(dir.FullName, "data", "DataImage.xml"))) return Path.Combine(dir.FullName, "data");
        return Path.GetFullPath("data");
    }
}
