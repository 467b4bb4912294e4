/*
 * Caches asset bundles and textures loaded from the persistent folder by name, and loads queued
 * names at most two at a time. AddAsset queues a name and enables the component. Update starts at
 * most one load per frame while fewer than two are in flight. LoadEnd stores the result and
 * updates value, the loaded fraction. Once value reaches 1 and the queue is empty, Update disables
 * itself.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 资源下载类，每本地加载的资源存下来，没有才需要从persistentData中加载
/// 可以跨场景
/// </summary>
public class AssetManage : MonoBase {

    private static AssetManage sole = null;
    /// <summary>
    /// 加载的AB资源
    /// </summary>
    Dictionary<string, object> mAssets = new Dictionary<string, object>();
    /// <summary>
    /// 待加载列表
    /// </summary>
    List<string> mNames = new List<string>();
    /// <summary>
    /// 加载中的资源，其数量用于限制同一时间内加载资源的数量
    /// </summary>
    List<string> mLoading = new List<string>();
    public float value;

	/// <summary>
	/// sole is set in Awake, so this is null before any AssetManage has woken, and a later instance
	/// replaces an earlier one.
	/// </summary>
	public static  AssetManage _sole
    {
        get { return sole; }
    }

    void Awake()
    {
        sole = this;
    }

    /// <summary>
    /// 加载一个资源
    /// </summary>
    /// <param name="name"></param>
    public void AddAsset(string name)
    {
        // A name already loaded, queued or loading is ignored, so each name loads once until
        // ClearAsset empties the cache.
        if (mAssets.ContainsKey(name) || mNames.Contains(name) || mLoading.Contains(name))
            return;
        mNames.Add(name);
        this.enabled = true;
    }

    /// <summary>
    /// 获得一个AB包
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public object GetAsset(string name)
    {
        if (mAssets.ContainsKey(name))
        {
            return mAssets[name];
        }

        return null;
        
    }

    /// <summary>
    /// 卸载掉AB包
    /// </summary>
    public void ClearAsset()
    {
        foreach (var item in mAssets.Keys)
        {
            //先将AB包的内存卸载
            if (mAssets[item].GetType() == typeof(AssetBundle))
            {
                ((AssetBundle)mAssets[item]).Unload(true);
            }
        }

        mAssets.Clear();
        value = 0;
    }

    private void Update()
    {
        if (mLoading.Count < 2 && mNames.Count > 0)
        {
            //如果加载的资源不存在于内存中，那么久进行加载
            if (!mAssets.ContainsKey(mNames[0]))
            {
                BackObject bo = new BackObject(LoadEnd);
                bo.mString = mNames[0];
                mLoading.Add(bo.mString);
                base.LoadFromPersistent(bo.mString, bo);
            }
            mNames.RemoveAt(0);
        }
        else
        {
            //当资源加载完毕以后，那么久停止本脚本的运行
            if (value >= 1 && mNames.Count == 0)
                this.enabled = false;
        }
    }

    /// <summary>
    /// 加载完成的回调
    /// </summary>
    /// <param name="bo"></param>
    void LoadEnd(BackObject bo)
    {
        Debug.Log(bo.mString);
        //添加进资源列表，可以复用，如果不是AB资源那么久直接添加进去
        if (bo.w.assetBundle != null)
        {
            mAssets.Add(bo.mString, bo.w.assetBundle);
        }
        else
            if(bo.w.texture != null)
            {
                mAssets.Add(bo.mString, bo.w.texture);
            }

        // Loaded count divided by loaded plus queued: with 3 loaded and 1 queued, this gives 0.75.
        // Loads still in flight are not counted, and a result that is neither a bundle nor a
        // texture is not stored.
        value = (float)mAssets.Count / (mAssets.Count + mNames.Count);
        mLoading.Remove(bo.mString);
    }
}
