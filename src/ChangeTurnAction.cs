/**
	Action de combat de changement de tour
*/
public class ChangeTurnAction: NoDurationAction {
    private LoginEventManager gameEventManager;
    private int turnTokenEntityId; 
    private float timeLeft; 
    private float creationTime;

    /**
        Crée une action de combat de changement de tour
        @param gameEventManager le gestionnaire d'événements courant
        @param turnTokenEntityId l'id de l'entité du joueur
        @param timeLeft le temps restant pour agir (en secondes)
    */
    public ChangeTurnAction(LoginEventManager gameEventManager, int turnTokenEntityId, float timeLeft) {
        this.gameEventManager = gameEventManager;
        this.turnTokenEntityId = turnTokenEntityId;
        this.timeLeft = timeLeft;
        // Real time rather than scaled game time, so time scale does not affect the turn
        // countdown.
        this.creationTime = UnityEngine.Time.realtimeSinceStartup;
    }

    /**
        Effectue l'action
    */
    public override void update(){ 
        this.gameEventManager.getBattleData().setActivePlayer(turnTokenEntityId);
        this.gameEventManager.battleEntityTurn(turnTokenEntityId);

        float now = UnityEngine.Time.realtimeSinceStartup;
        // Subtracts the time spent waiting in the queue: 30 s given and created 4.5 s ago leaves
        // 25.5 s; a wait longer than timeLeft gives a negative value.
        float realTimeLeft = this.timeLeft - (now - this.creationTime);
        this.gameEventManager.getBattleData().setTurnTimeLeft(realTimeLeft);
    }
}
