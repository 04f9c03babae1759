/*
 * Handles a notice that an invocation effect fired: after checking that the summoner, the summoned
 * entity and the effect definition all exist, it applies the definition's triggered sub-effects
 * through the battle data with the summoner as the entity.
 */
using System.Collections.Generic;
using UnityEngine;

public class TriggerInvocationTriggeredAction : NoDurationAction
{
    private LoginEventManager gameEventManager;
	private int summonerEntityId;
	private int summonedEntityId;
	private int effectId;

    public TriggerInvocationTriggeredAction(LoginEventManager gameEventManager, int summonerEntityId,int summonedEntityId, int effectId){
        this.gameEventManager = gameEventManager;
	    this.summonerEntityId = summonerEntityId;
	    this.summonedEntityId = summonedEntityId;
	    this.effectId = effectId;
	}

    public override void update()
	{
        ModelEntity summonerEntity = gameEventManager.getBattleData().getEntity(summonerEntityId);
		ModelEntity summonedEntity = gameEventManager.getBattleData().getEntity(summonedEntityId);

		ModelSpellEffect spellEffect;

		if (SpellsLoader.getInstance().getSpellEffectsMap().TryGetValue(effectId, out spellEffect) && 
			summonerEntity != null && summonedEntity != null)
		{
			// Effects with any other name are ignored without logging.
			if (spellEffect.Effectname.Equals("invocation"))
			{
                Debug.Log("Trigger invocation action - add effects to concerned entities ...");
				// A null triggeredSpellEffects list skips the call; the summoned entity is only
				// checked for null and is not passed on, while an empty point list and null fill
				// the last arguments.
				if (spellEffect.triggeredSpellEffects != null)
					gameEventManager.getBattleData().applyEffectsOnConcernedEntities
					(spellEffect.triggeredSpellEffects, summonerEntity,  
						new List<Point2D>(), null);
			}
		}
		else
		{
			Debug.Log("Something smell like shit ... (One or more resources that could not be null are null)");
		}
	}
}
