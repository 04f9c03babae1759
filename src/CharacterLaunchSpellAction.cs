/*
 * Plays one spell cast as a timed step in the battle action queue. The first update resolves the
 * spell from the caster's hero or mob spell list by index, spends its launch cost, adds its
 * animation time to the battle, sorts the reached entities into damaged, healed and affected sets,
 * applies the effects to the battle model and starts the caster's launch animation, whose returned
 * length becomes totalDuration. Later updates only add time; once totalDuration is reached, the
 * path and spell zones are rebuilt and shown again and the leftover time is handed to the
 * listeners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/**
	Action de combat de lancé de sort
*/
public class CharacterLaunchSpellAction: BattleActionToAnimate {
    /**
        Classe utilitaire stockant les données d'entité déplacée
	*/
    public class MovedEntityData {
        /// <summary>
        /// Set at construction; entity and animatedEntity stay null until the owning action's first
        /// update resolves them from this id.
        /// </summary>
        public int entityId;
        public ModelEntity entity;
        public AnimatedEntity animatedEntity;
        public int newX;
        public int newY;

        /**
            Crée un objet stockant les données d'entité déplacée
            @param entityId l'id de l'entité déplacée
            @param newX la nouvelle abscisse de l'entité
            @param newY la nouvelle ordonnée de l'entité
        */
        public MovedEntityData(int entityId, int newX, int newY) {
            this.entityId = entityId;
            this.newX = newX;
            this.newY = newY;
        }
    }

    private LoginEventManager gameEventManager;
    private int entityId;
    private int x;
    private int y;
    private int spellIndex;
    /// <summary>
    /// Length of the cast animation returned by launchSpell; it stays 0 when the spell cannot be
    /// resolved, so the action then ends on its first update.
    /// </summary>
    private float totalDuration;
    /// <summary>
    /// Keeps resolution and effect application to one run, although update is called on each frame
    /// until the animation ends.
    /// </summary>
    private bool isFirstUpdate;
    /// <summary>
    /// The caller's list; its objects are filled in on the first update and then handed to
    /// launchSpell.
    /// </summary>
    private List<MovedEntityData> movedEntityData;

    /**
        Crée une action de combat de lancé de sort
        @param gameEventManager le gestionnaire d'événements courant
        @param entityId l'id de l'entité
        @param x l'abscisse du lancé
        @param y l'ordonnée du lancé
        @param spellIndex l'index du sort sélectionné
        @param movedEntityData les données d'entités déplacées
    */
    public CharacterLaunchSpellAction(LoginEventManager gameEventManager, int entityId, int x, int y, int spellIndex, List<MovedEntityData> movedEntityData) {
        this.gameEventManager = gameEventManager;
        this.entityId = entityId;
        this.x = x;
        this.y = y;
        this.spellIndex = spellIndex;
        this.isFirstUpdate = true;
        this.movedEntityData = movedEntityData;
    }

    /**
        Met à jour l'animation
        @param deltatime le delta-temps
    */
    public override void update(float deltatime){ 
        if(this.isFirstUpdate) {
            ModelEntity entity = this.gameEventManager.getBattleData().getEntity(this.entityId);

            // If the caster is no longer in the battle, nothing is launched and the zero duration
            // ends the action on this update.
            if(entity != null) {
                bool isMob = entity.isMob();
                int classId = entity.getClassId();
                ModelSpell spell = null;
                // Heroes and mobs keep separate spell lists and spellIndex selects within the
                // caster's own list; a missing class, a null list, an index at or past the end or
                // an unknown spell id leaves spell null.
                if(!isMob) {
                    if(HeroesLoader.getInstance().getHeroesModelMap().ContainsKey(classId)) {
                        ModelHero hero = HeroesLoader.getInstance().getHeroesModelMap()[classId];
                        if(hero != null && hero.listherospell != null && this.spellIndex < hero.listherospell.Count) {
                            int spellId = hero.listherospell[this.spellIndex].idspell;
                            if(SpellsLoader.getInstance().getSpellsModelMap().ContainsKey(spellId)) {
                                spell = SpellsLoader.getInstance().getSpellsModelMap()[spellId];
                            }
                        }
                    }
                } else {
                    if(MobsLoader.getInstance().getMobsModelMap().ContainsKey(classId)) {
                        ModelMob mob = MobsLoader.getInstance().getMobsModelMap()[classId];
                        if(mob != null && mob.listmobspell != null && this.spellIndex < mob.listmobspell.Count) {
                            int spellId = mob.listmobspell[this.spellIndex].idspell;
                            if(SpellsLoader.getInstance().getSpellsModelMap().ContainsKey(spellId)) {
                                spell = SpellsLoader.getInstance().getSpellsModelMap()[spellId];
                            }
                        }
                    }
                }

                if(spell != null) {
                    entity.getSpellLauncherCharacteristics().useMana(spell.launchcost);

                    gameEventManager.getBattleData().addAdditionalTime(spell.durationanim);

                    ISpellLauncher spellTargetObtained = gameEventManager.getBattleData().getCharacterAtPosition(this.x, this.y);
                    // Cells hit by the spell, from the caster's cell toward the aimed cell.
                    List<Point2D> impactZone = ZoneCalculator.getImpactZone(spell, entity.getX(), entity.getY(), this.x, this.y);
                    List<ISpellLauncher> spellTargets = new List<ISpellLauncher>();
                    foreach(Point2D p in impactZone) {
                        ISpellLauncher target = gameEventManager.getBattleData().getCharacterAtPosition(p.x, p.y);
                        if(target != null) {
                            spellTargets.Add(target);
                        }
                    }
                    // Sets keep one entry per entity when several effects reach it. They feed
                    // launchSpell's animation, while the model changes come from
                    // applyEffectsOnConcernedEntities below.
                    HashSet<ISpellLauncher> damagedEntities = new HashSet<ISpellLauncher>();
                    HashSet<ISpellLauncher> affectedEntities = new HashSet<ISpellLauncher>();
                    HashSet<ISpellLauncher> healedEntities = new HashSet<ISpellLauncher>();
                    if(spell.listspelleffect != null) {
                        List<ISpellLauncher> teamEntities = new List<ISpellLauncher>();
                        List<ISpellLauncher> enemyEntities = new List<ISpellLauncher>();
                        foreach(ModelEntity e in this.gameEventManager.getBattleData().getBattleEntities().Values) {
                            // Allies and enemies are fixed as team 1 and team 2, and dead entities
                            // are skipped; an entity of any other team joins neither list.
                            if(e.isAlive() && e.getTeamId() == 1) {
                                teamEntities.Add(e);
                            } else if(e.isAlive() && e.getTeamId() == 2) {
                                enemyEntities.Add(e);
                            }
                        }
                        foreach(ModelSpellEffect effect in spell.listspelleffect) {
                            // Quelles cibles sont concernées par cet effet
                            List<ISpellLauncher> entitiesTargetConcerned = TargetConcernedCalculator.getTargetConcerned(effect, entity, impactZone, teamEntities, enemyEntities, this.gameEventManager.getBattleData(), null);
                            entitiesTargetConcerned.ForEach(x => affectedEntities.Add(x));

                            // Effects are sorted by name: these five names count as damage, heal
                            // and recover_life_percent as healing, and any other effect only marks
                            // its targets as affected.
                            if("inflict_physical_damage".Equals(effect.Effectname) || "inflict_magical_damage".Equals(effect.Effectname)
                                            || "steal_pdv_with_magical_damage".Equals(effect.Effectname)
                                            || "steal_pdv_with_physical_damage".Equals(effect.Effectname)
                                            || "loose_life_percent".Equals(effect.Effectname)) {
                                entitiesTargetConcerned.ForEach(x => damagedEntities.Add(x));
                            } else if("heal".Equals(effect.Effectname) || "recover_life_percent".Equals(effect.Effectname)) {
                                entitiesTargetConcerned.ForEach(x => healedEntities.Add(x));
                            }
                        }

                        // Application des effets prenant en compte l'état courant du modèle et non le modèle local
                        this.gameEventManager.getBattleData().applyEffectsOnConcernedEntities(spell.listspelleffect, entity, impactZone, null);
                    }
					
                    this.gameEventManager.getBattleData().getConditionManager().spellLauncherLaunchSpell(entity, spell, spellTargetObtained);
                        
                    foreach(MovedEntityData data in this.movedEntityData) {			
                        data.entity = this.gameEventManager.getBattleData().getEntity(data.entityId);
                        data.animatedEntity = data.entity.getVisualPrefab().GetComponent<AnimatedEntity>();
                    }
						
                    // The elevation of the aimed cell is passed with the target, and the returned
                    // length is compared against elapsed time below, so it is in the same unit as
                    // deltatime.
                    this.totalDuration = entity.launchSpell(this.spellIndex, spell, this.x, this.y, this.gameEventManager.getBattleData().getMap().getElevationInterpolation(x, y), damagedEntities, affectedEntities, healedEntities, this.movedEntityData);
                
                    // Masquer la zone de chemin
                    this.gameEventManager.getBattleData().setDisplayPathZone(false);
                }
            }
        }

        // Cleared outside the spell checks so that a failed resolution is not retried on later
        // frames.
        this.isFirstUpdate = false;		

        this.ellapseTime(deltatime);
        // Example: totalDuration 2.0, elapsed 1.9 and delta 0.3 give elapsed 2.2, so the 0.2 past
        // the end is left for the next action.
        if(this.getEllapsedTime() >= this.totalDuration) {
            // Path and spell zones are rebuilt only once the cast is over, so they reflect the
            // state left by the effects; path display was hidden during the animation.
            this.gameEventManager.getBattleData().processPathZone(false);
            this.gameEventManager.getBattleData().processSpellZone();

            // Afficher la zone de chemin
            this.gameEventManager.getBattleData().setDisplayPathZone(true);

            // The overshoot is passed on so that AnimationManager can spend it on the next queued
            // action within the same update.
            float remainingTime = this.getEllapsedTime() - this.totalDuration;
            this.notifyAnimationFinished(remainingTime > 0 ? remainingTime : 0);
        }
    }
}
