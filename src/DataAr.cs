/*
 * Plain record for one AR target: its name and tag, its model asset, up to two base assets and two
 * display names.
 */
using UnityEngine;

public class DataAr {
    public string name;
    public string tag;
    public string asset;
    public string baseAsset;
    public string baseAsset2;
    public string cName;
    public string eName;
}
