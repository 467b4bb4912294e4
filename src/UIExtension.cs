/*
 * UI components built on Unity's event and UI classes. UIDrag moves either its own object or a
 * clone of it along with the pointer. UIInput passes submitted text to a callback. UIScroolDrag
 * snaps its first child to 1024-unit pages after a drag and then, through GameTimer, advances a
 * page every 8 seconds, turning round at either end.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class UIDrag : EventTrigger
{
    /// <summary>
    /// The object moved during a drag: a clone when isClone is set, otherwise this object.
    /// </summary>
    private GameObject select;
    public bool isClone = true;
    public override void OnBeginDrag(PointerEventData eventData)
    {
        if (isClone)
        {
            // The clone copies parent and transform so it starts exactly over the original.
            select = Instantiate(gameObject);
            select.transform.parent = transform.parent;
            select.transform.position = transform.position;
            select.transform.rotation = transform.rotation;
            select.transform.localScale = transform.localScale;
        }
        else
            select = gameObject;
    }
    public override void OnDrag(PointerEventData eventData)
    {
        // Follows the pointer's screen coordinates directly.
        select.transform.position = eventData.position;
    }
    public override void OnEndDrag(PointerEventData eventData)
    {
        // Only a clone is removed; a non-cloned object stays where it was dropped.
        if (select != gameObject)
        {
            Destroy(select);
        }
    }
}
public class UIInput : InputField
{
    public Action<string> m_onSubmit;
    public override void OnSubmit(BaseEventData eventData)
    {
        // Base runs first so the field has committed its text before the callback reads it.
        base.OnSubmit(eventData);
        if (m_onSubmit != null)
            m_onSubmit.Invoke(text);
    }
}
public class UIScroolDrag : ScrollRect
{
    bool m_moveMent;
    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
        // Cancels the auto-advance timer and any running tweens so they don't fight the user's
        // drag.
        Destroy(gameObject.GetComponent<GameTimer>());
        Tween[] tw = GetComponentsInChildren<Tween>();
        foreach (var item in tw)
            Destroy(item);
    }
    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
        GameObject grid = transform.GetChild(0).gameObject;
        Tween[] tw = GetComponentsInChildren<Tween>();
        foreach (var item in tw)
            Destroy(item);
        float x = grid.transform.localPosition.x;
        // Rounds to the nearest page centre at -512 - 1024k. Example: x = -1800 gives -1288, t =
        // -1 (truncation), f = 264, so x = -1024 and the target is -1536; x = -2100 gives f = 564
        // > 512, so the target is -2560.
        int t = (int)(x + 512) / 1024;
        float f = Mathf.Abs((x + 512) % 1024);
        if (f > 512)
        {
            x = (t - 1) * 1024;
        }
        else
            x = t * 1024;
        Tween tw2 = grid.AddComponent<Tween>();
        tw2.TweenPosition(0f, 0.2f, grid.transform.localPosition, new Vector3(x - 512, 0, 0));
        GameTimer.AddGameTime(gameObject, 8f, false, 1, Next);
    }
    public void Next(GameObject go)
    {
        // Re-registers itself first so advancing continues indefinitely.
        GameTimer.AddGameTime(gameObject, 8f, false, 1, Next);
        GameObject grid = transform.GetChild(0).gameObject;
        // true moves left by 1024. It flips to right at -3584 or beyond and back to left at -512,
        // bouncing across pages -512 to -3584.
        if (m_moveMent)
        {
            if (grid.transform.localPosition.x <= -3583)
            {
                m_moveMent = false;
            }
        }
        if (!m_moveMent)
        {
            if (grid.transform.localPosition.x >= -513)
            {
                m_moveMent = true;
            }
        }
        Tween[] tw = GetComponentsInChildren<Tween>();
        foreach (var item in tw)
            Destroy(item);
        Tween tw2 = grid.AddComponent<Tween>();
        int t = m_moveMent ? -1024 : 1024;
        tw2.TweenPosition(0f, 0.2f, grid.transform.localPosition, grid.transform.localPosition + new Vector3(t, 0, 0));
    }
}
