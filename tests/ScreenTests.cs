/*
 * Walks the animation list, the picture library and the challenge game, each opened from the main
 * menu and left through its back button to View_Main. Cards and list entries are buttons named by
 * number and found with App.Find. The Image helper reads a GameObject's UIImage ID, which is how
 * the challenge's markers and answer cards are checked. The challenge test plays one full round
 * and then one that times out, checking markers, stars, sounds, the saved photo and sharing.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ScreenTests
{
    static int Image(GameObject go) => go.GetComponent<UIImage>()._ImageID;

    [Fact]
    public void AnimationListOpensAnEntryInTheWebViewAndGoesBack()
    {
        App.StartAtMain();
        App.Run("click OnclickAnimation", "wait 2");
        var grid = App.Find("Grid");
        // The list holds 27 entries labelled in order, the 27th at index 26.
        Assert.Equal(27, grid.transform.childCount);
        Assert.Equal("动画27", grid.transform.GetChild(26).GetComponentInChildren<Text>().text);
        // The entry named 6105 opens the web page for video 5 and hides the grid; the first back
        // closes the web view, and the second returns to the menu.
        App.Run("click 6105");
        Assert.True(App.Web().visible);
        Assert.Equal("http://www.picturebook.example/video/5.html", App.Web().url);
        Assert.Null(App.Find("Grid"));
        App.Run("click OnlickBack");
        Assert.False(App.Web().visible);
        Assert.NotNull(App.Find("Grid"));
        App.Run("click OnlickBack", "wait 2");
        Assert.True(App.In<View_Main>());
    }

    [Fact]
    public void PictureLibraryShowsEachTabsCardsAndOpensACard()
    {
        App.StartAtMain();
        App.Run("click OnclickBaiKe", "wait 2");
        // The first tab shows cards 7101 and 7102. The Land tab shows 7103 to 7105, marks its own
        // tab and sets the Color image's red channel to 1.
        Assert.Equal(new[] { "7101", "7102" }, App.Find("Grid").GetComponentsInChildren<UIButton>().Select(b => b.name));
        App.Run("click OnclickLand");
        var cards = App.Find("Grid").GetComponentsInChildren<UIButton>();
        Assert.Equal(new[] { "7103", "7104", "7105" }, cards.Select(b => b.name));
        Assert.True(App.Find("OnclickLand").GetComponentsInChildren<UIImage>()[1].enabled);
        Assert.False(App.Find("OnclickFlight").GetComponentsInChildren<UIImage>(true)[1].enabled);
        Assert.Equal(255 / 255f, App.Find("Color").GetComponent<Image>().color.r);
        // Clicking the tab already open keeps the same card objects, which still test true;
        // switching to Aquatic destroys them and lists two cards.
        App.Run("click OnclickLand");
        Assert.True(cards[0]);
        App.Run("click OnclickAquatic");
        Assert.False(cards[0]);
        Assert.Equal(2, App.Find("Grid").transform.childCount);

        // Card 7106 opens its page in the web view; the first back closes it, the second returns
        // to the menu.
        App.Run("click 7106");
        Assert.Equal("http://www.picturebook.example/baike/dolphin.html", App.Web().url);
        App.Run("click OnclickBack");
        Assert.False(App.Web().visible);
        App.Run("click OnclickBack", "wait 2");
        Assert.True(App.In<View_Main>());
    }

    [Fact]
    public void ChallengeCountsRightAndWrongPicksAndRatesTheResult()
    {
        App.StartAtMain();
        App.Run("click OnclickChellenge", "wait 1");
        var markers = App.Find("IndexParent").transform;
        // Each round has 10 markers and four answer cards with distinct image IDs between 5101 and
        // 5200.
        var cards = App.Find("Grid").GetComponentsInChildren<UIButton>().Select(b => Image(b.gameObject)).ToList();
        Assert.Equal(10, markers.childCount);
        Assert.Equal(4, cards.Distinct().Count());
        Assert.All(cards, id => Assert.InRange(id, 5101, 5200));
        int right = Image(App.Find("OnclickRight"));
        // The name label's number is the right card's ID less 5100: a right card of 5103 would
        // read 动物3.
        Assert.Equal("动物" + (right - 5100), App.Find("OnclickName").GetComponentInChildren<Text>().text);
        Assert.Equal(5024, Image(markers.GetChild(0).gameObject));

        // A pick before the 2.5 s intro has ended is ignored. After the intro, the card's voice
        // plays and the countdown reads 59.
        App.Run("click OnclickRight");
        Assert.Equal(5024, Image(markers.GetChild(0).gameObject));
        App.Run("wait 2.5");
        Assert.True(App.Logged("play Sc" + right + "01.mp3"));
        Assert.Contains(Object.FindObjectsOfType<Text>(), t => t.text == "59");
        // The name button replays the voice only once 2 s have passed since the last play.
        App.Run("click OnclickName");
        Assert.Single(App.Log, l => l == "play Sc" + right + "01.mp3");
        App.Run("wait 2", "click OnclickName");
        Assert.Equal(2, App.Log.Count(l => l == "play Sc" + right + "01.mp3"));
        // A right pick sets the current marker to 5025, and a wrong pick sets the next marker to
        // 5031, each with its own sound.
        App.Run("click OnclickRight");
        Assert.Equal(5025, Image(markers.GetChild(0).gameObject));
        Assert.True(App.Logged("play RightAnswer.mp3"));
        App.Run("click OnclickError");
        Assert.Equal(5031, Image(markers.GetChild(1).gameObject));
        Assert.True(App.Logged("play WrongAnswer.mp3"));
        // Eight more right picks make 9 right out of 10. The stars then read four 5006 and one
        // 5005, the result lies between 82 and 90 percent, and a photo is saved for sharing.
        for (int i = 0; i < 8; i++) App.Run("click OnclickRight");
        App.Run("wait 1");
        var stars = App.Find("Origin").GetComponentsInChildren<UIImage>().Where(s => s.transform.parent.name != "Origin").Select(s => s._ImageID);
        Assert.Equal(new[] { 5006, 5006, 5006, 5006, 5005 }, stars);
        Assert.NotNull(App.Find("Over").GetComponentsInChildren<UIImage>().FirstOrDefault(s => s._ImageID == 5010));
        Assert.True(App.Logged("play GameEnd1.mp3"));
        Assert.InRange(int.Parse(App.Find("result/Text").GetComponent<Text>().text.TrimEnd('%')), 82, 90);
        Assert.True(File.Exists(Path.Combine(App.Persistent, "photo.png")));

        // Both share buttons log a share result.
        App.Run("click OnclickShare", "click OnclickToWeiBo", "click OnclickToWeiXin");
        Assert.Equal(2, App.Log.Count(l => l == "share result :"));
        App.Run("click OnclickCloseShare");
        Assert.Null(App.Find("Share"));

        // Replaying resets the markers, the first to 5024 and the rest to 5023. Then 60 s with no
        // pick ends the round with image 5007 and GameEnd3.
        App.Run("click OnclickOverPlay");
        Assert.Null(App.Find("Over"));
        Assert.Equal(5024, Image(markers.GetChild(0).gameObject));
        Assert.Equal(5023, Image(markers.GetChild(1).gameObject));
        App.Run("wait 60");
        Assert.NotNull(App.Find("Over").GetComponentsInChildren<UIImage>().FirstOrDefault(s => s._ImageID == 5007));
        Assert.True(App.Logged("play GameEnd3.mp3"));
        App.Run("click OnclickGoBack", "wait 2");
        Assert.True(App.In<View_Main>());
    }
}
