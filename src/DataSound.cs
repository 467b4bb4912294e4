/*
 * Plain record pairing a sound id with its name.
 */
using UnityEngine;

public class DataSound {
    public int id;
    public string name;
}
