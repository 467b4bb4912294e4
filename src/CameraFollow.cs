/*
 * Orbits and zooms a camera around a target from drag, scroll and pinch input. Start records the
 * starting distance and direction, then adds an InputTrigger whose Move, Scroll and Scale
 * callbacks feed this component. Drag deltas pile up in rotate, and Update drains them over
 * several frames into RotateUpdate, which turns the camera (or RotateTarget) and refreshes angle.
 * While Follow is set, Update holds the camera at the target plus the stored distance along angle.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour {

	public GameObject mTarget;
	public GameObject RotateTarget;
	public Camera mCamera;
	public bool RotateCamera  = true;
	public bool Follow = true;

	/// <summary>
	/// OG 0 min, 1 max, 2 space
	/// </summary>
	public Vector4 OGcamera;
	/// <summary>
	/// PP 0 min, 1 max, 2 space
	/// </summary>
	public Vector4 PPcamera;

	public bool FreezeX;
	public bool FreezeY;

	private InputTrigger IT;
	private float mSpace;
	private Vector3 angle;
	private Vector3 rotate;
	
	private void Start () {
		if(mCamera == null){
			mCamera = GetComponent<Camera>();
		}
		if(mCamera == null){
			Destroy(this);
			return;
		}
		// In orthographic mode the stored size also serves as the follow distance; mTarget must be
		// assigned before Start runs.
		OGcamera.w = mCamera.orthographicSize;
		PPcamera.w = (transform.position - mTarget.transform.position).magnitude;
		angle = (mCamera.transform.position - mTarget.transform.position).normalized;

		this.IT = gameObject.AddComponent<InputTrigger>();
		this.IT.mMove = OnTouchMove;
		this.IT.mScroll = OnMouseScroll;
		this.IT.mScale = OnScale;
	}

	private void Update () {
		if(mTarget == null){
			return;
		}
		if(Follow){
			if(mCamera.orthographic){
				mCamera.transform.position = mTarget.transform.position + OGcamera.w*angle;
			}else{
				mCamera.transform.position = mTarget.transform.position + PPcamera.w*angle;
			}
		}

		Vector2 v = Vector2.zero;
		// Each frame applies 10% of what is left on each axis, so a drag of 50 turns 5, then 4.5,
		// and so on until it is under 0.1.
		if(rotate.magnitude > 0.1f){
			if(rotate.x > 0.1f || rotate.x < -0.1f){
				v.x = rotate.x*0.1f;
				rotate.x-=v.x;
			}
			if(rotate.y > 0.1f || rotate.y < -0.1f){
				v.y = rotate.y*0.1f;
				rotate.y-=v.y;
			}
			RotateUpdate(v);
		}
	}

	private void OnTouchMove(InputData message){
		Vector2 d = message.mVector2;
		if(!FreezeX){
			rotate.x += d.x;

		}
		if(!FreezeY){
			rotate.y += d.y;
		}

	}

	private void OnMouseScroll(InputData message){
		OnZoom(message.mFloat);
	}

	private void RotateUpdate(Vector2 v){
		if(RotateCamera){
			// Swaps v.x and v.y without a temporary, so a horizontal drag turns the camera about
			// the world Y axis.
			v.y = v.x + v.y;
			v.x = v.y - v.x;
			v.y = v.y - v.x;
			mCamera.transform.Rotate(v, Space.World);
			
			if(mCamera.orthographic){
				// The camera is put back on its new forward line at the same distance, and angle
				// is updated so that Update keeps this orbit.
				mCamera.transform.position = mTarget.transform.position - mCamera.transform.forward*OGcamera.w;
			}else{
				mCamera.transform.position = mTarget.transform.position - mCamera.transform.forward*PPcamera.w;
			}
			
			angle = (mCamera.transform.position - mTarget.transform.position).normalized;
		}else{
			RotateTarget.transform.rotation *= Quaternion.Euler(-v.y, -v.x, 0);
		}
	}

	private void OnScale(InputData message){
		float ft = message.mFloat;
		// Only the pinch direction counts: closing fingers give a step of -0.1, which zooms out.
		ft = ft > 0 ? -0.1f : 0.1f;
		OnZoom(ft);
	}

	/// <summary>
	/// OnZoom the specified ft.
	/// </summary>
	/// <param name='ft'>
	/// Ft.
	/// </param>
	private void OnZoom(float ft){
		float distance;
		if(mCamera.orthographic){
			distance = mCamera.orthographicSize;
			// Positive ft zooms in and negative zooms out. The limit is checked before the step,
			// so one step can pass it: with min 2, size 2.05, space 1 and ft 0.1, the size ends at
			// 1.95.
			if( (ft > 0 && distance>OGcamera.x) || (ft < 0 && distance <OGcamera.y)){
				mCamera.orthographicSize -= ft*OGcamera.z;
				OGcamera.w = mCamera.orthographicSize;
			}
		}else{
			distance = (mTarget.transform.position - gameObject.transform.position).magnitude;
			if( (ft > 0 && distance>PPcamera.x) || (ft < 0 && distance <PPcamera.y)){
				gameObject.transform.Translate(0 , 0 , ft*PPcamera.z , Space.Self);
				PPcamera.w = (mCamera.transform.position - mTarget.transform.position).magnitude;
			}
		}
	}

}
