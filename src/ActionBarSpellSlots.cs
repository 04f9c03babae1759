/*
 * Mirrors the launch state of the controlled entity's spells onto the action bar's slots. Each
 * frame, Update asks the battle's condition manager two things for every entry in spellModels:
 * whether the spell can be launched, and how long until it can be relaunched. Both answers go into
 * the slot at the same index, and the slot components draw from those fields. spellSelected turns
 * a clicked slot into the player's selected spell, and resetSlots empties the bar.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActionBarSpellSlots : MonoBehaviour
{

    public LoginEventManager gameEventManager;
    public List<SpellSlotManager> slots;
    public List<ModelSpell> spellModels;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

        if (gameEventManager != null)
        {
            ModelEntity currentlyControlledEntity = gameEventManager.getBattleData().getCurrentlyControlledEntity();
            if (currentlyControlledEntity != null)
            {
                int i = 0;
                // Slots are matched to spells by position, so slots must hold at least as many
                // entries as spellModels; an empty spellModels list leaves every slot untouched.
                foreach (ModelSpell modelSpell in spellModels)
                {
                    bool canLaunch = gameEventManager.getBattleData()
                        .getConditionManager().hasPrerequisiteToLaunch(
                            currentlyControlledEntity, modelSpell);

                    int intervalCooldown = gameEventManager
                        .getBattleData()
                        .getConditionManager()
                        .getRelaunchInterval(currentlyControlledEntity, modelSpell);

                    slots[i].canLaunch = canLaunch;
                    slots[i].intervalCooldown = intervalCooldown;
                    i++;
                }
            }
        }
    }

    /// <summary>
    /// A negative index skips every check and is stored unchanged as the selected spell.
    /// </summary>
    public void spellSelected(int spellIndex)
    {
        if (spellIndex >= 0)
        {
            ModelEntity modelEntity = gameEventManager.getBattleData().getCurrentlyControlledEntity();
            if (modelEntity != null)
            {
                ModelSpell modelSpell = modelEntity.getSpell(spellIndex);
                if (modelSpell != null)
                {
                    SpellInfo spellInfo = gameEventManager.battleUIElements.spellInfo.GetComponent<SpellInfo>();
                    if (spellInfo != null)
                    {
                        spellInfo.setModelSpell(modelSpell);
                        gameEventManager.battleUIElements.spellInfo.SetActive(true);
                    }

                    // The info panel is shown even when the spell can't be launched; in that case
                    // the stored index becomes -1, e.g. clicking slot 2 for an unmet spell shows
                    // its details but stores -1 instead of 2.
                    if (!gameEventManager.getBattleData()
                                .getConditionManager().hasPrerequisiteToLaunch(
                                    modelEntity, modelSpell))
                    {
                        spellIndex = -1;
                    }
                }
            }
        }

        gameEventManager.getBattleData().GetPlayerContext()
                    .setSelectedSpell(spellIndex);
    }

    public void resetSlots()
    {
        foreach (var slot in slots)
        {
            slot.image.sprite = null;
            slot.image.gameObject.SetActive(false);
            slot.intervalCooldown = 0;
            // With canLaunch true and a zero cooldown, each slot hides its cooldown overlay and
            // its counter.
            slot.canLaunch = true;

        }

        // Clearing spellModels stops Update from writing to any slot until the list is filled
        // again.
        spellModels.Clear();
        gameEventManager.battleUIElements.spellInfo.SetActive(false);
    }
}
