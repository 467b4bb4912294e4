/*
 * Attached to each loaded model. On Start it adds two audio sources, plays the name clip in
 * Chinese or English depending on IsChina, and hooks model clicks. Each click, unless a state clip
 * is playing, flips between two states. It then plays that state's clip unless closeSound is set,
 * cross-fades the child Animator to that state's animation and reports the state as 1 or 2 to the
 * delegate given by SetDelegate.
 */
using UnityEngine;

public class PrefabSetting : MonoBehaviour {

    public static bool IsChina = true;
    public AudioClip cName;
    public AudioClip eName;

    public AudioClip cState1;
    public AudioClip cState2;

    public AudioClip eState1;
    public AudioClip eState2;

    AudioSource mSource;
    AudioSource mNameSource;
    public static bool closeSound = false;

    bool state1 = false;

    System.Action<int> mOnClickCreateBase;
	void Start () 
    {
        // A model created after leaving the card view starts in state 1, so its first click
        // switches to state 2.
        if (!Ar_mono.mInMain)
            state1 = true;
        mSource = this.gameObject.AddComponent<AudioSource>();
        mNameSource = this.gameObject.AddComponent<AudioSource>();
        if (IsChina)
            mNameSource.clip = cName;
        else
            mNameSource.clip = eName;
        mNameSource.Play();
        this.gameObject.AddComponent<InputTrigger>().mClickGameObject = OnclickModel;
	}

    public void SetDelegate(System.Action<int> act)
    {
        mOnClickCreateBase = act;
    }

    void OnclickModel(InputData dt)
    {
        mNameSource.Stop();
        // Clicks are ignored while a state clip is playing.
        if (!mSource.isPlaying)
        {
            state1 = !state1;

            if(!closeSound)
            {
                if (IsChina)
                {
                    mSource.clip = state1 ? cState1 : cState2;
                }
                else
                {
                    mSource.clip = state1 ? eState1 : eState2;
                }
                mSource.Play();
            }

            if (state1)
            {
                GetComponentInChildren<Animator>().CrossFade("Animation1", 0.1f);
            }
            else
            {
                GetComponentInChildren<Animator>().CrossFade("Animation2", 0.1f);
            }

            // The delegate must be set before the first click; Ar_mono sets it right after
            // instantiating the model.
            mOnClickCreateBase(state1 ? 1 : 2);
        }
    }

    public void PlayName()
    {
        mSource.Stop();
        if (mNameSource.isPlaying)
            return;
        if (IsChina)
            mNameSource.clip = cName;
        else
            mNameSource.clip = eName;
        mNameSource.Play();
    }
}
