/*
 * Drives the AR view with App.Run scripts of found cards, taps, drags, pinches and button clicks,
 * then checks the scene: which clones sit under each image target or ModelRoot, button image IDs,
 * log lines and shared static flags. Each test starts from App.TrialAR or App.BookList, so it
 * begins on a freshly built scene. The waits between commands give timed effects and tap cooldowns
 * room to finish. Within one test each step builds on the state the step before left, so the first
 * test reads as one long session.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;
using Xunit;

public class ARTests
{
    static Transform ModelRoot => App.Find("ModelRoot").transform;
    /// <summary>
    /// Lists ModelRoot's child names in order, so an assertion sees both the staged model and its
    /// companion clone; an empty array means nothing is staged.
    /// </summary>
    static string[] Staged() => Enumerable.Range(0, ModelRoot.childCount).Select(i => ModelRoot.GetChild(i).name).ToArray();
    static string Name() => App.Find("btn.png/Text").GetComponent<Text>().text;

    [Fact]
    public void AFoundCardShowsItsModelWhichATapStagesAndTheButtonsWorkOn()
    {
        App.TrialAR();
        // The trial book's dataset gives four image targets, each carrying an Ar_mono.
        Assert.Equal(4, App.Find("ImageRoot").GetComponentsInChildren<Ar_mono>().Length);
        App.Run("found a027", "wait 0.5");
        Assert.NotNull(App.Find("a027/a027(Clone)"));
        Assert.True(App.Logged("play a027.cName"));
        App.Run("lost a027", "wait 0.5");
        // Losing the card removes its clone, searched for anywhere in the scene rather than only
        // under a027.
        Assert.Null(App.Find("a027(Clone)"));

        // A drag with zero movement at the screen centre stages nothing, even with two cards in
        // view; only the tap below does.
        App.Run("found a027", "found a029", "wait 0.5", "drag 512 384 0 0", "wait 0.2");
        Assert.Empty(Staged());
        App.Run("tap 512 384", "wait 0.2");
        // The tap stages a027, the first card found, beside an an01_base clone; the found a029
        // loses its clone, and a short appear effect shows under Camera2.
        Assert.Equal(new[] { "a027(Clone)", "an01_base(Clone)" }, Staged());
        Assert.NotNull(App.Find("Camera2/appear(Clone)"));
        // The appear effect is gone within 0.6 s.
        App.Run("wait 0.6");
        Assert.Null(App.Find("appear(Clone)"));
        Assert.Null(App.Find("a029(Clone)"));
        Assert.Equal("老虎", Name());
        Assert.Equal(3002, App.Image("OnclickDuoKa"));
        // After staging, MouseTouch.mSelect refers to Camera2's camera, the one the orbit and
        // pinch test moves.
        Assert.Same(App.Find("Camera2").GetComponent<Camera>(), MouseTouch.mSelect);

        // A tap within 2 s of staging changes nothing; after waiting 2 s the next tap swaps the
        // base clone for an05_base and sets the model's animator to Animation2.
        App.Run("tap 512 384", "wait 0.2");
        Assert.Equal(new[] { "a027(Clone)", "an01_base(Clone)" }, Staged());
        App.Run("wait 2", "tap 512 384", "wait 0.2");
        Assert.Equal(new[] { "a027(Clone)", "an05_base(Clone)" }, Staged());
        Assert.Equal("Animation2", App.Find("a027(Clone)").GetComponentInChildren<Animator>().state);

        // OnclickChange flips the label between its two language forms, and a second click
        // restores the first.
        App.Run("click OnclickChange");
        Assert.Equal("Tiger", Name());
        Assert.Equal(3028, App.Image("OnclickChange"));
        App.Run("click OnclickChange");
        Assert.Equal("老虎", Name());
        App.Run("click OnclickSound");
        Assert.Equal(3026, App.Image("OnclickSound"));
        // OnclickSound sets the static PrefabSetting.closeSound, which outlives this scene.
        Assert.True(PrefabSetting.closeSound);

        // The model's button under ButtonParent opens the web view on the card's page and removes
        // ButtonParent; OnclickBack hides the web view again.
        App.Run("click ButtonParent/a027");
        Assert.Equal("http://www.picturebook.example/baike/tiger.html", App.Web().url);
        Assert.Null(App.Find("ButtonParent"));
        App.Run("click OnclickBack");
        Assert.False(App.Web().visible);
        // Counts the name plays so far, so the check below proves that a click on btn.png after 3
        // s adds exactly one more.
        int named = App.Log.Count(l => l == "play a027.cName");
        App.Run("wait 3", "click btn.png");
        Assert.Equal(named + 1, App.Log.Count(l => l == "play a027.cName"));

        // OnclickDuoKa unstages: ModelRoot empties and the clone goes back under its a027 target.
        App.Run("click OnclickDuoKa", "wait 0.1");
        Assert.Empty(Staged());
        Assert.NotNull(App.Find("a027/a027(Clone)"));
        Assert.Equal(3025, App.Image("OnclickDuoKa"));
        // Clearing the log first shows that a click on OnclickDuoKa when it is already in this
        // state plays no tick.wav.
        App.Log.Clear();
        App.Run("click OnclickDuoKa");
        Assert.False(App.Logged("tick.wav"));

        // With sourOpen off, a tap stages the model alone, with no base clone.
        DataLocal._sole.mData.sourOpen = false;
        App.Run("tap 512 384", "wait 0.2");
        Assert.Equal(new[] { "a027(Clone)" }, Staged());

        // OnclickBack leaves AR for View_DownLoad after the screen transition.
        App.Run("click OnclickBack", "wait 3");
        Assert.True(App.In<View_DownLoad>());
    }

    [Fact]
    public void AnotherBooksCardAsksForActivationWhichTheLicenceServerRefuses()
    {
        // A card from another book shows no model; an Active panel appears instead and the camera
        // button is disabled.
        App.BookList(s => s.firstUse = true);
        App.Run("click 2/OnclickDownload", "wait 6", "found b001", "wait 0.5");
        Assert.Null(App.Find("b001(Clone)"));
        Assert.Equal(3020, App.Find("Active/parent").transform.GetChild(2).GetComponent<UIImage>()._ImageID);
        Assert.False(App.Find("OnclickCamera").GetComponent<UIButton>().enabled);

        // Entering activation stops the AR camera and opens the code scanner; while the camera is
        // stopped, App.Run answers a found card with a message instead of handling it.
        App.Run("click Active/parent/OnclickEnter");
        Assert.False(CameraDevice.Instance.running);
        Assert.True(EasyCodeScanner.isOpen);
        Assert.Null(App.Find("Active/parent"));
        Assert.Equal("the AR camera is stopped", App.Run("found b002"));
        // A code the licence server refuses brings the panel back with image 3022 and leaves
        // isActive false.
        App.Run("scan CODE-1234", "wait 0.2");
        Assert.Equal(3022, App.Find("Active/parent").transform.GetChild(2).GetComponent<UIImage>()._ImageID);
        Assert.False(DataLocal._sole.mData.isActive);

        App.Run("click Active/parent/OnclickEnter");
        // The server is down for this one scan only; the Explain text then shows the
        // network-needed notice.
        App.ServerUp(false);
        App.Run("scan CODE-1234", "wait 0.2");
        App.ServerUp(true);
        Assert.Equal("激活需要联网,请检查网络设置", App.Find("Active/Explain").GetComponentInChildren<Text>().text);
        // Closing restarts the camera and removes the whole Active panel.
        App.Run("click Active/parent/OnclickClose");
        Assert.True(CameraDevice.Instance.running);
        Assert.Null(App.Find("Active"));

        // A scan with no code ends activation the same way as closing: camera running, panel gone.
        App.Run("found b002", "wait 0.2", "click Active/parent/OnclickEnter", "scan", "wait 0.2");
        Assert.True(CameraDevice.Instance.running);
        Assert.Null(App.Find("Active"));
    }

    [Fact]
    public void TheCameraButtonCapturesAPhotoToShare()
    {
        App.TrialAR();
        // OnclickCamera hides the staged base clone and the Root 2D/Parent UI; OnclickCancelCamera
        // brings both back.
        App.Run("found a027", "wait 0.5", "tap 512 384", "wait 0.2", "click OnclickCamera");
        Assert.False(App.Find("an01_base(Clone)") != null);
        Assert.Null(App.Find("Root 2D/Parent"));
        App.Run("click OnclickCancelCamera");
        Assert.NotNull(App.Find("an01_base(Clone)"));
        Assert.NotNull(App.Find("Root 2D/Parent"));

        // OnclickCreateTexture writes photo.png to the persistent folder. Bytes 16 to 23 of a PNG
        // are the big-endian width and height from its IHDR chunk, so 0,0,4,0 and 0,0,3,0 mean
        // 1024 by 768, a screen whose centre is the 512 384 used for taps.
        App.Run("click OnclickCamera", "click OnclickCreateTexture", "wait 0.1");
        byte[] png = File.ReadAllBytes(Path.Combine(App.Persistent, "photo.png"));
        Assert.Equal(new byte[] { 0, 0, 4, 0, 0, 0, 3, 0 }, png.Skip(16).Take(8));
        // After the capture the share panel Parent3 shows and the base clone is back.
        Assert.NotNull(App.Find("Parent3/OnclickToWeiBo"));
        Assert.NotNull(App.Find("an01_base(Clone)"));
        // The first share button logs a share result while the photo exists; once the file is
        // deleted, the second logs an error code of 404.
        App.Run("click OnclickToWeiBo");
        Assert.True(App.Logged("share result :"));
        File.Delete(Path.Combine(App.Persistent, "photo.png"));
        App.Run("click OnclickToWeiXin");
        Assert.True(App.Logged("fail! error code = 404"));
        // Closing the share panel brings the Root 2D/Parent UI back.
        App.Run("click OnclickCloseShare");
        Assert.Null(App.Find("Parent3"));
        Assert.NotNull(App.Find("Root 2D/Parent"));
    }

    [Fact]
    public void TwentyMinutesInARBringTheEyeRest()
    {
        App.TrialAR();
        // 1200 s, twenty minutes in AR, opens View_EyeProtect with its voice; OnclickOver stays
        // hidden until another 60 s have passed, and clicking it returns to View_AR.
        App.Run("wait 1200");
        Assert.True(App.In<View_EyeProtect>());
        Assert.True(App.Logged("play EyeProtect.mp3"));
        Assert.Null(App.Find("OnclickOver"));
        App.Run("wait 60", "click OnclickOver", "wait 3");
        Assert.True(App.In<View_AR>());

        // With protectOpent off, the same 1200 s leaves OnclickOver present at once.
        App.TrialAR(s => s.protectOpent = false);
        App.Run("wait 1200");
        Assert.NotNull(App.Find("OnclickOver"));
    }

    [Fact]
    public void DragOrbitsCamera2AroundTheModelAndPinchZoomsWithinItsLimits()
    {
        App.TrialAR();
        // Once a model is staged, Camera2 sits 10 units from ModelRoot.
        App.Run("found a027", "wait 0.5", "tap 512 384", "wait 0.2");
        Transform camera = App.Find("Camera2").transform;
        float Distance() => (camera.position - ModelRoot.position).magnitude;
        // A 100-pixel drag moves Camera2 around the model. The distance stays 10, x moves past 5,
        // and the camera still faces ModelRoot, which the test checks as a dot product of 1
        // between its forward vector and the direction to the model.
        App.Run("drag 300 384 100 0", "wait 3");
        Assert.InRange(Distance(), 9.99f, 10.01f);
        Assert.True(Mathf.Abs(camera.position.x) > 5);
        Assert.InRange(Vector3.Dot(camera.forward, (ModelRoot.position - camera.position).normalized), 0.999f, 1.001f);

        // A pinch of 200 takes the distance from 10 to 8. A further 800 would go below the near
        // limit, so the distance is held at about 5. A pinch of -2000 would go past the far limit,
        // so it is held at about 20.
        App.Run("pinch 200");
        Assert.InRange(Distance(), 7.99f, 8.01f);
        App.Run("pinch 800");
        Assert.InRange(Distance(), 4.89f, 5.01f);
        App.Run("pinch -2000");
        Assert.InRange(Distance(), 19.99f, 20.11f);
    }
}
