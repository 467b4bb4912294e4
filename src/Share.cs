/*
 * Shares fixed promotional text, a link and optionally an image to WeChat Moments and Sina Weibo
 * through ShareSDK. Start opens the SDK and registers platform credentials, so it must run before
 * any share call. Each share builds a Hashtable of content fields and passes ShareResultHandler as
 * the callback, which logs the outcome by ResponseState. The other handlers follow the same
 * log-only pattern for authorization, user info, friend lists and follows.
 */
using System;
using System.Collections;
using UnityEngine;
using cn.sharesdk.unity3d;
using LitJson;

public class Share : MonoBehaviour {
	
	private int reqID;
	private ShareSDK ssdk;
	
	private void Start () {
		ShareSDK.setCallbackObjectName("Camera");
		ShareSDK.open("YOUR_SHARESDK_APP_KEY");

		//微信参数配置需要到官方网站(www.sharesdk.cn)注册自己项目的appid
		Hashtable wechatConf = new Hashtable ();

		wechatConf.Add ("app_id", "YOUR_WECHAT_APP_ID");
		wechatConf.Add ("app_secret", "YOUR_WECHAT_APP_SECRET");
		// WeChat and WeChatMoments are configured from the same table, so both use one app id and
		// secret.
		ShareSDK.setPlatformConfig (PlatformType.WeChat, wechatConf);
		ShareSDK.setPlatformConfig (PlatformType.WeChatMoments, wechatConf);
		
		Hashtable sinaWeibo =  new Hashtable ();
		sinaWeibo.Add ("app_key", "YOUR_WEIBO_APP_KEY");
		sinaWeibo.Add ("app_secret", "YOUR_WEIBO_APP_SECRET");
		// Sina Weibo needs a redirect_uri in addition to the key and secret.
		sinaWeibo.Add ("redirect_uri", "http://www.sharesdk.cn");
		ShareSDK.setPlatformConfig (PlatformType.SinaWeibo,  sinaWeibo);
	}
	
	public void ShowShareMenu() {
		Hashtable content = new Hashtable();
		content["content"] = "宝宝认知世界的开始，就在萌宝乐园！唱儿歌、背古诗、学国学、社会公德、文明礼仪、生活习惯、安全指引……快乐玩耍，快乐成长！";
		content["title"] = "萌宝AR神奇动物秀";
		content["description"] = "萌宝AR神奇动物秀";
		content["url"] = "http://www.baidu.com";
		// The share type is sent as the string "2", not as a number.
		content["type"] = Convert.ToString(2);
		Debug.Log("OK");
		
		ShareResultEvent e = new ShareResultEvent(ShareResultHandler);
		// shareContent posts directly through the SDK; the result arrives later in
		// ShareResultHandler.
		ShareSDK.shareContent(PlatformType.WeChatMoments, content,e);
	}
	/// <summary>
	/// 发送微博
	/// </summary>
	public void ShowShareWeibo() {
		Hashtable content = new Hashtable();
		content["content"] = "宝宝认知世界的开始，就在萌宝乐园！唱儿歌、背古诗、学国学、社会公德、文明礼仪、生活习惯、安全指引……快乐玩耍，快乐成长！";
		content["title"] = "萌宝AR神奇动物秀";
		content["description"] = "萌宝AR神奇动物秀";
		content["url"] = "http://www.baidu.com";
		content["type"] = Convert.ToString(2);
		Debug.Log("OK");
		
		ShareResultEvent e = new ShareResultEvent(ShareResultHandler);
		// Same content as ShowShareMenu, sent to Sina Weibo instead.
		ShareSDK.shareContent(PlatformType.SinaWeibo, content,e);
	}
	public void TryShareMessage (PlatformType type, string text, string imagePath)
	{
		Hashtable content = new Hashtable();
		content["content"] = "宝宝认知世界的开始，就在萌宝乐园！唱儿歌、背古诗、学国学、社会公德、文明礼仪、生活习惯、安全指引……快乐玩耍，快乐成长！精彩动态，请关注“星光学堂”公众号";
		
		// imagePath is stored under the image key unchanged; a null or empty path is not checked
		// here.
		content["image"] = imagePath;
		content["title"] = "萌宝AR神奇动物秀";
		
		//微信必须参数
		content["url"] = "http://www.baidu.com";
		//QQ，微信必须参数
		content["type"] = Convert.ToString(2);
		
		Debug.Log("OK");
		ShareResultEvent e = new ShareResultEvent(ShareResultHandler);
		// Sina Weibo gets its own text and goes through showShareView, while every other platform
		// goes through shareContent.
		if (type == PlatformType.SinaWeibo) {
			content["content"] = "宝宝认知世界的开始，就在萌宝乐园！唱儿歌、背古诗、学国学、社会公德、文明礼仪、生活习惯、安全指引……快乐玩耍，快乐成长！@星光学堂http://www.starlight-kids.example/wap.html";
			
			ShareSDK.showShareView(type, content, e);
		} else {
			ShareSDK.shareContent (type, content, e);
		}
	}

	/// <summary>
	/// Single-string wrappers that fix the platform and pass an empty text.
	/// </summary>
	public void shareWeibo(string imagePath){
		TryShareMessage (PlatformType.SinaWeibo, string.Empty, imagePath);
	}

	public void shareWechat(string imagePath){
		TryShareMessage (PlatformType.WeChatMoments , string.Empty, imagePath);
	}
	
	
	/// <summary>
	/// 授权回调
	/// </summary>
	/// <param name='reqID'>
	/// Req I.
	/// </param>
	/// <param name='state'>
	/// State.
	/// </param>
	/// <param name='type'>
	/// Type.
	/// </param>
	/// <param name='result'>
	/// Result.
	/// </param>
	private void AuthResultHandler(int reqID, ResponseState state, PlatformType type, Hashtable result) {
		// Each handler logs one line for each of the three known states; any other ResponseState
		// logs nothing.
		if (state == ResponseState.Success) {
			Debug.Log ("authorize success !");
		} else if (state == ResponseState.Fail) {
			// On failure the code and message are read from result under error_code and error_msg.
			Debug.Log ("fail! error code = " + result ["error_code"] + "; error msg = " + result ["error_msg"]);
		} else if (state == ResponseState.Cancel) {
			Debug.Log ("cancel !");
		}
	}
	
	/// <summary>
	/// 用户资料回调
	/// </summary>
	/// <param name='reqID'>
	/// Req I.
	/// </param>
	/// <param name='state'>
	/// State.
	/// </param>
	/// <param name='type'>
	/// Type.
	/// </param>
	/// <param name='result'>
	/// Result.
	/// </param>
	private void GetUserInfoResultHandler(int reqID, ResponseState state, PlatformType type, Hashtable result) {
		if (state == ResponseState.Success) {
			Debug.Log ("get user info result :");
			// The whole result table is logged as JSON through MiniJSON.
			Debug.Log (MiniJSON.jsonEncode (result));
		} else if (state == ResponseState.Fail) {
			Debug.Log ("fail! error code = " + result ["error_code"] + "; error msg = " + result ["error_msg"]);
		} else if (state == ResponseState.Cancel) {
			Debug.Log ("cancel !");
		}
	}
	
	/// <summary>
	/// 分享结果回调
	/// </summary>
	/// <param name='state'>
	/// State.
	/// </param>
	/// <param name='type'>
	/// Type.
	/// </param>
	/// <param name='shareInfo'>
	/// Share info.
	/// </param>
	/// <param name='error'>
	/// Error.
	/// </param>
	/// <param name='end'>
	/// End.
	/// </param>
	private void ShareResultHandler (ResponseState state, PlatformType type, Hashtable shareInfo, Hashtable error, bool end) {
		// This banner is logged before the state is checked, so it marks every callback.
		Debug.Log (" =============== ShareResultHandler");
		if (state == ResponseState.Success) {
			Debug.Log ("share result :");
			Debug.Log (MiniJSON.jsonEncode (shareInfo));
		} else if (state == ResponseState.Fail) {
			// Here the failure details come from the error table, not from shareInfo.
			Debug.Log ("fail! error code = " + error ["error_code"] + "; error msg = " + error ["error_msg"]);
		} else if (state == ResponseState.Cancel) {
			Debug.Log ("cancel !");
		}
	}
	
	/// <summary>
	/// 好友列表回调
	/// </summary>
	/// <param name='reqID'>
	/// Req I.
	/// </param>
	/// <param name='state'>
	/// State.
	/// </param>
	/// <param name='type'>
	/// Type.
	/// </param>
	/// <param name='result'>
	/// Result.
	/// </param>
	private void GetFriendsResultHandler(int reqID, ResponseState state, PlatformType type, Hashtable result) {
		if (state == ResponseState.Success) {
			Debug.Log ("get friend list result :");
			Debug.Log (MiniJSON.jsonEncode (result));
		} else if (state == ResponseState.Fail) {
			Debug.Log ("fail! error code = " + result ["error_code"] + "; error msg = " + result ["error_msg"]);
		} else if (state == ResponseState.Cancel) {
			Debug.Log ("cancel !");
		}
	}
	
	/// <summary>
	/// 关注回调
	/// </summary>
	/// <param name='reqID'>
	/// Req I.
	/// </param>
	/// <param name='state'>
	/// State.
	/// </param>
	/// <param name='type'>
	/// Type.
	/// </param>
	/// <param name='result'>
	/// Result.
	/// </param>
	private void FollowFriendResultHandler(int reqID, ResponseState state, PlatformType type, Hashtable result) {
		// Success only logs; nothing from result is used.
		if (state == ResponseState.Success) {
			Debug.Log ("Follow friend successfully !");
		} else if (state == ResponseState.Fail) {
			Debug.Log ("fail! error code = " + result ["error_code"] + "; error msg = " + result ["error_msg"]);
		} else if (state == ResponseState.Cancel) {
			Debug.Log ("cancel !");
		}
	}
	
}
