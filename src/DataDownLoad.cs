/*
 * Plain record for one download entry: id, tag, dataset file name (xml) and image id.
 */
using UnityEngine;

public class DataDownLoad   {
    public int id;
    public string tag;
    public string xml;
    public int imageId;
}
