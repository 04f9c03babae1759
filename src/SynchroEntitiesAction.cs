/*
 * On update, passes a list of battle entity models to the event manager's position
 * synchronization; the list is kept by reference.
 */
using System.Collections.Generic;

public class SynchroEntitiesAction : NoDurationAction
{
    private LoginEventManager gameEventManager;

    private List<BattleEntityModel> models ;

    public SynchroEntitiesAction(LoginEventManager gameEventManager,List<BattleEntityModel> models){
        this.gameEventManager = gameEventManager;
        this.models = models;
    }

    public override void update()
	{
		gameEventManager.synchronizeBattleEntitiesPosition(models);
	}
}
