using System.Collections.Generic;

/**
	Gestionnaire d'animations des actions de combat
*/
public class AnimationManager : IActionAnimationEventListener {
    private static AnimationManager instance;

    /// <summary>
    /// Queue of actions played one at a time; the head is the running one.
    /// </summary>
    private List<BattleActionToAnimate> animations;
    private float remainingTime;

    /**
        Obtient l'instance du gestionnaire d'animations des actions de combat
        @return L'instance du gestionnaire d'animations des actions de combat
    */
    public static AnimationManager getInstance() {
        if(instance == null) {
            instance = new AnimationManager();
        }
        return instance;
    }

    /**
        Constructeur du gestionnaire d'animations des actions de combat
    */
    private AnimationManager(){
        this.animations = new List<BattleActionToAnimate>();
    }

    /**
        Ajoute une animation d'action de combat
        @param anim une animation d'action de combat
    */
    public void addAnimation(BattleActionToAnimate anim) {
        // Only an empty queue starts the action at once; otherwise onAnimationFinished starts it
        // when it reaches the head.
        if(animations.Count == 0) {
            anim.start();
        }
        anim.addActionAnimationEventListener(this);
        animations.Add(anim);
    }

    /**
        Met à jour les animations d'action de combat
        @param deltatime le delta-temps
    */
    public void update(float deltatime) {
        remainingTime = deltatime;
        BattleActionToAnimate lstUpdated = null;
        // Stops when time runs out or when the head did not finish on its last update; each
        // finished action passes its leftover time to the next, so several zero-duration actions
        // run in one frame.
        while(animations.Count > 0 && remainingTime > 0 && lstUpdated != animations[0]) {
            if(animations.Count > 0) {
                BattleActionToAnimate anim = animations[0];
                anim.update(remainingTime);
                lstUpdated = anim;
            }
        }
    }

    /**
        Méthode appelée lorsqu'une action de combat est terminée
        @param remainingTime le temps restant de l'update
    */
    public void onAnimationFinished(float remainingTime) {
        // Called from inside the head's update, so it removes that head and starts the next one
        // before the loop in update checks again.
        this.remainingTime = remainingTime;
        animations.RemoveAt(0);
        if(animations.Count > 0) {
            BattleActionToAnimate anim = animations[0];
            anim.start();
        }
    }

    /**
        Vide la liste d'animations
    */
    public void clear() {
        animations.Clear();
    }
}
