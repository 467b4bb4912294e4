/*
 * Shows a card catalogue with three category tabs; each tab moves the highlight image, changes the
 * background colour and rebuilds the grid through InitCard from the image IDs DataManage returns
 * for a tag string. Clicking a card parses its ID from its name, looks up its url and opens it in
 * a web view while parent2 is hidden. isVisible links OpenWebView and OnclickBack, so Back first
 * closes the web view and otherwise requests the "Main" scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class View_Book : MonoBase
{
	private GameObject parent2;
	/// <summary>
	/// The highlight image under the selected tab; its parent is that tab's button, which the tab
	/// handlers compare to detect a repeat click.
	/// </summary>
	private GameObject mSelect;
	private Image mBg;
	private GridLayoutGroup mGrid;
	private WebViewObject web;
	private bool isVisible;
	void Start ()
	{
		web = gameObject.AddComponent<WebViewObject> ();
		GameObject parent = CreateChild (gameObject, Vector3.zero, "Parent");
		parent2 = CreateChild (parent, Vector3.zero, "parent2");
		mBg = CreateChild (parent2, Vector3.zero, "Color").AddComponent<Image> ();
		mBg.rectTransform.sizeDelta = new Vector2 (1024 * xScale, 768 * yScale);
		mBg.color = new Color (224 / 255f, 218 / 255f, 254 / 255f);
		GetComponent<CanvasScaler> ().referenceResolution = new Vector2 (Screen.width, Screen.height);
		CreateImage (parent, 1005);
		CreateImage (parent, 1032);
		CreateButton (parent, 3001, OnclickBack);
		// Only the first tab's highlight starts enabled, matching the InitCard call at the end of
		// Start.
		mSelect = CreateImage(CreateButton(parent2,7001,OnclickFlight).gameObject,7001).gameObject;
		CreateImage(CreateButton(parent2,7002,OnclickLand).gameObject,7003).enabled = false;
		CreateImage(CreateButton(parent2,7003,OnclickAquatic).gameObject,7005).enabled = false;
		ScrollRect scroll = CreateChild (parent2, new Vector3(0,-80,0), "ScrollRect", 2).AddComponent<ScrollRect> ();
		scroll.horizontal = false;
		scroll.vertical = true;
		scroll.gameObject.AddComponent<Image> ().rectTransform.sizeDelta = new  Vector2(1024 * xScale,600 * yScale);
		scroll.gameObject.AddComponent<Mask> ().showMaskGraphic = false;
		mGrid = CreateChild (scroll.gameObject, Vector3.zero, "Grid").AddComponent<GridLayoutGroup> ();
		mGrid.cellSize = new Vector2 (178 * xScale, 219 * yScale);
		mGrid.spacing = new Vector2 (20 * xScale, 20 * yScale);
		mGrid.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
		mGrid.constraintCount = 5;
		mGrid.childAlignment = TextAnchor.MiddleCenter;
		scroll.content = mGrid.GetComponent<RectTransform> ();
		// The first tab's colour above and this tag must match OnclickFlight, which returns early
		// for that tab while it is selected.
		InitCard ("百科卡[飞禽]");
	}
	void OnclickBack(GameObject go)
	{
		Manage._sole.mSound.PlaySound ();
		if (isVisible) {
			isVisible = false;
			web.LoadURL (string.Empty);
			web.SetVisibility (false);
			parent2.SetActive (true);
		} else
			Manage._sole.mScene._nextScene = "Main";
	}
	void OnclickFlight(GameObject go)
	{
		Manage._sole.mSound.PlaySound ();
		if (mSelect.transform.parent.gameObject == go)
			return;
		mSelect.GetComponent<UIImage> ().enabled = false;
		// Relies on each tab's first child being the highlight image created in Start.
		mSelect = go.transform.GetChild (0).gameObject;
		mSelect.GetComponent<UIImage> ().enabled = true;
		mBg.color = new Color (224 / 255f, 218 / 255f, 254 / 255f);
		InitCard ("百科卡[飞禽]");
	}
	void OnclickLand(GameObject go)
	{
		Manage._sole.mSound.PlaySound ();
		if (mSelect.transform.parent.gameObject == go)
			return;
		mSelect.GetComponent<UIImage> ().enabled = false;
		mSelect = go.transform.GetChild (0).gameObject;
		mSelect.GetComponent<UIImage> ().enabled = true;
		mBg.color = new Color (255 / 255f, 219 / 255f, 202 / 255f);
		InitCard ("百科卡[走兽]");
	}
	void OnclickAquatic(GameObject go)
	{
		Manage._sole.mSound.PlaySound ();
		if (mSelect.transform.parent.gameObject == go)
			return;
		mSelect.GetComponent<UIImage> ().enabled = false;
		mSelect = go.transform.GetChild (0).gameObject;
		mSelect.GetComponent<UIImage> ().enabled = true;
		mBg.color = new Color (99 / 255f, 169 / 255f, 225 / 255f);
		InitCard ("百科卡[水族]");
	}
	void InitCard(string tag)
	{
		// Each rebuild scrolls the grid back to its starting position.
		mGrid.transform.localPosition = new Vector3 (0, -178 * yScale,0);
		DestroyChild (mGrid.gameObject);
		List<int> list = DataManage._sole.GetImageIdForTag (tag);
		// Each row of five takes 239 (219 cell plus 20 spacing) times yScale, with 1 added after
		// scaling: 12 cards give Ceil(2.4) = 3 rows, 717 × yScale + 1.
		mGrid.GetComponent<RectTransform> ().sizeDelta = new Vector2 (1024 * xScale, yScale * 239 * Mathf.Ceil(list.Count / 5f) + 1);
		foreach (var item in list) {
			UIButton btn = CreateButton(mGrid.gameObject,7004);
			btn._ImageId = item;
			Destroy (btn.gameObject.GetComponent<UITrigger> ());
			btn.onClick.AddListener (OnclickCard);
			// The name carries the image ID so OnclickCard can parse it back.
			btn.name = item.ToString ();
		}
	}
	void OnclickCard()
	{
		Manage._sole.mSound.PlaySound ();
		// Relies on the clicked card being the event system's selected object; a non-numeric name
		// makes int.Parse throw.
		int id = int.Parse(EventSystem.current.currentSelectedGameObject.name);
		DataImage data = DataManage._sole.GetDataImage (id);
		StartCoroutine(OpenWebView (data.url));
	}
	IEnumerator OpenWebView(string url)
	{
		parent2.SetActive (false);
		web.Init();
		web.LoadURL(url);
		web.SetMargins(0, (int)(77 * yScale), 0, 0);
		web.SetVisibility(true);
		isVisible = true;
		yield return 0;
	}
}
