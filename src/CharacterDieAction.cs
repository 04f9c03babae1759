/**
	Action de combat de mort d'un personnage
*/
public class CharacterDieAction: NoDurationAction {
    private LoginEventManager gameEventManager;
    private int entityId;

    /**
        Crée une action de combat de mort d'un personnage
        @param gameEventManager le gestionnaire d'événements courant
        @param entityId l'id de l'entité
    */
    public CharacterDieAction(LoginEventManager gameEventManager, int entityId) {
        this.gameEventManager = gameEventManager;
        this.entityId = entityId;
    }

    /**
        Effectue l'action
    */
    public override void update(){ 
        // Runs once the actions queued before it have finished, so preceding animations play
        // before the death reaches the model.
        this.gameEventManager.getBattleData().characterDie(this.entityId);
    }
}
