/*
 * Drives one download tile. On Start it collects the file names for its entry's tag and reads the
 * server list from Version.xml. It then deletes persistent files the list does not name, and
 * queues listed files whose hash differs or that are missing. With nothing queued, the tile is an
 * enter button. Otherwise a slider and a download button start a loop in which UpdateInvoke
 * requests one file at a time and the download callbacks write it and release the next. First use
 * of the test dataset and of any other dataset each show a one-time overlay.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System.Xml;
using System.Security.Cryptography;
using System;

/// <summary>
/// 资源下载更新窗口
/// </summary>
public class DownLoad : MonoBase
{
    /// <summary>
    /// Holds the server list read from Version.xml; ClientFiles holds only the names this entry's
    /// tag needs, keyed by name.
    /// </summary>
    List<FileData> ServerFiles = null;
    Dictionary<string, FileData> ClientFiles = new Dictionary<string, FileData>();
    Queue<FileData> UpdateQue = new Queue<FileData>();
    FileData select;
    /// <summary>
    /// isNext lets only one request be in flight: it is cleared when a request starts and set again
    /// when that request succeeds or fails.
    /// </summary>
    bool isNext = false;
    UISlider slider;
    UIButton mDown;

    public int downLoadId  = 0;
    public int count = 0;
    public float mValue = 0;
    /// <summary>
    /// Keeps a second click on the download button from starting the download again.
    /// </summary>
    bool mIsbegin;
    public System.Action mOpenWeb;

    GameObject m_explain;

    //更新
    public void OnclickDownload(GameObject go)
    {
        Manage._sole.mSound.PlaySound("tick.wav");
        if (UpdateQue.Count == 0)
        {
            // With nothing to update, the click goes straight to the AR scene with this entry's
            // dataset.
            ArLoadDataSet.loadName = DataManage._sole.GetDataDownLoad(downLoadId).xml;
            Manage._sole.mScene._nextScene = "AR";
        }
        else
        {
            if (mIsbegin == false)
            {
                isNext = true;
                mIsbegin = true;
                slider.Begin();
                slider.value = CreateText(mDown.gameObject, "更新", 24, new Vector3(0, 15, 0), new Vector2(100, 32), Color.black);
                // The first-use overlay shows once, on the first download of a non-test dataset,
                // and the flag is saved immediately.
                if(!DataLocal._sole.mData.firstUse && DataManage._sole.GetDataDownLoad(downLoadId).xml != "Test.xml")
                {
                    DataLocal._sole.mData.firstUse = true;
                    DataLocal._sole.Save();
                    CreateFirstUse();
                }
            }
        }
    }

    //显示更新
    void DownloadEnd()
    {
        // Called by the slider when it completes; isNext and the component are turned off so no
        // further requests start.
        this.isNext = false;
        slider.enabled = false;
        this.enabled = false;
        ArLoadDataSet.loadName = DataManage._sole.GetDataDownLoad(downLoadId).xml;
        Manage._sole.mScene._nextScene = "AR";
    }

    //进入AR
    public void OnclickEnter(GameObject go)
    {
        // An entry with no tag opens the web page instead of entering AR.
        if(DataManage._sole.GetDataDownLoad(downLoadId).tag == null)
        {
            mOpenWeb();
            return;
        }
        Manage._sole.mSound.PlaySound("tick.wav");

        ArLoadDataSet.loadName = DataManage._sole.GetDataDownLoad(downLoadId).xml;
        // The try-use overlay shows once for the test dataset, and the first-use overlay once for
        // any other; either one stops here, and the overlay's own buttons decide what follows.
        if(!DataLocal._sole.mData.tryUse && ArLoadDataSet.loadName == "Test.xml")
        {
            DataLocal._sole.mData.tryUse = true;
            DataLocal._sole.Save();
            CreateTryUse();
            return;
        }
        else
            if (!DataLocal._sole.mData.firstUse && DataManage._sole.GetDataDownLoad(downLoadId).xml != "Test.xml")
        {
            DataLocal._sole.mData.firstUse = true;
            DataLocal._sole.Save();
            CreateFirstUse();
            return;
        }
        Manage._sole.mScene._nextScene = "AR";
    }

    void Start()
    {
        int id = DataManage._sole.GetDataDownLoad(downLoadId).imageId;

        InitDownFile();
        ReadVersion();
        // count is the queue size at start and is the denominator of the download progress.
        count = UpdateQue.Count;

        if(count == 0)
        {
            GameObject ob = CreateButton(this.gameObject, 4002, OnclickEnter).gameObject;
            CreateImage(ob, id);
        }
        else
        {
            slider = UISlider.Get(this.gameObject);
            slider.Set(0.01f, 4004, 4005, DownloadEnd);
            mDown = CreateButton(slider.gameObject, 4001, OnclickDownload);
            mDown._ImageId = id;
        }

        InvokeRepeating("UpdateInvoke", 0.1f, 0.1f);//这个不能再update中使用，影响下载速度
    }

    //初始化客户端资源文件
    void InitDownFile()
    {
        DataDownLoad data = DataManage._sole.GetDataDownLoad(downLoadId);
        List<string> names = DataManage._sole.GetArDownLoadForTag(data.tag);
        foreach (var item in names)
        {
            FileData fd = new FileData();
            fd.Name = item;
            ClientFiles.Add(item, fd);
        }
    }

    //读取xml
    void ReadVersion()
    {
        // Version.xml must already exist in the persistent folder; XmlReader.Create throws if it
        // is missing.
        XmlReader reader = XmlReader.Create(Application.persistentDataPath + "/" + "Version.xml");
        XmlSerializer serializer = new XmlSerializer(typeof(List<FileData>));
        ServerFiles = (List<FileData>)serializer.Deserialize(reader);
        reader.Close();
        // Files the server no longer lists are deleted before hashes are compared.
        DeleteLocalFile();//删除本地无用文件
        FileCompare();
    }

    void UpdateInvoke()
    {
        if (this.isNext == false)
            return;
        if (UpdateQue.Count > 0)
            GetNewAsset();
    }

    //删除本地无用文件
    void DeleteLocalFile()
    {
        DirectoryInfo info = new DirectoryInfo(Application.persistentDataPath);
        var localFiles = info.GetFiles();

        List<string> names = new List<string>();
        foreach (var item in ServerFiles)
            names.Add(item.Name);

        //删除无用文件
        for (int i = 0; i < localFiles.Length; i++)
        {
            if (names.Contains(localFiles[i].Name))
                continue;
            // Version.xml and Setting.txt are kept even when the server list does not name them.
            if (localFiles[i].Name == "Version.xml" || localFiles[i].Name == "Setting.txt")
                continue;
            File.Delete(Application.persistentDataPath + "/" + localFiles[i].Name);
        }
    }

    //客户端文件比较，并加入需要更新的队列
    void FileCompare()
    {
        foreach (var item in ServerFiles)
        {
            // Server files outside this entry's tag are skipped, so each tile downloads only its
            // own files.
            if (!ClientFiles.ContainsKey(item.Name))
                continue;
            if (File.Exists(Application.persistentDataPath + "/" + item.Name))
            {
                byte[] file = File.ReadAllBytes(Application.persistentDataPath + "/" + item.Name);
                MD5 md5 = MD5.Create();//实例化一个md5对像
                byte[] md5s = md5.ComputeHash(file);
                string md5b = string.Empty;
                // The hash string joins each byte's decimal value with no separator, and it is
                // compared as is with Version, so the server list must hold versions in that same
                // form.
                foreach (var item2 in md5s)
                {
                    md5b += Convert.ToString(item2);
                }

                if (md5b != item.Version)
                    UpdateQue.Enqueue(item);
            }
            else
            {
                // A file that is missing locally is always queued.
                UpdateQue.Enqueue(item);
            }
        }
    }

    void GetNewAsset()
    {
        if (UpdateQue.Count > 0)
        {
            isNext = false;
            select = UpdateQue.Dequeue();
            Debug.Log("正在更新文件" + select.Name +"……");
            // Backslashes in the server path become forward slashes for the request.
            Manage._sole.mHttp.GetNewAsset(select.HttpName.Replace('\\','/'), OnDownAssetOver, OnDownError);
        }
    }

    void OnDownAssetOver(WWW w)
    {
        if(m_explain != null)
        {
            Destroy(m_explain);
        }

        // The downloaded bytes overwrite the file under its plain name in the persistent folder.
        File.WriteAllBytes(Application.persistentDataPath + "/" + select.Name, w.bytes);

        // Progress is finished files over the starting count: with count 4 and one file still
        // queued, this gives 0.75, which becomes the slider's upper bound.
        mValue = (float)(count - UpdateQue.Count) / count;
        slider.mMax = mValue;
        isNext = true;
        Manage._sole.mScene.MemoryUnLoad();
    }

    void OnDownError(WWW w)
    {
        // The error notice is created only once and is removed by the next successful download.
        if(m_explain == null)
        {
            m_explain = CreateExplain(gameObject.transform.parent.gameObject, "资源更新失败，请检查网络设置!", new Vector3(0,-315,0), 999);
        }
        // The failed file goes to the back of the queue and is tried again later, with no limit on
        // attempts.
        UpdateQue.Enqueue(select);
        isNext = true;
    }

    void CreateTryUse()
    {
        GameObject mask = CreateChild(gameObject.transform.parent.gameObject, Vector3.zero, "");
        Image img = mask.AddComponent<Image>();
        img.rectTransform.sizeDelta = new Vector2(4000, 4000);
        img.color = new Color(0, 0, 0, 88f / 255f);

        GameObject bottom = CreateImage(mask, 4011).gameObject;
        // The panel is shifted right by half the screen width less half its own width.
        bottom.transform.localPosition = new Vector3((Screen.width / 2) - bottom.GetComponent<Image>().rectTransform.sizeDelta.x / 2, 0, 0);
        CreateButton(bottom, 4003, OnclickCloseLead);
        CreateButton(bottom, 4004, OnclickToTryUse);
    }

    void CreateFirstUse()
    {
        GameObject mask = CreateChild(gameObject.transform.parent.gameObject, Vector3.zero, "");
        Image img = mask.AddComponent<Image>();
        img.rectTransform.sizeDelta = new Vector2(4000, 4000);
        img.color = new Color(0, 0, 0, 88f / 255f);

        GameObject bottom = CreateImage(mask, 4012).gameObject;
        bottom.transform.localPosition = new Vector3((Screen.width / 2) - bottom.GetComponent<Image>().rectTransform.sizeDelta.x / 2, 0, 0);
        CreateButton(bottom, 4003, OnclickCloseLead);
        CreateButton(bottom, 4005, OnclickAudio);
    }

    void OnclickCloseLead(GameObject go)
    {
        Manage._sole.mSound.PlayMusic(null);
        // The button's parent is the panel and its grandparent is the mask, so this removes the
        // whole overlay and stops any music.
        Destroy(go.transform.parent.parent.gameObject);
    }

    void OnclickToTryUse(GameObject go)
    {
        // Goes to the AR scene; loadName was already set in OnclickEnter.
        Manage._sole.mScene._nextScene = "AR";
    }

    void OnclickAudio(GameObject go)
    {
        // Toggles the eye-protection music on and off.
        if (!Manage._sole.mSound._isplayingMusic)
        {
            Manage._sole.mSound.PlayMusic("EyeProtect.mp3");
        }
        else
        {
            Manage._sole.mSound.PlayMusic(null);
        }
    }

    /// <summary>
    /// 用于客户端一本地文件进行比较的类
    /// </summary>
    public class FileData
    {
        /// <summary>
        /// Name is the local file name, HttpName is the server path and Version is the expected
        /// hash string.
        /// </summary>
        public string Name;
        public string HttpName;
        public string Version;
    }
}
