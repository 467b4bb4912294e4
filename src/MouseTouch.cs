/*
 * Polls input once per frame and turns it into events. Pinch distance changes and touch drags are
 * broadcast by SendMessage to every GameObject in Triggers, which InputTrigger fills in Awake. A
 * raycast from the static mSelect camera picks the object that receives ClickDown, ClickUp, Click
 * and ClickGameObject. A press counts as a click only if it is released while its 0.2-second
 * GameTimer still exists; the timer fires once and removes itself, and after that Unity's null
 * check on mTimer is true.
 */
using System.Collections.Generic;
using UnityEngine;

public class MouseTouch : MonoBehaviour {

	public static readonly List<InputTrigger> Triggers = new List<InputTrigger>();

	private Vector3 mousePosition ;
	private GameTimer mTimer ;
	private GameObject mClickTarget;
	private GameObject mAccessTarget;

	private float touchSpace;

	public static Camera mSelect;
	public Camera m;
	private void Update () {
		m = mSelect;
		TouchUpdate();
	}

	private void MouseUpdate(){
		if(Input.GetAxis("Mouse ScrollWheel") != 0){
			float axis = Input.GetAxis("Mouse ScrollWheel");
			SendEvent("Scroll" , new InputData(axis));
		}
		if (Input.GetMouseButton(0) || Input.GetMouseButton(1))
		{
			// A stored position of zero means there is no earlier sample, so the first frame sends
			// no jump.
			if(mousePosition!=Input.mousePosition&&mousePosition!=Vector3.zero)
			{
				Vector2 x = Input.mousePosition - mousePosition;
				SendEvent("Move", new InputData(x));
			}
		}
		mousePosition=Input.mousePosition;

		if(mSelect == null) return;
		Ray ray = mSelect.ScreenPointToRay(Input.mousePosition); 
		RaycastHit hit;
		Physics.Raycast(ray, out hit, 10000);
		// hit keeps a null collider when the ray meets nothing within 10000 units; the old hover
		// object gets MouseExceed before the new one gets MouseAccess.
		if(hit.collider != null){
			if(mAccessTarget == null){
				mAccessTarget = hit.collider.gameObject;
				mAccessTarget.SendMessage("MouseAccess" , new InputData() , SendMessageOptions.DontRequireReceiver);
			}else if(mAccessTarget != hit.collider.gameObject){
				mAccessTarget.SendMessage("MouseExceed" , new InputData() , SendMessageOptions.DontRequireReceiver);
				mAccessTarget = hit.collider.gameObject;
				mAccessTarget.SendMessage("MouseAccess" , new InputData() , SendMessageOptions.DontRequireReceiver);
			}
		}else{
			if(mAccessTarget != null){
				mAccessTarget.SendMessage("MouseExceed" , new InputData() , SendMessageOptions.DontRequireReceiver);
				mAccessTarget = null;
			}
		}

		if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1)) {
			if(this.mClickTarget == null && hit.collider != null){
				mClickTarget = hit.collider.gameObject;
			}
			if(mClickTarget != null){
				mClickTarget.SendMessage("ClickDown" , new InputData() , SendMessageOptions.DontRequireReceiver);
			}
			this.mTimer = GameTimer.AddGameTime(gameObject , 0.2f);
		}else if(Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1)){
			if(mClickTarget != null){
				mClickTarget.SendMessage("ClickUp" , new InputData() , SendMessageOptions.DontRequireReceiver);
			}

			if(mTimer != null){
				if(mClickTarget != null){
					mClickTarget.SendMessage("Click" , new InputData() , SendMessageOptions.DontRequireReceiver);
				}
				if(hit.collider != null){
					// This goes to whatever is under the pointer at release, which may differ from
					// the pressed object.
					hit.collider.gameObject.SendMessage("ClickGameObject" , new InputData() , SendMessageOptions.DontRequireReceiver);
				}
			}
			mClickTarget = null;
			this.mTimer = null;
		}
	}

	private void TouchUpdate(){
		if(Input.touchCount>1){
			float space0 = touchSpace;
			touchSpace = Vector2.Distance(Input.touches[0].position, Input.touches[1].position);

			// Zero marks the first frame of a pinch, where only the distance is recorded.
			if(space0 == 0){return;}

			// Changes of 2 pixels or less are ignored; a distance going from 300 to 290 sends 10,
			// so closing fingers give a positive value.
			if(Mathf.Abs(space0 - touchSpace) > 2.0f){
				float ft = space0 - touchSpace;
				SendEvent("Scale" , new InputData(ft));
			}

		}else{
			for(int i=0; i < Input.touchCount; i++){
				if(Input.touches[i].phase == TouchPhase.Moved){
					SendEvent("Move" , new InputData(Input.touches[i].deltaPosition));
				}
			}
			// Reset so the next pinch starts from a fresh baseline.
			touchSpace = 0;
			if(mSelect == null) return;
			Ray ray = mSelect.ScreenPointToRay(Input.mousePosition); 
			RaycastHit hit;
			Physics.Raycast(ray, out hit, 10000);
			if(hit.collider != null){
				// Every frame with a hit retargets mClickTarget, not only the frame in which a
				// touch begins.
				mClickTarget = hit.collider.gameObject;
			}
			for(int i=0; i < Input.touchCount; i++){
				switch(Input.touches[i].phase){
				case TouchPhase.Began:
					if(hit.collider != null){
						mClickTarget = hit.collider.gameObject;
					}
					if(mClickTarget != null){
						mClickTarget.SendMessage("ClickDown" , new InputData() , SendMessageOptions.DontRequireReceiver);
					}
					mTimer = GameTimer.AddGameTime(gameObject , 0.2f);
					break;
				case TouchPhase.Ended:
					if(mClickTarget != null){
						mClickTarget.SendMessage("ClickUp" , new InputData() , SendMessageOptions.DontRequireReceiver);
					}
					
					if(mTimer != null){
						if(mClickTarget != null){
							mClickTarget.SendMessage("Click" , new InputData() , SendMessageOptions.DontRequireReceiver);
						}
						if(hit.collider != null){
							hit.collider.gameObject.SendMessage("ClickGameObject" , new InputData() , SendMessageOptions.DontRequireReceiver);
						}
					}
					this.mTimer = null;
					mClickTarget = null;
					break;
				}
			}
		}

	}

	private void SendEvent(string name, object obj){
		// The index moves on only past live entries; destroyed triggers compare equal to null and
		// are removed in place, so the next entry is not skipped.
		for(int i=0; i<Triggers.Count;){
			if(Triggers[i] != null){
				Triggers[i].gameObject.SendMessage(name , obj , SendMessageOptions.DontRequireReceiver);
				i++;
			}else{
				Triggers.RemoveAt(i);
			}
		}
	}
}
