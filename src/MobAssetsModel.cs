/*
 * Holds a mob's loaded prefab and preview sprite, set by the constructor.
 */
using UnityEngine;

public class MobAssetsModel
{
    public Sprite mobPreview;
    public GameObject mobPrefab;

    public MobAssetsModel(GameObject prefab, Sprite avatar)
    {
        mobPrefab = prefab;
        mobPreview = avatar;
    }
}
