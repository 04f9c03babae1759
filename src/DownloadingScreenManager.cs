/*
 * Downloads the game's asset bundles before login and keeps them loaded for other screens. Start
 * fetches a JSON manifest from the assets server, adds up the size of bundles whose cached version
 * differs from the manifest hash, and asks the player to confirm when anything must be fetched.
 * downloadBundle then walks the manifest list one bundle at a time, and each completion callback
 * starts the next, while two bars show per-bundle and overall progress. After the last bundle the
 * login screen is shown, this object is hidden and isDone is set. getMapAssetBundle hands the
 * loaded bundles to other code.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DownloadingScreenManager : MonoBehaviour
{
    private static DownloadingScreenManager instance;

    private float loadingPercentMain;
    private float loadingPercentBundle;
    public Slider loadingMainBarSlider;
    public Slider loadingBundleBarSlider;
    public TextMeshProUGUI loadingMainBarText;
    public TextMeshProUGUI loadingBundleBarText;

    public LoginEventManager loginEventManager;

    public bool isDone;

    /// <summary>
    /// The constructor sets the static field, so this returns the most recently constructed
    /// manager.
    /// </summary>
    public static DownloadingScreenManager getInstance()
    {
        return instance;
    }

    /// <summary>
    /// Both are filled together from the manifest. The map gives lookup by bundle name and the list
    /// gives the fixed order that downloadBundle follows.
    /// </summary>
    Dictionary<string, ModelAssetBundleManifest> mapBundleManifest = new Dictionary<string, ModelAssetBundleManifest>();
    List<ModelAssetBundleManifest> listBundleManifest = new List<ModelAssetBundleManifest>();

    /// <summary>
    /// Holds loaded bundles by name. An entry is replaced only when it is missing or null.
    /// </summary>
    Dictionary<string, AssetBundle> mapBundle = new Dictionary<string, AssetBundle>();

    public DownloadingScreenManager()
    {
        instance = this;
    }

    /// <summary>
    /// Fixed path segment placed between the server URL and each file name.
    /// </summary>
    private static string getPlatformName()
    {
        return "windows";
    }

    private void loadManifest(System.Action<Dictionary<string, ModelAssetBundleManifest>> callback = null)
    {
        var URL = Configuration.AssetsServerURL + "/" + getPlatformName() + "/manifest.json";

        StartCoroutine(API.GetHttp(URL, (API.WebRequestResult www) =>
        {
            if (www.Request.result != UnityEngine.Networking.UnityWebRequest.Result.Success)
            {
                loginEventManager.popupManager.display(URL +"Une erreur est survenue lors de la connexion au serveur, veuillez nous excuser pour ce désagrément. Nous faisons notre mieux pour revenir à une situation normale." + www.Request.error, "Ok", () =>
                    {
                    });
            }
            else
            {
                // A duplicate bundle name makes Dictionary.Add throw, so that entry is also left
                // out of the list.
                foreach (var item in API.getJson<ModelListAssetBundleManifest>(www.Content).bundles)
                {
                    mapBundleManifest.Add(item.name, item);
                    listBundleManifest.Add(item);
                }
            }
            // This also runs after a failed request, passing the map as it stands.
            callback(this.mapBundleManifest);
        }));
    }

    private IEnumerator loadBundle(string nameBundle, string hash, System.Action<AssetBundle> callback = null)
    {
        string filePath = Configuration.AssetsServerURL + "/" + getPlatformName() + "/" + nameBundle;
        Hash128 hash128 = Hash128.Parse(hash);
        // The hash lets Unity's cache serve a matching stored copy, and a crc of 0 skips the CRC
        // check.
        var request = UnityEngine.Networking.UnityWebRequestAssetBundle.GetAssetBundle(filePath, hash128, 0);
        request.SendWebRequest();

        while (!request.isDone)
        {
            // downloadProgress runs from 0 to 1, so the bundle bar gets 0 to 100.
            setLoadingPercentBundle(request.downloadProgress * 100, nameBundle);
            yield return null;
        }

        // A failed download is shown in the popup and ends the chain: no bundle is handed on.
        if (request.result != UnityEngine.Networking.UnityWebRequest.Result.Success)
        {
            loginEventManager.popupManager.display("Une erreur est survenue lors de la connexion au serveur, veuillez nous excuser pour ce désagrément. Nous faisons notre mieux pour revenir à une situation normale." + request.error, "Ok", () =>
                {
                });
            request.Dispose();
            yield break;
        }

        // A bundle that is already loaded and non-null is kept and returned as is.
        if (!mapBundle.ContainsKey(nameBundle) || (mapBundle.ContainsKey(nameBundle) && mapBundle[nameBundle] == null))
        {
            mapBundle[nameBundle] = UnityEngine.Networking.DownloadHandlerAssetBundle.GetContent(request);
        }
        request.Dispose();
        callback(mapBundle[nameBundle]);
    }

    public void loadBundle(string nameBundle, System.Action<AssetBundle> callback = null)
    {
        // Only names listed in the manifest can be loaded, so loadManifest must have finished
        // first.
        if (!this.mapBundleManifest.ContainsKey(nameBundle))
        {
            loginEventManager.popupManager.display("Une erreur est survenue lors de la connexion au serveur, veuillez nous excuser pour ce désagrément. Nous faisons notre mieux pour revenir à une situation normale.", "Ok", () =>
            {
            });

            return;
        }

        setLoadingPercentBundle(0, nameBundle);

        StartCoroutine(loadBundle(nameBundle, this.mapBundleManifest[nameBundle].hashBundle, (bundle) =>
        {
            callback(bundle);
        }));
    }

    void downloadBundle(int i)
    {
        if (i == 0)
        {
            loadingPercentMain = 0;
        }
        var element = listBundleManifest[i];
        // Removes cached copies of this bundle other than the manifest hash before it is loaded.
        Caching.ClearOtherCachedVersions(element.name, Hash128.Parse(element.hashBundle));
        loadBundle(element.name,
            (bundle) =>
            {
                
                // Each finished bundle adds an equal share: with 4 bundles the main bar goes 25,
                // 50, 75, 100.
                loadingPercentMain += (100.0f / mapBundleManifest.Values.Count);
                setLoadingPercentMain(loadingPercentMain, "Assets");
                // The pre-increment moves to the next index, and reaching the list size ends the
                // chain.
                if (++i == listBundleManifest.Count)
                {
                    loginEventManager.loginScreen.SetActive(true);
                    this.gameObject.SetActive(false);
                    isDone = true;
                }
                else
                {
                    downloadBundle(i);
                }
            });
    }


    // Start is called before the first frame update
    void Start()
    {
        // Keeps the device screen awake during the download.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        isDone = false;
        loadManifest((mapBundle) =>
        {
            long totalSize = 0;
            foreach (var item in mapBundle.Values)
            {
                List<Hash128> hash128 = new List<Hash128>();
                Caching.GetCachedVersions(item.name, hash128);
                // A bundle with no cached copy counts once. Each cached copy whose hash string
                // differs from the manifest hash adds the size again.
                if (hash128.Count == 0)
                {
                    totalSize += item.size;
                }
                foreach (var hash in hash128)
                {
                    if (!hash.ToString().Equals(item.hashBundle))
                    {
                        totalSize += item.size;
                    }
                }
            }

            if (totalSize > 0)
            {
                // Integer division by 1000000: a total of 2,500,000 shows as 2.
                loginEventManager.popupManager.display("De nouveaux éléments sont nécessaires pour jouer.\nTaille du téléchargement : " + (totalSize / 1000000) + "Mo" + "\nMettre à jour maintenant ?", "Oui", "Non", () =>
                {
                    downloadBundle(0);
                },
                () =>
                {
                    // Declining the update quits the application.
                    Application.Quit();
                });
            }
            else
            {
                downloadBundle(0);
            }
        });
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void setLoadingPercentMain(float loadingPercent, string name)
    {
        this.loadingPercentMain = loadingPercent;
        var val = loadingPercent;
        // The slider takes the 0 to 100 value directly while the text shows it rounded, so 42.6
        // shows as 43%.
        var per = Mathf.RoundToInt(val);
        loadingMainBarSlider.value = val;
        loadingMainBarText.text = "Chargement en cours des " + name + " ... " + per + "%";
    }
    private void setLoadingPercentBundle(float loadingPercent, string name)
    {
        this.loadingPercentBundle = loadingPercent;
        var val = loadingPercent;
        var per = Mathf.RoundToInt(val);
        loadingBundleBarSlider.value = val;
        loadingBundleBarText.text = "Chargement en cours des " + name + " ... " + per + "%";
    }

    public Dictionary<string, AssetBundle> getMapAssetBundle()
    {
        return this.mapBundle;
    }

}
