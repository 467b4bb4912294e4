/*
 * Shows an activation dialog over a grey full-screen cover; Enter stops the Vuforia camera and
 * opens the code scanner, and each scanned code is posted with the device's unique identifier. The
 * reply text picks the dialog image, and a success reply marks local data active and saves it.
 * Scanner events subscribed in BeginActive are unsubscribed, with the camera restarted, on both
 * Close and the scanner's closed event.
 */
using UnityEngine;
using UnityEngine.UI;
using Vuforia;

public class View_Active : MonoBase
{
	private GameObject parent;
	private UIImage text;
	private UIButton mEnter;
	// Use this for initialization
	void Start ()
	{
		parent = CreateChild (gameObject, Vector3.zero, "parent");
		Image cover = parent.AddComponent<Image> ();
		cover.color = new Color (0.4f, 0.4f, 0.4f, 0.4f);
		// At 4000 by 4000 the cover spans common screens and, as a raycast target, catches clicks
		// meant for the UI behind it.
		cover.rectTransform.sizeDelta = new Vector2 (4000, 4000);
		CreateImage (parent, 3018);
		CreateImage (parent, 3019);
		text = CreateImage (parent, 3020);
		CreateButton (parent, 3101, OnclickClose);
		mEnter = CreateButton(parent,3102,OnclickEnter);
	}
	void OnclickClose (GameObject go)
	{
		EasyCodeScanner.OnScannerMessage -= OnScannerMessage;
		EasyCodeScanner.OnScannerEvent -= OnClosed;
		CameraDevice.Instance.Start ();
		Destroy (gameObject);
	}
	void OnclickEnter(GameObject go)
	{
		CameraDevice.Instance.Stop ();
		parent.SetActive (false);
		BeginActive ();
	}
	void BeginActive(){
		EasyCodeScanner.Initialize();
		EasyCodeScanner.OnScannerMessage += OnScannerMessage;
		EasyCodeScanner.OnScannerEvent += OnClosed;
		EasyCodeScanner.launchScanner (true, "正在扫描……", -1, true);
	}
	void OnClosed (string str)
	{
		if (str == "EVENT_CLOSED")
		{
			Destroy(gameObject);
			EasyCodeScanner.OnScannerMessage -= OnScannerMessage;
			EasyCodeScanner.OnScannerEvent -= OnClosed;
			CameraDevice.Instance.Start();
		}
	}
	void OnScannerMessage(string str){
		WWWForm form = new WWWForm ();
		form.AddField("verification_code",str);
		form.AddField("device_id",SystemInfo.deviceUniqueIdentifier);
		Manage._sole.mHttp.Post ("http://activation.example/posttest.php", form, ActiveBack,ActiveError);
	}
	void ActiveBack(WWW w){
		parent.SetActive (true);
		// Two reply texts count as success; any other text shows the failure image and keeps Enter
		// available for another try.
		switch (w.text) {
		case "device had verified":
		case "verify device succeed":
			text._ImageID = 3021;
			Destroy (mEnter.gameObject);
			DataLocal._sole.mData.isActive = true;
			DataLocal._sole.Save ();
			break;
		default:text._ImageID = 3022;break;
		}
	}
	void ActiveError(WWW w){
		parent.SetActive (true);
		CreateExplain (gameObject, "激活需要联网,请检查网络设置", new Vector3 (0, -220, 0), 3);
	}
}
