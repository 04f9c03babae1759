using System.Collections.Generic;

/**
	Animation d'action de combat
*/
public abstract class BattleActionToAnimate {
    private float ellapsedTime;

    /**
        Met à jour l'animation
        @param deltatime le delta-temps
    */
    public abstract void update(float deltatime); 

    /**
        Démarre l'animation
    */
    public void start() {
        // Resets the clock so elapsed time counts from when the action reaches the head of the
        // queue.
        this.ellapsedTime = 0;
    }

    /**
        Ajoute le temps écoulé
    */
    public void ellapseTime(float time) {
        this.ellapsedTime = ellapsedTime + time;
    }

    /**
        Obtient le temps écoulé
        @return Le temps écoulé
    */
    public float getEllapsedTime() {
        return ellapsedTime;
    }

    /**
        Notifie les écouteurs que l'animation est terminée
        @param remainingTime le temps restant de l'update
    */
    protected void notifyAnimationFinished(float remainingTime){
        foreach(IActionAnimationEventListener listener in listeners){
            listener.onAnimationFinished(remainingTime);
        }
        // Listeners are dropped after notifying, so a repeated notification reaches no one and
        // cannot remove a second queue entry.
        listeners.Clear();
    }

    /**
		Ajoute un écouteur de fin d'animation
		@param l un écouteur de fin d'animation
    */
    public void addActionAnimationEventListener(IActionAnimationEventListener l) {
        this.listeners.Add(l);
    }

    /**
		Supprime un écouteur de fin d'animation
		@param l un écouteur de fin d'animation
    */
    public void  removeActionAnimationEventListener(IActionAnimationEventListener l) {
        this.listeners.Remove(l);
    }

    private List<IActionAnimationEventListener> listeners = new List<IActionAnimationEventListener>();
}
