using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.IO;
using UnityEngine.Events;
using System;

/// <summary>
/// Loads the modular equipment prefabs from asset bundles, indexes them by sexe and part, and
/// mirrors the appearance catalogue fetched from the web service.
/// </summary>
public class PolytopeAssetLoader : MonoBehaviour
{
    [SerializeField] public string[] bundleNames;
    private Dictionary<PolytopeAppearance.Sexe, Dictionary<PolytopeAppearance.Part, List<string>>> modularAssetsMap;
    private Dictionary<string, GameObject> prefabsCache;
    private List<AssetBundle> modularArmorBundles = new List<AssetBundle>();

    private static PolytopeAssetLoader instance;

    [SerializeField] public UnityEvent onAssetLoaderReady;

    private Dictionary<int, APIStuffAppearanceLoadModel> idToAppearanceMap = new Dictionary<int, APIStuffAppearanceLoadModel>();
    private Dictionary<string, APIStuffAppearanceLoadModel> nameToAppearanceMap = new Dictionary<string, APIStuffAppearanceLoadModel>();

    private bool isFirstUpdate = true;

    // === Singleton instance access ===
    public static PolytopeAssetLoader GetInstance()
    {
        return instance;
    }

    // === Unity Lifecycle ===
    void Start()
    {
        // The instance is only set in Start, so GetInstance returns null for any caller that runs
        // before this Start.
        instance = this;

        prefabsCache = new Dictionary<string, GameObject>();
        modularAssetsMap = new Dictionary<PolytopeAppearance.Sexe, Dictionary<PolytopeAppearance.Part, List<string>>>();
        // Both sexes have their map, even when the bundles hold nothing for one of them.
        modularAssetsMap.Add(PolytopeAppearance.Sexe.MALE, new Dictionary<PolytopeAppearance.Part, List<string>>());
        modularAssetsMap.Add(PolytopeAppearance.Sexe.FEMALE, new Dictionary<PolytopeAppearance.Part, List<string>>());

        int maxAssetNameLength = 0;

        foreach (string bundleName in bundleNames)
        {
            // Bundles are read under the game's data folder (the project's Assets folder in the
            // editor), whatever the working directory.
            var bundlePath = System.IO.Path.Combine(Application.dataPath, "AssetBundles", "Windows", bundleName);
            var bundle = AssetBundle.LoadFromFile(bundlePath);
            if (bundle == null)
            {
                Debug.Log("Failed to load AssetBundle!");
                continue;
            }

            // Every bundle that loads is kept; loadAssetCoroutine reads a prefab from the one that
            // holds it.
            modularArmorBundles.Add(bundle);

            // Parcourt tous les assets du bundle pour les classer
            foreach (string asset in bundle.GetAllAssetNames())
            {
                if (asset.Length > maxAssetNameLength) maxAssetNameLength = asset.Length;

                // Détecte le type d'asset selon son nom (casque, plastron, etc.)
                checkIfAssetMatch(asset, PolytopeAppearance.Part.HEAD);
                checkIfAssetMatch(asset, PolytopeAppearance.Part.HAIR);
                checkIfAssetMatch(asset, PolytopeAppearance.Part.HELMET);
                checkIfAssetMatch(asset, PolytopeAppearance.Part.BODY);
                checkIfAssetMatch(asset, PolytopeAppearance.Part.GAUNTLETS);
                checkIfAssetMatch(asset, PolytopeAppearance.Part.BEARD);
                checkIfAssetMatch(asset, PolytopeAppearance.Part.LEGS);
                checkIfAssetMatch(asset, PolytopeAppearance.Part.BOOTS);
                checkIfAssetMatch(asset, PolytopeAppearance.Part.CAPE);
            }
        }
        Debug.Log("Asset name max length" + maxAssetNameLength.ToString());
        loadFromAPI();
    }

    // === Détection du sexe et du type à partir du nom ===
    private void checkIfAssetMatch(string asset, PolytopeAppearance.Part type)
    {
        // An asset whose name contains "female" goes to FEMALE; every other match goes to MALE.
        if (asset.Contains(type.ToString().ToLower()))
        {
            if (asset.Contains("female"))
                addAssetToCache(asset, PolytopeAppearance.Sexe.FEMALE, type);
            else
                addAssetToCache(asset, PolytopeAppearance.Sexe.MALE, type);
        }
    }

    // === Ajoute un asset au dictionnaire par sexe/type ===
    private void addAssetToCache(string asset, PolytopeAppearance.Sexe sexe, PolytopeAppearance.Part type)
    {
        if (!modularAssetsMap.ContainsKey(sexe))
            modularAssetsMap.Add(sexe, new Dictionary<PolytopeAppearance.Part, List<string>>());

        if (!modularAssetsMap[sexe].ContainsKey(type))
            modularAssetsMap[sexe].Add(type, new List<string>());

        modularAssetsMap[sexe][type].Add(asset);
    }

    // === Retourne la liste des assets pour un sexe et un type donné ===
    public List<string> getAssetListFor(PolytopeAppearance.Sexe sexe, PolytopeAppearance.Part part)
    {
        // Throws KeyNotFoundException when no asset for that part was found in the bundles.
        return modularAssetsMap[sexe][part];
    }

    // === Charge un asset en mémoire, soit directement, soit via cache asynchrone ===
    public void loadAssetAsync(string asset, Action<GameObject> callback = null)
    {
        // A null or empty name still goes through the coroutine, which then calls back with null.
        if (asset == null || asset.Length == 0 || !prefabsCache.ContainsKey(asset))
        {
            StartCoroutine(loadAssetCoroutine(asset, callback)); // Chargement asynchrone
        }
        else
        {
            callback?.Invoke(prefabsCache[asset]); // Déjà en cache
        }
    }

    private IEnumerator loadAssetCoroutine(string asset, Action<GameObject> callback)
    {
        AssetBundleRequest request = null;
        AssetBundle bundle = (asset != null && asset.Length > 0) ? modularArmorBundles.Find(b => b.Contains(asset)) : null;
        if (bundle != null)
            request = bundle.LoadAssetAsync<GameObject>(asset);

        while (request != null && !request.isDone)
            yield return null;

        // Enregistre le résultat dans le cache et appelle le callback
        if (request != null && request.asset != null)
        {
            // Two loads of the same asset can run at once, so the second one finds the entry
            // already added and reuses it.
            if (!prefabsCache.ContainsKey(asset))
                prefabsCache.Add(asset, request.asset as GameObject);

            callback?.Invoke(prefabsCache[asset]);
        }
        else
        {
            callback?.Invoke(null); // Asset invalide ou vide
        }
    }

    // === Envoie les apparences vers l'API ===
    public void SendStuffToAPI()
    {
        List<APIStuffAppearanceModel> toSend = new List<APIStuffAppearanceModel>();

        // Hair, head and beard are sent a sexe at a time, below.
        foreach (var partType in modularAssetsMap[PolytopeAppearance.Sexe.MALE].Keys)
        {
            if (partType == PolytopeAppearance.Part.ARMES || partType == PolytopeAppearance.Part.HEAD || partType == PolytopeAppearance.Part.BEARD || partType == PolytopeAppearance.Part.HAIR)
                continue;

            foreach (var maleAsset in modularAssetsMap[PolytopeAppearance.Sexe.MALE][partType])
            {
                int lastIndex = maleAsset.LastIndexOf("/");
                // Drops the folder and then 8 more characters of the file name; the female name
                // drops 10. For "male_xx_body" and "female_xx_body", both give "body", so the pair
                // matches on the same suffix.
                string mapName = maleAsset.Substring(lastIndex + 1).Substring(8);
                string femaleAsset = null;

                if (modularAssetsMap[PolytopeAppearance.Sexe.FEMALE].ContainsKey(partType))
                {
                    foreach (var fa in modularAssetsMap[PolytopeAppearance.Sexe.FEMALE][partType])
                    {
                        int lastIndexOfF = fa.LastIndexOf("/");
                        string mapNameOfF = fa.Substring(lastIndexOfF + 1).Substring(10);
                        if (mapName.Equals(mapNameOfF))
                        {
                            femaleAsset = fa;
                            break;
                        }
                    }
                }

                toSend.Add(new APIStuffAppearanceModel(
                    getEnumIndex(partType),
                    maleAsset,
                    femaleAsset
                ));
            }
        }

        // Ajoute aussi les assets spécifiques
        ManageIndividualPart(PolytopeAppearance.Sexe.MALE, PolytopeAppearance.Part.BEARD, ref toSend);
        ManageIndividualPart(PolytopeAppearance.Sexe.MALE, PolytopeAppearance.Part.HAIR, ref toSend);
        ManageIndividualPart(PolytopeAppearance.Sexe.FEMALE, PolytopeAppearance.Part.HAIR, ref toSend);
        ManageIndividualPart(PolytopeAppearance.Sexe.MALE, PolytopeAppearance.Part.HEAD, ref toSend);
        ManageIndividualPart(PolytopeAppearance.Sexe.FEMALE, PolytopeAppearance.Part.HEAD, ref toSend);

        // Envoi de chaque appearance à l'API
        toSend.ForEach(stuff =>
        {
            var json = JsonUtility.ToJson(stuff);
            // One POST is sent per appearance. Failures are only logged and are not retried.
            StartCoroutine(API.PostHttp(API.BASE_URL + "/assets/appearances", json, (www) =>
            {
                if (www.result != UnityWebRequest.Result.Success)
                {
                    Debug.Log("Failed : " + json);
                    Debug.Log("An error occured while posting the stuff " + stuff.type + ";" + stuff.assetmale + ";" + stuff.assetfemale + ". " + www.error);
                }
            }));
        });
    }

    // === Récupère un appearance par son id ===
    public APIStuffAppearanceLoadModel getAppearanceFromId(int id)
    {
        if (idToAppearanceMap.ContainsKey(id))
            return idToAppearanceMap[id];
        return null;
    }

    // === Récupère un appearance par son nom (male ou female) ===
    public APIStuffAppearanceLoadModel getAppearanceFromName(string name)
    {
        // Keys are stored in lowercase, so lookups ignore case. A null or empty name (a part never
        // chosen) has no record.
        if (name == null || name.Length == 0)
            return null;
        name = name.ToLower();
        if (nameToAppearanceMap.ContainsKey(name))
            return nameToAppearanceMap[name];
        return null;
    }

    // === Charge les assets depuis l’API et remplit les dictionnaires ===
    public void loadFromAPI()
    {
        List<APIStuffAppearanceLoadModel> appearances;

        StartCoroutine(API.GetHttp(API.BASE_URL + "/assets/appearances", (www) =>
        {
            if (www.Request.result == UnityWebRequest.Result.Success)
            {
                appearances = API.getJsonArray<APIStuffAppearanceLoadModel>(www.Content);

                foreach (APIStuffAppearanceLoadModel appearance in appearances)
                {
                    // A duplicate id or asset name (the same asset for both sexes) keeps the last
                    // entry, and the rest of the list still loads.
                    idToAppearanceMap[appearance.id] = appearance;

                    // On enregistre les deux versions pour faciliter la recherche
                    if (appearance.assetmale != null && appearance.assetmale.Length > 0)
                        nameToAppearanceMap[appearance.assetmale.ToLower()] = appearance;

                    if (appearance.assetfemale != null && appearance.assetfemale.Length > 0)
                        nameToAppearanceMap[appearance.assetfemale.ToLower()] = appearance;
                }
            }

            // Signale la fin du chargement via un event Unity
            onAssetLoaderReady.Invoke();
        }));
    }

    // === Converti un Part enum en index ===
    private int getEnumIndex(PolytopeAppearance.Part part)
    {
        // Returns the position of the value in declaration order, not its numeric value.
        return Array.IndexOf((PolytopeAppearance.Part[])Enum.GetValues(part.GetType()), part);
    }

    // === Ajoute une liste d’assets dans la liste à envoyer à l’API ===
    private void ManageIndividualPart(PolytopeAppearance.Sexe sexe, PolytopeAppearance.Part part, ref List<APIStuffAppearanceModel> toSend)
    {
        // A part with no asset for this sexe has no list, and nothing is added.
        List<string> partItems;
        modularAssetsMap[sexe].TryGetValue(part, out partItems);
        if (partItems != null)
        {
            foreach (var item in partItems)
            {
                string maleAsset = null, femaleAsset = null;

                if (sexe == PolytopeAppearance.Sexe.FEMALE)
                    femaleAsset = item;
                else
                    maleAsset = item;

                toSend.Add(new APIStuffAppearanceModel(
                    getEnumIndex(part),
                    maleAsset,
                    femaleAsset
                ));
            }
        }
    }

    void Update()
    {
        if (isFirstUpdate)
        {
            isFirstUpdate = false;
        }
    }

    // The bundles are unloaded with the loader, so a new one can load them again.
    void OnDestroy()
    {
        modularArmorBundles.ForEach(b => b.Unload(false));
    }
}
