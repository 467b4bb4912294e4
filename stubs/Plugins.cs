// Stand-ins for two plug-ins: WebViewObject (the in-app browser) keeps the page, margins and visibility
// that the code sets, for the host to show; EasyCodeScanner (the QR code scanner) opens when launched,
// and the host's scan command hands it a code or closes it.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
    public string url;
    public bool visible;
    public int left, top, right, bottom;
    public void Init() { }
    public void LoadURL(string url) => this.url = url;
    public void SetMargins(int left, int top, int right, int bottom) { this.left = left; this.top = top; this.right = right; this.bottom = bottom; }
    public void SetVisibility(bool visible) => this.visible = visible;
}

public static class EasyCodeScanner
{
    public static event Action<string> OnScannerMessage;
    public static event Action<string> OnScannerEvent;
    public static bool isOpen { get; private set; }
    public static void Initialize() { }
    public static void launchScanner(bool showUI, string message, int symbols, bool forceLandscape) { isOpen = true; Debug.Log("scanner: " + message); }

    /// <summary>The scanner reads a code and closes; no code closes it unread.</summary>
    public static void Scan(string code)
    {
        if (!isOpen) return;
        isOpen = false;
        if (code != null) OnScannerMessage?.Invoke(code);
        else OnScannerEvent?.Invoke("EVENT_CLOSED");
    }
}
