/*
 * Plays one delayed interpolation of local position, local rotation, local scale or a UI Graphic's
 * color on its GameObject. A caller sets it up through one Tween method, which stores the type,
 * delay, duration and endpoints; a later call replaces the earlier setup. Update counts down the
 * delay, then calls the matching Update method, which fires onEnd and destroys the component once
 * progress reaches 1.
 */
using UnityEngine;

public class Tween : MonoBehaviour {

	public delegate void End();

	public enum TweenType {
		Position,
		Rotation,
		Scale,
		Color
	}
	
	private float mWaitTime;
	private float mTime;
	private float mBeginTime;
	
	private Vector3 mFrom;
	private Vector3 mTo;
	
	private TweenType mType;
	
	public End onEnd;
	
	/*位置插值*/
	public void TweenPosition(float wait, float time , Vector3 from, Vector3 to){
		this.mWaitTime = wait;
		this.mBeginTime = Time.time;
		this.mType = TweenType.Position;
		this.mTime = time;
		
		this.mFrom = from;
		this.mTo = to;
	}
	
	/*旋转插值*/
	public void TweenRotation(float wait, float time , Vector3 from, Vector3 to){
		this.mWaitTime = wait;
		this.mBeginTime = Time.time;
		this.mType = TweenType.Rotation;
		this.mTime = time;
		
		this.mFrom = from;
		this.mTo = to;
	}
	
	/*缩放插值*/
	public void TweenScale(float wait, float time , Vector3 from, Vector3 to){
		this.mWaitTime = wait;
		this.mBeginTime = Time.time;
		this.mType = TweenType.Scale;
		this.mTime = time;
		
		this.mFrom = from;
		this.mTo = to;
	}
	
	
	public void TweenColor(float wait, float time , Color from, Color to){
		this.mWaitTime = wait;
		this.mType = TweenType.Color;
		this.mTime = time;
		this.mBeginTime = Time.time;
		this.mFromColor = from;
		this.mToColor = to;
	}
	
	private void Update(){
		if(mWaitTime > 0){
			mWaitTime -= Time.deltaTime;
			// Keeping the start time current while waiting makes the tween's clock begin when the
			// delay ends.
			mBeginTime = Time.time;
			return;
		}
		
		switch(mType){
		case TweenType.Color: 
			UpdateColor();
			break;
		case TweenType.Position:
			UpdatePosition();
			break;
		case TweenType.Rotation:
			UpdateRotation();
			break;
		case TweenType.Scale:
			UpdateScale();
			break;
		}
	}
	
	private void UpdatePosition(){
		// Progress is elapsed time over duration: with a time of 2, half a second in gives 0.25.
		// Vector3.Slerp clamps it, so an overshooting last frame lands on the end value.
		float a = (Time.time - this.mBeginTime) /this.mTime;
		gameObject.transform.localPosition = Vector3.Slerp(this.mFrom, this.mTo, a);
		if(a >= 1){
			if(onEnd != null){
				onEnd();
			}
			Destroy(this);
		}
	}
	
	private void UpdateRotation(){
		float a = (Time.time - this.mBeginTime) /this.mTime;
		// The Euler angle vectors are interpolated first, then turned into a rotation.
		gameObject.transform.localRotation = Quaternion.Euler(Vector3.Slerp(this.mFrom, this.mTo, a));
		if(a >= 1){
			if(onEnd != null){
				onEnd();
			}
			Destroy(this);
		}
	}
	
	private void UpdateScale(){
		float a = (Time.time - this.mBeginTime) /this.mTime;
		gameObject.transform.localScale= Vector3.Slerp(this.mFrom, this.mTo, a);
		if(a >= 1){
			if(onEnd != null){
				onEnd();
			}
			Destroy(this);
		}
	}

	private Color mFromColor;
	private Color mToColor;
	
	private void UpdateColor(){
		float a = (Time.time - this.mBeginTime) /this.mTime;
		// This needs a UI Graphic on the same object, which is looked up every frame.
		gameObject.GetComponent<UnityEngine.UI.Graphic>().color = Color.Lerp(this.mFromColor, this.mToColor, a);
		if(a >= 1){
			if(onEnd != null){
				onEnd();
			}
			Destroy(this);
		}
	}

}
