/*
 * Exercises helper components outside any screen flow: the RuntimeDebug output window drawn with
 * Unity's immediate-mode GUI, UIDrag, Tween and GameTimer. Engine.Run and Engine.Frame advance
 * time directly, so the tween and timer checks count exact seconds. GUI.drawn records what the
 * last frame drew, each entry tagged [text] or [button].
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class HelperTests
{
    [Fact]
    public void AFailedLoadShowsInTheDebugWindowUntilItIsClosed()
    {
        App.StartAtMain();
        // Deleting Magic.mp3 makes the sound load that OnclickShui starts fail, and the debug
        // window reports it.
        File.Delete(Path.Combine(App.Persistent, "Magic.mp3"));
        App.Run("click OnclickShui", "wait 0.1");
        Assert.Contains(GUI.drawn, l => l.StartsWith("[text] ") && l.Contains("Magic.mp3"));
        Assert.Contains("[button] 关闭输出窗口", GUI.drawn);
        for (int i = 0; i < 25; i++) RuntimeDebug.Log("line " + i);
        App.Run("wait 0.1");
        string window = GUI.drawn.Single(l => l.StartsWith("[text] "));
        Assert.DoesNotContain("Magic.mp3", window);
        Assert.StartsWith("[text] line 4\n", window);
        // Clicking the window's close button stops it drawing anything.
        App.Run("gui 关闭输出窗口", "wait 0.1");
        Assert.Empty(GUI.drawn);
    }

    [Fact]
    public void UIDragDragsACopyOrTheElementItself()
    {
        App.StartAtMain();
        GameObject card = App.Find("OnclickHelp");
        // By default UIDrag moves a copy by the drag delta and leaves the element where it was;
        // the copy is destroyed one frame after the drag ends.
        var drag = card.AddComponent<UIDrag>();
        Vector3 start = card.transform.position;
        EventSystem.current.Drag(card, new Vector2(100, 50), 5);
        GameObject copy = GameObject.Find("OnclickHelp(Clone)");
        Assert.Equal(start + new Vector3(100, 50, 0), copy.transform.position);
        Assert.Equal(start, card.transform.position);
        Engine.Frame();
        Assert.Null(GameObject.Find("OnclickHelp(Clone)"));

        // With isClone off, the element itself moves and no copy is made.
        drag.isClone = false;
        App.Run("dragui OnclickHelp 100 50");
        Assert.Equal(start + new Vector3(100, 50, 0), card.transform.position);
        Assert.Null(GameObject.Find("OnclickHelp(Clone)"));
    }

    [Fact]
    public void TweenWaitsThenChangesThenEndsAndTimersLoopUntilRemoved()
    {
        App.StartAtMain();
        var go = new GameObject("Tweened");
        bool ended = false;
        var tween = go.AddComponent<Tween>();
        // The tween waits 1 s, then moves x from 0 to 10 over 2 s. One second into the move x is
        // about 5, halfway. By 3.1 s it is at 10, onEnd has run and the Tween has removed itself.
        tween.TweenPosition(1, 2, Vector3.zero, new Vector3(10, 0, 0));
        tween.onEnd = () => ended = true;
        Engine.Run(1);
        Assert.Equal(Vector3.zero, go.transform.localPosition);
        Engine.Run(1);
        Assert.InRange(go.transform.localPosition.x, 4, 6);
        Engine.Run(1.1f);
        Assert.Equal(new Vector3(10, 0, 0), go.transform.localPosition);
        Assert.True(ended);
        Assert.Null(go.GetComponent<Tween>());

        int counted = 0, looped = 0, once = 0;
        // The timer with a count of 3 fires three times. The looping one fires once a second, five
        // times in 5.01 s. The non-looping one with count 0 fires once. Destroying the looping
        // timer stops it, and the finished timers remove their components.
        GameTimer.AddGameTime(go, 1, false, 3, g => counted++);
        var forever = GameTimer.AddGameTime(go, 1, true, 0, g => looped++);
        GameTimer.AddGameTime(go, 1, false, 0, g => once++);
        Engine.Run(5.01f);
        Assert.Equal(3, counted);
        Assert.Equal(5, looped);
        Assert.Equal(1, once);
        Object.Destroy(forever);
        Engine.Run(2);
        Assert.Equal(5, looped);
        Assert.Empty(go.GetComponents<GameTimer>());
    }
}
