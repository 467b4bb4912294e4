/*
 * Covers the book list: entering the trial book, opening the shop page and downloading a second
 * book, plus the error paths of a failed download and a missing dataset. App.BookList opens the
 * list, with optional settings. The assertions read the loaded dataset's name from
 * ArLoadDataSet.loadName and check the files written to App.Persistent. Downloads are served from
 * files under App.Data, so moving one away makes the fetch fail until it is moved back.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;
using Xunit;

public class BookTests
{

    [Fact]
    public void BookListEntersTheTrialOpensTheShopAndUpdatesABook()
    {
        App.BookList();
        // Book 1 can be entered and book 2 must first be downloaded; book 3 leads to the shop page
        // in the web view.
        Assert.NotNull(App.Find("1/OnclickEnter"));
        Assert.NotNull(App.Find("2/OnclickDownload"));
        App.Run("click 3/OnclickEnter");
        Assert.Equal("http://www.shop.example/wap.html", App.Web().url);
        Assert.True(App.Web().visible);
        App.Run("click OnclickBack");
        Assert.False(App.Web().visible);

        App.Run("click 1/OnclickEnter");
        // The first entry shows a lead panel; after it is closed, entering again loads Test.xml
        // into View_AR.
        Assert.Equal(4011, App.Find("OnclickCloseLead").transform.parent.GetComponent<UIImage>()._ImageID);
        App.Run("click OnclickCloseLead", "click 1/OnclickEnter", "wait 3");
        Assert.True(App.In<View_AR>());
        Assert.Equal("Test.xml", ArLoadDataSet.loadName);
        App.Run("click OnclickBack", "wait 3");
        Assert.True(App.In<View_DownLoad>());

        App.Run("click 2/OnclickDownload");
        // Book 2's lead panel has an audio button that starts and stops Manage's AudioSource;
        // closing the panel starts the download, whose label shows a percentage.
        Assert.Equal(4012, App.Find("OnclickAudio").transform.parent.GetComponent<UIImage>()._ImageID);
        App.Run("click OnclickAudio");
        Assert.True(App.Find("Manage").GetComponent<AudioSource>().isPlaying);
        App.Run("click OnclickAudio");
        Assert.False(App.Find("Manage").GetComponent<AudioSource>().isPlaying);
        App.Run("click OnclickCloseLead", "wait 0.5");
        Assert.EndsWith("%", App.Find("2/OnclickDownload/Text").GetComponent<Text>().text);
        // After the download, AR loads Book2.xml with both the b001 and b002 targets, and the
        // asset bundle is saved.
        App.Run("wait 6");
        Assert.True(App.In<View_AR>());
        Assert.Equal("Book2.xml", ArLoadDataSet.loadName);
        Assert.True(File.Exists(Path.Combine(App.Persistent, "b002.assetbundle")));
        Assert.Equal(new[] { "b001", "b002" }, App.Find("ImageRoot").GetComponentsInChildren<ImageTargetBehaviour>().Select(t => t.name));
    }

    [Fact]
    public void AFailedDownloadShowsTheRetryNoticeAndIsFetchedAgain()
    {
        App.BookList(s => s.firstUse = true);
        // The file is moved back in finally, so a failing assertion cannot leave App.Data broken
        // for other tests.
        string file = Path.Combine(App.Data, "b002.assetbundle");
        File.Move(file, file + ".away");
        try
        {
            App.Run("click 2/OnclickDownload", "wait 3");
            Assert.Equal("资源更新失败，请检查网络设置!", App.Notice());
            Assert.True(App.In<View_DownLoad>());
        }
        finally { File.Move(file + ".away", file); }
        // Once the file is back, the retry completes within 6 s, clears the notice and opens AR.
        App.Run("wait 6");
        Assert.Null(App.Notice());
        Assert.True(App.In<View_AR>());
    }

    [Fact]
    public void AMissingDatasetLogsTheError()
    {
        App.BookList(s => s.tryUse = true);
        // Removing Test.xml makes AR log the dataset-load error and create no image targets.
        File.Delete(Path.Combine(App.Persistent, "Test.xml"));
        App.Run("click 1/OnclickEnter", "wait 3");
        Assert.True(App.Logged("加载AR识别数据失败"));
        Assert.Equal(0, App.Find("ImageRoot").transform.childCount);
    }
}
