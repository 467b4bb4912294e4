/*
 * Plain record describing an image: id, name, tag, explanation text, url, x and y values and an
 * isFit flag.
 */
using UnityEngine;

/// <summary>
/// 图片数据类
/// </summary>
public class DataImage {
    public int id;
    public string name;
    public string tag;
    public string explain;
    public string url;
    public float x;
    public float y;
    public int isFit;
}
