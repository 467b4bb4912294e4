using UnityEngine;

public class GameTimer : MonoBehaviour {

	public delegate void TimeEnd(GameObject go);

	private float mLength;
	private float mRemain;
	private int mLoopNumber = int.MaxValue;
	private bool mLoop;
	private TimeEnd mOnEnd;

	private void Update () {
		mRemain -= Time.deltaTime;
		if(mRemain <= 0){
			mLoopNumber--;
			if(mOnEnd != null){
				mOnEnd(this.gameObject);
			}
			// With loop set, the timer repeats forever. Otherwise end runs loopNumber times; a
			// count of 0 or less still runs it once.
			if(mLoop || mLoopNumber>0){
				mRemain = this.mLength;
			}else{
				Destroy(this);
			}
		}
	}

	/// <summary>
	/// Each call adds a new component. Destroying that component is the only way to stop the timer
	/// early.
	/// </summary>
	public static GameTimer AddGameTime(GameObject go, float length, bool loop = false, int loopNumber = 1, TimeEnd end = null){
		GameTimer gt = go.AddComponent<GameTimer>();
		gt.mLength = length;
		gt.mOnEnd = end;
		gt.mRemain = length;
		if(loop){
			gt.mLoop = loop;
		}else{
			gt.mLoopNumber = loopNumber;
		}
		return gt;
	}
}
