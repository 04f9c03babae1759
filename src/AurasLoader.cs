/*
 * Caches prefabs under a caller-chosen name and loads missing ones asynchronously, from Resources
 * or from an asset bundle that DownloadingScreenManager holds under a bundle name. A cache hit
 * calls back at once. A miss starts a coroutine that waits for the request, stores the asset and
 * then calls back. The instance and the map are only set in Start, so earlier calls see null.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


// Singleton Loader
public class AurasLoader : MonoBehaviour
{
    private static AurasLoader instance;

    /// <summary>
    /// Keyed by name, not path, so two paths loaded under one name share whichever prefab was
    /// stored first.
    /// </summary>
    Dictionary<string, GameObject> loadedAurasMap;

    public static AurasLoader getInstance()
    {
        return instance;
    }

    public Dictionary<string, GameObject> getAurasMap()
    {
        return loadedAurasMap;
    }

    // Start is called before the first frame update
    void Start()
    {
        AurasLoader.instance = this;

        loadedAurasMap = new Dictionary<string, GameObject>();
    }

    public void clearCache()
    {
        loadedAurasMap.Clear();
        // Clearing the map first drops its references, so the unload can release prefabs that
        // nothing else still holds.
        Resources.UnloadUnusedAssets();
    }

    public void loadAssetsForAuras(string name, string path, System.Action<GameObject> callback = null)
    {
        if (!loadedAurasMap.ContainsKey(name))
        {
            StartCoroutine(loadAuras(name, path, callback));
        }
        else
        {
            callback?.Invoke(loadedAurasMap[name]);
        }
    }

    public void loadAssetsForAuras(string bundleName, string name, string path, System.Action<GameObject> callback = null)
    {
        if (!loadedAurasMap.ContainsKey(name))
        {
            StartCoroutine(loadAuras(bundleName, name, path, callback));
        }
        else
        {
            callback?.Invoke(loadedAurasMap[name]);
        }
    }

    IEnumerator loadAuras(string name, string path, System.Action<GameObject> callback)
    {
        ResourceRequest requestPrefab = Resources.LoadAsync<GameObject>(path);
        while (!requestPrefab.isDone)
        {
            yield return null;
        }

        // Rechecked because two calls for one name before either finishes start two coroutines.
        // The later one must not Add a duplicate key, which throws, and it calls back with the
        // prefab stored first.
        if (!loadedAurasMap.ContainsKey(name))
        {
            loadedAurasMap.Add(name, (GameObject)requestPrefab.asset);
        }

        callback?.Invoke(loadedAurasMap[name]);
    }

    IEnumerator loadAuras(string bundleName, string name, string path, System.Action<GameObject> callback)
    {
        ResourceRequest requestPrefab = DownloadingScreenManager.getInstance().getMapAssetBundle()[bundleName].LoadAssetAsync<GameObject>(path);
        while (!requestPrefab.isDone)
        {
            yield return null;
        }

        if (!loadedAurasMap.ContainsKey(name))
        {
            loadedAurasMap.Add(name, (GameObject)requestPrefab.asset);
        }

        callback?.Invoke(loadedAurasMap[name]);
    }
}
