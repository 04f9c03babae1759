/*
 * Fills a detail panel for one hero: name, description, preview image, stat sliders and a row of
 * buttons for the hero and each of its spells. setHero rebuilds that row through addItem.
 * setSelected, called from the row items, switches the panel between the hero's stats and a
 * spell's description. A spell that names a video loads it from an asset bundle held by
 * DownloadingScreenManager, so that bundle must already be loaded. Models and sprites are looked
 * up in HeroesLoader and SpellsLoader.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HeroDetail : MonoBehaviour
{
    /// <summary>
    /// Row items are keyed "hero" or "spell" plus the id, so a hero and a spell with the same id do
    /// not collide.
    /// </summary>
    Dictionary<string, HeroDetailItem> mapHeroDetail = new Dictionary<string, HeroDetailItem>();

    public TextMeshProUGUI nameSelected;
    public TextMeshProUGUI textSelected;
    public TextMeshProUGUI descriptionSelected;
    public TextMeshProUGUI descriptionSpellSelected;
    public Image iconSelected;
    public Slider difficulty;
    public Slider sliderHeal;
    public Slider sliderAttack;
    public Slider sliderDebuff;
    public Slider sliderDefense;
    public Slider sliderBuff;
    public GameObject containerButtonItem;
    public GameObject item;

    public GameObject containerHeroStat;
    public GameObject background;

    private ModelHero modelHero;

    /// <summary>
    /// Ids of the currently focused hero and spell items. setSelected treats only values above 0 as
    /// set, so 0 means none.
    /// </summary>
    private int currentIdHeroSelected;
    private int currentIdSpellSelected;
    private AssetBundleRequest assetBundleRequest;
    private TextAsset textAsset;

    public UnityEngine.Video.VideoPlayer videoPlayer;

    public void setHero(ModelHero modelHero)
    {
        this.modelHero = modelHero;
        nameSelected.text = modelHero.Name;
        descriptionSelected.text = modelHero.Description;
        descriptionSelected.gameObject.SetActive(true);
        descriptionSpellSelected.gameObject.SetActive(false);

        // Destroy takes effect at the end of the frame, so the map is cleared first and stale
        // items are never looked up through it.
        mapHeroDetail.Clear();
        foreach (Transform transformItem in containerButtonItem.transform)
        {
            Destroy(transformItem.gameObject);
        }

        var spriteSelected = HeroesLoader.getInstance().getHeroesAssetsMap()[modelHero.id].heroPreview;

        iconSelected.sprite = spriteSelected;

        // The hero button is added first with its focus on, followed by one button per spell.
        addItem(spriteSelected, null, modelHero);

        difficulty.value = ((float)modelHero.weightdifficulty) / 100.0f;
        sliderHeal.value = ((float)modelHero.weightheal) / 100.0f;
        // Attack shows the larger of the magical and physical weights.
        sliderAttack.value = ((float)Mathf.Max(modelHero.weightmagicalattack, modelHero.weightphysicalattack)) / 100.0f;
        sliderDebuff.value = ((float)modelHero.weightindrance) / 100.0f;
        // Defense averages the two defense weights: physical 60 and magical 40 give (100 / 100) /
        // 2 = 0.5.
        sliderDefense.value = (((float)modelHero.weightphysicaldefense + (float)modelHero.weightmagicaldefense) / 100) / 2;
        sliderBuff.value = ((float)modelHero.weightbuff) / 100.0f;

        foreach (var item in modelHero.listherospell)
        {
            var spell = SpellsLoader.getInstance().getSpellsModelMap()[item.idspell];
            var sprite = SpellsLoader.getInstance().getSpellsSpriteMap()[item.idspell];

            addItem(sprite, spell, null);
        }

        currentIdHeroSelected = modelHero.id;
        // No spell is focused after a new hero is set.
        currentIdSpellSelected = 0;

        videoPlayer.gameObject.SetActive(false);
        background.gameObject.SetActive(true);
        containerHeroStat.SetActive(true);
    }

    public void addItem(Sprite sprite, ModelSpell modelSpell, ModelHero modelHero)
    {
        var item = Instantiate(this.item, containerButtonItem.transform).GetComponent<HeroDetailItem>();
        // The back reference lets a click on the item call setSelected here.
        item.setMenuHeroDetail(this);
        item.avatar.sprite = sprite;

        // A null hero means a spell item, so modelSpell must then be non-null. Adding the same key
        // twice makes Add throw.
        if(modelHero != null)
        {
            item.idHero = modelHero.id;
            item.text.text = modelHero.Name;
            item.focus.SetActive(true);
            mapHeroDetail.Add("hero" + modelHero.id.ToString(), item);
        } else
        {
            item.idSpell = modelSpell.id;
            item.text.text = "";
            mapHeroDetail.Add("spell" + modelSpell.id.ToString(), item);
        }

    }

    public void setSelected(int idHero, int idSpell)
    {
        // Both previous focuses are cleared on every call, because each branch below updates only
        // its own id. The items' setSelected(false) does not call back here.
        if(currentIdHeroSelected > 0)
        {
            mapHeroDetail["hero" + currentIdHeroSelected.ToString()].setSelected(false);
        }

        if (currentIdSpellSelected > 0)
        {
            mapHeroDetail["spell" + currentIdSpellSelected.ToString()].setSelected(false);
        }

        // Any idHero above 0 takes precedence. Otherwise idSpell must be a key of the spells map.
        if (idHero > 0)
        {
            var hero = HeroesLoader.getInstance().getHeroesModelMap()[idHero];
            nameSelected.text = hero.Name;
            descriptionSelected.text = hero.Description;
            descriptionSelected.gameObject.SetActive(true);
            descriptionSpellSelected.gameObject.SetActive(false);
            iconSelected.sprite = HeroesLoader.getInstance().getHeroesAssetsMap()[hero.id].heroPreview;

            containerHeroStat.SetActive(true);

            videoPlayer.gameObject.SetActive(false);
            background.SetActive(true);

            difficulty.value = ((float)hero.weightdifficulty) / 100.0f;
            sliderHeal.value = ((float)hero.weightheal) / 100.0f;
            sliderAttack.value = ((float)Mathf.Max(hero.weightmagicalattack, hero.weightphysicalattack)) / 100.0f;
            sliderDebuff.value = ((float)hero.weightindrance) / 100.0f;
            sliderDefense.value = (((float)hero.weightphysicaldefense + (float)hero.weightmagicaldefense) / 100) / 2;
            sliderBuff.value =((float) hero.weightbuff) / 100.0f;

            currentIdHeroSelected = idHero;
        } else
        {
            var spell = SpellsLoader.getInstance().getSpellsModelMap()[idSpell];
            nameSelected.text = spell.Name;
            descriptionSpellSelected.text = spell.Description;
            descriptionSelected.gameObject.SetActive(false);
            descriptionSpellSelected.gameObject.SetActive(true);
            iconSelected.sprite = SpellsLoader.getInstance().getSpellsSpriteMap()[idSpell];
            // Hero stats are hidden while a spell is shown.
            containerHeroStat.SetActive(false);

            // A spell that names a video shows it in place of the background once it is loaded.
            videoPlayer.gameObject.SetActive(false);
            background.SetActive(true);
            if (!string.IsNullOrEmpty(spell.pathvideo))
            {
                StartCoroutine(loadVideo(spell.pathvideobundlename, spell.pathvideo));
            }

            currentIdSpellSelected = idSpell;
        }
    }

    /// <summary>
    /// Copies a video asset out of an already loaded bundle into persistentDataPath, points the
    /// player at that file and shows it; the bundle must be in the map or the indexer throws.
    /// </summary>
    IEnumerator loadVideo(string bundlename, string pathvideo)
    {
        this.assetBundleRequest = DownloadingScreenManager.getInstance().getMapAssetBundle()[bundlename].LoadAssetAsync<TextAsset>(pathvideo);
        yield return assetBundleRequest;
        this.textAsset = (TextAsset)this.assetBundleRequest.asset;
        // The asset's bytes are written out as an .mp4 file, replacing any earlier file with the
        // same name.
        System.IO.File.WriteAllBytes(System.IO.Path.Combine(Application.persistentDataPath, pathvideo + ".mp4"), this.textAsset.bytes);
        string filePath = Application.persistentDataPath + "/" + pathvideo + ".mp4";
       
        videoPlayer.url = filePath;
        videoPlayer.gameObject.SetActive(true);
        background.SetActive(false);
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
