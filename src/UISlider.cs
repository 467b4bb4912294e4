using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A progress bar: once begun, the fill grows by step each frame up to mMax, value shows the
/// percentage, and onEnd runs when the fill reaches 1.
/// </summary>
public class UISlider : MonoBase
{
	public Text value;
	public float mMax;

	private float mStep;
	private UIImage mFill;
	private Action mOnEnd;
	private bool mBegin;

	public static UISlider Get(GameObject go)
	{
		UISlider slider = go.GetComponent<UISlider>();
		return slider != null ? slider : go.AddComponent<UISlider>();
	}

	public void Set(float step, int backImageId, int fillImageId, Action onEnd)
	{
		mStep = step;
		mOnEnd = onEnd;
		UIImage back = CreateImage(gameObject, backImageId);
		mFill = CreateImage(back.gameObject, fillImageId);
		mFill.type = Image.Type.Filled;
		mFill.fillMethod = Image.FillMethod.Horizontal;
		mFill.fillAmount = 0;
	}

	public void Begin()
	{
		mBegin = true;
	}

	void Update()
	{
		if (!mBegin)
			return;
		mFill.fillAmount = mFill.fillAmount + mStep > mMax ? mMax : mFill.fillAmount + mStep;
		if (value != null)
			value.text = (int)(mFill.fillAmount * 100) + "%";
		if (mFill.fillAmount >= 1)
		{
			mBegin = false;
			mOnEnd();
		}
	}
}
