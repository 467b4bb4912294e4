/*
 * Shows an image with music and a button that plays a tick and records AR as the next scene. If
 * protectOpent is false the button appears at once; otherwise it is added only when the GameTimer
 * on m_parent calls TimeEnd.
 */
using UnityEngine;
using UnityEngine.UI;
using Vuforia;

public class View_EyeProtect:MonoBase
{
	GameObject m_parent;
	void Start()
	{
		GetComponent<CanvasScaler>().referenceResolution = new Vector2(UnityEngine.Screen.width, UnityEngine.Screen.height);

		m_parent = CreateChild(gameObject, Vector3.zero);

		Manage._sole.mSound.PlayMusic("EyeProtect.mp3");

		CreateImage(m_parent, 2101);

		if(!DataLocal._sole.mData.protectOpent)
		{
		CreateButton(m_parent, 4102, OnclickOver);
		}
		else
		{
		GameTimer.AddGameTime (m_parent, 60, false, 0, TimeEnd);
		}
	}

	void TimeEnd(GameObject go)
	{
		CreateButton(m_parent, 4102, OnclickOver);
	}

	void OnclickOver(GameObject go)
	{
		Manage._sole.mSound.PlaySound ("tick.wav");
		Manage._sole.mScene._nextScene = "AR";
	}
}
