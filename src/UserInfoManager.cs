/*
 * Each frame shows the controlled entity's life and mana as slider fractions and as "current/max"
 * text, plus its PM and name. For example, 30 life out of 120 gives a slider value of 0.25 and the
 * text "30/120". When no entity is controlled, nothing is updated and the last values stay shown.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;



public class UserInfoManager : MonoBehaviour
{
    public LoginEventManager gameEventManager;
    
    public Slider lifeSlider;

    public Text lifeText;

    public Slider manaSlider;

    public Text manaText;

    public TextMeshProUGUI characterNameText;

    public TextMeshProUGUI pmText;

    void Start()
    {
    }

    void Update()
    {
        ModelEntity mainEntity = gameEventManager.getBattleData().getCurrentlyControlledEntity();
        if (mainEntity != null)
        {
            // The float casts make this a fractional division. With integer division, 30/120 would
            // give 0.
            float life = (float)mainEntity.getSpellLauncherCharacteristics().getCurrentLife() / (float)mainEntity.getSpellLauncherCharacteristics().getCharacteristic(Characteristics.CharacteristicNamesEnum.LIFE).getMaxValue();
            float mana = (float)mainEntity.getSpellLauncherCharacteristics().getCurrentMana() / (float)mainEntity.getSpellLauncherCharacteristics().getCharacteristic(Characteristics.CharacteristicNamesEnum.MANA).getMaxValue();

            lifeSlider.value = life;
            manaSlider.value = mana;

            lifeText.text = mainEntity.getSpellLauncherCharacteristics().getCurrentLife().ToString() + "/" + mainEntity.getSpellLauncherCharacteristics().getCharacteristic(Characteristics.CharacteristicNamesEnum.LIFE).getMaxValue();
            manaText.text = mainEntity.getSpellLauncherCharacteristics().getCurrentMana().ToString() + "/" + mainEntity.getSpellLauncherCharacteristics().getCharacteristic(Characteristics.CharacteristicNamesEnum.MANA).getMaxValue();


            pmText.text = mainEntity.getSpellLauncherCharacteristics().getCurrentPM().ToString();

            characterNameText.text = mainEntity.getName();
        }
    }
}
