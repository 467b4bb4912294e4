using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An Image that shows the texture AssetManage holds for a DataImage id, blank while none is loaded,
/// at its native size scaled as MonoBase.CreateChild scales positions. A size given to Set wins.
/// </summary>
public class UIImage : Image
{
	private int mImageId;
	private Vector2 mSize;

	public int _ImageID
	{
		get { return mImageId; }
		set
		{
			mImageId = value;
			DataImage data = DataManage._sole.GetDataImage(value);
			Texture2D texture = data == null ? null : AssetManage._sole.GetAsset(data.name) as Texture2D;
			sprite = texture == null ? null : Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
			if (mSize.x != 0 || mSize.y != 0)
			{
				rectTransform.sizeDelta = mSize;
			}
			else if (texture != null)
			{
				float x = data.isFit == 2 || data.isFit == 3 ? MonoBase.xScale : MonoBase.yScale;
				rectTransform.sizeDelta = new Vector2(texture.width * x, texture.height * MonoBase.yScale);
			}
		}
	}

	public void Set(int imageId, Vector2 size)
	{
		mSize = size;
		_ImageID = imageId;
	}

	public static UIImage Get(GameObject go)
	{
		UIImage image = go.GetComponent<UIImage>();
		return image != null ? image : go.AddComponent<UIImage>();
	}
}
