/**
	Action de combat de changement de map
*/
public class ChangeMapAction: BattleActionToAnimate {
    private LoginEventManager gameEventManager;
    private int mapId;

    /**
        Crée une action de combat de changement de map
		@param gameEventManager le gestionnaire d'événements courant
		@param mapId l'id de la map à laquelle aller
    */
    public ChangeMapAction(LoginEventManager gameEventManager, int mapId) {
        this.gameEventManager = gameEventManager;
        this.mapId = mapId;
    }

    /**
        Met à jour l'animation
        @param deltatime le delta-temps
    */
    public override void update(float deltatime){ 
        this.ellapseTime(deltatime);
        // The map loads once after 3 seconds of accumulated delta-time, then zero leftover time
        // defers the next action to the following frame.
        if(this.getEllapsedTime() >= 3) {
            this.gameEventManager.loadMap(this.mapId);
            this.notifyAnimationFinished(0);
        }
    }
}
