/**
	Action de combat sans durée
*/
public abstract class NoDurationAction: BattleActionToAnimate {
    /**
        Effectue l'action
    */
    public abstract void update();

    /**
        Met à jour l'animation
        @param deltatime le delta-temps
    */
    public override void update(float deltatime){
        this.update();
        // Passes the whole delta-time on, so the next queued action plays in the same frame.
        this.notifyAnimationFinished(deltatime);
    }
}
