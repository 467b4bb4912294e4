/*
 * Loads lookup tables from XML files in the persistent data folder into dictionaries when the
 * singleton is first requested, then serves lookups by id or name. The constructor reads every
 * table eagerly, so the files must already be on disk before any caller touches _sole. In the
 * shown flow, VersionUpdate downloads the files and then GameInit reaches this class through
 * SceneManage. Lookups return null for unknown keys, while the tag and name queries scan whole
 * tables.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

public class  DataManage 
{
	private DataManage()
	{
		InitImage();
		InitButton();
		InitAr();
		InitDownLoad();
	}
	private static DataManage sole;
	private Dictionary<int,DataImage> mImages = new Dictionary<int, DataImage>();
	private Dictionary<int, DataButton> mButtons = new Dictionary<int, DataButton>();
    private Dictionary<string, DataAr> mAr = new Dictionary<string, DataAr>();
    private Dictionary<int, DataDownLoad> mDown = new Dictionary<int, DataDownLoad>();
    private Dictionary<int, DataSound> mSound = new Dictionary<int, DataSound>();
    private Dictionary<int, DataModel> mModel = new Dictionary<int, DataModel>();



	public static DataManage _sole
    {
		get
		{
			if (sole == null)
			{
			    // The constructor runs every Init method, so a missing or malformed file throws
			    // here. In that case sole stays null and the next access tries again.
			    sole = new DataManage();
			}
			return sole;
		}
	}

	private void InitImage()
	{
	    List<DataImage> list = ReadXml<List<DataImage>>("DataImage.xml");
		foreach (var image in list)
		{
			// Dictionary.Add throws on a repeated key, so each id must appear only once in its
			// file.
			mImages.Add(image.id, image);
		}
	}

	private void InitButton()
    {
		List<DataButton> list = ReadXml<List<DataButton>>("DataButton.xml");
		foreach (var button  in list)
		{
			mButtons.Add(button.id, button);
		}
	}

    private void InitAr()
	{
		List<DataAr> list = ReadXml<List<DataAr>>("DataAr.xml");
		foreach (var ar in list)
		{
			mAr.Add(ar.name, ar);
		}
	}
    
    private void InitDownLoad()
	{
		List<DataDownLoad> list = ReadXml<List<DataDownLoad>>("DataDownLoad.xml");
		foreach (var down in list)
		{
			mDown.Add(down.id, down);
		}
	}
    
    private void InitSound()
	{
		List<DataSound> list = ReadXml<List<DataSound>>("dataButton.xml");
		foreach (var sound in list)
		{
			mSound.Add(sound.id, sound);
		}
	}
  
    private void InitModel()
	{
		List<DataModel> list = ReadXml<List<DataModel>>("dataButton.xml");
		foreach (var model in list)
		{
			mModel.Add(model.id, model);
		}
	}

    private T ReadXml<T>(string fileName ) 
    {
		XmlReader reader = XmlReader.Create(Application.persistentDataPath + "/"+fileName);
		XmlSerializer serializer = new XmlSerializer(typeof(T));
        // The whole file is deserialized as T, so its root element must match what XmlSerializer
        // produces for T, here a List of records.
        T v = (T)serializer.Deserialize(reader);      
		reader.Close();
		return v;
	}
	public DataSound GetDataSound(int id)
	{
		// Checking first makes a missing id return null instead of throwing KeyNotFoundException
		// from the indexer.
		if (!mSound.ContainsKey(id))
		{
			return null;
		}
		return mSound[id];
	}
	public DataImage GetDataImage(int id)
	{
		if (!mImages.ContainsKey(id))
		{
			return null;
		}
		return mImages[id];
	}
	public DataModel GetDataModel(int id)
	{
		if (!mModel.ContainsKey(id))
		{
			return null;
		}
		return mModel[id];
	}

	public DataButton GetDataButton(int id)
	{
		if (!mButtons.ContainsKey(id))
		{
			return null;
		}
		return mButtons[id];
	}

    public DataAr GetDataAr(string name)
	{
		if (!mAr.ContainsKey(name))
		{
			return null;
		}	
		return mAr[name];
	}
    
    public DataDownLoad GetDataDownLoad(int id)
	{
		if (!mDown.ContainsKey(id))
		{
			return null;
		}
		return mDown[id];
	}

    /// <summary>
    /// Works in two passes: first the AR names whose tag equals the argument exactly, then their
    /// asset and baseAsset names, skipping nulls and repeats. Example: entries A (asset a1, base b)
    /// and B (asset a2, base b) give a1, b, a2.
    /// </summary>
    public List<string> GetArDownLoadForTag(string tag)
    {
        List<string> list = new List<string>();

        foreach (var key in mAr.Keys)
        {
            if (mAr[key].tag == tag)
            {
                list.Add(key);
            }
        }

        List<string> l = new List<string>();

        foreach (var id in list)
        {
            if (!l.Contains(mAr[id].asset) && mAr[id].asset != null)
            {
                l.Add(mAr[id].asset);
            }

            if (!l.Contains(mAr[id].baseAsset) && mAr[id].baseAsset != null)
            {
                l.Add(mAr[id].baseAsset);
            }
        }
        return l;

    }


	public List<int> GetImageIdForTag(string tag)
    {
	    List<int> l = new List<int>();

	    foreach (var key in mImages.Keys)
	    {
		    // This is a substring match, not equality, so the tag Main also matches an image
		    // tagged MainMenu; images with no tag are skipped.
		    if(mImages[key].tag!=null&&mImages[key].tag.Contains(tag))
		    {
			    l.Add(key);
		    }
	    }

	   return l;
    }

    public string GetImageUrlForArId(string id)
    {
        // Throws when id is not an AR name. The image is found by comparing its explain text to
        // the AR's cName, and the first match that has a url is returned.
        string explain = mAr[id].cName;

        foreach (var key in mImages.Keys)
        {
            if (mImages[key].url != null && mImages[key].explain == explain)
            {
	            return mImages[key].url;
            }
        }
        return null;
    }

    public string GetArKeyForName(string name)
    {
        foreach (var key in mAr.Keys)
        {
            if (mAr[key].cName != null && mAr[key].cName == name)
            {
                return key;
            }
        }
        return null;
    }

    public int[] GetArDownLoadIds()
    {
        // Returns a new array, so callers cannot change the table's keys through it; the order
        // follows dictionary enumeration.
        int[] ids = new int[mDown.Count];
        mDown.Keys.CopyTo(ids, 0);
        return ids;
    }
}
