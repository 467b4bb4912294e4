// Stand-in for the Vuforia AR camera SDK: only what src/ calls. A dataset is its XML file; loading it
// makes one object with an ImageTargetBehaviour for each ImageTarget named there. The host's found and
// lost commands set a target's status, which reaches every registered ITrackableEventHandler.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;

namespace Vuforia
{
    public static class VuforiaRuntimeUtilities
    {
        public static bool IsVuforiaEnabled() => true;
    }

    public static class VuforiaUnity
    {
        public enum StorageType { STORAGE_APP, STORAGE_APPRESOURCE, STORAGE_ABSOLUTE }
    }

    public class TrackerManager
    {
        public static TrackerManager Instance { get; } = new TrackerManager();
        readonly ObjectTracker tracker = new ObjectTracker();
        public T GetTracker<T>() where T : class => tracker as T;
    }

    public class ObjectTracker
    {
        public DataSet CreateDataSet() => new DataSet();
        public bool ActivateDataSet(DataSet dataSet) => true;
    }

    public class DataSet
    {
        /// <summary>False when the dataset file is missing.</summary>
        public bool Load(string path, VuforiaUnity.StorageType storageType)
        {
            if (!File.Exists(path)) return false;
            foreach (var e in XDocument.Load(path).Descendants("ImageTarget"))
            {
                string name = (string)e.Attribute("name");
                var target = new GameObject(name).AddComponent<ImageTargetBehaviour>();
                target.ImageTarget = new ImageTarget { Name = name };
                target.TrackableName = name;
            }
            return true;
        }
    }

    public class ImageTarget
    {
        public string Name { get; set; }
    }

    public interface ITrackableEventHandler
    {
        void OnTrackableStateChanged(TrackableBehaviour.Status previousStatus, TrackableBehaviour.Status newStatus);
    }

    public class TrackableBehaviour : MonoBehaviour
    {
        public enum Status { NOT_FOUND, UNKNOWN, UNDEFINED, DETECTED, TRACKED, EXTENDED_TRACKED }
        readonly List<ITrackableEventHandler> handlers = new List<ITrackableEventHandler>();
        public string TrackableName { get; set; }
        public Status CurrentStatus { get; private set; } = Status.NOT_FOUND;
        public void RegisterTrackableEventHandler(ITrackableEventHandler handler) => handlers.Add(handler);

        /// <summary>The camera sees the card, or loses it: every registered handler hears of it.</summary>
        public void SetStatus(Status status)
        {
            Status previous = CurrentStatus;
            CurrentStatus = status;
            foreach (var h in handlers.ToList()) h.OnTrackableStateChanged(previous, status);
        }
    }

    public class ImageTargetBehaviour : TrackableBehaviour
    {
        public ImageTarget ImageTarget { get; set; }
    }

    public class CameraDevice
    {
        public static CameraDevice Instance { get; } = new CameraDevice();
        public bool running { get; private set; } = true;
        public bool Start() { running = true; Debug.Log("camera started"); return true; }
        public bool Stop() { running = false; Debug.Log("camera stopped"); return true; }
    }

    public class BackgroundPlaneAbstractBehaviour : MonoBehaviour { }
    public class CloudRecoAbstractBehaviour : MonoBehaviour { }
    public class CylinderTargetAbstractBehaviour : MonoBehaviour { }
}
