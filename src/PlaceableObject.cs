/*
 * Serializable data shapes for an asset bundle manifest: a list of bundles, each with a name, a
 * hash and a size.
 */
using UnityEngine;

[System.Serializable]
public class ModelAssetBundleManifest
{
    public string name;
    public string hashBundle;
    public long size;
}

[System.Serializable]
public class ModelListAssetBundleManifest
{
    public System.Collections.Generic.List<ModelAssetBundleManifest> bundles;
    public ModelListAssetBundleManifest()
    {

    }
}
