/*
 * Runs the startup update. It creates the persistent Manage object and its managers, fetches the
 * server's Version.xml after the logo fades in, deletes local files the server no longer lists,
 * and queues files that are missing or whose MD5 differs. UpdateInvoke, repeating every 0.1
 * seconds, then retries a slow version check, animates the progress bar, starts one download at a
 * time while isNext allows it, and calls GameInit once the bar is full.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

public class VersionUpdate : MonoBase
{
	Queue<FileData> UpdateQue =new Queue<FileData >();
	List<FileData> ServerFiles;
	List<FileData> ClientFiles;
	/// <summary>
	/// Only asset bundles named here are downloaded; other .assetbundle entries in Version.xml are
	/// skipped.
	/// </summary>
	List<string> need=new List<string>();
	FileData select;
	/// <summary>
	/// True when no download is in flight, so the tick may start the next download or finish.
	/// </summary>
	private bool isNext;
	int count;

    private Image mSlider;
	private Text mText;
	/// <summary>
	/// Set far ahead once an answer arrives, which stops the 5 second retry in UpdateInvoke.
	/// </summary>
	float m_SendTime;
	GameObject m_explain;

	void Awake()
	{
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		GameObject go = new GameObject();
		Manage._sole.mHttp = go.AddComponent<HttpManage>();
		Manage._sole.mScene = go.AddComponent<SceneManage>();
		Manage._sole.mSound = go.AddComponent<SoundManage>();
		go.AddComponent<AssetManage>();
		go.AddComponent<MouseTouch>();
		go.AddComponent<RuntimeDebug>();
		DontDestroyOnLoad(go);
		go.name = "Manage";

        need.Add("a027.assetbundle");
        need.Add("a029.assetbundle");
        need.Add("a050.assetbundle");
        need.Add("a085.assetbundle");

        need.Add("an06_base.assetbundle");
        need.Add("an05_base.assetbundle");
        need.Add("an01_base.assetbundle");
        need.Add("an01_base.assetbundle");

        need.Add("appear.assetbundle");
        need.Add("light.assetbundle");    
	}
    // Use this for initialization

    void Start()
    {
		GetComponent<CanvasScaler>().referenceResolution = new Vector2(Screen.width,Screen.height);
	    xScale = Screen.width/1024f;
	    yScale = Screen.height/768f;
	    vScale = new Vector3(xScale,yScale,1);
		Tween t=transform.FindChild("Image/Logo").gameObject.AddComponent<Tween>();
	    t.TweenColor(0, 1, new Color(1, 1, 1, 0), Color.white);
		t.onEnd = GetVersion;

		InvokeRepeating("UpdateInvoke", 0.1f, 0.1f);
    }

    void GetVersion()
    {
	    m_SendTime = Time.time;
		Manage._sole.mHttp.VersionUpdate(OnGetBack, OnGetBackError);
    }

	void UpdateInvoke()
	{
	    // mSlider is assigned only when OnGetBack has queued files, so until then the tick only
	    // watches the version request timeout.
	    if (mSlider==null)
	    {
		    if (Time.time-m_SendTime >= 5&&m_explain==null)
		    {
			    m_explain = CreateExplain(gameObject, "当前网络状态较差,正在玩命加载中!", new Vector3(0, -200 * yScale, 0), 3);
                // Abandons the pending request before sending a new one, so a late answer to the
                // old request never reaches a callback.
                Manage._sole.mHttp.StopAllCoroutines();
			    GetVersion();
		    }
		    return;
	    }

        // count is at least 1 here because mSlider exists only when the queue was non-empty.
        // Example: count 4 with 1 file left gives v = 0.75, and the fill rises 0.01 per tick
        // toward it; once v is 1, the fill keeps rising until it reaches 1.
        float v = (float)(count-UpdateQue.Count)/count;

        if (mSlider.fillAmount + 0.01f <= v || v == 1)
        {
            mSlider.fillAmount += 0.01f;
        }

        
        mText.text = "一大波萌宝    正在路上" + (int) (mSlider.fillAmount*100 )+ "%";

		if (!isNext)
        {
            return;
        }

	    // GameInit runs only after the queue is empty and the bar has visibly filled.
	    if (UpdateQue.Count > 0)
	    {
		    GetNewAsset();
	    }
	    else if (mSlider.fillAmount >= 1)
	    {
		    GameInit();
	    }

    }


    void OnGetBack(WWW w)
    {
	    m_SendTime = Time.time + 9999;
		if (m_explain != null)
		{
			Destroy(m_explain);
		}
		Debug.Log(w.text);

		File.WriteAllBytes(Application.persistentDataPath + "/Version.xml", w.bytes);

        XmlReader reader = XmlReader.Create(Application.persistentDataPath + "/Version.xml");
        XmlSerializer serializer = new XmlSerializer(typeof(List<FileData>));
        ServerFiles = (List<FileData>)serializer.Deserialize(reader);
        reader.Close();

		DeleteLocalFile();

        FileCompare();

        count = UpdateQue.Count;

        // With nothing to download, the game starts at once and the slider is never set up.
        if (UpdateQue.Count > 0)
        {
			isNext = true;
	        Tween t = transform.Find("Slider").gameObject.AddComponent<Tween>();
	        t.TweenColor(0, 1, new Color(1, 1, 1, 0), Color.white);

            mSlider = transform.Find("Slider/Target").GetComponent<Image>();
            mSlider.gameObject.AddComponent<Tween>().TweenColor(0, 1, new Color(1, 1, 1, 0), Color.white);
            mText = transform.Find("Slider/Text").GetComponent<Text>();
	        mText.color = Color.white;

            UIScroolDrag mDrag = transform.Find("Rect").GetComponent<UIScroolDrag>();
	        mDrag.transform.GetChild(0).gameObject.SetActive(true);
            mDrag.transform.localScale = vScale;
            GameTimer.AddGameTime(mDrag.gameObject,8,false,1,mDrag.Next);
        }
		else
		{
			GameInit();
		}
	}

    void OnGetBackError(WWW w)
    {
	    m_SendTime = Time.time + 9999;
		// A stored phone value lets the game start offline; otherwise a message is shown.
		if (DataLocal._sole.mData.phone != null)
		{
			DataLocal._sole.isNoNetWork = true;
			GameInit();
		}
		else
		{
			if (m_explain == null)
			{
				m_explain = CreateExplain(gameObject, "世界上最遥远的距离就是没网,请检查网络设置!", new Vector3(0, -200 * yScale, 0), 999);
			}
		}

		// The retry is scheduled in both branches, so the version check repeats 1.5 seconds after
		// each failure.
		Invoke("GetVersion", 1.5f);
    }

    void DeleteLocalFile()
    {
        DirectoryInfo dic = new DirectoryInfo(Application.persistentDataPath);
        FileInfo[] files=dic.GetFiles();

        List<string> names = new List<string>();
        foreach (FileData t in ServerFiles)
        {
            names.Add(t.Name);
        }

        foreach (FileInfo file in files)
        {
            if (!names.Contains(file.Name) && file.Name != "Version.xml" && file.Name != "Setting.txt")
            {
                File.Delete(Application.persistentDataPath + "/" + file.Name);
            }
        }
    }

    void FileCompare()
    {
        foreach (FileData fi in ServerFiles)
        {
	        if (fi.Name.Contains(".assetbundle")&&!need.Contains(fi.Name))
	        {
		        continue;
	        }

            string path = LocalPath(fi.Name);
            // Names that resolve outside the persistent folder give null, so those files are
            // neither queued nor written.
            if (path == null)
            {
                continue;
            }

            if (File.Exists(path))
            {
                byte[] data = File.ReadAllBytes(path);
                MD5 md5 = MD5.Create();
                byte[] md5data = md5.ComputeHash(data);
                string str = string.Empty;
                foreach (var by in md5data)
                {
                    // Bytes are appended as decimal numbers without separators, so bytes 10 and
                    // 255 give 10255; Version must use the same form to match.
                    str += Convert.ToString(by);
                }
                if (str != fi.Version)
                {
                    UpdateQue.Enqueue(fi);
                }
            }
            else
            {
                UpdateQue.Enqueue(fi);
            }
        }               
    }

    void GetNewAsset()
    {
        if (UpdateQue.Count > 0)
        {
	        isNext = false;
			select = UpdateQue.Dequeue();
			string url = select.HttpName.Replace('\\', '/');
			Manage._sole.mHttp.GetNewAsset(url, OnDownAssetOver,OnDownError);
        }
    }

	void OnDownAssetOver(WWW w)
	{
		if (m_explain != null)
		{
			Destroy(m_explain);
		}
		string path = LocalPath(select.Name);
		if (path != null)
		{
			File.WriteAllBytes(path, w.bytes);
		}
		isNext = true;
		Manage._sole.mScene.MemoryUnLoad();
	}

	private static string LocalPath(string name)
	{
		string root = Path.GetFullPath(Application.persistentDataPath + "/");
		string full = Path.GetFullPath(Application.persistentDataPath + "/" + name);
		// Returns the resolved path only when it lies strictly inside the folder. A name like ../x
		// resolves outside the folder and an empty name resolves to the folder itself, so both
		// give null.
		return full.Length > root.Length && full.StartsWith(root, StringComparison.Ordinal) ? full : null;
	}

	void OnDownError(WWW w)
	{
		// Puts the failed file at the back of the queue and reopens isNext, so the next tick
		// retries it after any other queued files.
		UpdateQue.Enqueue(select);
		if (m_explain == null)
		{
			m_explain = CreateExplain(gameObject, "资源更新失败，请检查网络设置!", new Vector3(0, -200, 0), 999);
		}
		isNext = true;
	}

	void GameInit()
	{
		isNext = false;
		// Setting the scene name queues the images tagged Main and opens the Loading scene, which
		// makes DataManage load its tables if it has not already done so.
		Manage._sole.mScene._nextScene = "Main";
	}

	/// <summary>
	/// One entry of Version.xml: the local file name, the server path, and the expected MD5 text
	/// that FileCompare checks.
	/// </summary>
	public class FileData
    {
        public string Name;
        public string HttpName;
        public string Version;

    }
}
