/*
 * Connects a Vuforia trackable to the AR messages. Registered as the trackable's event handler, it
 * sends F_Found for detected, tracked or extended-tracked states and F_Lost for any other, passing
 * the trackable's name. F_Found is sent only when the app is activated, the dataset name contains
 * "Test", or the app runs in the Windows editor. Otherwise View_AR is asked to show its activation
 * screen.
 */
using UnityEngine;

namespace Vuforia
{
    public class Ar_Event : MonoBehaviour, ITrackableEventHandler
    {

        private TrackableBehaviour mTrackableBehaviour;

        void Start()
        {
            mTrackableBehaviour = GetComponent<TrackableBehaviour>();
            // Without a TrackableBehaviour on the object, no handler is registered and no messages
            // are ever sent.
            if (mTrackableBehaviour)
            {
                mTrackableBehaviour.RegisterTrackableEventHandler(this);
            }
        }

        #region PUBLIC_METHODS

        /// <summary>
        /// 状态改变
        /// </summary>
        /// <param name="previousStatus">上一次状态</param>
        /// <param name="newStatus">当前状态</param>
        public void OnTrackableStateChanged(
                TrackableBehaviour.Status previousStatus,
                TrackableBehaviour.Status newStatus)
        {
            if (newStatus == TrackableBehaviour.Status.DETECTED ||
                newStatus == TrackableBehaviour.Status.TRACKED ||
                newStatus == TrackableBehaviour.Status.EXTENDED_TRACKED)
            {
                OnTrackingFound();
            }
            else
            {
                // Every other status, including one that follows an earlier lost state, is
                // reported as lost again.
                OnTrackingLost();
            }
        }

        #endregion //PUBLIC_METHODS

        #region PRIVATE_METHODS

        //识别触发
        void OnTrackingFound()
        {
            //广播AR触发的广播
            if (global::DataLocal._sole.mData.isActive || global::ArLoadDataSet.loadName.Contains("Test") || Application.platform == RuntimePlatform.WindowsEditor)
                this.gameObject.SendMessage("F_Found", mTrackableBehaviour.TrackableName, SendMessageOptions.DontRequireReceiver);
            else
                GameObject.Find("Root 2D").GetComponent<global::View_AR>().ShowActive();
        }

        //识别失去
        void OnTrackingLost()
        {
            // The receivers are optional, so an object without ARTrigger ignores the message.
            this.gameObject.SendMessage("F_Lost", mTrackableBehaviour.TrackableName, SendMessageOptions.DontRequireReceiver);
        }

        #endregion //PRIVATE_METHODS
    }
}
