/*
 * Rebuilds the battle's spell launch condition manager from a data string: each update constructs
 * a new SpellLaunchConditionManager and replaces the one held by battle data.
 */
using UnityEngine;

public class SynchroConditionManagerAction : NoDurationAction
{
    private LoginEventManager gameEventManager;
	private string data;

	public SynchroConditionManagerAction(LoginEventManager gameEventManager, string data){
        this.gameEventManager = gameEventManager;
		this.data = data;
	}

    public override void update()
	{
		SpellLaunchConditionManager conditionManager = new SpellLaunchConditionManager(gameEventManager, data);
		gameEventManager.getBattleData().setConditionManager(conditionManager);
	}
}
