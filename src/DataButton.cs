/*
 * Plain data record holding a button's id, its image id and its group number.
 */
using UnityEngine;

public class DataButton {
    public int id;
    public int imageId;
    public int group;
}
