/*
 * Turns typed command lines into simulated input for the engine, and renders the active hierarchy
 * as indented text. Start registers the scenes, builds the one named Start at once, and runs a
 * first frame so that its Start methods have run before any command. Execute splits a line into
 * words and dispatches on the first word. Input commands change Input, the event system or
 * tracking state, then fall through to one shared Engine.Frame. The show, wait and quit commands
 * and every error return skip that frame. Touch and Pinch run their own frames and clear
 * Input.touches afterwards.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Vuforia;

/// <summary>
/// The host's part of the engine: starts the first scene, then runs frames and carries out typed
/// commands, one a line (see README).
/// </summary>
public static class Host
{
    public static void Start()
    {
        // Scenes must be registered first: for a name that is not registered, BuildScene only logs
        // an error and builds nothing.
        Scenes.Register();
        Engine.BuildScene("Start");
        // Frame calls Start on every behaviour not yet started, so the new scene is started before
        // the first command.
        Engine.Frame();
    }

    /// <summary>Carries out one command and returns what it shows.</summary>
    public static string Execute(string line)
    {
        // Empty entries are dropped, so a run of spaces splits like one space; a blank line
        // returns empty text without running a frame.
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return string.Empty;
        // Invariant culture makes 0.5 parse the same on every locale; a missing or malformed
        // number throws out of Execute, as Named does for an object that is not found.
        float F(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
        GameObject Named() => Find(words[1]) ?? throw new ArgumentException("no active object " + words[1]);
        switch (words[0])
        {
            case "show": return Show();
            // Run takes round(seconds / 0.05) frames, so "wait 1" runs 20 frames; no extra frame
            // follows.
            case "wait": Engine.Run(F(1)); return string.Empty;
            case "quit": Application.Quit(); return string.Empty;
            case "click":
                if (!EventSystem.current.Click(Named())) return words[1] + " does not answer a click";
                break;
            // The text is the words after the name, rejoined with single spaces, so doubled spaces
            // in it are lost.
            case "type": EventSystem.current.Type(Named(), string.Join(" ", words.Skip(2))); break;
            case "dragui": EventSystem.current.Drag(Named(), new Vector2(F(2), F(3)), 10); break;
            // A tap is a touch that does not move: a Began frame and an Ended frame, then the
            // frame Execute runs itself.
            case "tap": Touch(new Vector2(F(1), F(2)), Vector2.zero, 0); break;
            // The second pair is the whole movement, split over 10 Moved frames. With the Began
            // frame, the Ended frame and Execute's own frame, that makes 13 frames.
            case "drag": Touch(new Vector2(F(1), F(2)), new Vector2(F(3), F(4)), 10); break;
            case "pinch": Pinch(F(1)); break;
            case "found":
            case "lost":
                // Only components on active objects are searched, so a card whose object is
                // inactive reports "no card".
                var target = UnityEngine.Object.FindObjectsOfType<TrackableBehaviour>().FirstOrDefault(t => t.TrackableName == words[1]);
                if (target == null) return "no card " + words[1];
                // A stopped camera leaves the target's status unchanged, and no frame runs.
                if (!CameraDevice.Instance.running) return "the AR camera is stopped";
                target.SetStatus(words[0] == "found" ? TrackableBehaviour.Status.TRACKED : TrackableBehaviour.Status.NOT_FOUND);
                break;
            case "scan": EasyCodeScanner.Scan(words.Length > 1 ? words[1] : null); break;
            case "gui": GUI.clicked = string.Join(" ", words.Skip(1)); break;
            default: return "unknown command: " + words[0];
        }
        // One frame runs after each input command, so its effects show before the next command.
        Engine.Frame();
        return string.Empty;
    }

    /// <summary>An active object by name or path; NAME#K is the K-th active object of that name.</summary>
    public static GameObject Find(string name)
    {
        // Without a #, GameObject.Find accepts both plain names and Parent/Child paths.
        string[] parts = name.Split('#');
        if (parts.Length == 1) return GameObject.Find(name);
        // Matches are collected depth first, root by root, and only among active objects, because
        // GetComponentsInChildren skips inactive ones by default.
        var all = Engine.Roots.SelectMany(r => r.GetComponentsInChildren<Transform>()).Where(t => t.name == parts[0]).ToList();
        // K counts from 1: Button#2 is the second match, and a K above the number of matches gives
        // null.
        int k = int.Parse(parts[1]);
        return k <= all.Count ? all[k - 1].gameObject : null;
    }

    /// <summary>A touch that begins at a point, moves by delta over some frames, and ends.</summary>
    static void Touch(Vector2 at, Vector2 delta, int frames)
    {
        // The mouse position follows the start point too, so code that reads the mouse sees the
        // touch.
        Input.mousePosition = at;
        Input.touches = new[] { new UnityEngine.Touch { position = at, phase = TouchPhase.Began } };
        Engine.Frame();
        for (int i = 0; i < frames; i++)
        {
            // Each step moves by delta / frames, so the touch ends at at + delta; a delta of (100,
            // 0) over 10 frames moves 10 pixels a frame.
            at += delta * (1f / frames);
            Input.touches = new[] { new UnityEngine.Touch { position = at, deltaPosition = delta * (1f / frames), phase = TouchPhase.Moved } };
            Engine.Frame();
        }
        Input.touches = new[] { new UnityEngine.Touch { position = at, phase = TouchPhase.Ended } };
        Engine.Frame();
        // Touches are cleared without a frame, so the next frame that runs sees no touch.
        Input.touches = new UnityEngine.Touch[0];
    }

    /// <summary>Two fingers about the screen's centre move apart by distance (together when negative), 10 pixels a frame.</summary>
    static void Pinch(float distance)
    {
        // The count is one frame per 10 pixels, truncated, with at least one: 95 gives 9 frames
        // and 5 gives 1.
        int frames = Math.Max(1, (int)Math.Abs(distance / 10));
        // This runs frames + 1 frames in all: in the first, both fingers are Began, and in the
        // rest they are Moved; no Ended phase is ever sent.
        for (int i = 0; i <= frames; i++)
        {
            // half is half the gap between the fingers. The gap starts at 200 plus any negative
            // distance and changes by distance in total: 100 widens it from 200 to 300, and -100
            // narrows it from 300 to 200, so it never drops below 200.
            float half = (200 + Math.Max(0, -distance) + distance * i / frames) / 2;
            Input.touches = new[]
            {
                new UnityEngine.Touch { position = new Vector2(512 - half, 384), phase = i == 0 ? TouchPhase.Began : TouchPhase.Moved },
                new UnityEngine.Touch { position = new Vector2(512 + half, 384), phase = i == 0 ? TouchPhase.Began : TouchPhase.Moved },
            };
            Engine.Frame();
        }
        // The fingers lift by vanishing: one last frame runs with no touches.
        Input.touches = new UnityEngine.Touch[0];
        Engine.Frame();
    }

    /// <summary>The active objects, indented, with what each shows; then the GUI window and the scanner.</summary>
    public static string Show()
    {
        var sb = new StringBuilder();
        foreach (var root in Engine.Roots) Show(sb, root, 0);
        foreach (var line in GUI.drawn) sb.AppendLine("gui " + line);
        if (EasyCodeScanner.isOpen) sb.AppendLine("scanner open");
        return sb.ToString();
    }

    /// <summary>
    /// An inactive object is skipped together with its whole subtree, whose objects are inactive in
    /// the hierarchy too.
    /// </summary>
    static void Show(StringBuilder sb, GameObject go, int depth)
    {
        if (!go.activeInHierarchy) return;
        sb.Append(' ', depth * 2).Append(go.name);
        if (go.GetComponent<UIImage>() is UIImage image) sb.Append(" [image ").Append(image._ImageID).Append(image.enabled ? "]" : " hidden]");
        // Fill and alpha are printed only below 1, with two decimals in invariant culture, so the
        // output is the same on every locale.
        if (go.GetComponent<Image>() is Image bar && bar.fillAmount < 1) sb.Append(" fill=").Append(bar.fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
        if (go.GetComponent<Text>() is Text text && text.text.Length > 0) sb.Append(" \"").Append(text.text).Append('"');
        if (go.GetComponent<InputField>() is InputField input) sb.Append(" input=\"").Append(input.text).Append('"');
        if (go.GetComponent<Button>() is Button button) sb.Append(button.enabled ? " (button)" : " (button off)");
        if (go.GetComponent<Graphic>() is Graphic graphic && graphic.color.a < 1) sb.Append(" alpha=").Append(graphic.color.a.ToString("0.00", CultureInfo.InvariantCulture));
        // A web view is listed when it is visible or has a URL; one that has a URL but is not
        // visible also gets "hidden".
        if (go.GetComponent<WebViewObject>() is WebViewObject web && (web.visible || !string.IsNullOrEmpty(web.url)))
            sb.Append(" web=").Append(web.url).Append(web.visible ? string.Empty : " hidden");
        sb.AppendLine();
        for (int i = 0; i < go.transform.childCount; i++) Show(sb, go.transform.GetChild(i).gameObject, depth + 1);
    }
}
