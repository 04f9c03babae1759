/*
 * Downloads the mob list once DownloadingScreenManager reports done and keeps it by id, with each
 * mob's spells sorted by numspell. The prefab and avatar of a mob class are loaded lazily from
 * asset bundles the first time an entity of that class needs them, then cached by class id. The
 * entity is then told to set its visual model. clearMobCache empties that cache, so the next
 * request loads again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class MobsLoader : MonoBehaviour
{
    public LoginEventManager gameEventManager;

    List<ModelMob> mobsList;
    Dictionary<int, ModelMob> mobsMap;
    /// <summary>
    /// Maps class id to loaded prefab and avatar; only loadMobAsset fills it.
    /// </summary>
    Dictionary<int, MobAssetsModel> loadedMobsAssetsMap;
    static MobsLoader instance = null;

    bool isDone = false;
    
    public static MobsLoader getInstance()
    {
        return instance;
    }

    public Dictionary<int, ModelMob> getMobsModelMap()
    {
        return mobsMap;
    }

    public Dictionary<int, MobAssetsModel> getLoadedMobsAssetsMap()
    {
        return loadedMobsAssetsMap;
    }
    
    class ModelMobSpellComparer : IComparer<ModelMobSpell>
    {
        public int Compare(ModelMobSpell x, ModelMobSpell y) {
            // Ascending numspell: 1 sorts before 3 because 1 - 3 is negative.
            return x.numspell - y.numspell;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        instance = this;

        mobsList = new List<ModelMob>();
        mobsMap = new Dictionary<int, ModelMob>();
        loadedMobsAssetsMap = new Dictionary<int, MobAssetsModel>();
    }

    /// <summary>
    /// Does nothing for entities that are not mobs or whose class id is not yet in mobsMap, such as
    /// before the mob list arrives. A cached class sets the visual model at once; otherwise the
    /// entity waits for the coroutine.
    /// </summary>
    public void loadAssetsForMobEntity(ModelEntity entity){
        if (entity.isMob() && mobsMap.ContainsKey(entity.getClassId())){
            if (!loadedMobsAssetsMap.ContainsKey(entity.getClassId()))
            {
                StartCoroutine(loadMobAsset(entity));
            }
            else {
                entity.setVisualModel();
            }
        }
    }
    public void clearMobCache() {
        loadedMobsAssetsMap.Clear();
        // Asks Unity to release assets that are no longer referenced, now that the cleared map no
        // longer holds them.
        Resources.UnloadUnusedAssets();
    }
    IEnumerator loadMobAsset(ModelEntity entity){
        ModelMob mob = mobsMap[entity.getClassId()];
        ResourceRequest requestPrefab = DownloadingScreenManager.getInstance().getMapAssetBundle()["prefabs_mobs_base"].LoadAssetAsync<GameObject>(mob.asset);
        ResourceRequest requestAvatar = DownloadingScreenManager.getInstance().getMapAssetBundle()["avatars_mobs"].LoadAssetAsync<Sprite>(mob.avatar);
        // Wait until both are done
        while (!requestPrefab.isDone || !requestAvatar.isDone){
            yield return null; 
        }
        // Two entities of one class can start loads before either ends. The second load to finish
        // then finds the entry already added and skips Add, which would otherwise throw.
        if (!loadedMobsAssetsMap.ContainsKey(entity.getClassId())){
            loadedMobsAssetsMap.Add(entity.getClassId(), new MobAssetsModel((GameObject)requestPrefab.asset, (Sprite)requestAvatar.asset));    
        }
        // Called whether or not this load added the entry, so every waiting entity gets its model.
        entity.setVisualModel();
    }

    // Update is called once per frame
    void Update()
    {
        if (!isDone && DownloadingScreenManager.getInstance().isDone)
        {
            isDone = true;
            
            ModelMobSpellComparer mmsc = new ModelMobSpellComparer();
            
            StartCoroutine(API.GetHttp(Configuration.ArenaAPIServerURL + "/mobs",
                www =>
                {
                    if (www.Request.result == UnityWebRequest.Result.Success)
                    {
                        mobsList = API.getJsonArray<ModelMob>(www.Content);
                        mobsList.Sort((emp1, emp2) => emp1.Name.CompareTo(emp2.Name));
                        foreach (ModelMob mob in mobsList)
                        {
                            mob.listmobspell.Sort(mmsc);
                            
                            // Add throws on a repeated mob id, which stops the loop with the
                            // remaining mobs unmapped.
                            mobsMap.Add(mob.id, mob);
                        }
                    }
                    else
                    {
                        // A failed request is made again on the next frame.
                        isDone = false;
                    }
                }));
        }
    }
}
