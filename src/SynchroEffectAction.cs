/*
 * Restores effects on one entity: it may mark the entity as the active player, resolves each
 * effect's launcher and target from indexes into the battle entities, then adds the whole list to
 * the entity's spell launcher characteristics.
 */
using System.Collections.Generic;
using UnityEngine;

public class SynchroEffectAction : NoDurationAction
{
    private LoginEventManager gameEventManager;
    private int isEntityTurn;
    private int entityId;
    private List<ModelSpellEffect> effects;

    public SynchroEffectAction(LoginEventManager gameEventManager, int entityId,
                        int isEntityTurn, List<ModelSpellEffect> effects){
        this.gameEventManager = gameEventManager;
        this.entityId = entityId;
        this.isEntityTurn = isEntityTurn;
        this.effects = effects;
    }

    public override void update()
	{
		// Only the value 1 sets the active player; any other value leaves it unchanged.
		if (isEntityTurn == 1)
		{
			gameEventManager.getBattleData().setActivePlayer(entityId);
		}

        foreach (ModelSpellEffect effect in effects)
        {
            // The launcher and target values are used as indexes and then replaced by entity
            // objects, changing the shared list in place.
            ModelEntity launcherEntity = gameEventManager.getBattleData().getBattleEntities()[(int)effect.getLauncher()];
            ModelEntity targetEntity = gameEventManager.getBattleData().getBattleEntities()[(int)effect.getTarget()];
            effect.setLauncher(launcherEntity);
            effect.setTarget(targetEntity);
        }

        gameEventManager.getBattleData().getEntity(entityId).getSpellLauncherCharacteristics().addAllEffect(effects);
    }
}
