/*
 * Rebuilds a text panel every frame for whichever entity was last passed to setModelEntity. The
 * panel shows a rich-text name, the entity's current stats, and one line per applied spell effect
 * with its timing. The name colour depends on whether the entity shares the local player's team,
 * read from the battle data of the LoginEventManager singleton. With no battle data, the name and
 * the background stay neutral. getTurnDelayDurationDescription turns each effect's delay and
 * duration counters into the bracketed suffix on its line.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class CharacterDetail : MonoBehaviour
{
    public ModelEntity modelEntity;

    [SerializeField]
    private Color allyColor,enemyColor;
    [SerializeField]
    private Image backgroundObj;
    public TextMeshProUGUI TextCharacterDetails;
    public TextMeshProUGUI TextEffects;
    public void setModelEntity(ModelEntity modelEntity) {
        this.modelEntity = modelEntity;
    }
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if(modelEntity!=null) {
            // myTeamId stays -1 when there is no battle data. The name is then white, and the
            // background is reset to white; otherwise both take the team's colour.
            ModelBattle battleData = LoginEventManager.getInstance().getBattleData();
            int myTeamId = -1;

            if(battleData != null) {
                myTeamId = battleData.getMyTeamId();
            }

            string nameColor = "white";

            if(myTeamId!=-1)
            {
                // The local player's team gets green and allyColor, any other team red and
                // enemyColor. The colour words become TextMeshPro rich-text tags in the string
                // built below.
                nameColor = (modelEntity.getTeamId()==myTeamId)?"green":"red";
                backgroundObj.color = (modelEntity.getTeamId()==myTeamId)?allyColor:enemyColor;
            }

            string firstText = "<b><color="+nameColor+">"+modelEntity.getName()+"</color></b>";
            if(myTeamId==-1)
            {
                backgroundObj.color = Color.white;
            }
            firstText += "\n\n";
            firstText += "Vie : "+modelEntity.getSpellLauncherCharacteristics().getCurrentLife().ToString()+"\n";
            firstText += "Mana : "+modelEntity.getSpellLauncherCharacteristics().getCurrentMana().ToString()+"\n";
            firstText += "ATK Physique : "+modelEntity.getSpellLauncherCharacteristics().getCurrentPhysicalAttack().ToString()+"\n";
            firstText += "ATK Magique : "+modelEntity.getSpellLauncherCharacteristics().getCurrentMagicalAttack().ToString()+"\n";
            firstText += "DEF Physique : "+modelEntity.getSpellLauncherCharacteristics().getCurrentPhysicalDefense().ToString()+"\n";
            firstText += "DEF Magique : "+modelEntity.getSpellLauncherCharacteristics().getCurrentMagicalDefense().ToString()+"\n";
            firstText += "PM : "+modelEntity.getSpellLauncherCharacteristics().getCurrentPM().ToString()+"\n";

            TextCharacterDetails.text = firstText;
            // Clearing before the loop stops this per-frame rebuild from appending to the previous
            // frame's lines.
            TextEffects.text = "";
            foreach(ModelSpellEffect e in modelEntity.getSpellLauncherCharacteristics().getAppliedEffectsForDisplay())
            {
                TextEffects.text += ModelSpellEffect.getEffectText(e)+getTurnDelayDurationDescription(e)+"\n";
            }
        }
    }

    /// <summary>
    /// Builds the effect's timing suffix. Delay 2 and duration 1 give " (dans 2 tours ; pour 1
    /// tour)". Delay 0 and duration 3 give " (pour 3 tours)". Both at 0 give " (dernier tour)".
    /// Delay 1 and duration 0 give " (dans 1 tour)". A negative value in either counter gives "
    /// (terminé)".
    /// </summary>
    private string getTurnDelayDurationDescription(ModelSpellEffect e)
    {
        if(e.nbtourdelay>=0 && e.nbtourduration >= 0)
        {
            string text = " (";
            bool addCommaSeparator = false;
            if(e.nbtourdelay>0)
            {
                text += "dans "+e.nbtourdelay.ToString()+" tour"+((e.nbtourdelay>1)?"s":"");
                addCommaSeparator = true;
            }

            if(e.nbtourduration>0)
            {
                if(addCommaSeparator) {
                    text +=" ; ";
                }
                text += "pour "+e.nbtourduration.ToString()+" tour"+((e.nbtourduration>1)?"s":"");
            } else {
                if(!addCommaSeparator)
                {
                    text +="dernier tour";
                }
            }
            text +=")";
            return text;
        }
        return " (terminé)";
    }
}
