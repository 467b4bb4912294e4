/*
 * Builds the AR screen's UI under one "Parent" object, attaches trigger components to the image
 * targets once their data set has loaded, and reacts to model selection. OnClickModel records the
 * selected name, shows the name label and a detail button, and that button opens the selection's
 * web page in a web view. The isVisible flag links OpenWebView with OnclickBack, so Back first
 * closes an open web view and only otherwise requests the "DownLoad" scene. The camera flow hides
 * parent and the base model, saves a screen capture, then hands off to View_Share, whose end
 * callback shows parent again.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Vuforia;

public class View_AR :MonoBase
{
	private Text mText;
	private GameObject textParent;
	private GameObject baike;
    private GameObject duoka;
    private string selectName;
	private GameObject parent;
	private GameObject mButtonParent;
	private bool isVisible;
	private WebViewObject web;
    void Start()
    {
		Manage._sole.mSound.PlayMusic ();
		Ar_mono.mInMain = true;
		GetComponent<CanvasScaler> ().referenceResolution = new Vector2 (Screen.width, Screen.height);
		web = gameObject.AddComponent<WebViewObject> ();
      
        InitUI();
        InitAR();
		// Registers a timer owned by this object whose callback is the scene manager's
		// ToEyeProtect.
		GameTimer.AddGameTime (gameObject, 1200, false, 1, Manage._sole.mScene.ToEyeProtect);
    }
	protected void InitUI()
	{
		parent = CreateChild(gameObject,Vector3.zero,"Parent");

        GameObject imageParent = CreateChild(parent, Vector3.zero, "ImageParent");
        mButtonParent = CreateChild(parent, Vector3.zero, "ButtonParent");
		textParent = CreateImage (mButtonParent, 3004).gameObject;
        CreateImage(imageParent,1005);
		CreateImage(imageParent,3001);
		CreateImage(imageParent,1030);
        CreateImage(mButtonParent, 3005);
		textParent.AddComponent<UITrigger> ().mClick = OnclickName;
		mText = CreateText (textParent, string.Empty, 56, Vector3.zero, new Vector2 (300, 100),Color.white);
		CreateButton(imageParent,3001,OnclickBack);
        CreateButton(mButtonParent,3002,OnclickChange);
        // duoka is kept so OnclickDuoKa and OnClickModel can swap its image ID, which also serves
        // as this button's selected/cleared state.
        duoka = CreateButton(mButtonParent, 3004,OnclickDuoKa).gameObject;
		CreateButton(mButtonParent,3005,OnclickCamera);
		CreateButton(mButtonParent,3006,OnclickSound);
		textParent.GetComponent<UIImage> ().color = new Color (1, 1, 1, 0);
	}
    protected void InitAR()
    {
        MouseTouch.mSelect = Camera.main;
        // Needs an object named "ImageRoot" in the scene; GameObject.Find returns null otherwise.
        GameObject.Find("ImageRoot").AddComponent<ArLoadDataSet>().mReadEnd = OnReadEnd;
    }
    void OnReadEnd(List<GameObject> gos)
    {
        foreach (var item in gos)
        {
            ARTrigger t = item.AddComponent<ARTrigger>();
            t.mFound += OnFound;
            t.mLost += OnLost;
			item.AddComponent<Ar_mono> ();
        }
    }
	public void ShowActive()
	{
		CreateChild (parent, Vector3.zero, "Active").AddComponent<View_Active>();
	}
    void OnclickBack(GameObject go)
	{
		Manage._sole.mSound.PlaySound ();
		// isVisible is true only between OpenWebView and this branch, which clears the page and
		// shows the buttons OpenWebView hid.
		if (isVisible) {
			web.LoadURL (string.Empty);
			web.SetVisibility (false);
			isVisible = false;
			mButtonParent.SetActive (true);
		} else {
			Manage._sole.mScene._nextScene = "DownLoad";
		}
        
    }
    //进入动画页面
    void OnclickAnimation(GameObject go)
    {
		Manage._sole.mSound.PlaySound ();
		Manage._sole.mScene._nextScene = "Animation";
    }
    void OnclickBaiKe(GameObject go)
    {
		Manage._sole.mSound.PlaySound ();
		// The detail button exists only after OnClickModel, so selectName is set whenever this
		// runs.
		string url = DataManage._sole.GetImageUrlForArId (selectName);
		StartCoroutine (OpenWebView (url));
    }
	IEnumerator OpenWebView(string url)
	{
		mButtonParent.SetActive (false);
		web.Init();
		web.LoadURL(url);
		// The int cast truncates the top margin, e.g. yScale 1.5 gives 115.5 and a 115-pixel strip
		// left uncovered.
		web.SetMargins(0 ,(int)(77 * yScale), 0, 0);
		web.SetVisibility(true);
		isVisible = true;
		// The single yield only makes this a coroutine; everything above runs at once when
		// StartCoroutine is called.
		yield return 0;
	}
    void OnclickDuoKa(GameObject go)
    {
		// 3025 is the ID this method sets below, so repeat clicks do nothing until OnClickModel
		// sets 3002 again.
		if (duoka.GetComponent<UIImage> ()._ImageID == 3025)
			return;
		Manage._sole.mSound.PlaySound ();
		Destroy (baike);
        mText.text = string.Empty;
		textParent.GetComponent<UIImage> ().color = new Color (1, 1, 1, 0);
        baike = null;
        duoka.GetComponent<UIImage>()._ImageID = 3025;
		Ar_mono.mInMain = true;
		Ar_mono.active.BackToCard ();
		MouseTouch.mSelect = Camera.main;
    }
    void OnclickCamera(GameObject go)
    {
		Manage._sole.mSound.PlaySound ();
		GameObject photoParent = CreateChild (gameObject, Vector3.zero, "Parent2");
        CreateImage(photoParent, 1005);
        CreateImage(photoParent, 3001);
		CreateImage(photoParent, 1030);
		CreateImage(photoParent, 3010);
		CreateButton(photoParent, 3001, OnclickCancelCamera);
		CreateButton(photoParent, 3007, OnclickCreateTexture);
		if (Ar_mono.baseModel != null)
			Ar_mono.baseModel.SetActive (false);
        // With parent hidden, OnClickModel records the name but skips its UI updates until
        // ShareEnd or OnclickCancelCamera shows parent again.
        parent.SetActive(false);
    }
    void OnclickCancelCamera(GameObject go)
    {
		if (Ar_mono.baseModel != null)
			Ar_mono.baseModel.SetActive (true);
		// go is a button created directly under "Parent2", so this removes the whole camera
		// overlay.
		Destroy (go.transform.parent.gameObject);
        parent.SetActive(true);
    }
    void OnclickCreateTexture(GameObject go)
    {
		Manage._sole.mSound.PlaySound ();
		GetScreenTexture (Application.persistentDataPath + "/photo.png", OnCreated);
		Destroy (go.transform.parent.gameObject);

    }
    void OnCreated()
    {
		// parent stays hidden while sharing; ShareEnd is the only path here that shows it again.
		View_Share s = CreateChild (gameObject, Vector3.zero, "Parent3").AddComponent<View_Share> ();
		s.mEnd = ShareEnd;
		if (Ar_mono.baseModel != null)
			Ar_mono.baseModel.SetActive (true);
    }
	void ShareEnd(){
		mPhoto = null;
		Manage._sole.mScene.MemoryUnLoad();
		parent.SetActive(true);
	}
	void OnclickSound(GameObject go){
		Manage._sole.mSound.PlaySound ();
		PrefabSetting.closeSound = !PrefabSetting.closeSound;
		// The icon follows the flag that was just toggled, so each click swaps it.
		go.GetComponent<UIImage> ()._ImageID = PrefabSetting.closeSound ? 3026 : 3006;
	}
    void OnclickChange(GameObject go)
    {
		Manage._sole.mSound.PlaySound ();
        PrefabSetting.IsChina = !PrefabSetting.IsChina;
        // This local parent shadows the field; it is the clicked button's parent, mButtonParent.
        GameObject parent = go.transform.parent.gameObject;
        if (PrefabSetting.IsChina)
        {
           // The clicked button is replaced by a new one whose image reflects the new language and
           // whose handler is this same method; the old one is destroyed at the end.
           CreateButton(parent,3002,OnclickChange);
        }
        else
        {
			CreateButton(parent,3003,OnclickChange);
        }
        // Only refreshes the label when a model has been selected.
        if(selectName!=null)
        {
            DataAr data = DataManage._sole.GetDataAr(selectName);
            mText.text = PrefabSetting.IsChina ?  data.cName:data.eName;
        }
        Destroy(go);
    }
    void OnFound(string name)
    {
    }
    void OnLost(string name)
    {
    }
    /// <summary>
    /// 点击目标
    /// </summary>
    public void OnClickModel(string n)
    {
        selectName = n;
        // The selection is kept even while the UI is hidden, so later actions use it.
        if (!parent.activeSelf)
            return;
        // Destroying the previous detail button keeps at most one of them.
        if (baike != null)
			Destroy(baike);
        baike = CreateButton(mButtonParent,1005,OnclickBaiKe).gameObject;
        baike.transform.localPosition = new Vector3(-446 * xScale,58 * yScale,0);
        duoka.GetComponent<UIImage>()._ImageID = 3002;
		baike.name = selectName;
		textParent.GetComponent<UIImage> ().color = Color.white;
        DataAr data = DataManage._sole.GetDataAr(selectName);
        if (PrefabSetting.IsChina)
        {
            mText.text = data.cName;
        }
        else
        {
            mText.text = data.eName;
        }
		// Marks the text for a rebuild so the new name is drawn.
		mText.SetAllDirty ();
    }
	private void OnclickName(GameObject go){
		// Plays the name of the first PrefabSetting found under "ModelRoot".
		GameObject.Find ("ModelRoot").GetComponentInChildren<PrefabSetting> ().PlayName ();
	}
}
