/*
 * Renders one entity of the battle timeline and refreshes it every frame. Update checks the toggle
 * when the battle's turn token is this entity, picks an avatar from the hero or mob asset maps by
 * class id, and fills the life and mana sliders and the name label. Without an event manager it
 * falls back to an unchecked toggle and the default avatar. Clicking the entry opens the character
 * detail panel for the entity.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimelineHeroEntryManager : MonoBehaviour
{

    public LoginEventManager gameEventManager;
    public ModelEntity representedEntity;
    private Toggle toggle;
    public Image avatar;
    public Slider lifeSlider;
    public Slider manaSlider;
    public Sprite defaultAvatar;
    public Text nameText;

    // Start is called before the first frame update
    void Start()
    {
        toggle = GetComponent<Toggle>();
    }

    // Update is called once per frame
    void Update()
    {
        if (gameEventManager != null)
        {
            // The toggle follows the turn token rather than user clicks, since it is reset every
            // frame.
            toggle.isOn = gameEventManager.getBattleData().getTurnToken() == representedEntity;
            Sprite avatarSprite = getAvatarSprite();

            if (avatarSprite != null)
            {
                avatar.sprite = avatarSprite;
            }
            else
            {
                avatar.sprite = defaultAvatar;
            }

            if (representedEntity != null)
            {
                Characteristics characteristics = representedEntity.getSpellLauncherCharacteristics();
                if (characteristics != null)
                {
                    // Sliders take a fraction of the maximum: 30 current life out of 120 gives
                    // 0.25. The float casts stop integer division from rounding it to 0.
                    lifeSlider.value = (float)characteristics.getCurrentLife() / (float)characteristics.getCharacteristic(Characteristics.CharacteristicNamesEnum.LIFE).getMaxValue();
                    manaSlider.value = (float)characteristics.getCurrentMana() / (float)characteristics.getCharacteristic(Characteristics.CharacteristicNamesEnum.MANA).getMaxValue();
                }

                // With a controller pseudo, the label is the name, a line break and the pseudo;
                // with an empty pseudo, IA is appended in their place.
                nameText.text = getEntityName() + (representedEntity.getControllerPseudo().Length > 0 ? "\n" + representedEntity.getControllerPseudo() : "IA");

            }
        }
        else
        {
            toggle.isOn = false;
            avatar.sprite = defaultAvatar;
        }

    }

    private string getEntityName()
    {
        // Stays Undefined when there is no entity or its class id is missing from the hero or mob
        // name map, chosen by isMob.
        string entityName = "Undefined";
        if (representedEntity != null)
        {
            bool isMob = representedEntity.isMob();
            int classId = representedEntity.getClassId();

            if (!isMob)
            {
                if (HeroesLoader.getInstance().getHeroesModelMap().ContainsKey(classId))
                {
                    entityName = HeroesLoader.getInstance().getHeroesModelMap()[classId].Name;
                }
            }
            else
            {
                if (MobsLoader.getInstance().getMobsModelMap().ContainsKey(classId))
                {
                    entityName = MobsLoader.getInstance().getMobsModelMap()[classId].Name;
                }
            }
        }

        return entityName;

    }

    private Sprite getAvatarSprite()
    {
        // Returns null in the same cases, and Update replaces that with defaultAvatar.
        Sprite sprite = null;

        if (representedEntity != null)
        {
            bool isMob = representedEntity.isMob();
            int classId = representedEntity.getClassId();

            if (!isMob)
            {
                if (HeroesLoader.getInstance().getHeroesAssetsMap().ContainsKey(classId))
                {
                    sprite = HeroesLoader.getInstance().getHeroesAssetsMap()[classId].heroPreview;
                }
            }
            else
            {
                if (MobsLoader.getInstance().getLoadedMobsAssetsMap().ContainsKey(classId))
                {
                    sprite = MobsLoader.getInstance().getLoadedMobsAssetsMap()[classId].mobPreview;
                }
            }
        }

        return sprite;
    }

    public void onEntryClicked()
    {
        gameEventManager.battleUIElements.characterDetailsContainer.GetComponent<CharacterDetail>().setModelEntity(representedEntity);
        gameEventManager.battleUIElements.characterDetailsContainer.SetActive(true);
    }
}
