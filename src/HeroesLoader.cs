/*
 * Downloads the hero list from the arena API once DownloadingScreenManager reports done, and
 * builds one hero slot per hero under heroesContainer. Heroes are sorted by name and each hero's
 * spells by numspell. Slot sprites and prefabs are loaded from asset bundles held by
 * DownloadingScreenManager. Other code reaches the results through the static instance set in
 * Start, via the id-keyed model and slot maps, which stay empty until a request succeeds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class HeroesLoader : MonoBehaviour
{
    public GameObject heroesContainer;
    public GameObject heroSlotPrefab;
    public CharacterPreviewManager previewManager;
    public LoginEventManager gameEventManager;
    
    List<ModelHero> heroesList;
    Dictionary<int, ModelHero> heroesMap;
    Dictionary<int, HeroSlotModel> heroesAssetsMap;
    static HeroesLoader instance = null;

    bool isDone = false;
    
    public static HeroesLoader getInstance()
    {
        return instance;
    }

    public Dictionary<int, ModelHero> getHeroesModelMap()
    {
        return heroesMap;
    }

    public Dictionary<int, HeroSlotModel> getHeroesAssetsMap()
    {
        return heroesAssetsMap;
    }
    
    class ModelHeroSpellComparer : IComparer<ModelHeroSpell>
    {
        /// <summary>
        /// Orders spells by ascending numspell: for numspell 3 and 1 the result is 2, which is
        /// positive, so spell 1 comes first.
        /// </summary>
        public int Compare(ModelHeroSpell x, ModelHeroSpell y) {
            return x.numspell - y.numspell;
        }
    }

    // Start is called before the first frame update
    void Start()
    { 
        instance = this;

        heroesList = new List<ModelHero>();
        heroesMap = new Dictionary<int, ModelHero>();
        heroesAssetsMap = new Dictionary<int, HeroSlotModel>();
    }

    // Update is called once per frame
    void Update()
    {
        // isDone is set before the request starts, so one request runs at a time; a failed one
        // clears it again.
        if (!isDone && DownloadingScreenManager.getInstance().isDone)
        {
            isDone = true;
            
            ModelHeroSpellComparer mhsc = new ModelHeroSpellComparer();
            
            StartCoroutine(API.GetHttp(Configuration.ArenaAPIServerURL + "/heroes",
                www =>
                {
                    if (www.Request.result == UnityWebRequest.Result.Success)
                    {
                        heroesList = API.getJsonArray<ModelHero>(www.Content);
                        // Sorts with string.CompareTo on Name, so slots are created under the
                        // container in name order.
                        heroesList.Sort((emp1, emp2) => emp1.Name.CompareTo(emp2.Name));
                        foreach (ModelHero hero in heroesList)
                        {
                            hero.listherospell.Sort(mhsc);
                            
                            GameObject myHeroHolder = Instantiate(heroSlotPrefab);
                            myHeroHolder.transform.parent = heroesContainer.transform;

                            HeroSlotModel hsm = myHeroHolder.GetComponent<HeroSlotModel>();
                            hsm.heroId = hero.id;
                            hsm.heroName = hero.Name;
                            // Both assets load synchronously by name from bundles read from
                            // DownloadingScreenManager, whose isDone flag gates this request in
                            // Update.
                            hsm.heroPreview = DownloadingScreenManager.getInstance().getMapAssetBundle()["avatars_heroes"].LoadAsset<Sprite>(hero.avatar);
                            hsm.heroPrefab = DownloadingScreenManager.getInstance().getMapAssetBundle()["prefabs_heroes_base"].LoadAsset<GameObject>(hero.asset);
                            hsm.previewManager = previewManager;
                            hsm.gameEventManager = gameEventManager;
                            
                            // Add throws on a repeated hero id, which would stop the loop and
                            // leave the remaining heroes unbuilt.
                            heroesMap.Add(hero.id, hero);
                            heroesAssetsMap.Add(hero.id, hsm);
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
