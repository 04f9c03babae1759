/*
 * On update, passes the stored entity id and x, y coordinates to the battle data's
 * changeEntityPosition rather than through an event manager handler.
 */
using UnityEngine;

public class HeroChangePositionAction : NoDurationAction
{
    private LoginEventManager gameEventManager;
	private int entityId;
	private int x;
	private int y;

	public HeroChangePositionAction(LoginEventManager gameEventManager, int entityId, int x, int y){
        this.gameEventManager = gameEventManager;
		this.entityId = entityId;
		this.x = x;
		this.y = y;
	}

    public override void update()
	{
		gameEventManager.getBattleData().changeEntityPosition(entityId, x, y);
	}
}
