/*
 * Main menu whose Help and Setting buttons open overlays as children, while other buttons record a
 * next scene name. Two character buttons play a voice clip and toggle an eye image, and four more
 * toggle an image child. The start button either opens registration or posts a login. m_canStart
 * blocks repeat posts until OnLoginBack fails or OnLoginError runs; after a successful login it
 * stays false.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using LitJson;

public class View_Main : MonoBase
{
	GameObject p1=null;
	UIImage eye1 = null;

	GameObject p2=null;
	UIImage eye2 = null;

	bool m_canStart = true;
	void Start()
	{
		Manage._sole.mSound.PlayMusic ("MenuBackgroundMusic.mp3");
		GetComponent<CanvasScaler>().referenceResolution = new Vector2(UnityEngine.Screen.width, UnityEngine.Screen.height);

		Init();
	}

	void Init()
	{
		GameObject imageParent = CreateChild (gameObject, Vector3.zero, "imageParent");
		CreateImage (imageParent, 1001);

		CreateImage (imageParent, 1005);
		CreateImage (imageParent, 1032);
		CreateImage (imageParent, 1030);

		GameObject buttonParent = CreateChild (gameObject, Vector3.zero, "buttonParent");

		CreateButton (buttonParent, 1002, OnclickHelp);
		CreateButton (buttonParent, 1003, OnclickSetting);
		CreateButton (buttonParent, 1004, OnclickAnimation);
		CreateButton (buttonParent, 1005, OnclickBaiKe);
		CreateButton (buttonParent, 1006, OnclickChellenge);

		// White pressed and highlighted colors keep the two character buttons from tinting when
		// tapped.
		ColorBlock colorBlock = ColorBlock.defaultColorBlock;
		colorBlock.pressedColor = Color.white;
		colorBlock.highlightedColor = Color.white;

		CreateButton (buttonParent, 1008, OnclickBaobao1).colors = colorBlock;
		CreateButton (buttonParent, 1009, OnclickBaobao2).colors = colorBlock;
		CreateImage (buttonParent, 1031);

		CreateButton (buttonParent, 1010, OnclickShui);
		CreateButton (buttonParent, 1011, OnclickLudi);
		CreateButton (buttonParent, 1012, OnclickLiangqi);
		CreateButton (buttonParent, 1013, OnclickFeiXin);

		CreateButton (buttonParent, 1014, OnclickStart);
	}

	void OnclickRegister(GameObject go)
	{
		Manage._sole.mSound.PlaySound ("tick.wav");
	}

	void OnclickHelp(GameObject go)
	{
		Manage._sole.mSound.PlaySound ("tick.wav");
		CreateChild (gameObject, Vector3.zero, "Help").AddComponent<View_Help> ();
	}

	void OnclickSetting(GameObject go)
	{
		Manage._sole.mSound.PlaySound ("tick.wav");
		CreateChild (gameObject, Vector3.zero, "Setting").AddComponent<View_Setting> ();
	}

	void OnclickAnimation(GameObject go)
	{
		Manage._sole.mSound.PlaySound ("tick.wav");
		Manage._sole.mScene._nextScene = "Animation";
	}

	void OnclickBaiKe(GameObject go)
	{
		Manage._sole.mSound.PlaySound ("tick.wav");
		Manage._sole.mScene._nextScene = "Book";
	}

	void OnclickChellenge(GameObject go)
	{
		Manage._sole.mSound.PlaySound ("tick.wav");
		Manage._sole.mScene._nextScene = "Challenge";
	}

	void OnclickPreview(GameObject go)
	{
		Manage._sole.mSound.PlaySound ("tick.wav");
	}

	void OnclickBaobao1(GameObject go)
	{
		// p1 keeps the first clicked object; any AudioSource under it, or under p2 once set, is
		// destroyed before the new clip plays.
		if (p1 == null) {
			p1 = go;
		}

		Destroy (p1.GetComponentInChildren<AudioSource> ());
		if (p2 != null) 
		{
			Destroy (p2.GetComponentInChildren<AudioSource> ());
		}

		Manage._sole.mSound.PlaySoundForGameObject (go, "WeiEn.mp3");
		// The first click creates the eye image as a child of the button; later clicks only toggle
		// its visibility.
		if (eye1 == null) {
			eye1 = CreateImage (go, 1006);
		} else {
			eye1.enabled = !eye1.enabled;
		}
	}

	void OnclickBaobao2(GameObject go)
	{
		if (p2 == null) {
			p2 = go;
		}

		// Mirrors OnclickBaobao1 with p2, eye2 and another clip.
		Destroy (p2.GetComponentInChildren<AudioSource> ());
		if (p1 != null) 
		{
			Destroy (p1.GetComponentInChildren<AudioSource> ());
		}

		Manage._sole.mSound.PlaySoundForGameObject (go, "TangCn.mp3");

		if (eye2 == null) {
			eye2 = CreateImage (go, 1007);
		} else {
			eye2.enabled = !eye2.enabled;
		}
	}

	void OnclickShui(GameObject go)
	{
		// A clicked object without a UIButton is removed instead of toggled.
		if (go.GetComponent<UIButton> () == null) {
			Destroy (go);
			return;
		}

		// No child means the image is off, so add it and play the magic sound; otherwise clearing
		// the children turns it off.
		if (go.transform.childCount == 0) {
			CreateImage (go, 1027);

			Manage._sole.mSound.PlaySound ("Magic.mp3");

		} else {
			DestroyChild (go);
		}
	}
	void OnclickLudi(GameObject go)
	{
		if (go.GetComponent<UIButton> () == null) {
			Destroy (go);
			return;
		}

		if (go.transform.childCount == 0) {
			CreateImage (go, 1028);
			Manage._sole.mSound.PlaySound ("Magic.mp3");
		} else {
			DestroyChild (go);
		}
	}
	void OnclickLiangqi(GameObject go)
	{
		if (go.GetComponent<UIButton> () == null) {
			Destroy (go);
			return;
		}

		if (go.transform.childCount == 0) {
			CreateImage (go, 1019);
			Manage._sole.mSound.PlaySound ("Magic.mp3");
		} else {
			DestroyChild (go);
		}
	}
	void OnclickFeiXin(GameObject go)
	{
		if (go.GetComponent<UIButton> () == null) {
			Destroy (go);
			return;
		}

		if (go.transform.childCount == 0) {
			CreateImage (go, 1029);
			Manage._sole.mSound.PlaySound ("Magic.mp3");
		} else {
			DestroyChild (go);
		}
	}

	void OnclickStart(GameObject go)
	{
		// Without a stored phone there is nothing to log in with, so the registration overlay
		// opens.
		if(DataLocal._sole.mData.phone==null)
		{
		CreateChild(gameObject, Vector3.zero, "Regist").AddComponent<View_Regist>();
		}
		else
		{
			// Ignore taps while a login request is still pending.
			if(!m_canStart)
				return;
			m_canStart = false;

		Manage._sole.mSound.PlaySound ("tick.wav");
		Login ();
		}
	}

	void Login()
	{
		// Sends the stored phone as mobile plus the token; the reply goes to OnLoginBack and
		// failures to OnLoginError.
		JsonData jsonData = new JsonData ();
		jsonData ["mobile"] = DataLocal._sole.mData.phone;
		jsonData ["token"] = DataLocal._sole.mData.token;

		Manage._sole.mHttp.Post ("http://www.picturebook.example/applogin.php", jsonData.ToJson (), OnLoginBack,OnLoginError);
	}

	void OnLoginBack(WWW w)
	{
		JsonData jd = JsonMapper.ToObject (w.text);

		int state = (int)jd ["state"];

		// State 1 is success: the returned token replaces the stored one and is saved before
		// DownLoad is recorded. Any other state re-enables start and reopens registration with
		// state 1.
		switch (state) {
		case 1:
			DataLocal._sole.mData.token = (string)jd ["token"];
			DataLocal._sole.Save ();

			Manage._sole.mScene._nextScene = "DownLoad";
			break;

		default:
			m_canStart = true;
			GameObject registChild=CreateChild(gameObject, Vector3.zero, "Regist");
			View_Regist reg= registChild.AddComponent<View_Regist> ();
			reg.state = 1;

			break;
		}
	}

	void OnLoginError(WWW w)
	{
		// A failed request with a stored phone still continues to DownLoad; otherwise a network
		// message is shown. Either way start becomes usable again.
		if (DataLocal._sole.mData.phone != null) 
		{
			Manage._sole.mScene._nextScene = "DownLoad";
		} 
		else 
		{
			CreateExplain (gameObject, "世界上最遥远的距离就是没网,请检查网络设置!", new Vector3 (0, -315, 0), 3);
		}
		m_canStart = true;
	}
}
