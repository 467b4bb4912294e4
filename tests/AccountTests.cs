/*
 * Walks the sign-up, log-in, password reset and saved-token start paths through App.Run.
 * Verification codes are read from the log lines the SMS endpoint writes, and results are read
 * from notices and Setting.txt. Each test instance draws its own phone number from the static
 * counter, so accounts made by one test never collide with another's. Register creates an account
 * directly with WWW calls to the same endpoints the app uses, so a test can later log in, or
 * start, with a token the app did not create itself.
 */
using System.IO;
using System.Linq;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AccountTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, and each instance takes the next number: the
    /// first gives 13813800000, the next 13813800001.
    /// </summary>
    static int next = 13800000;
    readonly string Phone = "138" + next++;

    /// <summary>
    /// Reads the newest code sent to this instance's phone: the last space-separated word of the
    /// latest log line that starts with [sms to and the phone.
    /// </summary>
    string Code() => App.Log.Last(l => l.StartsWith("[sms to " + Phone)).Split(' ').Last();
    static string Saved() => File.ReadAllText(Path.Combine(App.Persistent, "Setting.txt"));

    /// <summary>An account made on the sign-in stand-in, as another device would make it; returns its token.</summary>
    string Register(string password)
    {
        // The SMS request must come first so that Code can find a code for the register call; the
        // token field of the JSON reply is cast to string.
        new WWW("https://www.coloring.example/sendsms.php", Form(Phone));
        return (string)JsonMapper.ToObject(new WWW("https://www.coloring.example/appregister.php",
            Form("{\"mobile\":\"" + Phone + "\",\"check\":\"" + Code() + "\",\"password\":\"" + password + "\"}")).text)["token"];
    }

    static WWWForm Form(string data)
    {
        var form = new WWWForm();
        form.AddField("data", data);
        return form;
    }

    [Fact]
    public void SignUpChecksItsFieldsCountsTheCodeDownAndSavesTheAccount()
    {
        App.StartAtMain();
        // A three-digit phone number gets the enter-phone notice, which is gone after 4 s.
        App.Run("click OnclickStart", "type Input(Clone)#1 138", "click OnclickGetCheck");
        Assert.Equal("请输入手机号码", App.Notice());
        App.Run("wait 4");
        Assert.Null(App.Notice());

        // A second click during the countdown sends no second SMS.
        App.Run("type Input(Clone)#1 " + Phone, "click OnclickGetCheck", "click OnclickGetCheck", "wait 1");
        Assert.Single(App.Log, l => l.StartsWith("[sms to"));
        Assert.Equal("59s", App.Find("OnclickGetCheck").GetComponentInChildren<Text>().text);
        // The countdown keeps running while the login panel is shown: 60 less 1, 14 and 15 seconds
        // of waiting leaves 30s. After 30 s more the button label is restored, and a new request
        // sends a second SMS.
        App.Run("click OnclickToLogin", "wait 14", "click OnclickToRegist", "wait 15");
        Assert.Equal("30s", App.Find("OnclickGetCheck").GetComponentInChildren<Text>().text);
        App.Run("wait 30");
        Assert.Equal("获取验证码", App.Find("OnclickGetCheck").GetComponentInChildren<Text>().text);
        App.Run("type Input(Clone)#1 " + Phone, "click OnclickGetCheck");
        Assert.Equal(2, App.Log.Count(l => l.StartsWith("[sms to")));

        // A five-character password with a two-character code gives image 1114 and then 1115. The
        // short code is reported as a mismatch before the password length is checked, while a
        // four-digit wrong code gets the 6-16 character password notice.
        App.Run("type Input(Clone)#2 12345");
        Assert.Equal(1114, App.Image("OnclickRegist"));
        App.Run("type Input(Clone)#3 12", "click OnclickRegist");
        Assert.Equal(1115, App.Image("OnclickRegist"));
        Assert.Equal("手机号和验证码不匹配", App.Notice());
        // Picks a four-digit code that surely differs from the real one.
        App.Run("type Input(Clone)#3 " + (Code() == "1234" ? "4321" : "1234"), "click OnclickRegist");
        Assert.Equal("请输入6-16位字符的密码", App.Notice());
        // Once the password is valid, a wrong code is reported as a mismatch; the right code
        // registers the account, moves to View_DownLoad and saves the phone in Setting.txt.
        App.Run("type Input(Clone)#2", "type Input(Clone)#2 secret1");
        App.Run("click OnclickRegist");
        Assert.Equal("手机号和验证码不匹配", App.Notice());
        App.Run("type Input(Clone)#3 " + Code(), "click OnclickRegist", "wait 5");
        Assert.True(App.In<View_DownLoad>());
        Assert.Contains("\"phone\":\"" + Phone + "\"", Saved());

        // Signing up again with the same phone after a restart gets the already-registered notice.
        App.StartAtMain();
        App.Run("click OnclickStart", "type Input(Clone)#1 " + Phone, "click OnclickGetCheck", "type Input(Clone)#2 secret2");
        App.Run("type Input(Clone)#3 " + Code(), "click OnclickRegist");
        Assert.Equal("该手机号已经被注册过", App.Notice());
    }

    [Fact]
    public void LogInAndResetPasswordAnswerAsTheServerDoes()
    {
        App.StartAtMain();
        Register("secret1");
        App.Run("click OnclickStart", "click OnclickToLogin");
        // The login panel is reached from the registration panel; a wrong password gets the
        // mismatch notice.
        Assert.Equal(1117, App.Find("Regist").transform.GetChild(1).GetComponent<UIImage>()._ImageID);
        App.Run("type Input(Clone)#1 " + Phone, "type Input(Clone)#2 wrong12");
        Assert.Equal(1120, App.Image("OnclcikLogin"));
        App.Run("click OnclcikLogin");
        Assert.Equal("账号和密码不匹配", App.Notice());

        // Password reset follows the same code rules as sign-up and, with the right code, leads to
        // View_DownLoad; the new password then logs in.
        App.Run("click OnclickToGetPassword", "type Input(Clone)#1 " + Phone, "click OnclickGetCheck", "type Input(Clone)#2 secret9");
        App.Run("type Input(Clone)#3 " + (Code() == "1234" ? "4321" : "1234"), "click OnclickEnter");
        Assert.Equal("手机号和验证码不匹配", App.Notice());
        App.Run("type Input(Clone)#3 " + Code(), "click OnclickEnter", "wait 5");
        Assert.True(App.In<View_DownLoad>());

        App.StartAtMain();
        App.Run("click OnclickStart", "click OnclickToLogin", "type Input(Clone)#1 " + Phone, "type Input(Clone)#2 secret9", "click OnclcikLogin", "wait 5");
        Assert.True(App.In<View_DownLoad>());
        Assert.Contains(Phone, Saved());

        App.StartAtMain();
        // OnclickClose removes the Regist panel.
        App.Run("click OnclickStart", "click OnclickClose");
        Assert.Null(App.Find("Regist"));
    }

    [Fact]
    public void StartWithASavedAccountLogsInWithItsToken()
    {
        App.StartAtMain();
        string token = Register("secret1");
        // Seeding Setting.txt with the phone and token lets OnclickStart log in without the panel;
        // afterwards the saved file no longer holds that token, because the login replaced it.
        App.StartAtMain(s => { s.phone = Phone; s.token = token; });
        App.Run("click OnclickStart", "wait 5");
        Assert.True(App.In<View_DownLoad>());
        Assert.DoesNotContain(token, Saved());

        // The old token no longer works: the other-device notice shows and the login button
        // appears.
        App.StartAtMain(s => { s.phone = Phone; s.token = token; });
        App.Run("click OnclickStart", "wait 0.2");
        Assert.Equal("该账号在其他设备登录，请重新登录。如非本人操作，请修改密码", App.Notice());
        Assert.NotNull(App.Find("OnclcikLogin"));

        App.StartAtMain(s => { s.phone = Phone; s.token = token; });
        // With the server down, a saved phone and token still lead to View_DownLoad.
        App.ServerUp(false);
        App.Run("click OnclickStart", "wait 5");
        App.ServerUp(true);
        Assert.True(App.In<View_DownLoad>());
    }
}
