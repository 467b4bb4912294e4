/*
 * Shows a share dialog that previews mPhoto as a 400 by 240 sprite (times yScale) and hands
 * photo.png under Application.persistentDataPath to an added Share component for Weibo or WeChat.
 * Closing destroys the dialog and then calls mEnd if one is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class View_Share : MonoBase {
	/// <summary>
	/// Optional callback, run after the dialog is closed.
	/// </summary>
	public System.Action mEnd;
	Share share;
	// Use this for initialization
	void Start () {
		share = this.gameObject.AddComponent<Share> ();
		this.CreateImage (this.gameObject, 3012);
		this.CreateImage (this.gameObject, 3013);
		this.CreateImage (this.gameObject, 3016);
		this.CreateButton (this.gameObject, 3008, OnclickToWeiBo);
		this.CreateButton (this.gameObject, 3009, OnclickToWeiXin);
		this.CreateButton (this.gameObject, 3010, OnclickCloseShare);
		GameObject ao = this.CreateChild (this.gameObject, new Vector3 (-7, 26, 0), "Img", 0);
		Image im = ao.AddComponent<Image> ();
		im.rectTransform.sizeDelta = new Vector2 (400*yScale, 240*yScale);
		im.sprite=Sprite.Create(mPhoto,new Rect(0,0,mPhoto.width,mPhoto.height),new Vector2(0.5f,0.5f));
	}
	void OnclickToWeiBo(GameObject go){
		this.share.shareWeibo (Application.persistentDataPath + "/photo.png");
	}
	void OnclickToWeiXin(GameObject go){
		this.share.shareWechat (Application.persistentDataPath + "/photo.png");
	}
	void OnclickCloseShare(GameObject go){
		Manage._sole.mSound.PlaySound ("tick.wav");
		Destroy (this.gameObject);
		if (this.mEnd != null) {
			this.mEnd ();
		}
	}
}
