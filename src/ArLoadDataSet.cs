/*
 * Loads an AR dataset, activates it and prepares its image targets. Each frame, once Vuforia is
 * enabled, it tries to load the dataset file named by the static loadName from the persistent
 * folder, then activates it. Every image target is given an event component and placed under this
 * object, and the list of targets goes to mReadEnd. The component then disables itself. loadName
 * must be set before this runs, and mReadEnd is called without a null check.
 */
using UnityEngine;
using Vuforia;
using System;
using System.Collections.Generic;

public class ArLoadDataSet : MonoBehaviour
{
    public Action<List<GameObject>> mReadEnd;
    public static string loadName;

    ObjectTracker tracker = null;
    DataSet mDataset = null;
    List<GameObject> objects = new List<GameObject>();

    void Update()
    {
        if (VuforiaRuntimeUtilities.IsVuforiaEnabled())
        {
            //加载AR资源包
            string dataPath  = Application.persistentDataPath + "/" + loadName;

            tracker = TrackerManager.Instance.GetTracker<ObjectTracker>();
            if (tracker == null)
                return;
            // The dataset is created once and reused, so a failed load retries the same dataset on
            // the next frame and logs an error each time.
            if (mDataset == null)
                this.mDataset = tracker.CreateDataSet();
            if (mDataset.Load(dataPath, VuforiaUnity.StorageType.STORAGE_ABSOLUTE))
            {
                //开启资源包识别
                tracker.ActivateDataSet(mDataset);

                //根据识别的目标数量给资源包指定父物体并添加trackable组件
                ImageTargetBehaviour[] ts = FindObjectsOfType<ImageTargetBehaviour>();
                foreach (var item in ts)
                {
                    item.gameObject.AddComponent<Ar_Event>();
                    item.transform.parent = transform;
                    // Naming each object after its image target is what lets later lookups by
                    // target name find its data.
                    item.name = item.ImageTarget.Name;
                    // Image targets are scaled to 20 times unit size relative to this object.
                    item.transform.localScale = Vector3.one * 20;
                    objects.Add(item.gameObject);
                }

                mReadEnd(objects);

                // Disabling the component stops Update, so the load and the callback happen only
                // once.
                this.enabled = false;
            }
            else
                Debug.LogError("加载AR识别数据失败，请检查当前路径是否正确。\n"+dataPath+"\n");
        }
    }
}
