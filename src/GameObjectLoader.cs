/*
 * Keeps one name-keyed cache of loaded prefabs and fills it on demand, from Resources or from a
 * named asset bundle that DownloadingScreenManager provides. The public overloads answer from the
 * cache when the name is known. Otherwise a coroutine polls the load request once per frame,
 * stores the result and then invokes the optional callback. Both the static instance and the map
 * are assigned only in Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


// Singleton Loader
public class GameObjectLoader : MonoBehaviour
{
    private static GameObjectLoader instance;

    /// <summary>
    /// The name given by the caller is the key, so the same prefab loaded under two names is stored
    /// twice.
    /// </summary>
    Dictionary<string, GameObject> loadedObjectMap;

    public static GameObjectLoader getInstance()
    {
        return instance;
    }

    public Dictionary<string, GameObject> getObjectMap()
    {
        return loadedObjectMap;
    }

    // Start is called before the first frame update
    void Start()
    {
        GameObjectLoader.instance = this;

        loadedObjectMap = new Dictionary<string, GameObject>();
    }

    public void clearCache()
    {
        loadedObjectMap.Clear();
        // Runs after Clear so that the prefabs this map referenced can count as unused and be
        // released.
        Resources.UnloadUnusedAssets();
    }

    public void loadAssetsForObject(string name, string path, System.Action<GameObject> callback = null)
    {
        if (!loadedObjectMap.ContainsKey(name))
        {
            StartCoroutine(loadObjects(name, path, callback));
        }
        else
        {
            callback?.Invoke(loadedObjectMap[name]);
        }
    }

    public void loadAssetsForObject(string bundleName, string name, string path, System.Action<GameObject> callback = null)
    {
        if (!loadedObjectMap.ContainsKey(name))
        {
            StartCoroutine(loadObjects(bundleName, name, path, callback));
        }
        else
        {
            callback?.Invoke(loadedObjectMap[name]);
        }
    }

    IEnumerator loadObjects(string name, string path, System.Action<GameObject> callback)
    {
        ResourceRequest requestPrefab = Resources.LoadAsync<GameObject>(path);
        while (!requestPrefab.isDone)
        {
            yield return null;
        }

        // Guards against a parallel coroutine for the same name having already stored it first.
        // Dictionary.Add would throw on the duplicate key.
        if (!loadedObjectMap.ContainsKey(name))
        {
            loadedObjectMap.Add(name, (GameObject)requestPrefab.asset);
        }

        callback?.Invoke(loadedObjectMap[name]);
    }

    IEnumerator loadObjects(string bundleName, string name, string path, System.Action<GameObject> callback)
    {
        ResourceRequest requestPrefab = DownloadingScreenManager.getInstance().getMapAssetBundle()[bundleName].LoadAssetAsync<GameObject>(path);
        while (!requestPrefab.isDone)
        {
            yield return null;
        }

        if (!loadedObjectMap.ContainsKey(name))
        {
            loadedObjectMap.Add(name, (GameObject)requestPrefab.asset);
        }

        callback?.Invoke(loadedObjectMap[name]);
    }
}
