using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Hands a pointer click on its object to mClick. On a UIButton it answers only while the button is
/// enabled, so UIButton's layer groups decide which buttons answer.
/// </summary>
public class UITrigger : MonoBehaviour, IPointerClickHandler
{
	public delegate void Functions(GameObject go);

	public Functions mClick;

	public static UITrigger Get(GameObject go)
	{
		UITrigger trigger = go.GetComponent<UITrigger>();
		return trigger != null ? trigger : go.AddComponent<UITrigger>();
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		UIButton button = GetComponent<UIButton>();
		if (button != null && !button.enabled)
			return;
		if (mClick != null)
			mClick(gameObject);
	}
}
