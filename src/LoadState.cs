/*
 * Holds a loading flag and a 0-to-1 progress value, copied from a Unity resource, asset bundle or
 * WWW request on each UpdateProgress call, plus a shared already-finished instance.
 */
using UnityEngine;

public class LoadState {

    static private LoadState completeState;
    /// <summary>
    /// Lazily creates one instance and returns that same object on each call, so an UpdateProgress
    /// call on it changes what every holder sees.
    /// </summary>
    static public LoadState CompleteState {
        get {
            if (completeState == null) {
                completeState = new LoadState();
                completeState.isDone = true;
                completeState.progress = 1.0f;
            }
            return completeState;
        }
    }

    public bool isDone;
    public float progress;

    public void UpdateProgress(ResourceRequest resourceRequest) {
        isDone = resourceRequest.isDone;
        progress = resourceRequest.progress;
    }

    public void UpdateProgress(AssetBundleCreateRequest assetBundleCreateRequest) {
        isDone = assetBundleCreateRequest.isDone;
        progress = assetBundleCreateRequest.progress;
    }

    public void UpdateProgress(WWW www) {
        isDone = www.isDone;
        progress = www.progress;
    }
}
