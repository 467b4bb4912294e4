/*
 * Checks the main menu's buttons: the voice buttons, the OnclickShui toggle, the Setting and Help
 * dialogs, the animation screen and the quit dialog. On reads whether a UIButton is enabled, which
 * is how the tests see that an open dialog blocks the buttons behind it. Settings are checked
 * through the JSON saved in Setting.txt and through Manage's AudioSource volume.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
    static bool On(string name) => App.Find(name).GetComponent<UIButton>().enabled;

    [Fact]
    public void MainMenuOpensItsDialogsPlaysTheVoicesAndTogglesTheHabitats()
    {
        App.StartAtMain();
        // A voice button gets its own AudioSource and a child image with ID 1006 while it plays.
        // Pressing the other voice button removes the first one's source. Pressing the first again
        // leaves its last child image disabled.
        App.Run("click OnclickBaobao1");
        Assert.NotNull(App.Find("OnclickBaobao1").GetComponent<AudioSource>());
        Assert.True(App.Logged("play WeiEn.mp3"));
        Assert.Contains(App.Find("OnclickBaobao1").GetComponentsInChildren<UIImage>(), i => i._ImageID == 1006);
        App.Run("click OnclickBaobao2");
        Assert.Null(App.Find("OnclickBaobao1").GetComponent<AudioSource>());
        Assert.True(App.Logged("play TangCn.mp3"));
        App.Run("click OnclickBaobao1");
        Assert.False(App.Find("OnclickBaobao1").GetComponentsInChildren<UIImage>().Last().enabled);

        // OnclickShui adds a child image and plays Magic.mp3; a second press removes the child.
        App.Run("click OnclickShui");
        Assert.Equal(1027, App.Find("OnclickShui").transform.GetChild(0).GetComponent<UIImage>()._ImageID);
        Assert.True(App.Logged("play Magic.mp3"));
        App.Run("click OnclickShui");
        Assert.Equal(0, App.Find("OnclickShui").transform.childCount);

        // While Setting is open, OnclickHelp is disabled and opens nothing; closing Setting
        // enables it again.
        App.Run("click OnclickSetting");
        Assert.NotNull(App.Find("Setting"));
        Assert.False(On("OnclickHelp"));
        App.Run("click OnclickHelp");
        Assert.Null(App.Find("Help"));
        App.Run("click OnclickClose");
        Assert.True(On("OnclickHelp"));

        App.Run("click OnclickAnimation", "wait 2");
        Assert.NotNull(Object.FindObjectsOfType<View_Animation>().FirstOrDefault());

        // Setting _ImageId on a UIButton passes the ID on to its target UIImage.
        var image = new GameObject("Button").AddComponent<UIImage>();
        var button = image.gameObject.AddComponent<UIButton>();
        button.targetGraphic = image;
        button._ImageId = 1002;
        Assert.Equal(1002, image._ImageID);
    }

    [Fact]
    public void HelpShowsThePickedPageAndMarksItsButton()
    {
        App.StartAtMain();
        // Picking page 1205 shows that image as Help's fourth child and gives its button image
        // 1212, while the other page button keeps 1211.
        App.Run("click OnclickHelp", "click 1205");
        Assert.Equal(1205, App.Find("Help").transform.GetChild(3).GetComponent<UIImage>()._ImageID);
        Assert.Equal(1212, App.Image("1205"));
        Assert.Equal(1211, App.Image("1202"));
        // Picking the page already shown plays no tick.wav.
        App.Log.Clear();
        App.Run("click 1205");
        Assert.False(App.Logged("tick.wav"));
        App.Run("click Help/OnclickBack");
        Assert.Null(App.Find("Help"));
        Assert.True(On("OnclickHelp"));
    }

    [Fact]
    public void SettingsAreSavedAndMusicOffHoldsFromTheNextStart()
    {
        App.StartAtMain();
        // Each toggle saves Setting.txt at once. Turning music off sets Manage's volume to 0, and
        // a later start with musicOpen false keeps it at 0.
        App.Run("click OnclickSetting", "click OnclickMusic", "click OnclickProtect", "click OnclickSour");
        string saved = File.ReadAllText(Path.Combine(App.Persistent, "Setting.txt"));
        Assert.Contains("\"musicOpen\":false", saved);
        Assert.Contains("\"protectOpent\":false", saved);
        Assert.Contains("\"sourOpen\":false", saved);
        Assert.Equal(1132, App.Image("OnclickMusic"));
        Assert.Equal(0, App.Find("Manage").GetComponent<AudioSource>().volume);

        App.StartAtMain(s => s.musicOpen = false);
        Assert.Equal(0, App.Find("Manage").GetComponent<AudioSource>().volume);
        // OnclickQuit closes Setting and opens Out. Cancel closes it without quitting, while
        // OnclickOutEnter sets Application.quitting.
        App.Run("click OnclickSetting", "click OnclickQuit");
        Assert.Null(App.Find("Setting"));
        App.Run("click OnclickOutCancel");
        Assert.Null(App.Find("Out"));
        Assert.False(Application.quitting);
        App.Run("click OnclickSetting", "click OnclickQuit", "click OnclickOutEnter");
        Assert.True(Application.quitting);
    }
}
