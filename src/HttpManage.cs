/*
 * Wraps Unity WWW requests in coroutines running on this component, building asset URLs from a
 * fixed server root plus a per-platform folder chosen in Awake. Each public method starts one
 * coroutine that waits for the response and then calls either the success callback or the error
 * callback, if one was supplied. Because the coroutines belong to this component,
 * StopAllCoroutines on it abandons every pending request.
 */
using System;
using System.Collections;
using UnityEngine;


public class HttpManage : MonoBehaviour
{
    string AssetIp = "http://assets.example/mbar";
    string Platform = string.Empty;
    private void Awake()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            Platform = @"/Android/";
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Platform = @"/IOS/";
        }
        else
        {
            // The editor and all other platforms reuse the Android folder.
            Platform = @"/Android/";
        }
    }

    IEnumerator WWW_Post(string Url, WWWForm form, Action<WWW> CallBack, Action<WWW> CallError)
    {
        WWW w;

        // With no form the request is a GET; a form turns it into a POST.
        if (form == null)
        {
            w = new WWW(Url);
        }
        else
        {
            w = new WWW(Url, form);
        }

        yield return w;
        // If the request fails and no error callback was given, no callback is called.
        if (w.error != null && CallError != null)
        {
            CallError(w);
        }
        else if (CallBack != null && w.error == null)
        {
            CallBack(w);
        }
    }

    /// <summary>
    ///  xml文件版本更新检查 
    /// </summary>  
    public void VersionUpdate(Action<WWW> CallBack, Action<WWW> CallError)
    {
        StartCoroutine(WWW_Post(AssetIp + Platform + "Version.xml", null, CallBack, CallError));
    }

    public void GetNewAsset(string AssetName, Action<WWW> CallBack, Action<WWW> CallError)
    {
        StartCoroutine(WWW_Post(AssetIp + Platform + AssetName, null, CallBack, CallError));
    }

    public void Post(string url, string data, Action<WWW> CallBack, Action<WWW> CallError)
    {
        WWWForm form = new WWWForm();
        // The string is sent as a single form field named data.
        form.AddField("data", data);
        StartCoroutine(WWW_Post(url, form, CallBack, CallError));
    }

    public void Post(string url, WWWForm from, Action<WWW> CallBack, Action<WWW> CallError)
    {
        StartCoroutine(WWW_Post(url, from, CallBack, CallError));
    }
}
