using System;
using System.Collections.Generic;
using UnityEngine;

/**
	Action de combat de mouvement de personnage
*/
public class CharacterMoveAction: BattleActionToAnimate {
    private LoginEventManager gameEventManager;
    private int entityId;
    private List<ModelNode> path;
    private bool isFirstUpdate;

    /**
        Crée une action de combat de mouvement de personnage
        @param gameEventManager le gestionnaire d'événements courant
        @param entity l'id de l'entité
        @param path le chemin que doit suivre le personnage
    */
    public CharacterMoveAction(LoginEventManager gameEventManager, int entity, List<ModelNode> path) {
        this.isFirstUpdate = true;
        this.gameEventManager = gameEventManager;
        this.entityId = entity;
        this.path = path;
    }

    /**
        Met à jour l'animation
        @param deltatime le delta-temps
    */
    public override void update(float deltatime){ 
        // If the entity is no longer in the battle, the action ends at once so the queue keeps
        // going.
        if(gameEventManager.getBattleData().getBattleEntities().ContainsKey(entityId)) {			
            ModelEntity entity = gameEventManager.getBattleData().getBattleEntities()[entityId];
            if(this.isFirstUpdate) {		
                // The path is handed over once; the entity then moves by itself and this action
                // only waits.
                entity.setPath(this.path);
                this.isFirstUpdate = false;
            }
            // Checked in the same update, so an entity that does not start moving finishes
            // immediately; leftover 0 defers the next action to the following frame.
            if(!this.isFirstUpdate && !entity.isMoving()) {
                this.notifyAnimationFinished(0);
            }
        } else {
            this.notifyAnimationFinished(0);
        }
    }
}
