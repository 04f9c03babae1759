/*
 * Carries one entity's life, mana, pm and max-life bonus values captured at construction and, on
 * update, forwards them with the entity id to the event manager's characteristics synchronization
 * handler.
 */
using UnityEngine;

public class SynchroCharacteristicsAction : NoDurationAction
{
    private LoginEventManager gameEventManager;
	private int entityId;
    private int life;
    private int mana;
    private int pm;
    private int maxLifeBonus;

    public SynchroCharacteristicsAction(LoginEventManager gameEventManager, int entityId,
                                        int life, int mana, int pm, int maxLifeBonus){
        this.gameEventManager = gameEventManager;
		this.entityId = entityId;
		this.life = life;
		this.mana = mana;
		this.pm = pm;
        this.maxLifeBonus = maxLifeBonus;
	}

    public override void update()
	{
		// Argument order follows the constructor: id, life, mana, pm, then maxLifeBonus.
		gameEventManager.battleEntityCharacteristicsSynchronizationAction(entityId, life, mana, pm, maxLifeBonus);
	}
}
