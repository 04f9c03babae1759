/**
	Action de combat de personnage prêt
*/
public class CharacterReadyAction: NoDurationAction {
    private LoginEventManager gameEventManager;
    private string pseudo; 
    private bool ready;

    /**
        Crée une action de combat de personnage prêt
        @param gameEventManager le gestionnaire d'événements courant
        @param pseudo le pseudo du joueur
        @param ready true si prêt, false sinon
    */
    public CharacterReadyAction(LoginEventManager gameEventManager, string pseudo, bool ready) {
        this.gameEventManager = gameEventManager;
        this.pseudo = pseudo;
        this.ready = ready;
    }

    /**
        Effectue l'action
    */
    public override void update(){ 
        // Takes effect only when it reaches the queue head, after earlier queued actions; ready is
        // passed on as received, true or false.
        this.gameEventManager.getBattleData().playerReadyStateChanged(this.pseudo, ready);
    }
}
