/*
 * Shows a settings dialog with three switches bound to saved flags in DataLocal._sole.mData
 * (musicOpen, protectOpent, sourOpen) and a quit button. Each switch is a button under its row
 * image, with image 1102 when its flag is set and 1103 when not. A click flips the flag, builds a
 * replacement button in the same row, destroys the clicked one and saves. Quit swaps the dialog
 * for a confirm overlay.
 */
using UnityEngine;
using UnityEngine.UI;

public class View_Setting : MonoBase {
	// Use this for initialization
	void Start () {
		this.gameObject.AddComponent<Image> ().color = new Color (0, 0, 0, 0.2823529f);
		this.transform.GetComponent<RectTransform> ().sizeDelta=new Vector2(4000,4000);
		GameObject o = this.CreateChild (this.gameObject, Vector3.zero, "ImageParent", 0);
		GameObject buttons = this.CreateChild (this.gameObject, Vector3.zero, "ButtonParent", 0);
		this.CreateImage (o, 1106);
		this.CreateImage (o, 1103);
		GameObject musicOpen=this.CreateImage (o, 1105).gameObject;
		GameObject protectOpen=this.CreateImage (o, 1104).gameObject;
		GameObject sourOpen=this.CreateImage (o, 1125).gameObject;
		if (DataLocal._sole.mData.musicOpen) {
			this.CreateButton (musicOpen, 1102, OnclickMusic);
		} else {
			this.CreateButton (musicOpen, 1103, OnclickMusic);
		}
		if (DataLocal._sole.mData.protectOpent) {
			this.CreateButton (protectOpen, 1102, OnclickProtect);
		} else {
			this.CreateButton (protectOpen, 1103, OnclickProtect);
		}
		if (DataLocal._sole.mData.sourOpen) {
			this.CreateButton (sourOpen, 1102, OnclickSour);
		} else {
			this.CreateButton (sourOpen, 1103, OnclickSour);
		}

		this.CreateButton (o, 1104, OnclickQuit);
		this.CreateButton (buttons, 1101, OnclickClose);
	}

	void OnclickMusic(GameObject go){
		Manage._sole.mSound.PlaySound ("tick.wav");
		DataLocal._sole.mData.musicOpen = !DataLocal._sole.mData.musicOpen;
		// Only the music switch applies its flag at once, through CloseOrOpenMusic; the other two
		// only save theirs.
		Manage._sole.mSound.CloseOrOpenMusic (DataLocal._sole.mData.musicOpen);
		if (DataLocal._sole.mData.musicOpen) {
			this.CreateButton (go.transform.parent.gameObject, 1102, OnclickMusic);
		} else {
			this.CreateButton (go.transform.parent.gameObject, 1103, OnclickMusic);
		}
		// go's parent is the row image, so the replacement made above lands in the same row before
		// the clicked button goes.
		Destroy (go);
		DataLocal._sole.Save ();
	}
	void OnclickProtect(GameObject go){
		Manage._sole.mSound.PlaySound ("tick.wav");
		DataLocal._sole.mData.protectOpent = !DataLocal._sole.mData.protectOpent;
		if (DataLocal._sole.mData.protectOpent) {
			this.CreateButton (go.transform.parent.gameObject, 1102, OnclickProtect);
		} else {
			this.CreateButton (go.transform.parent.gameObject, 1103, OnclickProtect);
		}
		Destroy (go);
		DataLocal._sole.Save ();
	}
	void OnclickClose(GameObject go){
		Manage._sole.mSound.PlaySound ("tick.wav");
		Destroy (this.gameObject);
	}
	void OnclickSour(GameObject go){
		Manage._sole.mSound.PlaySound ("tick.wav");
		DataLocal._sole.mData.sourOpen = !DataLocal._sole.mData.sourOpen;
		if (DataLocal._sole.mData.sourOpen) {
			this.CreateButton (go.transform.parent.gameObject, 1102, OnclickSour);
		} else {
			this.CreateButton (go.transform.parent.gameObject, 1103, OnclickSour);
		}
		Destroy (go);
		DataLocal._sole.Save ();
	}
	//当退出游戏的时候把对话框改成退出
	void OnclickQuit(GameObject go){
		Manage._sole.mSound.PlaySound ("tick.wav");
		// The overlay goes under this dialog's parent, so it outlives the Destroy below; building
		// on it after that call still works because Destroy takes effect at the end of the frame.
		GameObject o = this.CreateChild (this.transform.parent.gameObject, Vector3.zero ,"Out",0);
		Image im = o.AddComponent<Image> ();
		im.rectTransform.sizeDelta = new Vector2 (4000, 4000);
		im.color = new Color (0.3f, 0.3f, 0.3f, 0.3f);
		Destroy (this.gameObject);
		this.CreateImage (o, 1213);
		this.CreateButton (o, 1402, OnclickOutEnter);
		this.CreateButton (o, 1403, OnclickOutCancel);
	}
	void OnclickOutEnter(GameObject go){
		Application.Quit ();
	}
	void OnclickOutCancel(GameObject go){
		Manage._sole.mSound.PlaySound ("tick.wav");
		// go's parent is the Out overlay, so cancelling removes the whole prompt, and the settings
		// dialog is already gone.
		Destroy (go.transform.parent.gameObject);
	}
}
