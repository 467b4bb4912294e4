/*
 * Switches scenes through an intermediate Loading scene. Setting _nextScene queues the images
 * tagged for the target in AssetManage and then loads Loading, and LoadNextScene later loads the
 * stored target. Every load stops background music first and frees unused assets afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SceneManage : MonoBehaviour
{
    private string mNextScene;


	public string _nextScene
	{
		get { return mNextScene; }

		set
		{
		    mNextScene = value;

			// Tags are matched by substring, as in GetImageIdForTag, and the AssetManage queue is
			// reset before the new names are added.
			List<int> ids = DataManage._sole.GetImageIdForTag(value);

			Debug.Log(ids.Count);

			AssetManage._sole.ClearAsset();
		    AssetManage._sole.value = 0;

			foreach (var id in ids)
			{
				AssetManage._sole.AddAsset(DataManage._sole.GetDataImage(id).name);
			}

            LoadScene("Loading");
        }
	}

	void Start()
	{
		GameTimer.AddGameTime(gameObject, 10, true, 0, AutoUnloadMemory);
	}

	public void LoadNextScene()
	{
		LoadScene(mNextScene);
	}

    void LoadScene( string p_name)
    {
        Manage._sole.mSound.PlayMusic(null);
        StartCoroutine(Load(p_name));
    }

    public void MemoryUnLoad()
    {
        StartCoroutine(Unload());
    }

	void AutoUnloadMemory(GameObject go)
	{
		MemoryUnLoad();
	}
    IEnumerator Unload()
    {
        yield return new WaitForFixedUpdate();
        yield return Resources.UnloadUnusedAssets();
        GC.Collect();
    }

    IEnumerator Load(string p_name)
    {
        // Unloading and collecting run only after the new level has finished loading.
        yield return Application.LoadLevelAsync(p_name);
        yield return Resources.UnloadUnusedAssets();
        GC.Collect();
    }

	public void ToEyeProtect(GameObject go)
	{
		_nextScene = "Eye";
	}
}
