/*
 * Help overlay whose nine numbered buttons switch rendImage between image IDs 1202 to 1210. Each
 * button and its label are named with that ID, which OnclickSelect parses back. select tracks the
 * highlighted button, starting at the first one.
 */
using UnityEngine;
using UnityEngine.UI;

public class View_Help:MonoBase
{
	GameObject select = null;

	UIImage rendImage = null;
	void Start()
	{
		CreateImage (gameObject, 1201);
		CreateImage (gameObject, 1005);
		CreateImage (gameObject, 1032);
		rendImage = CreateImage (gameObject, 1202);

		for (int i = 1202; i  <  1211; i++) 
		{
			UIButton button = CreateButton (gameObject, 1501, OnclickSelect);
			// Buttons sit 100 units apart; for i = 1205 the x offset is (-384 + 300) * xScale.
			button.transform.localPosition = new Vector3 (-384*xScale, -252 * yScale, 0) + new Vector3 (100 * (i - 1202)*xScale, 0, 0);
			button.name = i.ToString ();

			CreateText (button.gameObject, (i - 1201).ToString (), 32, Vector3.zero, new Vector2 (40, 40),Color.white).name=i.ToString();

			if (select == null) {
				select = button.gameObject;

				button._ImageId = 1212;
			}
		}
		CreateButton (gameObject, 3001, OnclickBack);
	}

	void OnclickBack(GameObject go)
	{
		Manage._sole.mSound.PlaySound ("tick.wav");
		Destroy (gameObject);
	}
	void OnclickSelect(GameObject go)
	{
		// A click on the label arrives as the text object, so its parent button is used instead.
		if (go.GetComponent<UIImage> () == null) {
			go = go.transform.parent.gameObject;
		}

		int index=int.Parse(go.name);
		if (select == go) {
			return;
		}
		Manage._sole.mSound.PlaySound ("tick.wav");

		select.GetComponent<UIImage> ()._ImageID = 1211;
		select = go;
		select.GetComponent<UIImage> ()._ImageID = 1212;

		rendImage._ImageID = index;
	}
}
