/*
 * Holds a teleport for one entity and, when update runs, hands the entity id and x, y coordinates
 * to the event manager's teleport handler.
 */
using UnityEngine;

public class CharacterTeleportAction : NoDurationAction
{
    private LoginEventManager gameEventManager;
	private int entityId;
	private int x;
	private int y;

	public CharacterTeleportAction(LoginEventManager gameEventManager, int entityId, int x, int y){
        this.gameEventManager = gameEventManager;
		this.entityId = entityId;
		this.x = x;
		this.y = y;
	}

    public override void update()
	{
		gameEventManager.battleEntityTeleportAction(entityId,x,y);
	}
}
