/*
 * Loading screen with a random image (2003 to 2005, since Random.Range excludes 2006) and a
 * horizontal fill bar that Update sets from AssetManage._sole.value each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class View_Loading : MonoBase
{
	UIImage slider;

	float max;

	Text text;
	void Start()
	{
		Manage._sole.mScene.MemoryUnLoad ();
		GameObject imageParent = CreateChild (gameObject, Vector3.zero);

		GetComponent<CanvasScaler>().referenceResolution = new Vector2(UnityEngine.Screen.width, UnityEngine.Screen.height);

		int index = Random.Range (2003, 2006);
		CreateImage (imageParent, index);

		UIImage sliderParent = CreateImage (imageParent, 2001);
		slider=CreateImage (sliderParent.gameObject, 2002);
		slider.fillAmount = 0;
		slider.fillMethod = Image.FillMethod.Horizontal;
		slider.type = Image.Type.Filled;

		text = CreateText (slider.gameObject, string.Empty, 24, Vector3.zero, new Vector2(256f,64f), Color.white);
	}

	void Update()
	{
		max = AssetManage._sole.value;
		slider.fillAmount = max;
		// The percentage truncates, so a value of 0.456 shows 45%.
		text.text = "加载场景" + (int)(slider.fillAmount*100) + "%";

		// At 1 the next scene loads if one is set, and destroying the component stops further
		// Updates.
		if (max >= 1) 
		{
			if ( Manage._sole.mScene._nextScene != null)
			{
				Manage._sole.mScene.LoadNextScene ();
			}
			else
			{
				Debug.Log ("没有设置预加载场景");
			}

			Destroy (this);
		}
	}
}
