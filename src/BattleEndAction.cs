/**
	Action de combat de fin de combat
*/
public class BattleEndAction: BattleActionToAnimate {
    private LoginEventManager gameEventManager;
	private int winnerTeamId;
	private bool isDungeon;
	private int duration;
	private int xpGain;
	private int goldGain;
	private int gemGain;
    private bool saveSuccess;

    /**
        Crée une action de combat de fin de combat
		@param gameEventManager le gestionnaire d'événements courant
		@param winnerTeamId l'id de l'équipe gagnante
		@param isDungeon true si c'est un donjon, false sinon
		@param duration la durée du combat (en secondes)
		@param xpGain le gain d'expérience
		@param goldGain le gain de gold
		@param gemGain le gain de gemmes
		@param saveSuccess true si l'entité a été sauvegardée
    */
    public BattleEndAction(LoginEventManager gameEventManager, int winnerTeamId, bool isDungeon, int duration,
			int xpGain, int goldGain, int gemGain, bool saveSuccess) {
        this.gameEventManager = gameEventManager;
        this.winnerTeamId = winnerTeamId;
        this.isDungeon = isDungeon;
        this.duration = duration;
        this.xpGain = xpGain;
        this.goldGain = goldGain;
        this.gemGain = gemGain;
        this.saveSuccess = saveSuccess;
    }

    /**
        Met à jour l'animation
        @param deltatime le delta-temps
    */
    public override void update(float deltatime){ 
        this.ellapseTime(deltatime);
        // Waits 3 seconds of accumulated delta-time before handing the results to battleEndAction.
        if(this.getEllapsedTime() >= 3) {
            this.gameEventManager.battleEndAction(this.winnerTeamId, this.isDungeon, this.duration, this.xpGain, this.goldGain, this.gemGain, this.saveSuccess);
            // Leftover time 0 ends the manager's loop for this frame, so the next action starts
            // updating on the following frame.
            this.notifyAnimationFinished(0);
        }
    }
}
