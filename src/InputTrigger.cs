using UnityEngine;

/// <summary>
/// Only the field set by the chosen constructor carries data; the others keep their defaults.
/// </summary>
public class InputData{
	public int mInt;
	public float mFloat;
	public Vector2 mVector2;
	public InputData(){
		
	}
	public InputData(int i){
		this.mInt = i;
	}
	public InputData(Vector2 v2){
		this.mVector2 = v2;
	}
	public InputData(float f){
		this.mFloat = f;
	}
}

/// <summary>
/// MouseTouch calls the private methods below by name through SendMessage without requiring a
/// receiver. Renaming one silently cuts off its event.
/// </summary>
public class InputTrigger : MonoBehaviour {
	
	public delegate void InputEvent (InputData dt);

	/// <summary>
	/// 鼠标接触(触碰不触发)
	/// </summary>
	public InputEvent mMouseAccess;
	/// <summary>
	/// 鼠标离开(触碰不触发)
	/// </summary>
	public InputEvent mMouseExceed;
	/// <summary>
	/// 点击(直接触发，不需要触碰)
	/// </summary>
	public InputEvent mClick;
	/// <summary>
	/// 点击(直接触发，不需要触碰)
	/// </summary>
	public InputEvent mClickDown;
	/// <summary>
	/// 点击(直接触发，不需要触碰)
	/// </summary>
	public InputEvent mClickUp;
	
	public InputEvent mClickGameObject;
	/// <summary>
	/// 移动
	/// </summary>
	public InputEvent mMove;
	/// <summary>
	/// 滚动
	/// </summary>
	public InputEvent mScroll;
	/// <summary>
	/// 双指触控
	/// </summary>
	public InputEvent mScale;

	private void Awake () {
		// Registers in a static list for broadcast events. SendEvent drops destroyed entries.
		MouseTouch.Triggers.Add(this);
	}
	
	private void ClickGameObject(InputData dt){
		if(mClickGameObject != null){
			mClickGameObject(dt);
		}
	}
	
	private void MouseAccess(InputData dt){
		if(mMouseAccess != null){
			mMouseAccess(dt);
		}
	}
	
	private void MouseExceed(InputData dt){
		if(mMouseExceed != null){
			mMouseExceed(dt);
		}
	}
	
	private void Click(InputData dt){
		if(mClick != null){
			mClick(dt);
		}
	}

	private void ClickDown(InputData dt){
		if(mClickDown != null){
			mClickDown(dt);
		}
	}

	private void ClickUp(InputData dt){
		if(mClickUp != null){
			mClickUp(dt);
		}
	}
	
	private void Move(InputData dt){
		if(mMove != null){
			mMove(dt);
		}
	}
	
	/// <summary>
	/// 鼠标滚轮
	/// </summary>
	/// <param name='dt'>
	/// Dt.
	/// </param>
	private void Scroll(InputData dt){
		if(mScroll != null){
			mScroll(dt);
		}
	}
	/// <summary>
	/// 两指缩放
	/// </summary>
	/// <param name='dt'>
	/// Dt.
	/// </param>
	private void Scale(InputData dt){
		if(mScale != null){
			mScale(dt);
		}
	}
}
