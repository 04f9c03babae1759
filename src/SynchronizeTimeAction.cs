/*
 * Sets the preparation and turn countdowns from given values, minus the real time between
 * construction and update, so a delayed update does not restore stale time.
 */
using UnityEngine;

public class SynchronizeTimeAction : NoDurationAction
{
    private LoginEventManager gameEventManager;
	private float preparationTimeLeft;
	private float turnTimeLeft;
	private float creationTime;

	public SynchronizeTimeAction(LoginEventManager gameEventManager, float preparationTimeLeft, float turnTimeLeft){
        this.gameEventManager = gameEventManager;
		this.preparationTimeLeft = preparationTimeLeft;
		this.turnTimeLeft = turnTimeLeft;
		creationTime = Time.realtimeSinceStartup;
	}

    public override void update()
	{
		// Example: turnTimeLeft 30 and an update 0.5 s after construction gives 29.5; a long
		// enough delay makes the result negative.
		float timeElapsed = Time.realtimeSinceStartup - creationTime;

        gameEventManager.getBattleData().setPreparationTimeLeft(preparationTimeLeft - timeElapsed);
		gameEventManager.getBattleData().setTurnTimeLeft(turnTimeLeft - timeElapsed);
	}
}
