/*
 * Shows the model for a recognised AR card and moves it between the card and a shared "ModelRoot".
 * The static fields are shared by every card: model and baseModel are the one model and base shown
 * on the root, m_name is the target shown there, and mInMain is true while models sit on their own
 * cards. ARTrigger found and lost calls load or destroy models. PrefabSetting clicks call
 * OnclickCreate to move a preview to the root and load its base, and BackToCard returns the model.
 * Assets load from the persistent folder through LoadFromPersistent callbacks, then are
 * instantiated by coroutines.
 */
using UnityEngine;
using System;

/// <summary>
/// AR识别模型的脚本， 声明节点下挂载的第一个脚本
/// </summary>
public class Ar_mono : MonoBase
{
    static string m_name;
    static GameObject model;
    public static GameObject baseModel;
    public static Ar_mono active;
    public static bool mInMain = true;
    GameObject m_preview;
    /// <summary>
    /// Records whether this card's target is out of tracking; BackToCard reads it to choose between
    /// reattaching and destroying the model.
    /// </summary>
    bool m_isLost;

    void Start()
    {
        // Start needs an ARTrigger on the same object; the handlers are added with +=, so other
        // subscribers to those delegates are kept.
        ARTrigger trigger = GetComponent<ARTrigger>();
        trigger.mFound += OnFound;
        trigger.mLost += OnLost;
    }

    //当识别到，实例化模型。
    void OnFound(string n)
    {
        m_isLost = false;

        // Once models are on the root, finding the target already shown there does nothing, so the
        // model is not reloaded each time tracking flickers.
        if (Ar_mono.m_name == n && !mInMain && model != null)
            return;

        DataAr data = DataManage._sole.GetDataAr(n);
        BackObject b = new BackObject(LoadModelEnd);

        // While models sit on their cards, each found target loads its own preview, which
        // LoadModelEnd places under this card.
        if (mInMain)
            LoadFromPersistent(data.asset, b);

        // Once models are on the root, a different found card replaces the shown model and base
        // with its own, plays the appear effect and tells View_AR which target is active.
        if (!mInMain && model != null)
        {
            // m_name comes from this object's name rather than n; the two agree when the object is
            // named after its target.
            Ar_mono.m_name = this.name;
            Destroy(model);
            Destroy(baseModel);
            model = null;
            baseModel = null;
            LoadFromPersistent(data.asset, b);
            if (data.baseAsset != null)
            {
                Manage._sole.mSound.PlaySound("Magic.mp3");
                if (DataLocal._sole.mData.sourOpen)
                {
                    BackObject bottom = new BackObject(LoadBaseEnd);
                    LoadFromPersistent(data.baseAsset, bottom);
                }
            }
            LoadFromPersistent("appear.assetbundle", new BackObject(LoadEffect));
            GameObject.Find("Root 2D").GetComponent<View_AR>().OnClickModel(Ar_mono.m_name);

            active = this;
        }
    }

    //当模型丢失时，将模型销毁
    void OnLost(string n)
    {
        m_isLost = true;
        // Only while models sit on cards is anything destroyed on loss; after that the shown model
        // stays on ModelRoot when its card leaves view.
        if (mInMain)
        {
            Destroy(m_preview);
            Destroy(model);
            Destroy(baseModel);
            model = null;
            baseModel = null;
        }
    }

    //当被点击，加载底部
    void OnclickCreate(int state)
    {
        // Clicks are ignored unless the first child of "Root 2D" is active.
        if (!GameObject.Find("Root 2D").transform.GetChild(0).gameObject.activeSelf)
            return;
        DataAr data = DataManage._sole.GetDataAr(this.name);
        // The clicked preview becomes the shared model, and SelectTarget is broadcast so every
        // other card's Ar_mono destroys its own preview.
        model = m_preview;
        Ar_mono.m_name = this.name;
        transform.parent.gameObject.BroadcastMessage("SelectTarget", m_preview, SendMessageOptions.DontRequireReceiver);
        if (baseModel == null)
        {
            if (data.baseAsset != null)
            {
                Manage._sole.mSound.PlaySound("Magic.mp3");
                if (DataLocal._sole.mData.sourOpen)
                {
                    BackObject bottom = new BackObject(LoadBaseEnd);
                    // state comes from PrefabSetting as 1 or 2; 1, or a card with no second base,
                    // loads baseAsset, while 2 loads baseAsset2.
                    if (state == 1 || data.baseAsset2 == null)
                        LoadFromPersistent(data.baseAsset, bottom);
                    else
                        LoadFromPersistent(data.baseAsset2, bottom);
                }
            }
            model.transform.parent = GameObject.Find("ModelRoot").transform;
            model.transform.localPosition = Vector3.zero;
            model.transform.localScale = Vector3.one;
            model.transform.localRotation = Quaternion.identity;
            // Clearing mInMain here changes how later OnFound, OnLost and LoadModelEnd calls
            // behave for every card.
            mInMain = false;
            // From here, selection input uses the camera on "Camera2".
            MouseTouch.mSelect = GameObject.Find("Camera2").GetComponent<Camera>();
            LoadFromPersistent("appear.assetbundle", new BackObject(LoadEffect));
            GameObject.Find("Root 2D").GetComponent<View_AR>().OnClickModel(Ar_mono.m_name);

            active = this;
        }
        else
        {
            // With a base already shown, a click only swaps bases, and only for cards that have
            // both base assets; the model stays where it is.
            if (data.baseAsset != null && data.baseAsset2 != null)
            {
                Destroy(baseModel);
                baseModel = null;
                BackObject bottom = new BackObject(LoadBaseEnd);
                if (state == 1)
                    LoadFromPersistent(data.baseAsset, bottom);
                else
                    LoadFromPersistent(data.baseAsset2, bottom);
            }
        }
    }
   
    //模型加载完毕回调
    void LoadModelEnd(BackObject back)
    {
        // The lambda runs when LoadObjectFromAssetBundle hands it the loaded GameObject, so
        // m_preview is not set yet when LoadModelEnd returns.
        Action<GameObject> act = (asset) =>
        {
            m_preview = Instantiate(asset);
            if (mInMain)
                m_preview.transform.parent = this.transform;
            else
            {
                m_preview.transform.parent = GameObject.Find("ModelRoot").transform;
                // Once models are on the root, the loaded model goes straight onto ModelRoot and
                // becomes the shared model.
                model = m_preview;
            }
            m_preview.transform.localPosition = Vector3.zero;
            m_preview.transform.localScale = Vector3.one;
            m_preview.transform.localRotation = Quaternion.identity;
            m_preview.GetComponent<PrefabSetting>().SetDelegate(OnclickCreate);
            //shader替换
            var renders = m_preview.GetComponentsInChildren<Renderer>();
            foreach (var item in renders)
            {
                // Each renderer's shader is replaced by the runtime shader of the same name;
                // reading item.material gives each renderer its own material instance.
                item.material.shader = Shader.Find(item.material.shader.name);
            }
        };
        StartCoroutine(LoadObjectFromAssetBundle(back.mBundle, act));
    }

    //底部加载完毕回调
    void LoadBaseEnd(BackObject back)
    {
        Action<GameObject> act = (asset) =>
        {
            baseModel = Instantiate(asset);
            // Only the base's position is reset under ModelRoot; it keeps its own scale and
            // rotation.
            baseModel.transform.parent = GameObject.Find("ModelRoot").transform;
            baseModel.transform.localPosition = Vector3.zero;
            //shader替换
            var renders = baseModel.GetComponentsInChildren<Renderer>();
            foreach (var item in renders)
            {
                item.material.shader = Shader.Find(item.material.shader.name);
            }
        };
        StartCoroutine(LoadObjectFromAssetBundle(back.mBundle, act));
    }

    void LoadEffect(BackObject back)
    {
        Action<GameObject> act = (asset) =>
        {
            GameObject effect = Instantiate(asset);
            effect.transform.parent = GameObject.Find("Camera2").transform;
            // The effect is placed 10 units in front of "Camera2" and GameTimer is asked to
            // destroy it after 0.5.
            effect.transform.localPosition = new Vector3(0, 0, 10);
            effect.transform.localScale = Vector3.one;
            GameTimer.AddGameTime(effect, 0.5f, false, 1, (x) => { Destroy(effect); });
        };
        StartCoroutine(LoadObjectFromAssetBundle(back.mBundle, act));
    }

    /// <summary>
    /// 选中目标时，销毁其他预览模型
    /// </summary>
    /// <param name="target">选中的模型</param>
    public void SelectTarget(GameObject target)
    {
        // Reached through the broadcast from OnclickCreate: the selected card keeps its preview,
        // and every other card destroys its own.
        if (m_preview != target)
        {
            Destroy(m_preview);
        }
    }

    public void BackToCard()
    {
        // The base is always destroyed; the shared model goes back onto this card with its sound
        // stopped if the card is still tracked, and is destroyed otherwise.
        Destroy(baseModel);
        if (!m_isLost)
        {
            model.transform.parent = this.transform;
            model.transform.localPosition = Vector3.zero;
            model.transform.localScale = Vector3.one;
            model.transform.localRotation = Quaternion.identity;
            // This needs an AudioSource on the model's root object, which PrefabSetting adds in
            // Start.
            model.GetComponent<AudioSource>().Stop();
        }
        else
        {
            Destroy(model);
        }
    }
}
