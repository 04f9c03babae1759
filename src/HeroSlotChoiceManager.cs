/*
 * Shows one hero slot's name and avatar for its selected id, refreshed every frame from the
 * HeroesLoader maps.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HeroSlotChoiceManager : MonoBehaviour
{
    public Text heroNameText;
    public Image heroAvatar;

    /// <summary>
    /// A negative value means unset, and Update then shows the waiting text.
    /// </summary>
    private int selectedHeroId = -1000;

    public int getSelectedHeroId()
    {
        return selectedHeroId;
    }

    public void updateSelectedHero(int heroId)
    {
        if (selectedHeroId != heroId)
        {
            selectedHeroId = heroId;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if(selectedHeroId < 0)
        {
            heroNameText.text = "En attente de sélection ...";
        }
        else
        {
            Dictionary<int, ModelHero> heroesModelMap = HeroesLoader.getInstance().getHeroesModelMap();
            Dictionary<int, HeroSlotModel> heroesAssetMap = HeroesLoader.getInstance().getHeroesAssetsMap();
            // Only the model map is checked, and the asset map is then indexed with the same id.
            // Unknown ids leave the previous name and avatar on screen.
            if (heroesModelMap.ContainsKey(selectedHeroId))
            {
                heroNameText.text = heroesModelMap[selectedHeroId].Name;
                heroAvatar.sprite = heroesAssetMap[selectedHeroId].heroPreview;
            }
        }
    }
}
