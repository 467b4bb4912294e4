/*
 * Starts the app from nothing and checks that the logo is mid-fade at 0.5 s. Within 30 s the
 * shared data and the trial book's files must be downloaded, book b001 must not be, and the main
 * menu must show.
 */
using System.IO;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartDownloadsTheFilesAndOpensTheMainMenu()
    {
        App.Start();
        App.Run("wait 0.5");
        Assert.InRange(App.Find("Image/Logo").GetComponent<UnityEngine.UI.Image>().color.a, 0.3f, 0.7f);
        App.Run("wait 30");
        Assert.True(File.Exists(Path.Combine(App.Persistent, "DataImage.xml")));
        Assert.True(File.Exists(Path.Combine(App.Persistent, "a027.assetbundle")));
        Assert.False(File.Exists(Path.Combine(App.Persistent, "b001.assetbundle")));
        Assert.NotNull(App.Find("OnclickStart"));
    }
}
