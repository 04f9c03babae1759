/*
 * Keeps a floating label over one entity up to date every frame. While the entity is alive, the
 * label shows its name, its controller's pseudo, and life and mana bars, all in its team colour.
 * Otherwise the background, pseudo and bars are hidden. HealthBarSpawner.initialize sets
 * representedEntity when it instantiates the prefab that carries this component.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterCursorManager : MonoBehaviour
{
    public ModelEntity representedEntity;

    public GameObject backgroundPanel;

    public Text characterName;
    public Text playerName;
    public Slider lifeSlider;
    public Slider manaSlider;

    public Color team1TextColor;
    public Color team2TextColor;
    private Color textColor;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // A null entity counts as dead, so the label can exist before any entity is assigned.
        bool entityAlive = representedEntity!=null && representedEntity.isAlive();

        backgroundPanel.SetActive(entityAlive);

        playerName.gameObject.SetActive(entityAlive);
        lifeSlider.gameObject.SetActive(entityAlive);
        manaSlider.gameObject.SetActive(entityAlive);

        // Nothing below runs while the entity is dead, so characterName keeps its last text and
        // colour; it is the only element that is never hidden.
        if (entityAlive) 
        {
            characterName.text = representedEntity.getName();
            string playerPseudo = representedEntity.getControllerPseudo();
            // An empty controller pseudo is shown as "IA"; a null pseudo would throw on Length.
            if(playerPseudo.Length==0)
                playerPseudo = "IA";
            playerName.text = playerPseudo;
            // Mobs keep their name and bars but lose the pseudo and background, undoing the
            // SetActive(true) calls above within the same frame.
            if(representedEntity.isMob())
            {
                playerName.gameObject.SetActive(false);
                backgroundPanel.SetActive(false);
            }

            // Each bar gets current over maximum, e.g. 30 life out of 120 gives 0.25.
            float valueLife = (float)representedEntity.getSpellLauncherCharacteristics().getCurrentLife()/
                              (float)representedEntity.getSpellLauncherCharacteristics().getCharacteristic(Characteristics.CharacteristicNamesEnum.LIFE).getMaxValue();
            float valueMana = (float)representedEntity.getSpellLauncherCharacteristics().getCurrentMana()/
                              (float)representedEntity.getSpellLauncherCharacteristics().getCharacteristic(Characteristics.CharacteristicNamesEnum.MANA).getMaxValue();

            lifeSlider.value = valueLife;
            manaSlider.value = valueMana;

            // Team id 1 takes team1TextColor; every other id, not only 2, takes team2TextColor.
            if(representedEntity.getTeamId()==1)
            {
                textColor = team1TextColor;
            }
            else {
                textColor = team2TextColor;
            }
            characterName.color = textColor;
            playerName.color = textColor;
        }
    }
}
