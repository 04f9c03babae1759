/*
 * Fetches one map by id from the arena API and builds it in the scene: grid cells go under
 * PlayZoneObject, each with a cell overlay, and decorations go under DecorationObject. loadMap
 * gathers every distinct asset the map uses, starts an asynchronous bundle load for each, and
 * hands the requests to a coroutine. The coroutine polls them each frame, exposes the fraction
 * done through LoadingProgress, caches the loaded prefabs, and then calls constructMap. After
 * building, the camera auto-target runs and the map is passed to gameEventManager.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

public class MapLoader : MonoBehaviour
{
    public GameObject PlayZoneObject;
    public GameObject DecorationObject;
    public GameObject CharactersObject;
    
    public Light directionalLight;
    public CameraAutoTarget autoTarget;
    public LoginEventManager gameEventManager;

    float progress;

    /// <summary>
    /// Maps asset path to loaded prefab. It is filled only once every request of a load is done,
    /// and cleared at the start of each loadMap.
    /// </summary>
    Dictionary<string, GameObject> assetsCache = new Dictionary<string, GameObject>();

    /// <summary>
    /// Fraction from 0 to 1 of the current load's asset requests that are done.
    /// </summary>
    public float LoadingProgress
    {
        get
        {
            return progress;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        progress = 0;
    }

    public void loadMap(int mapId)
    {
        progress = 0;
        // Clearing here lets a later map load fill the cache again without Add throwing on assets
        // cached by an earlier map.
        assetsCache.Clear();
        
        StartCoroutine(API.GetHttp(Configuration.ArenaAPIServerURL + "/maps/" + mapId,
            www =>
            {
                if (www.Request.result == UnityWebRequest.Result.Success)
                {
                    ModelMap currentMap = API.getJson<ModelMap>(www.Content);
                    // On commence par les grids
                    HashSet<string> assetsToLoadWithGrids = new HashSet<string>();
                    // Holds the bundle name of each asset in the order the asset first enters the
                    // set; the loop below reads it with the same counter.
                    List<string> assetsToLoadWithGridsBPName = new List<string>();
                    Dictionary<string, AssetBundleRequest> loadWaiting = new Dictionary<string, AssetBundleRequest>();
                    foreach (ModelGridObject gridObject in currentMap.modelGridObjects)
                    {
                        // HashSet.Add returns false for an asset already seen, so an asset shared
                        // by many cells or decorations is loaded once, using the bundle name of
                        // its first use.
                        if (assetsToLoadWithGrids.Add(gridObject.asset))
                        {
                            assetsToLoadWithGridsBPName.Add(gridObject.assetbundlename);
                        }
                    }
                    foreach (ModelDecoration decoration in currentMap.modelDecorations)
                    {
                        if (assetsToLoadWithGrids.Add(decoration.asset))
                        {
                            assetsToLoadWithGridsBPName.Add(decoration.assetbundlename);
                        }
                    }

                    int i = 0;
                    foreach (string assetToLoad in assetsToLoadWithGrids)
                    {
                        // The bundle is looked up by name and the asset by file name without
                        // folder or extension, so "Trees/oak.prefab" loads "oak"; the full path
                        // stays the key.
                        loadWaiting.Add(assetToLoad, DownloadingScreenManager.getInstance().getMapAssetBundle()[assetsToLoadWithGridsBPName[i]].LoadAssetAsync<GameObject>(Path.GetFileNameWithoutExtension(assetToLoad)));
                        i++;
                    }

                    StartCoroutine(loadResourcesAndConstructMap(loadWaiting, currentMap));
                }
                else
                {
                    // On a failed request the server's error text is appended to the message and
                    // shown in a popup whose button does nothing; no map is built and progress
                    // stays 0.
                    gameEventManager.popupManager.display("Une erreur est survenue lors de la connexion au serveur, veuillez nous excuser pour ce désagrément. Nous faisons notre mieux pour revenir à une situation normale." + www.Request.error, "Ok", () =>
                        {
                        });
                }
            }));
    }
    /// <summary>
    /// Each pass counts finished requests, updates progress, and yields one frame while any request
    /// is pending; with 4 requests and 3 done, progress is 0.75.
    /// </summary>
    IEnumerator loadResourcesAndConstructMap(Dictionary<string, AssetBundleRequest> loadWaiting, ModelMap currentMap){
        bool hasLoad;
        do {
            hasLoad = true;
            int valuesDone = 0;
            foreach (AssetBundleRequest rr in loadWaiting.Values){
                if (!rr.isDone){
                    hasLoad = false;
                } else {
                    valuesDone++;
                }
            }
            float progress = (float)valuesDone / (float)loadWaiting.Count;
            this.progress = progress;
            Debug.Log("Loading progress = " + (progress * 100.0f).ToString() + " %");
            if (!hasLoad){
                yield return null;
            }
        } while (!hasLoad);
        foreach (string key in loadWaiting.Keys){
            assetsCache.Add(key, (GameObject)loadWaiting[key].asset);
        }
        constructMap(currentMap);
    }
    /// <summary>
    /// Needs assetsCache to hold every asset the map names, which loadResourcesAndConstructMap
    /// ensures before calling it.
    /// </summary>
    void constructMap(ModelMap currentMap){
        foreach (ModelGridObject gridObject in currentMap.modelGridObjects)
        {
            GameObject m = Instantiate(assetsCache[gridObject.asset]);
            m.transform.parent = PlayZoneObject.transform;
            m.transform.position = new Vector3(gridObject.x, gridObject.y, gridObject.z);
            m.transform.eulerAngles = new Vector3(gridObject.rotx, gridObject.roty, gridObject.rotz);
            // The component is added and then found again by GetComponent, so the accessibility
            // and team flags from the map data can be copied onto it.
            m.AddComponent<PlaceGridObject>();
            PlaceGridObject pgo = m.GetComponent<PlaceGridObject>();
            if (pgo != null)
            {
                pgo.isAccessible = gridObject.isaccessible;
                pgo.teamFight = gridObject.teamfight;
            }

            GameObject cell = Instantiate(gameEventManager.cellOverlayPrefab, PlayZoneObject.transform);
            CellColorationManager ccm = cell.GetComponent<CellColorationManager>();
            ccm.gameEventManager = gameEventManager;
            // The overlay sits 0.54 above the cell's y: a cell at y 0 gets its overlay at 0.54.
            cell.transform.position = new Vector3(gridObject.x, gridObject.y + 0.54f, gridObject.z);
            if (ccm != null)
            {
                ccm.isAccessible = gridObject.isaccessible;
                ccm.teamFight = gridObject.teamfight;
            }

            cell.layer = 8;
        }

        foreach (ModelDecoration decoration in currentMap.modelDecorations)
        {
            GameObject m = Instantiate(assetsCache[decoration.asset]);
            m.transform.parent = DecorationObject.transform;
            m.transform.position = new Vector3(decoration.x, decoration.y, decoration.z);
            // Unlike grid cells, decorations also take their scale from the map data.
            m.transform.localScale = new Vector3(decoration.scalex, decoration.scaley, decoration.scalez);
            m.transform.eulerAngles = new Vector3(decoration.rotx, decoration.roty, decoration.rotz);
            m.AddComponent<PlaceDecorationObject>();
            PlaceDecorationObject pdo = m.GetComponent<PlaceDecorationObject>();
            if (pdo != null)
            {
                pdo.isOnWaterEnum = decoration.isonwaterenum;
            }
        }

        // Auto Camera target
        autoTarget.autoTarget();

        // Forward map to GEM
        if (gameEventManager != null)
        {
            // setBattleMap is called only after every cell and decoration has been placed.
            gameEventManager.setBattleMap(currentMap);
        }
    }
}
