/*
 * Lazily created singleton holding user settings stored as JSON in Setting.txt in the persistent
 * folder. If the file is missing, defaults with musicOpen, protectOpent and sourOpen set to true
 * are written to it at once. Changes to mData stay in memory until Save rewrites the whole file.
 */
using UnityEngine;
using LitJson;

public class DataLocal {

    public data mData;
    public bool isNoNetWork;

    DataLocal()
    {
        string path = Application.persistentDataPath + "/Setting.txt";
        if(System.IO.File.Exists(path))
        {
            string data = System.IO.File.ReadAllText(path);
            mData = JsonMapper.ToObject<data>(data);
        }
        else
        {
            mData = new data();
            mData.musicOpen = true;
            mData.protectOpent = true;
            mData.sourOpen = true;
            string info = LitJson.JsonMapper.ToJson(mData);
            System.IO.File.WriteAllText(path, info);
        }
    }

    public class data
    {
        public bool tryUse;
        public bool firstUse;
        public string phone;
        public string token;
        public bool isActive;
        public bool musicOpen;
        public bool protectOpent;
        public bool sourOpen;
    }

    public void Save()
    {
        string path = Application.persistentDataPath + "/Setting.txt";
        string info = LitJson.JsonMapper.ToJson(mData);
        System.IO.File.WriteAllText(path, info);
    }

    private static DataLocal sole;
    public static DataLocal _sole
    {
        get
        {
            if (sole == null)
                sole = new DataLocal();
            // The constructor is private, so this getter is the only way to get an instance, and
            // the file is read on first access.
            return sole;
        }
    }
}
