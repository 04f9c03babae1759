/**
	Action de combat de dommages ou soins reçus
*/
public class CharacterTakeDamageAction: NoDurationAction {
    private LoginEventManager gameEventManager;
    private int entityId;
    private int damage;

    /**
        Crée une action de combat de dommages ou soins reçus
        @param gameEventManager le gestionnaire d'événements courant
        @param entityId l'id de l'entité
        @param damage les dommages (positif pour des dégâts, négatif pour des soins)
    */
    public CharacterTakeDamageAction(LoginEventManager gameEventManager, int entityId, int damage) {
        this.gameEventManager = gameEventManager;
        this.entityId = entityId;
        this.damage = damage;
    }

    /**
        Effectue l'action
    */
    public override void update(){ 
        // One call covers both cases, positive damage hurting and negative healing; it runs
        // without duration once earlier queued actions have finished.
        this.gameEventManager.battleTakeDamageOrHealAction(this.entityId, this.damage);
    }
}
