/*
 * Buttons register in a static group and are enabled only while their layer group is at least the
 * highest one set, so raising a layer, as for a popup's buttons, disables the lower ones.
 * Destroying a button recomputes the highest layer from the rest and updates which buttons are
 * enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIButton : Button  {

	private static List<UIButton> Group;
	private static int MaxLayer;
	private int layerGroup;
	UIImage mImage;
	private Vector2 mSize;

	public UITrigger _Trigger{
		get{ return UITrigger.Get(gameObject);}
	}
	public int _LayerGroup{
		get{
			return layerGroup;
		}
		set{
			this.layerGroup = value;
			// A value at or below MaxLayer does not recompute which buttons are enabled.
			if(value>MaxLayer){
				MaxLayer = value;
				SetButtonEnable();
			}
		}
	}

	protected override void Awake(){
		if(Group == null){
			Group  = new List<UIButton>();
		}
		Group.Add(this);
	}
	private void SetButtonEnable(){
		for(int i=0; i<Group.Count; i++){
			Group[i].enabled = Group[i].layerGroup >= MaxLayer;
		}
	}

	protected override void OnDestroy(){
		// Reset to 0 so the loop finds the largest layer left; with no buttons left it stays 0.
		MaxLayer = 0;
		Group.Remove(this);
	
		for(int i=0; i<Group.Count; i++){
			if(MaxLayer <= Group[i]._LayerGroup){
				MaxLayer = Group[i]._LayerGroup;
			}
		}

		SetButtonEnable();
	}

	public int _ImageId{
		set{
			if(this.image == null){
				mImage = gameObject.AddComponent<UIImage>();
				mImage.Set(value, mSize);
				targetGraphic = this.image;
			}else{
				this.mImage = UIImage.Get(gameObject);
				this.mImage._ImageID = value;
			}
			targetGraphic = mImage;
			var cb = new ColorBlock();
			// Pressing darkens the image to 80%; every other state stays white, with a 0.2-second
			// fade.
			cb.pressedColor = new Color(0.8f, 0.8f, 0.8f, 1.0f);
			cb.normalColor = Color.white;
			cb.highlightedColor = Color.white;
			cb.disabledColor = Color.white;
			cb.fadeDuration = 0.2f;
			cb.colorMultiplier = 1;
			colors = cb;
		}
	}

	public void Set(int layerGroup, int imageId){
		this._ImageId = imageId;
		this._LayerGroup = layerGroup;
	}

	public void Set(int layerGroup, int imageId, Vector2 size){
		this.mSize = size;
		this._ImageId = imageId;
		this._LayerGroup = layerGroup;
	}
}
