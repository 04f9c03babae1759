/*
 * Hero selection list with a 3D preview and stat sliders. Update builds one HeroMenuItem per hero
 * model once HeroesLoader has any. Items call setSelected when picked, which moves the focus,
 * refreshes the preview and sliders and shows the validate button. validateSelection passes the
 * chosen hero to loginEventManager to open its detail view.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HeroMenu : MonoBehaviour
{
    /// <summary>
    /// -1 means no hero has been chosen yet, and it is never a key of the item map.
    /// </summary>
    private int currentSelected = -1;

    public TextMeshProUGUI heroNameSelected;

    public Slider difficulty;
    public Slider sliderHeal;
    public Slider sliderAttack;
    public Slider sliderDebuff;
    public Slider sliderDefense;
    public Slider sliderBuff;

    public GameObject difficultyContainer;
    public GameObject statContainer;

    public GameObject buttonValidate;

    public GameObject contentListHero;
    public GameObject itemListHero;

    private bool loaded;

    /// <summary>
    /// Reset on each enable so Update shows the current hero's preview again when the menu reopens.
    /// </summary>
    private bool loadedPreview;   

    private Dictionary<int,HeroMenuItem> mapHeroesItemLoaded;

    public CharacterPreviewManager previewManager;
    public LoginEventManager loginEventManager;

    public void setSelected(int selected)
    {
        // The previous item is unfocused first, and its setSelected(false) does not call back
        // here.
        if (mapHeroesItemLoaded != null && mapHeroesItemLoaded.ContainsKey(currentSelected))
        {
            mapHeroesItemLoaded[currentSelected].setSelected(false);
        }

        if (mapHeroesItemLoaded != null && mapHeroesItemLoaded.ContainsKey(selected))
        {
            currentSelected = selected;

            // Without a name label, only the selection id changes.
            if (heroNameSelected != null)
            {
                var hero = HeroesLoader.getInstance().getHeroesModelMap()[selected];
                heroNameSelected.text = hero.Name;
                statContainer.SetActive(true);
                difficultyContainer.SetActive(true);

                previewManager.setPreviewedSlot(HeroesLoader.getInstance().getHeroesAssetsMap()[selected], false);

                difficulty.value = ((float)hero.weightdifficulty) / 100.0f;
                sliderHeal.value = ((float)hero.weightheal) / 100.0f;
                sliderAttack.value = ((float) Mathf.Max(hero.weightmagicalattack, hero.weightphysicalattack)) / 100.0f;
                sliderDebuff.value = ((float) hero.weightindrance) / 100.0f;
                // Defense averages the two defense weights, so 80 and 20 give 0.5.
                sliderDefense.value = (((float) hero.weightphysicaldefense + (float) hero.weightmagicaldefense) / 100) / 2;
                sliderBuff.value = ((float) hero.weightbuff) / 100.0f;

                buttonValidate.SetActive(true);
            }
        }
    }

    public void validateSelection()
    {
        if (mapHeroesItemLoaded.ContainsKey(currentSelected))
        {
            var hero = HeroesLoader.getInstance().getHeroesModelMap()[currentSelected];
            loginEventManager.onHeroDetailButtonClick(hero);
        }
    }

    public void OnEnable()
    {
        loadedPreview = false;
    }

    // Start is called before the first frame update
    void Start()
    {
        loaded = false; 
        // The map is created in Start, so setSelected checks for null in case it runs first.
        mapHeroesItemLoaded = new Dictionary<int, HeroMenuItem>();
    }

    // Update is called once per frame
    void Update()
    {
        if(previewManager != null && !loadedPreview && mapHeroesItemLoaded != null && mapHeroesItemLoaded.ContainsKey(currentSelected))
        {
            previewManager.setPreviewedSlot(HeroesLoader.getInstance().getHeroesAssetsMap()[currentSelected], false);
            loadedPreview = true;
        }

        // This runs once, because loaded stays true afterwards; heroes added to the loader later
        // get no item.
        if (HeroesLoader.getInstance().getHeroesModelMap() != null && HeroesLoader.getInstance().getHeroesModelMap().Count>0 && itemListHero != null && ! loaded)
        {
            foreach (var hero in HeroesLoader.getInstance().getHeroesModelMap().Values)
            {
                var heroMenuItem = Instantiate(itemListHero, contentListHero.transform).GetComponent<HeroMenuItem>();
                heroMenuItem.setMenuHero(this);
                heroMenuItem.setIdHero(hero.id);

                heroMenuItem.avatar.sprite = HeroesLoader.getInstance().getHeroesAssetsMap()[hero.id].heroPreview;

                // Keyed by hero id, so a repeated id would make Add throw.
                mapHeroesItemLoaded.Add(hero.id, heroMenuItem);

            }
            loaded = true;
        }
    }
}
