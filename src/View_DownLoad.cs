/*
 * Builds the download screen: background images, a back button and one DownLoad tile per id from
 * DataManage, each given OpenWeb for opening the shop page. While the web view is open, the back
 * button closes it and shows the tiles again; otherwise it moves to the Main scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 下载窗口
/// </summary>
public class View_DownLoad : MonoBase
{
    GameObject parent2;
    WebViewObject web;

    bool isVisible = false;
	// Use this for initialization
	void Start ()
    {
        web = this.gameObject.AddComponent<WebViewObject>();
        GameObject parent = CreateChild(gameObject, Vector3.zero, "");
        CreateImage(parent, 4001);
        CreateImage(parent, 1005);
        CreateImage(parent, 1032);
        CreateImage(parent, 1030);
        CreateImage(parent, 4007);
        CreateButton(parent, 3001, OnclickBack);
        parent2 = CreateChild(parent, Vector3.zero, "Parent2");

        // The canvas reference resolution is set to the current screen size.
        GetComponent<CanvasScaler>().referenceResolution = new Vector2(Screen.width, Screen.height);

        int[] ids = DataManage._sole.GetArDownLoadIds();
        // Tiles take these positions in id order; there are three slots.
        Vector3[] positions = new Vector3[3];
        positions[0] = new Vector3(0, 170, 0);
        positions[1] = new Vector3(-235, -192, 0);
        positions[2] = new Vector3(204, -192, 0);
        int count = 0;
        foreach (var item in ids)
        {
            DataDownLoad data = DataManage._sole.GetDataDownLoad(item);
            DownLoad dw = CreateChild(parent2, positions[count], data.id.ToString()).AddComponent<DownLoad>();
            dw.downLoadId = data.id;
            dw.mOpenWeb = OpenWeb;
            count++;
        }
	}

    void OnclickBack(GameObject go)
    {
        Manage._sole.mSound.PlaySound("tick.wav");
        if(isVisible)
        {
            isVisible = false;
            // Loading an empty address before hiding the view clears the current page.
            web.LoadURL(string.Empty);
            web.SetVisibility(false);
            parent2.SetActive(true);
        }
        else
            Manage._sole.mScene._nextScene = "Main";
    }

    //开启网页
    void OpenWeb()
    {
        StartCoroutine(OpenWebView("http://www.shop.example/wap.html"));
    }

    IEnumerator OpenWebView(string url)
    {
        parent2.SetActive(false);
        web.Init();
        web.LoadURL(url);
        // The view keeps a top margin of 77 scaled by yScale and fills the rest of the screen.
        web.SetMargins(0, (int)(77 * yScale), 0, 0);
        web.SetVisibility(true);
        isVisible = true;

        yield return 0;
    }
}
