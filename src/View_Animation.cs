/*
 * Builds a vertically scrolling grid of 27 buttons, image IDs 6101 to 6127, each labelled with its
 * image data's explain text. Clicking one opens that data's url in a web view and hides the grid.
 * isVisible ties OpenWebView to OnlickBack, so Back closes an open web view first and only
 * otherwise requests the "Main" scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class View_Animation : MonoBase
{
	private WebViewObject web;
	private bool isVisible;
	private GridLayoutGroup grid;
	private InputTrigger mTrigger;
	// Use this for initialization
	void Start ()
	{
		web = gameObject.AddComponent<WebViewObject> ();
		GetComponent<CanvasScaler> ().referenceResolution = new Vector2 (Screen.width, Screen.height);
		GameObject parent = CreateChild (gameObject, Vector3.zero, "Parent");
		CreateImage (parent, 6001);
		CreateImage (parent, 1005);
		CreateImage (parent, 6002);
		CreateButton (parent, 3001, OnlickBack);
		ScrollRect scroll = CreateChild (parent, new Vector3(165,-42,0), "ScrollRect", 2).AddComponent<Image> ().gameObject.AddComponent<ScrollRect> ();
		scroll.horizontal = false;
		scroll.vertical = true;
		// With showMaskGraphic false, the mask clips the grid to the scroll area without drawing
		// its own image.
		scroll.gameObject.AddComponent<Mask> ().showMaskGraphic = false;
		scroll.GetComponent<RectTransform> ().sizeDelta = new Vector2 (660 * xScale,670 * yScale);
		grid = CreateChild (scroll.gameObject, Vector3.zero, "Grid").AddComponent<GridLayoutGroup> ();
		scroll.content = grid.GetComponent<RectTransform> ();
		grid.cellSize = new Vector2(213 * yScale,162 * yScale);
		grid.spacing = new Vector2 (8, 8);
		grid.childAlignment = TextAnchor.MiddleCenter;
		// Three fixed columns give 27 buttons nine rows.
		grid.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
		grid.constraintCount = 3;
		// The content height is fixed: at yScale 1, nine 162-high rows plus eight 8-unit gaps need
		// 1522 of the 1530 units.
		grid.GetComponent<RectTransform> ().sizeDelta = new Vector2 (655 * xScale ,1530 * yScale);
		grid.transform.localPosition = new Vector3 (0, -430, 0);
		for (int i = 6101; i < 6128; i++) {
			UIButton btn = CreateButton (grid.gameObject, 6001);
			// The name stores the image ID so OnclickMovie can parse it back.
			btn.name = i.ToString ();
			btn.onClick.AddListener (OnclickMovie);
			CreateImage (btn.gameObject, i);
			CreateText (btn.gameObject, DataManage._sole.GetDataImage(i).explain,24,Vector3.zero,new Vector2(160,30),new Color(140 / 255f,58 / 255f,7 / 255f)).transform.localPosition = new Vector3 (0, -55 * yScale, 0);
			// Removing the UITrigger leaves the onClick listener above to handle clicks.
			Destroy (btn.GetComponent<UITrigger> ());
		}
	}
	void OnlickBack(GameObject go)
	{
		Manage._sole.mSound.PlaySound ();
		if (isVisible) {
			web.SetVisibility (false);
			web.LoadURL (string.Empty);
			grid.gameObject.SetActive (true);
			isVisible = false;
		} else
			Manage._sole.mScene._nextScene = "Main";
	}
	void OnclickMovie(){
		Manage._sole.mSound.PlaySound ();
		// Uses the button the event system has just selected; int.Parse throws if its name is not
		// a number.
		int id = int.Parse(EventSystem.current.currentSelectedGameObject.name);
		DataImage data = DataManage._sole.GetDataImage (id);
		StartCoroutine (OpenWebView(data.url));
	}
	IEnumerator OpenWebView(string url)
	{
		grid.gameObject.SetActive (false);
		web.Init();
		web.LoadURL(url);
		web.SetMargins(0, (int)(77 * yScale), 0, 0);
		web.SetVisibility(true);
		isVisible = true;
		yield return 0;
	}
}
