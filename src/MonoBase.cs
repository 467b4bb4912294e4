/*
 * Base MonoBehaviour that loads assets with WWW (from a URL or the persistent data path) and
 * builds UI children, taking screenshots and timed hint panels along the way. Loads report back by
 * invoking the BackObject's callBack with that same object, after filling in the WWW or bundle
 * fields. Every created child is positioned through CreateChild, which multiplies its coordinates
 * by the static xScale and yScale, so those must be set before any UI is built. The font is
 * created on first use and shared by all texts.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class MonoBase : MonoBehaviour
{
    /// <summary>
    /// Static floats default to 0, so until these are assigned every child created here is placed
    /// at 0 on the scaled axes; yScale also sets explain-panel font size.
    /// </summary>
    public static float xScale;
    public static float yScale;
    public static Vector3 vScale;
    private static Font mFont;
    /// <summary>
    /// Replaced by each screenshot; holds only the most recent capture.
    /// </summary>
    public static Texture2D mPhoto;
    /// <summary>
    /// Carries a request's inputs and results; the loaders fill w and/or mBundle and pass this same
    /// instance to callBack.
    /// </summary>
    public class BackObject
    {
        public AssetBundle mBundle;
        public WWW w;
        public GameObject mSource;
        public Vector3 mVector3;
        public Vector2 mVector2;
        public float mFloat;
        public int mInt;
        public bool mBool;
        public string mString;
        public Action<BackObject> callBack;
        public BackObject()
        {
        }

        public BackObject(Action<BackObject> back)
        {
            callBack = back;
        }
        public BackObject(Action<BackObject> back, GameObject s)
        {
            callBack = back;
            mSource = s;
        }
        public BackObject(Action<BackObject> back, GameObject s, bool b)
        {
            callBack = back;
            mSource = s;
            mBool = b;
        }

    }
    #region 从外部下载资源
    protected void DownLoadFromWeb(string url, BackObject bo)
    {
        StartCoroutine(DownLoad(url, bo));
    }

    IEnumerator DownLoad(string url, BackObject bo)
    {
        WWW w = new WWW(url);
        yield return w;
        // The error is only logged; callBack still runs, so callers must inspect bo.w.error
        // themselves.
        if (w.error != null)
        {
            RuntimeDebug.Log(w.error);
        }
        bo.w = w;
        bo.callBack(bo);
    }
    protected void LoadFromPersistent(string AssetName, BackObject bo)
    {
        // Checks AssetManage's store first; a hit calls back synchronously and leaves bo.w unset.
        object go = AssetManage._sole.GetAsset(AssetName);
        if (go == null)
        {
            StartCoroutine(loadFromPersistent(AssetName, bo));
        }
        else
        {
            // Exact type comparison, so mBundle is set only for an AssetBundle itself, not a
            // subclass; other cached objects are not attached to bo.
            if (go.GetType() == typeof(AssetBundle))
            {
                bo.mBundle = go as AssetBundle;
            }
            bo.callBack(bo);
        }
    }
    private IEnumerator loadFromPersistent(string AssetName, BackObject bo)
    {
        WWW w = new WWW("file:///" + Application.persistentDataPath + "/" + AssetName);
        yield return w;
        if (w.error != null)
        {
            RuntimeDebug.Log(w.error);
        }
        bo.w = w;
        bo.mBundle = w.assetBundle;
        bo.callBack(bo);
    }
    /// <summary>
    /// Hands the callback only the first GameObject in the bundle. Unload(false) runs after the
    /// callback, which frees the bundle but keeps already loaded assets alive.
    /// </summary>
    protected IEnumerator LoadObjectFromAssetBundle(AssetBundle ab, Action<GameObject> callback)
    {
        AssetBundleRequest abr = ab.LoadAllAssetsAsync<GameObject>();
        yield return abr;
        callback(abr.allAssets[0] as GameObject);
        ab.Unload(false);
    }
    #endregion
    #region 工具类 
    /// <summary>
    /// Destroy is deferred to the end of the frame, so the child is detached first; otherwise
    /// childCount would not drop and the loop would never end.
    /// </summary>
    protected void DestroyChild(GameObject parent)
    {
        while (parent.transform.childCount > 0)
        {
            GameObject go = parent.transform.GetChild(0).gameObject;
            go.transform.SetParent(null);
            Destroy(go);
        }
    }
    /// <summary>
    /// y is always scaled by yScale; fit 2 or 3 scales x by xScale, any other value by yScale.
    /// Example: (100, 50) with xScale 1.5 and yScale 2 gives (150, 100) for fit 2 and (200, 100)
    /// for fit 0. The child takes the parent's layer and an identity local transform.
    /// </summary>
    protected GameObject CreateChild(GameObject parent, Vector3 position, string name = "", int fit = 0)
    {
        position.y *= yScale;
        switch (fit)
        {
            case 0:
            case 1:
                position.x *= yScale;
                break;
            case 2:
            case 3:
                position.x *= xScale;
                break;
            default:
                position.x *= yScale;
                break;
        }
        GameObject go = new GameObject(name);
        go.layer = parent.layer;
        go.transform.SetParent(parent.transform);
        go.transform.localPosition = position;
        go.transform.localScale = Vector3.one;
        go.transform.localRotation = Quaternion.identity;
        return go;
    }
    protected UIImage CreateImage(GameObject parent, int imageId)
    {

        // A missing row logs an error and returns null; otherwise the row's x, y, name and isFit
        // place the image.
        DataImage dd = DataManage._sole.GetDataImage(imageId);
        if (dd == null)
        {
            Debug.LogError("数据表中不存在图片Id为" + imageId);
            return null;
        }
        GameObject go = CreateChild(parent, new Vector3(dd.x, dd.y, 0), dd.name, dd.isFit);
        UIImage img = UIImage.Get(go);
        img._ImageID = imageId;
        return img;
    }

    protected UIButton CreateButton(GameObject parent, int buttonId, UITrigger.Functions action = null)
    {
        DataButton db = DataManage._sole.GetDataButton(buttonId);
        if (db == null)
        {
            Debug.LogError("数据表中不存在按钮Id为" + buttonId);
            return null;
        }
        // A missing image row doesn't stop the button: it is then placed at zero with fit 0.
        DataImage dd = DataManage._sole.GetDataImage(db.imageId);

        // Named after the click handler's method, or "obj" without one.
        GameObject go = CreateChild(parent, dd == null ? Vector3.zero : new Vector3(dd.x, dd.y, 0), action == null ? "obj" : action.Method.Name, dd == null ? 0 : dd.isFit);

        UIButton btn = go.AddComponent<UIButton>();
        btn._LayerGroup = db.group;
        btn._ImageId = db.imageId;
        btn._Trigger.mClick = action;
        return btn;
    }

    protected Text CreateText(GameObject parent, string str, int size, Vector3 position, Vector2 rect, Color c)
    {
        // Created once at size 24; the size argument only sets each Text's fontSize.
        if (mFont == null)
            mFont = Font.CreateDynamicFontFromOSFont("Arial", 24);
        // Default fit 0, so both x and y of the position are scaled by yScale.
        GameObject go = CreateChild(parent, position, "Text");
        Text t = go.AddComponent<Text>();
        t.font = mFont;
        t.text = str;
        t.alignment = TextAnchor.MiddleCenter;
        t.fontSize = size;
        t.rectTransform.sizeDelta = rect;
        t.color = c;
        return t;
    }
    protected void GetScreenTexture(string savePath, Action back, bool UI = false)
    {
        StartCoroutine(GetScreenPixels(savePath, back, UI));
    }

    IEnumerator GetScreenPixels(string path, Action back, bool UI = false)
    {

        // Needs a GameObject named "Root 2D" with a Canvas; it is hidden unless UI is true so the
        // capture excludes it.
        Canvas root = GameObject.Find("Root 2D").GetComponent<Canvas>();
        root.enabled = UI;
        // Reading pixels is only valid after rendering, so it waits for the end of the frame drawn
        // with the canvas state above.
        yield return new WaitForEndOfFrame();
        mPhoto = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        mPhoto.ReadPixels(new Rect(0f, 0f, Screen.width, Screen.height), 0, 0);
        mPhoto.Apply();
        File.WriteAllBytes(path, mPhoto.EncodeToPNG());
        // Always re-enabled, whatever its state was before the capture.
        root.enabled = true;
        if (back != null)
            back();
    }
    protected GameObject CreateExplain(GameObject parent, string str,Vector3 position,float t = 3)
    {
        Image obj = CreateChild(parent, position, "Explain").AddComponent<Image>();

        obj.color = new Color(0.4f, 0.4f, 0.4f, 0.4392157f);

        // Width is the character count plus two, times the font size; e.g. 10 characters with
        // yScale 1 gives 12 × 24 = 288, with height fixed at 46.
        obj.rectTransform.sizeDelta = new Vector2((str.Length + 2) * (int)(24 * yScale) , 46);
        // Registers a GameTimer on the panel with duration t whose callback destroys the object it
        // is given.
        GameTimer.AddGameTime(obj.gameObject, t, false, 0, (go) => Destroy(go));
        // Uses the panel's size and the same font size so the text is centred over the whole
        // background.
        CreateText(obj.gameObject, str, (int)(24 * yScale), Vector3.zero, obj.rectTransform.sizeDelta, Color.white);
        return obj.gameObject;
    }
    #endregion
    #region 计时器扩展
    static GameTimer.TimeEnd am;
    #endregion
}
