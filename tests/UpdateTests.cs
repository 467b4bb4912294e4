/*
 * Checks the startup update: which files a restart fetches again or deletes, the progress bar and
 * banner shown meanwhile, the retry path without network, and scene preloading through
 * View_Loading and AssetManage. Local builds paths in App.Persistent, while App.Data holds the
 * server's copies, so comparing the two shows whether a file was fetched. ServerUp(false) or a
 * file moved away makes downloads fail, and each try block puts the file back in finally.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class UpdateTests
{
    static string Local(string name) => Path.Combine(App.Persistent, name);

    [Fact]
    public void RestartFetchesChangedFilesOnlyAndRemovesStaleOnes()
    {
        App.StartAtMain();
        // A changed local file is fetched again, and a file the server no longer lists is deleted.
        // Setting.txt is kept, and Magic.mp3 keeps its old write time, so an old write time alone
        // does not trigger a fetch.
        File.WriteAllText(Local("tick.wav"), "changed");
        File.WriteAllText(Local("stale.png"), "gone from the server");
        var old = new DateTime(2001, 1, 1);
        File.SetLastWriteTime(Local("Magic.mp3"), old);
        App.Restart();
        App.Run("wait 15");
        Assert.True(App.In<View_Main>());
        Assert.Equal(File.ReadAllBytes(Path.Combine(App.Data, "tick.wav")), File.ReadAllBytes(Local("tick.wav")));
        Assert.False(File.Exists(Local("stale.png")));
        Assert.True(File.Exists(Local("Setting.txt")));
        Assert.Equal(old, File.GetLastWriteTime(Local("Magic.mp3")));
        // Book files are still not fetched at startup.
        Assert.False(File.Exists(Local("b001.assetbundle")));
    }

    [Fact]
    public void UpdateShowsItsProgressAndTheBannerWhichAdvancesAndSnapsAfterADrag()
    {
        string file = Path.Combine(App.Data, "tick.wav");
        App.Start();
        App.Run("wait 2");
        // The file is moved away 2 s into the update, so the update is already under way when it
        // fails on that file.
        File.Move(file, file + ".away");
        try
        {
            App.Run("wait 1");
            Assert.True(App.Find("Slider/Target").GetComponent<Image>().fillAmount > 0);
            // Progress reads 1 to 99 percent while the file is missing.
            Assert.Matches("^一大波萌宝    正在路上[1-9][0-9]?%$", App.Find("Slider/Text").GetComponent<Text>().text);
            Transform banner = App.Find("Rect/Banner").transform;
            // The banner starts at -512 and moves 1024 every 8 s, so it reads -1536 after 8 s. A
            // drag of -700 snaps it one step on, to -2560, and restarts its wait: it still holds
            // after 7.5 s and reaches -3584 by 8.1 s. After 8 s more the test expects -2560 again.
            Assert.Equal(-512, banner.localPosition.x);
            App.Run("wait 8");
            Assert.Equal(-1536, banner.localPosition.x, 1);
            App.Run("dragui Rect -700 0", "wait 0.3");
            Assert.Equal(-2560, banner.localPosition.x, 1);
            App.Run("wait 7.5");
            Assert.Equal(-2560, banner.localPosition.x, 1);
            App.Run("wait 0.6");
            Assert.Equal(-3584, banner.localPosition.x, 1);
            App.Run("wait 8");
            Assert.Equal(-2560, banner.localPosition.x, 1);
            // The failure notice shows while the update view stays; once the file is back, the
            // retry reaches View_Main.
            Assert.Equal("资源更新失败，请检查网络设置!", App.Notice());
        }
        finally { File.Move(file + ".away", file); }
        App.Run("wait 10");
        Assert.True(App.In<View_Main>());
    }

    [Fact]
    public void WithoutNetworkItRetriesUntilTheServerAnswersOrGoesOnWithASavedPhone()
    {
        App.ServerUp(false);
        // A start with no server shows the no-network notice. The notice clears within 1.6 s of
        // the server returning, and the update then completes.
        App.Start(false);
        App.Run("wait 5");
        Assert.Equal("世界上最遥远的距离就是没网,请检查网络设置!", App.Notice());
        App.ServerUp(true);
        App.Run("wait 1.6");
        Assert.Null(App.Notice());
        App.Run("wait 30");
        Assert.True(App.In<View_Main>());

        // With a saved phone, a start without network goes on to View_Main and sets isNoNetWork.
        App.StartAtMain(s => s.phone = "13900000000");
        App.ServerUp(false);
        App.Restart();
        App.Run("wait 5");
        App.ServerUp(true);
        Assert.True(App.In<View_Main>());
        Assert.True(DataLocal._sole.isNoNetWork);
    }

    [Fact]
    public void LoadingPreloadsTheNextScenesImagesAndFreesTheLastOnes()
    {
        App.StartAtMain();
        // card.png is not loaded at the menu. Opening the library preloads its four images over
        // several frames: one or two are loaded 0.05 s in, and all are loaded by the time
        // View_Book shows. Going back frees card.png.
        Assert.Null(AssetManage._sole.GetAsset("card.png"));
        App.Run("click OnclickBaiKe");
        Assert.NotNull(App.Find("Root 2D").GetComponent<View_Loading>());
        App.Run("wait 0.05");
        Assert.Matches("^加载场景[0-9]+%$", App.Find("Root 2D").GetComponentInChildren<Text>().text);
        int loaded = new[] { "bg.png", "btn.png", "panel.png", "card.png" }.Count(n => AssetManage._sole.GetAsset(n) != null);
        Assert.InRange(loaded, 1, 2);
        App.Run("wait 1");
        Assert.NotNull(AssetManage._sole.GetAsset("card.png"));
        Assert.True(App.In<View_Book>());
        App.Run("click OnclickBack", "wait 1");
        Assert.Null(AssetManage._sole.GetAsset("card.png"));

        // Adding card.png again in the next frame, while the first load is still running, loads it
        // only once: its name is logged a single time and no exception is logged.
        App.Log.Clear();
        AssetManage._sole.AddAsset("card.png");
        Engine.Frame();
        AssetManage._sole.AddAsset("card.png");
        App.Run("wait 1");
        Assert.Single(App.Log, l => l == "card.png");
        Assert.False(App.Logged("Exception"));
    }
}
