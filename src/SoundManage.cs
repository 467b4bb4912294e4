/*
 * Plays background music on one looping AudioSource and one-shot sounds on extra AudioSources,
 * loading clips through LoadFromPersistent with a callback. One-shot sources are tracked in mList.
 * A GameTimer callback registered in Start destroys the tracked sources that have finished, while
 * looping ones stay.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundManage : MonoBase
{

	private List<AudioSource> mList;
	private AudioSource mMusic;

	public bool _isplayingMusic
	{
		get
		{
			// This property is valid only after Start has created mMusic.
			return mMusic.isPlaying;
		}
	}

	void Start()
	{
		mMusic = gameObject.AddComponent<AudioSource>();
		mList = new List<AudioSource>();
		gameObject.AddComponent<AudioListener>();
		CloseOrOpenMusic(DataLocal._sole.mData.musicOpen);
		GameTimer.AddGameTime(gameObject, 1, true, 0, Remove);
	}

	private void Remove(GameObject go)
	{
		// The loop walks backwards so RemoveAt does not shift entries it has not visited yet.
		// Entries that compare equal to null, such as sources on destroyed objects, are dropped
		// first.
		for (int i = mList.Count - 1; i >= 0; i--)
		{
			if (mList[i] == null)
			{
				mList.RemoveAt(i);
				continue;
			}

			if (mList[i].loop)
			{
				continue;
			}

			if (!mList[i].isPlaying)
			{
				Destroy(mList[i]);
				mList.RemoveAt(i);
			}
		}
	}
	/// <summary>
	/// 播放bgm
	/// </summary>
	public void PlayMusic(string name = null)
	{
        // A null or empty name stops the current track; LoadScene relies on this before each scene
        // change.
        if (name == null || name == string.Empty)
        {
            mMusic.Stop();
            return;
        }

        LoadFromPersistent(name,new BackObject(playMusic));
	}

	public void SetMusicVolume(float v)
	{
		mMusic.volume = v;
	}

	public void CloseOrOpenMusic(bool open)
	{
		if (open)
		{
			// Only the volume changes, so a muted track keeps playing and becomes audible again
			// when reopened.
			mMusic.volume = 1;
		}
		else
		{
			mMusic.volume = 0;
		}
	}

	public void PlaySound(string name = "tick.wav")
	{
        if (name == null || name == string.Empty)
        {
            return;
        }

        LoadFromPersistent(name, new BackObject(playSound));
	}

	public void PlaySound(AudioClip ac)
	{
		AudioSource source = gameObject.AddComponent<AudioSource>();
		source.clip = ac;
		source.Play();
		mList.Add(source);
	}

	void playMusic(BackObject bo)
	{
		// GetAudioClip(true, true) requests a 3D, streamed clip.
		mMusic.clip = bo.w.GetAudioClip(true,true);
		mMusic.loop = true;
		mMusic.Play();
	}

	void playSound(BackObject bo)
	{
		AudioSource source = gameObject.AddComponent<AudioSource>();
		source.clip = bo.w.GetAudioClip(true, true);
		source.Play();
		mList.Add(source);
	}

	public void PlaySoundForGameObject(GameObject go,string name)
	{
	    if (go == null||name==null||name==string.Empty)
	    {
	        return;
	    }
        LoadFromPersistent(name, new BackObject(playGameObjectSound,go));
	}


	void playGameObjectSound(BackObject bo)
	{
        if (bo.mSource == null)
        {
            return;
        }

	    // The source is attached to the target object but still tracked, so Remove cleans it up
	    // once it finishes or once its object is gone.
	    AudioSource source = bo.mSource.AddComponent<AudioSource>();
	    source.clip = bo.w.GetAudioClip(true, true);
	    source.Play();
        mList.Add(source);
	}

}
