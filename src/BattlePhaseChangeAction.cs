/**
	Action de combat de changement de phase de combat
*/
public class BattlePhaseChangeAction: NoDurationAction {
    private LoginEventManager gameEventManager;
    private ModelBattle.BattleStateEnum state;

    /**
        Crée une action de combat de changement de phase de combat
        @param gameEventManager le gestionnaire d'événements courant
        @param state la phase de combat
    */
    public BattlePhaseChangeAction(LoginEventManager gameEventManager, ModelBattle.BattleStateEnum state) {
        this.gameEventManager = gameEventManager;
        this.state = state;
    }

    /**
        Effectue l'action
    */
    public override void update(){ 
        // Applied when the action reaches the queue head, so earlier queued animations finish
        // before the phase changes.
        this.gameEventManager.getBattleData().setBattleState(this.state);
    }
}
