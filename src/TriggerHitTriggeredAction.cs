/*
 * Handles a notice that a trigger_after_hit effect fired: it looks up the source and holder
 * entities and the effect definition by id, then applies the triggered sub-effects of each
 * matching applied effect on the holder, with the source passed last.
 */
using System.Collections.Generic;
using UnityEngine;


public class TriggerHitTriggeredAction : NoDurationAction
{
    private LoginEventManager gameEventManager;
	private int triggerSourceEntityId;
	private int entityEffectHolder;
	private int effectId;

    public TriggerHitTriggeredAction(LoginEventManager gameEventManager, int triggerSourceEntityId,int entityEffectHolder, int effectId){
        this.gameEventManager = gameEventManager;
	    this.triggerSourceEntityId = triggerSourceEntityId;
	    this.entityEffectHolder = entityEffectHolder;
	    this.effectId = effectId;
	}

    public override void update()
	{
        ModelEntity triggerSourceEntity = gameEventManager.getBattleData().getEntity(triggerSourceEntityId);
		ModelEntity entityEffectHolderEntity = gameEventManager.getBattleData().getEntity(entityEffectHolder);

		ModelSpellEffect spellEffect;

		// If the effect id is not in the map or either entity is null, control goes to the else
		// branch, which only logs; nothing is applied.
		if (SpellsLoader.getInstance().getSpellEffectsMap().TryGetValue(effectId, out spellEffect) && 
			triggerSourceEntity != null && entityEffectHolderEntity != null)
		{
			if (spellEffect.Effectname.Equals("trigger_after_hit"))
			{
				foreach (ModelSpellEffect spellEffectEntity in entityEffectHolderEntity.getSpellLauncherCharacteristics().getAppliedEffectsForDisplay())
				{
					// An applied effect matches when it has the definition's id, its delay has run
					// out (nbtourdelay 0 or less) and its duration is not negative; every match
					// triggers separately, so two matching copies apply twice.
					if (spellEffectEntity.id == spellEffect.id && 
						spellEffectEntity.nbtourdelay <= 0 && spellEffectEntity.nbtourduration >= 0)
					{
						gameEventManager.getBattleData().applyEffectsOnConcernedEntities
						(spellEffectEntity.triggeredSpellEffects, entityEffectHolderEntity,  
							new List<Point2D>(), triggerSourceEntity);
					}
				}
			}
		}
		else
		{
			Debug.Log("Something smell like shit ... (One or more resources that could not be null are null)");
		}
	}
}
