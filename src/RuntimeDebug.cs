/*
 * Shows logged messages in an on-screen text box that the static Log creates on demand, and hides
 * the box when it is empty or closed.
 */
using System.Collections.Generic;
using UnityEngine;

public class RuntimeDebug : MonoBehaviour {

    private static RuntimeDebug sole;

    List<string> explain=new List<string>();

	// Use this for initialization

    void Awake () {
        if (sole == null)
        {
            sole = this;
        }
	    else
        {
            // Destroys only this extra component, not its GameObject, so a single instance
            // collects all messages.
            Destroy(this);
        }

	}

    void OnGUI()
    {
        if (explain.Count == 0)
        {
            enabled = false;
            return;
        }

        // Keeps only the newest 21 messages by dropping the oldest ones.
        while (explain.Count>21)
        {
            explain.RemoveAt(0);
        }

        string str = string.Empty;
        foreach (var se in explain)
        {
            str += se + '\n';
        }

        GUI.TextField(new Rect(0, 0, 512, 256), str);

        if (GUI.Button(new Rect(0, 270, 256, 46), "关闭输出窗口"))
        {
            enabled = false;
            explain.Clear();
        }
    }

    public static void Log(object obj)
    {
        if (sole == null)
        {
            sole = new GameObject().AddComponent<RuntimeDebug>();
        }

        sole.explain.Add(obj.ToString());

        // Re-enables the component so OnGUI runs again after it switched itself off.
        sole.enabled = true;
    }
}
