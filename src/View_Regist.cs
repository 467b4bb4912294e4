/*
 * Runs a phone-account dialog that rebuilds one container in place as a register, login or
 * find-password form. Start picks the first form from state, and the switch buttons call
 * InitRegist, InitLogin or InitFindPassword, which reassign the shared phone, password and check
 * fields; InitLogin sets check to null and the other two set it. Every edit of a field goes
 * through OnEndEdit, which swaps the submit button's image ID. The click handlers check field
 * lengths and post JSON only when that ID shows all fields were filled. The server's reply state
 * either stores phone and token and moves to the DownLoad scene, or shows a timed message through
 * CreateExplain.
 */
using UnityEngine;
using UnityEngine.UI;

public class View_Regist : MonoBase {
	GameObject prefab;
	GameObject parent;
	UIInput phone;
	UIInput password;
	UIInput check;
	Text time;
	UIImage top;

	/// <summary>
	/// Submit buttons of the three forms; each is set only once its form has been built, which is
	/// why OnEndEdit null-checks them.
	/// </summary>
	UIButton regist;
	UIButton login;
	UIButton enter;

	/// <summary>
	/// Message panel currently shown; CreateExplain destroys it before making a new one, so one
	/// message shows at a time.
	/// </summary>
	GameObject explain;

	/// <summary>
	/// Seconds left on the code countdown, 60 while none runs and before its first tick.
	/// OnclickGetCheck tells a running countdown by its timer on the dialog.
	/// </summary>
	int num=60;

	/// <summary>
	/// Read only in Start, so it has to be set before Start runs.
	/// </summary>
	public int state=0;//0:注册，1：登录

	// Use this for initialization
	void Start () {
		// A translucent black Image of 4000 by 4000 covers the screen behind the dialog.
		this.gameObject.AddComponent<Image> ().color = new Color (0, 0, 0, 0.2823529f);
		this.transform.GetComponent<RectTransform> ().sizeDelta=new Vector2(4000,4000);
		this.CreateImage (this.gameObject, 1106);
		this.top = this.CreateImage (this.gameObject, 1109);
		parent=this.CreateChild (this.gameObject,Vector3.zero ,"Parent", 0);
		// Loaded before any Init runs, since CreateInput instantiates this prefab for every field.
		prefab = Resources.Load<GameObject> ("Prefab/Input");
		switch(state){
		case 0:
			InitRegist ();
			break;
		case 1:
			InitLogin ();
			// The login start also shows a message 313.8 units below centre, lower than the
			// default of -220.
			CreateExplain ("该账号在其他设备登录，请重新登录。如非本人操作，请修改密码", -313.8f);
			break;
		}
	}
	void InitRegist(){
		// Clears the previous form out of parent before rebuilding, so switching forms does not
		// stack widgets.
		this.DestroyChild (this.parent);
		this.top._ImageID = 1109;
		this.CreateButton (this.parent, 1201, OnclickClose);
		this.regist = this.CreateButton (this.parent, 1203, OnclickRegist);
		this.CreateButton (this.parent, 1204, OnclickToLogin);
		this.phone = this.CreateInput (1110, new Vector3 (0, 107, 0)).GetComponent<UIInput> ();
		this.phone.contentType = UIInput.ContentType.IntegerNumber;
		this.password = this.CreateInput (1111, new Vector3 (0,-78,0)).GetComponent<UIInput>();
		this.password.contentType = UIInput.ContentType.Password;
		this.check = this.CreateInput (1112, new Vector3 (0, 15, 0)).GetComponent<UIInput> ();
		this.phone.transform.Find ("Placeholder").GetComponent<Text> ().text = "请输入手机号";
		this.password.transform.Find ("Placeholder").GetComponent<Text> ().text = "请输入密码";
		this.check.transform.Find ("Placeholder").GetComponent<Text> ().text = "请输入验证码";
		this.check.contentType = UIInput.ContentType.IntegerNumber;
		// Each field feeds OnEndEdit on end of edit, on every value change and on submit, so the
		// register button's image follows each keystroke.
		this.phone.onEndEdit.AddListener (OnEndEdit);
		this.password.onEndEdit.AddListener (OnEndEdit);
		this.check.onEndEdit.AddListener (OnEndEdit);
		this.phone.onValueChange.AddListener (OnEndEdit);
		this.password.onValueChange.AddListener (OnEndEdit);
		this.check.onValueChange.AddListener (OnEndEdit);
		this.phone.m_onSubmit+=OnEndEdit;
		this.password.m_onSubmit+=OnEndEdit;
		this.check.m_onSubmit+=OnEndEdit;
		GameObject yzm = this.CreateButton (this.parent, 1202, OnclickGetCheck).gameObject;
		this.time=this.CreateText (yzm, "获取验证码",
		                           20, Vector3.zero, new Vector2 (120, 36), Color.white);
		this.time.color = new Color (176 / 255f, 71 / 255f, 4 / 255f, 255 / 255f);
		// Calls SetGB 0.05 seconds later, after the fields have been built.
		Invoke ("SetGB", 0.05f);
	}
	void InitLogin(){
		this.DestroyChild (this.parent);
		// With check null, CanLogin can succeed and CanRegist always fails in this form.
		this.check = null;
		this.top._ImageID = 1117;
		this.phone = this.CreateInput (1110, new Vector3 (0, 107, 0)).GetComponent<UIInput> ();
		this.phone.contentType = UIInput.ContentType.IntegerNumber;
		this.password = this.CreateInput (1111, new Vector3 (0, 15, 0)).GetComponent<UIInput>();
		this.password.contentType = UIInput.ContentType.Password;
		this.phone.transform.Find ("Placeholder").GetComponent<Text> ().text = "请输入已验证手机号";
		this.password.transform.Find ("Placeholder").GetComponent<Text> ().text = "请输入密码";
		this.phone.onEndEdit.AddListener (OnEndEdit);
		this.password.onEndEdit.AddListener (OnEndEdit);
		this.phone.onValueChange.AddListener (OnEndEdit);
		this.password.onValueChange.AddListener (OnEndEdit);
		this.phone.m_onSubmit+=OnEndEdit;
		this.password.m_onSubmit+=OnEndEdit;
		this.login = this.CreateButton (this.parent, 1301, OnclcikLogin);
		this.CreateButton (this.parent, 1201, OnclickClose);
		this.CreateButton (this.parent, 1303, OnclickToGetPassword);
		this.CreateButton (this.parent, 1302, OnclickToRegist);
		Invoke ("SetGB", 0.05f);
	}
	void InitFindPassword(){
		this.DestroyChild (this.parent);
		this.top._ImageID = 1122;
		this.CreateButton (this.parent, 1201, OnclickClose);
		this.enter =this.CreateButton (parent,1401,OnclickEnter);
		this.phone = this.CreateInput (1110, new Vector3 (0, 107, 0)).GetComponent<UIInput> ();
		this.phone.contentType = UIInput.ContentType.IntegerNumber;
		this.password = this.CreateInput (1111, new Vector3 (0,-78,0)).GetComponent<UIInput>();
		this.password.contentType = UIInput.ContentType.Password;
		this.check = this.CreateInput (1112, new Vector3 (0, 15, 0)).GetComponent<UIInput> ();
		this.phone.transform.Find ("Placeholder").GetComponent<Text> ().text = "手机号(仅支持中国大陆号)";
		this.password.transform.Find ("Placeholder").GetComponent<Text> ().text = "请输入6-16位新密码";
		this.check.transform.Find ("Placeholder").GetComponent<Text> ().text = "请输入验证码";
		this.check.contentType = UIInput.ContentType.IntegerNumber;
		this.phone.onEndEdit.AddListener (OnEndEdit);
		this.password.onEndEdit.AddListener (OnEndEdit);
		this.check.onEndEdit.AddListener (OnEndEdit);
		this.phone.onValueChange.AddListener (OnEndEdit);
		this.password.onValueChange.AddListener (OnEndEdit);
		this.check.onValueChange.AddListener (OnEndEdit);
		this.phone.m_onSubmit+=OnEndEdit;
		this.password.m_onSubmit+=OnEndEdit;
		this.check.m_onSubmit+=OnEndEdit;
		GameObject yzm = this.CreateButton (this.parent, 1202, OnclickGetCheck).gameObject;
		this.time=this.CreateText (yzm, "获取验证码",
		                           20, Vector3.zero, new Vector2 (120, 36), Color.white);
		this.time.color = new Color (176 / 255f, 71 / 255f, 4 / 255f, 255 / 255f);
		Invoke ("SetGB", 0.05f);
	}
	/// <summary>
	/// Instantiates the input prefab under parent, gives it a UIImage with the given ID and native
	/// size; scale and position are multiplied by yScale, so (0, 107, 0) at yScale 1.5 lands at (0,
	/// 160.5, 0).
	/// </summary>
	GameObject CreateInput(int imageId,Vector3 position){
		GameObject o = GameObject.Instantiate (prefab);
		o.AddComponent<UIImage> ()._ImageID=imageId;
		o.transform.SetParent (this.parent.transform);
		o.transform.localScale = Vector3.one * yScale;
		o.transform.localPosition = position*yScale;
		o.GetComponent<UIImage> ().SetNativeSize ();
		return o;
	}

	/// <summary>
	/// Replaces any current message with a grey panel under parent at height y, sized to the text:
	/// width is (length + 0.5) × 32 × yScale, so 7 characters at yScale 1 give 240 by 46. A
	/// GameTimer set up with 4 on the panel hands it to DestroyExplain.
	/// </summary>
	void CreateExplain(string str,float y=-220){
		Destroy (this.explain);
		Image im = this.CreateChild (this.parent, new Vector3 (0, y, 0), "Explain", 0).AddComponent<Image> ();
		this.explain = im.gameObject;
		im.color = new Color (0.4f, 0.4f, 0.4f, 112f / 255f);
		im.rectTransform.sizeDelta = new Vector2 ((str.Length + 0.5f) * 32 * yScale, 46 * yScale);
		GameTimer.AddGameTime (im.gameObject, 4, false, 0, DestroyExplain);
		CreateText (im.gameObject, str, (int)(32 * yScale),  Vector3.zero,im.rectTransform.sizeDelta ,Color.white);
	}
	void DestroyExplain(GameObject go){
		Destroy (go);
	}

	/// <summary>
	/// Moves each existing field's text pivot to (0.5, 0.3); the null checks cover the login form,
	/// where check is null.
	/// </summary>
	void SetGB(){
		if (phone != null) {
			phone.textComponent.rectTransform.pivot = new Vector2 (0.5f, 0.3f);
		}
		if (password != null) {
			password.textComponent.rectTransform.pivot = new Vector2 (0.5f, 0.3f);
		}
		if (check != null) {
			check.textComponent.rectTransform.pivot = new Vector2 (0.5f, 0.3f);
		}
	}
	/// <summary>
	/// Receives the text of whichever field changed. An empty string resets every built submit
	/// button to its other image; otherwise the first matching branch sets one button: register
	/// when all three fields are filled, login when phone and password are filled and check is
	/// null, and enter under the register test only when the register branch does not apply.
	/// </summary>
	void OnEndEdit(string str){
		if (str.Length == 0) {
			if (regist != null) {
				regist.GetComponent<UIImage> ()._ImageID = 1114;
			}
			if (login != null) {
				login.GetComponent<UIImage> ()._ImageID = 1119;
			}
			if (enter != null) {
				enter.GetComponent<UIImage> ()._ImageID = 1123;
			}
		} else if (this.CanRegist ()&&regist!=null) {
				regist.GetComponent<UIImage> ()._ImageID = 1115;
		} else if (this.CanLogin()&&login!=null) {
				login.GetComponent<UIImage> ()._ImageID = 1120;
		}else if(this.CanRegist ()&&enter!=null){
				enter.GetComponent<UIImage> ()._ImageID = 1124;
		}
	}
	/// <summary>
	/// True only when the check field exists, as in the register and find-password forms, and none
	/// of the three fields is empty.
	/// </summary>
	bool CanRegist(){
		return phone.text.Length > 0 && password.text.Length > 0 && check != null && check.text.Length > 0;
	}
	bool CanLogin(){
		return phone.text.Length > 0 && password.text.Length > 0 && check == null;
	}

	/// <summary>
	/// Counts down once per timer tick; at 0 it removes the timer, restores the label and sets num
	/// back to 60 so a new code can be requested. The timer sits on the dialog, so switching forms
	/// does not stop it; the login form has no label.
	/// </summary>
	void CheckLost(GameObject go){
		num--;
		if (this.time != null)
			this.time.text = num.ToString () + "s";
		// Trace: num starts at 60, the first tick shows 59s, and the 60th tick reaches 0, removes
		// the timer and restores the label.
		if (num == 0) {
			Destroy (go.GetComponent<GameTimer>());
			if (this.time != null)
				this.time.text="获取验证码";
			num = 60;
		}
	}

	/// <summary>
	/// Requires an 11-character phone before anything else; a fresh request starts a one-second
	/// GameTimer on the dialog that drives CheckLost and shows 60s at once.
	/// </summary>
	void OnclickGetCheck(GameObject go){
		if (this.phone.text.Length != 11) {
			CreateExplain ("请输入手机号码");
			return;
		}
		// Ignores taps while a countdown is running, from its first second on.
		if (GetComponent<GameTimer> () != null) {
			return;
		}
		Manage._sole.mSound.PlaySound ("tick.wav");
		GameTimer.AddGameTime (this.gameObject,1,false,60,CheckLost);
		this.time.text = "60s";
		// Posts the bare phone text with no success callback, so only failures are seen, through
		// LogError.
		Manage._sole.mHttp.Post ("https://www.coloring.example/sendsms.php", this.phone.text, null,LogError);
	}
	void LogError(WWW w){
		RuntimeDebug.Log (w.error);
	}

	void OnclickClose(GameObject go){
		Manage._sole.mSound.PlaySound ("tick.wav");
		Destroy (this.gameObject);
	}
	/// <summary>
	/// Checks run in order: phone length 11, code length 4, password 6 to 16 characters, and the
	/// first failure shows its message; a 5-character password stops at the third check. The post
	/// goes out only if OnEndEdit has set the button to 1115, meaning all three fields were
	/// non-empty at the last edit.
	/// </summary>
	void OnclickRegist(GameObject go){
		if (phone.text.Length != 11) {
			CreateExplain ("手机号格式错误");
			return;
		}
		if (this.check.text.Length != 4) {
			CreateExplain ("手机号和验证码不匹配");
			return;
		}
		if (this.password.text.Length < 6 || this.password.text.Length > 16) {
			CreateExplain ("请输入6-16位字符的密码");
			return;
		}
		if (this.regist.GetComponent<UIImage> ()._ImageID == 1115) {
			LitJson.JsonData sendData = new LitJson.JsonData ();
			sendData ["mobile"] = this.phone.text;
			sendData ["check"] = this.check.text;
			sendData ["password"] = this.password.text;
			Manage._sole.mSound.PlaySound ("tick.wav");
			Manage._sole.mHttp.Post ("https://www.coloring.example/appregister.php", LitJson.JsonMapper.ToJson (sendData), RegistBack, RegistError);
		}
	}
	/// <summary>
	/// Reads the integer state from the JSON reply: 1 signs the user in, 2 to 4 show messages, and
	/// other values are logged.
	/// </summary>
	void RegistBack(WWW w){
		LitJson.JsonData o = LitJson.JsonMapper.ToObject (w.text);
		int state = (int)o ["state"];
		switch (state) {
		case 1:
			// Destroy takes effect at the end of the frame, so phone.text is still readable below.
			Destroy (this.gameObject);
			DataLocal._sole.mData.phone = this.phone.text;
			DataLocal._sole.mData.token = (string)o ["token"];
			DataLocal._sole.Save ();
			Manage._sole.mScene._nextScene = "DownLoad";
			break;
		case 2:
			CreateExplain ("该手机号已经被注册过");
			break;
		case 3:
			CreateExplain ("手机号和验证码不匹配");
			break;
		case 4:
			CreateExplain ("验证码已经过期");
			break;
		default:
			Debug.Log (w.text);
			break;
		}
	}
	void RegistError(WWW w){
		Debug.Log (w.error);
	}

	/// <summary>
	/// Same order of checks as registration without the code check; sends only when OnEndEdit left
	/// the login button at 1120.
	/// </summary>
	void OnclcikLogin(GameObject go){
		if (phone.text.Length != 11) {
			CreateExplain ("手机号格式错误");
			return;
		}
		if (this.password.text.Length < 6 || this.password.text.Length > 16) {
			CreateExplain ("请输入6-16位字符的密码");
			return;
		}
		if (this.login.GetComponent<UIImage> ()._ImageID == 1120) {
			LitJson.JsonData sendData = new LitJson.JsonData ();
			sendData ["mobile"] = this.phone.text;
			sendData ["password"] = this.password.text;
			Manage._sole.mSound.PlaySound ("tick.wav");
			Manage._sole.mHttp.Post ("https://www.coloring.example/applogin.php", LitJson.JsonMapper.ToJson (sendData), LoginBack, LoginError);
		}
	}
	/// <summary>
	/// The success path matches RegistBack; states 2 and 3 show messages and other values are
	/// logged.
	/// </summary>
	void LoginBack(WWW w){
		LitJson.JsonData o = LitJson.JsonMapper.ToObject (w.text);
		int state = (int)o ["state"];
		switch (state) {
		case 1:
			Destroy (this.gameObject);
			DataLocal._sole.mData.phone = this.phone.text;
			DataLocal._sole.mData.token = (string)o ["token"];
			DataLocal._sole.Save ();
			Manage._sole.mScene._nextScene = "DownLoad";
			break;
		case 2:
			CreateExplain ("账号和密码不匹配");
			break;
		case 3:
			CreateExplain ("此账号已在其它的设备登录");
			break;
		default:
			Debug.Log (w.text);
			break;
		}
	}
	void LoginError(WWW w){
		Debug.Log (w.error);
	}

	/// <summary>
	/// Form switches play the tap sound, then rebuild parent with the chosen form.
	/// </summary>
	void OnclickToLogin(GameObject go){
		Manage._sole.mSound.PlaySound ("tick.wav");
		InitLogin ();
	}
	void OnclickToGetPassword(GameObject go){
		Manage._sole.mSound.PlaySound ("tick.wav");
		InitFindPassword ();
	}
	void OnclickToRegist(GameObject go){
		Manage._sole.mSound.PlaySound ("tick.wav");
		InitRegist ();
	}
	/// <summary>
	/// Same checks as OnclickRegist; posts only when OnEndEdit has set the enter button to 1124.
	/// </summary>
	void OnclickEnter(GameObject       go){
		if (phone.text.Length != 11) {
			CreateExplain ("手机号格式错误");
			return;
		}
		if (this.check.text.Length != 4) {
			CreateExplain ("手机号和验证码不匹配");
			return;
		}
		if (this.password.text.Length < 6 || this.password.text.Length > 16) {
			CreateExplain ("请输入6-16位字符的密码");
			return;
		}
		if (this.enter.GetComponent<UIImage> ()._ImageID == 1124) {
			LitJson.JsonData sendData = new LitJson.JsonData ();
			sendData ["mobile"] = this.phone.text;
			sendData ["check"] = this.check.text;
			sendData ["password"] = this.password.text;
			Manage._sole.mSound.PlaySound ("tick.wav");
			Manage._sole.mHttp.Post ("https://www.coloring.example/findpwd.php", LitJson.JsonMapper.ToJson (sendData), FindPasswordBack, FindPasswordError);
		}
	}
	/// <summary>
	/// On state 1 the user is signed in the same way as after login, storing the returned token; 2
	/// and 3 show messages.
	/// </summary>
	void FindPasswordBack(WWW w){
		LitJson.JsonData o = LitJson.JsonMapper.ToObject (w.text);
		int state = (int)o ["state"];
		switch (state) {
		case 1:
			Destroy (this.gameObject);
			DataLocal._sole.mData.phone = this.phone.text;
			DataLocal._sole.mData.token = (string)o ["token"];
			DataLocal._sole.Save ();
			Manage._sole.mScene._nextScene = "DownLoad";
			break;
		case 2:
			CreateExplain ("手机号和验证码不匹配");
			break;
		case 3:
			CreateExplain ("验证码已过期");
			break;
		default:
			Debug.Log (w.text);
			break;
		}
	}
	void FindPasswordError(WWW w){
		Debug.Log (w.error);
	}
}
