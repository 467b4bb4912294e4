/*
 * Plain record giving a model's id and the names of its bundle, shader and texture.
 */
using UnityEngine;

public class DataModel {
    public int id;
    public string BundleName;
    public string ShaderName;
    public string TextureName;
}
