/*
 * Keeps the client-side state of one battle: the entities keyed by id, the current phase, the
 * entity holding the turn, the turn and preparation timers, the turn timeline, and the cell sets
 * the board shows for movement and spell targeting. Setters such as setEntitiesPosition,
 * setActivePlayer, setTimeline and entityTakeDamageOrHeal change entity state, while
 * update(deltaTime) runs every frame to drive buttons, hover tracking, the action bar and the
 * timers. Movement zones are computed off the main thread: processPathZone stamps a
 * PathZoneRequest with a new id and queues it on a shared worker thread, and update copies back
 * only the result whose id matches the latest request. Spell range and impact zones are computed
 * synchronously on the calling thread. manageClick turns clicks into position, move or
 * spell-launch requests on gameEventManager.
 */
using DuloGames.UI;
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using static ModelSpell;
/// <summary>
/// The class registers itself as a listener on its PlayerContext, on every entity it creates and on
/// each entity's characteristics, so the on... methods below are how those objects report back. It
/// also passes itself to Pathfinder and TacleManager as the battle they query.
/// </summary>
[System.Serializable]
public class ModelBattle : IPlayerContextEventListener, IModelEntityEventListener, IMapBattleKnowledge, Characteristics.ISpellEffectTriggeredListener
{
    /// <summary>
    /// Set once, in update, after the first path zone has been queued with both a map and a
    /// controlled entity available; nothing in this class sets it back to false.
    /// </summary>
    private bool firstTimePathZoneProcess = false;
    public enum BattleStateEnum
    {
        PREPARATION_PHASE,
        BATTLE_PHASE,
    }
    /// <summary>
    /// Starts as PREPARATION_PHASE because that is the enum's zero value, which an unassigned field
    /// holds.
    /// </summary>
    private BattleStateEnum state;
    /// <summary>
    /// Entities by entity id. Entries are added in setEntityPosition and never removed here, so
    /// dead entities stay in the map and every scan filters them with isAlive.
    /// </summary>
    private Dictionary<int, ModelEntity> battleEntities = new Dictionary<int, ModelEntity>();
    /// <summary>
    /// Entities whose controller pseudo equals the session pseudo, in the order they were first
    /// seen. manageClick indexes it with the selector's slot index, and getMyTeamId reads its first
    /// entry.
    /// </summary>
    private List<ModelEntity> controllableEntities = new List<ModelEntity>();
    private LoginEventManager gameEventManager;
    /// <summary>
    /// Ready flag per player pseudo, inserted or overwritten by playerReadyStateChanged.
    /// </summary>
    private Dictionary<string, bool> playersReadyState = new Dictionary<string, bool>();
    private PlayerContext playerContext;

    /// <summary>
    /// The entity whose turn it is; null until the first setActivePlayer call with a known id.
    /// </summary>
    private ModelEntity turnToken;
    /// <summary>
    /// Replaced with a fresh instance by setEntitiesPosition, so a new entity id passed to
    /// setEntityPosition needs one of these two setters to have run first.
    /// </summary>
    private SpellLaunchConditionManager conditionManager;

    // The queue of followed entities (for the timeline displaying).
    // This is really different from the stuff in the BattleEntities.
    // This is the truth regarding who will be playing next.
    private List<int> timelineCache;
    /// <summary>
    /// Entities resolved from timelineCache. Ids not yet present in battleEntities are left out, so
    /// this list can be shorter than the cache until update rebuilds it.
    /// </summary>
    private List<ModelEntity> timeline;

    public List<ModelEntity> getTimeline()
    {
        return timeline;
    }

    public SpellLaunchConditionManager getConditionManager()
    {
        return conditionManager;
    }

    public ModelEntity getTurnToken()
    {
        return turnToken;
    }

    /// <summary>
    /// Effect names whose value is routed through DebuffCalculator and stored negated in
    /// applyEffectsOnConcernedEntities; every other effect keeps its value unchanged.
    /// </summary>
    public static List<String> DEBUFF_IMPACTED_EFFECTS = new List<String>();

    /// <summary>
    /// Runs once, before the class is first used, filling the list that
    /// applyEffectsOnConcernedEntities tests with Contains.
    /// </summary>
    static ModelBattle() {
        DEBUFF_IMPACTED_EFFECTS.Add("update_pm_from_debuff");
        DEBUFF_IMPACTED_EFFECTS.Add("update_tacle_from_debuff");
        DEBUFF_IMPACTED_EFFECTS.Add("update_escape_from_debuff");
        DEBUFF_IMPACTED_EFFECTS.Add("update_magicalattack_from_debuff");
        DEBUFF_IMPACTED_EFFECTS.Add("update_magicaldefense_from_debuff");
        DEBUFF_IMPACTED_EFFECTS.Add("update_physicalattack_from_debuff");
        DEBUFF_IMPACTED_EFFECTS.Add("update_physicaldefense_from_debuff");
        DEBUFF_IMPACTED_EFFECTS.Add("update_po_from_debuff");
        DEBUFF_IMPACTED_EFFECTS.Add("update_mana_from_debuff");
        DEBUFF_IMPACTED_EFFECTS.Add("update_buffpower_from_debuff");
        DEBUFF_IMPACTED_EFFECTS.Add("update_debuffpower_from_debuff");
        DEBUFF_IMPACTED_EFFECTS.Add("update_debuffresistance_from_debuff");

    }

    // If a spell launch has produced some effects on other entities,
    // Deal with updates into their static memory (we dont want 
    // an "applied effect" to be computed)
    //
    // Special workaround regarding state(s). They are chained calls,
    // And can remove other states. Thus they must be applied last.
    public void applyEffectsOnConcernedEntities(List<ModelSpellEffect> effects, ModelEntity entity, List<Point2D> impactZone, ModelEntity hitOriginEntity = null)
    {
        // Deferred state effects. At the end, each one is added only if both its launcher and its
        // target are still alive after all the other effects of this call have been added.
        List<StateEffectPostApplication> statesToApply = new List<StateEffectPostApplication>();
        // Only alive entities with team id 1 or 2 go into these lists; an entity with any other
        // team id is in neither and is never given to the target calculator.
        List<ISpellLauncher> teamOneLaunchers = new List<ISpellLauncher>();
        List<ISpellLauncher> teamTwoLaunchers = new List<ISpellLauncher>();
        foreach (ModelEntity modelEntity in gameEventManager.getBattleData().getBattleEntities().Values)
        {
            if (modelEntity.isAlive())
            {
                if(modelEntity.getTeamId() == 1)
                {
                    teamOneLaunchers.Add(modelEntity);
                }
                else if (modelEntity.getTeamId() == 2)
                {
                    teamTwoLaunchers.Add(modelEntity);
                }
            }
        }
        foreach (ModelSpellEffect targetingFinalEffect in effects)
        {
            // Of course this call is really long but we also need 
            // EVERYTHING to be safe, especially for DEBUFF process
            List<ISpellLauncher> concerned = TargetConcernedCalculator.getTargetConcerned(
                targetingFinalEffect,
                entity,
                impactZone,
                teamOneLaunchers,
                teamTwoLaunchers,
                gameEventManager.getBattleData(),
                hitOriginEntity);
            // concerned holds ISpellLaunchers, and this foreach casts each one to ModelEntity, so
            // every launcher the calculator returns must be a ModelEntity or the cast throws.
            foreach (ModelEntity target in concerned)
            {
                // A new effect is built from the template for each target, and it is this instance
                // that receives the launcher, the target and any debuff value.
                ModelSpellEffect clone = new ModelSpellEffect(targetingFinalEffect);
                clone.setLauncher(entity);
                clone.setTarget(target);
                if (DEBUFF_IMPACTED_EFFECTS.Contains(clone.Effectname))
                {
                    
                    // A two-part value is read as base and upgraded amount, and only the
                    // difference goes through the debuff calculation. For example "10" and "16"
                    // give base 10 and upgrade 6; if processDebuffPercent returns 3, the final
                    // debuff is 13. A single-part value such as "8" sends all 8 through the
                    // calculator. Parts after the second are ignored, and int.Parse throws on
                    // anything non-numeric.
                    String[] values = clone.value.Split(BattleMessageProcessor.separator1);
                    int debuffFinalValue = 0;
                    if (values.Length > 1)
                    {
                        int baseDebuffValue = int.Parse(values[0]);
                        int debuffValueUpgrade = int.Parse(values[1]) - baseDebuffValue;
                        int result = DebuffCalculator.processDebuffPercent(entity, target, debuffValueUpgrade);
                        debuffFinalValue = baseDebuffValue + result;
                    } else
                    {
                        int simpleDebuffValue = int.Parse(values[0]);
                        debuffFinalValue = DebuffCalculator.processDebuffPercent(entity, target, simpleDebuffValue);
                    }
                    // The result is stored negated in both the text value and the payload, so a
                    // final debuff of 13 becomes "-13" and -13.
                    clone.value = (-debuffFinalValue) + "";
                    clone.payloadValue = -debuffFinalValue;
                }
                // apply_state and remove_state are both queued for the final pass; every other
                // effect is added to its target at once.
                if (targetingFinalEffect.Effectname.Equals("apply_state"))
                {
                    statesToApply.Add(new StateEffectPostApplication(entity, target, clone));
                }
                else
                {
                    if (targetingFinalEffect.Effectname.Equals("remove_state"))
                    {
                        statesToApply.Add(new StateEffectPostApplication(entity, target, clone));
                    }
                    else
                    {
                        target.getSpellLauncherCharacteristics().addEffect(clone, false);
                    }
                }
            }
        }
        // The alive check runs here rather than while building the queue, so deaths caused by the
        // immediately added effects are taken into account.
        foreach (StateEffectPostApplication stateEntry in statesToApply)
        {
            if (stateEntry.getLauncher().isAlive() && stateEntry.getTarget().isAlive())
            {
                stateEntry.getTarget().getSpellLauncherCharacteristics().addEffect(stateEntry.getEffect(), false);
            }
        }
    }

    public void setPreparationTimeLeft(float preparationTimeLeft)
    {
        this.preparationTimeLeft = preparationTimeLeft;
    }

    public void setTurnTimeLeft(float turnTimeLeft)
    {
        this.turnTimeLeft = turnTimeLeft;
    }

    public void setTurnNumber(int turnNumber)
    {
        this.turnNumber = turnNumber;
    }

    public int getTurnNumber()
    {
        return turnNumber;
    }

    /// <summary>
    /// Returns the remaining time as a fraction of a fixed divisor: 22.5 s left in preparation
    /// gives 22.5 / 45 = 0.5, and 15 s left in battle gives 15 / 30 = 0.5. update clamps both
    /// timers at 0, so the result never goes below 0, but a setter given more than the divisor
    /// yields a value above 1.
    /// </summary>
    public float getTimeLeftPercent()
    {
        if (state == BattleStateEnum.PREPARATION_PHASE)
        {
            return preparationTimeLeft / 45.0f;
        }
        else
        {
            return turnTimeLeft / 30.0f;
        }
    }

    /// <summary>
    /// Adds the duration rounded up to whole seconds: 1.2 adds 2, and exactly 2.0 adds 2.
    /// </summary>
    internal void addAdditionalTime(float durationanim)
    {
        turnTimeLeft += (Mathf.Ceil(durationanim));
    }

    /// <summary>
    /// Ids not in battleEntities are ignored entirely. For a known id the steps run in order:
    /// end-of-turn triggers of the outgoing token (battle phase only, and only if it is alive), the
    /// token switch with applyStartTurn, start-of-turn triggers of the new token, a reset of every
    /// other entity's characteristics, the condition manager update, then the local control switch
    /// and a path zone refresh.
    /// </summary>
    public void setActivePlayer(int entityId)
    {
        if (battleEntities.ContainsKey(entityId))
        {
            if (getBattleState().Equals(BattleStateEnum.BATTLE_PHASE))
            {
                if (turnToken != null)
                {
                    if (turnToken.isAlive())
                    {
                        foreach (ModelSpellEffect effect in turnToken.getSpellLauncherCharacteristics().getAppliedEffectsForDisplay())
                        {
                            // A trigger fires only when its delay has run out and its duration is
                            // not negative: delay 1 is skipped, while delay 0 with duration 0
                            // fires.
                            if (effect.Effectname.Equals("trigger_on_turn_end") && effect.nbtourdelay <= 0 && effect.nbtourduration >= 0)
                            {
                                // No cell was clicked for a turn trigger, so the triggered effects
                                // get an empty impact zone and the outgoing token as launcher.
                                applyEffectsOnConcernedEntities(effect.triggeredSpellEffects, turnToken, new List<Point2D>());
                            }
                        }
                    }
                }
            }
            turnToken = battleEntities[entityId];
            turnToken.applyStartTurn();
            // The start-of-turn triggers are read after applyStartTurn, so they see the new
            // token's effects as they stand once its turn has begun.
            foreach(ModelSpellEffect effect in turnToken.getSpellLauncherCharacteristics().getAppliedEffectsForDisplay())
            {
                if (effect.Effectname.Equals("trigger_on_turn_start") && effect.nbtourdelay <= 0 && effect.nbtourduration >= 0)
                {
                    applyEffectsOnConcernedEntities(effect.triggeredSpellEffects, turnToken, new List<Point2D>());
                }
            }
            // Every entity other than the new token is reset, dead ones included.
            foreach(ModelEntity entity in battleEntities.Values)
            {
                if (entity != turnToken)
                {
                    entity.getSpellLauncherCharacteristics().resetCharacteristics();
                }
            }
            conditionManager.entityStartsItsTurn(turnToken);
            // Local control follows the turn only when the new token belongs to this session's
            // pseudo. The spell selection is cleared at the same time so a spell index from the
            // previous entity is not applied to the new one. When another player's entity takes
            // the turn, the locally controlled entity stays the same.
            if (SessionInfoModel.getInstance().getPseudo().Equals(turnToken.getControllerPseudo()) && turnToken != currentlyControlledEntity)
            {
                currentlyControlledEntity = turnToken;
                selectedSpellIndex = -1;
            }
            processPathZone();
        }
    }

    /// <summary>
    /// Returns null for an unknown id; characterDie, setTimeline and the other setters rely on that
    /// to skip ids they cannot resolve.
    /// </summary>
    public ModelEntity getEntity(int entityId)
    {
        if (battleEntities.ContainsKey(entityId))
        {
            return battleEntities[entityId];
        }
        return null;
    }

    public PlayerContext GetPlayerContext()
    {
        return playerContext;
    }

    private float preparationTimeLeft;
    private float turnTimeLeft;
    private int turnNumber;

    private ModelMapRuntime mapRuntime;

    private bool needPathZoneProcess = true;

    private ModelEntity hoveredEntity = null;
    private ModelEntity lastCurrentlyControlledEntity = null;
    private ModelEntity currentlyControlledEntity = null;

    private List<Point2D> spellZone = new List<Point2D>();
    private List<Point2D> targettableSpellZone = new List<Point2D>();
    private List<Point2D> spellImpactZone = new List<Point2D>();
    private List<Point2D> forbidTarget = new List<Point2D>();
    private int selectedSpellIndex = -1;

    private int lastHoveredX;
    private int lastHoveredY;

    private bool lastHoveredState;
    private float hoveredEntityChangedTime = 0;

    private List<Point2D> pathZone = new List<Point2D>();
    private List<Point2D> tacledPathZone = new List<Point2D>();
    private List<Point2D> highlightedPath = new List<Point2D>();
    private List<Point2D> realHightlightedPath = new List<Point2D>();

    private bool displayPathZone = false;

    private TacleManager.TacleResult currentTacleInfo;

    /// <summary>
    /// Only the player context and the empty timelines exist after construction; the map comes from
    /// setMap and the entities and condition manager from setEntitiesPosition.
    /// </summary>
    public ModelBattle(LoginEventManager gameEventManager)
    {
        this.gameEventManager = gameEventManager;
        this.turnToken = null;
        playerContext = new PlayerContext();
        playerContext.addPlayerContextEventListener(this);
        timeline = new List<ModelEntity>();
        timelineCache = new List<int>();
    }

    /// <summary>
    /// False when the local pseudo has never been reported through playerReadyStateChanged.
    /// </summary>
    public Boolean isReady()
    {
        if (!playersReadyState.ContainsKey(SessionInfoModel.getInstance().getPseudo()))
        {
            return false;
        }
        return playersReadyState[SessionInfoModel.getInstance().getPseudo()];
    }

    public BattleStateEnum getBattleState()
    {
        return state;
    }

    public void setBattleState(BattleStateEnum state)
    {
        this.state = state;
    }

    /// <summary>
    /// The map is wrapped in a new runtime object, which update hands to every entity each frame.
    /// </summary>
    public void setMap(ModelMap map)
    {
        this.mapRuntime = new ModelMapRuntime(map);
    }

    internal Dictionary<int, ModelEntity> getBattleEntities()
    {
        return battleEntities;
    }

    /// <summary>
    /// A new condition manager is created before the positions are applied, so the first-seen
    /// entities registered by setEntityPosition land in this new manager.
    /// </summary>
    public void setEntitiesPosition(List<BattleEntityModel> models)
    {
        conditionManager = new SpellLaunchConditionManager();
        foreach (BattleEntityModel battleEntityModel in models)
        {
            setEntityPosition(battleEntityModel);
        }
        // Parent links are made in a second pass, after every entity in the list exists, so a
        // child listed before its parent still finds it. A negative parentEntityId means the
        // entity has no parent.
        foreach (BattleEntityModel battleEntityModel in models)
        {
            if (battleEntityModel.parentEntityId >= 0)
            {
                ModelEntity entity = gameEventManager.getBattleData().getEntity(battleEntityModel.entityId);
                ModelEntity parentEntity = gameEventManager.getBattleData().getEntity(battleEntityModel.parentEntityId);
                parentEntity.addChildEntity(entity);
                entity.setParent(parentEntity);
            }
        }
    }

    /// <summary>
    /// The first time an id is seen, the entity is created, this battle is registered on it and on
    /// its characteristics, and it is added to controllableEntities when its controller pseudo
    /// matches the session. On later calls only the position changes.
    /// </summary>
    public void setEntityPosition(BattleEntityModel entity)
    {
        ModelEntity modelEntity = null;
        bool firstTime = false;
        if (battleEntities.ContainsKey(entity.entityId))
        {
            modelEntity = battleEntities[entity.entityId];
        }
        else
        {
            firstTime = true;
            modelEntity = new ModelEntity(entity, gameEventManager);
            modelEntity.addModelEntityEventListener(this);
            modelEntity.getSpellLauncherCharacteristics().addSpellEffectTriggeredListener(this);
            battleEntities.Add(entity.entityId, modelEntity);
            if (SessionInfoModel.getInstance().getPseudo().Equals(modelEntity.getControllerPseudo()))
            {
                controllableEntities.Add(modelEntity);
            }
        }
        modelEntity.setX(entity.x);
        modelEntity.setY(entity.y);
        
        if (firstTime)
        {
            conditionManager.addSpellLauncher(modelEntity);
        }

        // The selector list is refreshed only when more than one entity is controllable; with a
        // single one, update also keeps the selector hidden.
        if (controllableEntities.Count > 1)
        {
            gameEventManager.battleUIElements.controlledEntitySelector.GetComponent<ControlledEntitySelectorManager>().updateHeroesControlledList(controllableEntities);
        }
        
    }

    public ModelEntity getHoveredEntity()
    {
        return this.hoveredEntity;
    }

    /// <summary>
    /// Runs once per frame. The order matters: hover is resolved before the first path zone and the
    /// debounced recomputation, and finished worker results are copied in near the end so the zones
    /// reflect the latest request.
    /// </summary>
    public void update(float deltaTime)
    {
        gameEventManager.battleUIElements.readyButton.SetActive(state == BattleStateEnum.PREPARATION_PHASE);
        gameEventManager.battleUIElements.endTurnButton.SetActive(state == BattleStateEnum.BATTLE_PHASE
            && this.turnToken != null && SessionInfoModel.getInstance().getPseudo().Equals(this.turnToken.getControllerPseudo()));
        // Every entity is given the current map runtime each frame before it updates, so a map set
        // later still reaches existing entities.
        foreach (ModelEntity entity in battleEntities.Values)
        {
            entity.setMapModel(this.mapRuntime);
            entity.update(deltaTime);
        }
        // The cell stored by onHoveredCellChanged is mapped to the alive entity standing on it.
        // Any change of hovered entity, including to or from none, flags a path zone recomputation
        // and records the time for the debounce below, because processPathZone previews the
        // hovered entity's reach instead of the controlled one's.
        if (lastHoveredState)
        {
            var found = false;
            foreach (ModelEntity entity in battleEntities.Values)
            {
                if (entity.isAlive() && entity.getX() == lastHoveredX && entity.getY() == lastHoveredY)
                {
                    var previouslyHoveredEntity = hoveredEntity;
                    this.hoveredEntity = entity;
                    found = true;
                    if (previouslyHoveredEntity != hoveredEntity)
                    {
                        needPathZoneProcess = true;
                        hoveredEntityChangedTime = Time.realtimeSinceStartup;
                    }
                    break;
                }
            }
            if (!found)
            {
                var previouslyHoveredEntity = hoveredEntity;
                this.hoveredEntity = null;
                if (previouslyHoveredEntity != null)
                {
                    needPathZoneProcess = true;
                    hoveredEntityChangedTime = Time.realtimeSinceStartup;
                }
            }
        }
        else
        {
            var previouslyHoveredEntity = hoveredEntity;
            this.hoveredEntity = null;
            if (previouslyHoveredEntity != null)
            {
                needPathZoneProcess = true;
                hoveredEntityChangedTime = Time.realtimeSinceStartup;
            }
        }

        // getCurrentlyControlledEntity can pick an entity and queue a path zone itself; this block
        // then queues one more, turns the path zone display on, and runs only until it has
        // succeeded once.
        if (!firstTimePathZoneProcess)
        {
            getCurrentlyControlledEntity();
            if (mapRuntime != null && currentlyControlledEntity != null)
            {
                processPathZone();
                displayPathZone = true;
                firstTimePathZoneProcess = true;
            }
        }

        // To handle the problem with using item slots during the battle phase
        if (lastCurrentlyControlledEntity != getCurrentlyControlledEntity())
        {
            lastCurrentlyControlledEntity = getCurrentlyControlledEntity();
            // clear spells from action bar and attribute the new ones
            gameEventManager.battleUIElements.actionBarSlotsManager.resetSlots();
            if (lastCurrentlyControlledEntity != null)
            {
                bool isAMob = lastCurrentlyControlledEntity.isMob();
                int classId = lastCurrentlyControlledEntity.getClassId();

                // Heroes and mobs read their spell lists from different loaders, but both branches
                // fill the bar in the same way.
                if (!isAMob)
                {
                    if (HeroesLoader.getInstance().getHeroesModelMap().ContainsKey(classId))
                    {
                        ModelHero modelHero = HeroesLoader.getInstance().getHeroesModelMap()[classId];
                        if (null != modelHero.listherospell)
                        {
                            int indexSlot = 0;
                            foreach (ModelHeroSpell modelHeroSpell in modelHero.listherospell)
                            {
                                // A spell with no sprite is skipped entirely, so it gets neither a
                                // slot nor an entry in spellModels.
                                if (SpellsLoader.getInstance().getSpellsSpriteMap().ContainsKey(modelHeroSpell.idspell))
                                {
                                    Sprite sprite = SpellsLoader.getInstance().getSpellsSpriteMap()[modelHeroSpell.idspell];
                                    ModelSpell modelSpell = SpellsLoader.getInstance().getSpellsModelMap()[modelHeroSpell.idspell];
                                    // Hero and mob slots take the UISpellSlot from the slot itself.
                                    // indexSlot only grows for spells that have a sprite, so spells
                                    // without one leave no gap.
                                    UISpellSlot spellSlotImage = gameEventManager.battleUIElements.actionBarSlotsManager.slots[indexSlot++].transform.GetComponent<UISpellSlot>();
                                    UISpellInfo spellInfo = new UISpellInfo();
                                    spellInfo.ID = modelSpell.id;
                                    spellInfo.Name = modelSpell.Name;
                                    spellInfo.PowerCost = modelSpell.launchcost;
                                    spellInfo.Description = modelSpell.Description;
                                    spellInfo.Icon = sprite;
                                    spellSlotImage.Assign(spellInfo);
                                    // spellModels is appended in the same order as the slots are
                                    // filled, so each filled slot and its model are added
                                    // together.
                                    gameEventManager.battleUIElements.actionBarSlotsManager.spellModels.Add(modelSpell);
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (MobsLoader.getInstance().getMobsModelMap().ContainsKey(classId))
                    {
                        // Same as the hero branch, reading the mob's spell list from MobsLoader.
                        ModelMob modelMob = MobsLoader.getInstance().getMobsModelMap()[classId];
                        if (null != modelMob.listmobspell)
                        {
                            int indexSlot = 0;
                            foreach (ModelMobSpell modelMobSpell in modelMob.listmobspell)
                            {
                                if (SpellsLoader.getInstance().getSpellsSpriteMap().ContainsKey(modelMobSpell.idspell))
                                {
                                    Sprite sprite = SpellsLoader.getInstance().getSpellsSpriteMap()[modelMobSpell.idspell];
                                    ModelSpell modelSpell = SpellsLoader.getInstance().getSpellsModelMap()[modelMobSpell.idspell];
                                    UISpellSlot spellSlotImage = gameEventManager.battleUIElements.actionBarSlotsManager.slots[indexSlot++].transform.GetComponent<UISpellSlot>();
                                    UISpellInfo spellInfo = new UISpellInfo();
                                    spellInfo.ID = modelSpell.id;
                                    spellInfo.Name = modelSpell.Name;
                                    spellInfo.PowerCost = modelSpell.launchcost;
                                    spellInfo.Description = modelSpell.Description;
                                    spellInfo.Icon = sprite;
                                    spellSlotImage.Assign(spellInfo);
                                    gameEventManager.battleUIElements.actionBarSlotsManager.spellModels.Add(modelSpell);
                                }
                            }
                        }
                    }
                }
            }
        }

        // We do not need to 100fps OUR ASS
        if (needPathZoneProcess)
        {
            // Waits until 0.1 s of real time have passed since the last hover change. For example,
            // with a change at t = 5.00, a frame at 5.05 does nothing and a frame at 5.11 queues
            // the request. needPathZoneProcess starts true with a time of 0, so the first request
            // goes out once 0.1 s have passed since startup.
            if((Time.realtimeSinceStartup - hoveredEntityChangedTime) >= 0.1f)
            {
                processPathZone();
                needPathZoneProcess = false;
            }
        }
        // Only the counts are compared. Entities that were unknown when setTimeline ran get added
        // on a later frame: for ids [3, 7] with only 3 known, the timeline holds 1 entry against 2
        // cached ids, and once 7 exists the list is rebuilt with 2.
        if (timeline.Count != timelineCache.Count)
        {
            timeline.Clear();
            foreach (int id in timelineCache)
            {
                ModelEntity entity = this.getEntity(id);
                if (entity != null)
                {
                    timeline.Add(entity);
                }
            }
        }
        AnimationManager.getInstance().update(deltaTime);
        gameEventManager.battleUIElements.controlledEntitySelector.SetActive(state == BattleStateEnum.PREPARATION_PHASE
            && controllableEntities.Count > 1);

        PathZoneRequest request = null;
        // Every finished result is drained, but only the one whose id equals the latest request id
        // is copied in, so results of older requests are discarded. The contents are copied into
        // the existing lists, so references returned by the getters stay valid.
        while((request = pathZoneWorker.getResultIfAvailable()) != null)
        {
            if (request.getId() == currentPathRequestId)
            {
                pathZone.Clear();
                pathZone.AddRange(request.getPathZone());
                tacledPathZone.Clear();
                tacledPathZone.AddRange(request.getTacledPathZone());
                highlightedPath.Clear();
                highlightedPath.AddRange(request.getHighlightedPath());
                realHightlightedPath.Clear();
                realHightlightedPath.AddRange(request.getRealHighlightedPath());
                currentTacleInfo = request.getCurrentTacleInfo();
            }
        }

        // The timers use Time.deltaTime rather than the deltaTime parameter, and each stops at 0
        // instead of going negative.
        if (state == BattleStateEnum.BATTLE_PHASE)
        {
            this.turnTimeLeft -= Time.deltaTime;
            if (this.turnTimeLeft < 0)
            {
                this.turnTimeLeft = 0;
            }
        }
        else if(state == BattleStateEnum.PREPARATION_PHASE)
        {
            preparationTimeLeft -= Time.deltaTime;
            if(preparationTimeLeft < 0)
            {
                preparationTimeLeft = 0;
            }
        }
    }

    internal void setDisplayPathZone(bool enabled)
    {
        displayPathZone = enabled;
    }

    /// <summary>
    /// After the life is set to 0, the dead entity is no longer an obstacle, so both zones are
    /// recomputed. processPathZone(false) keeps the old movement zone visible until the new result
    /// arrives.
    /// </summary>
    internal void characterDie(int entityId)
    {
        var entity = getEntity(entityId);
        if (entity != null)
        {
            AnimatedEntity entityMonoBehavior = entity.getVisualPrefab().GetComponent<AnimatedEntity>();
            if (entityMonoBehavior != null)
            {
                entityMonoBehavior.die();
            }
            entity.getSpellLauncherCharacteristics().getCharacteristic(Characteristics.CharacteristicNamesEnum.LIFE).setCurrentValue(0);
            processPathZone(false);
            processSpellZone();
        }
    }

    /// <summary>
    /// timelineCache keeps every id in order, including unknown ones; timeline gets only the ids
    /// that resolve now, and update fills in the rest later.
    /// </summary>
    internal void setTimeline(List<int> entityIds)
    {
        timeline.Clear();
        this.timelineCache.Clear();
        foreach (int entityId in entityIds)
        {
            ModelEntity entity = getEntity(entityId);
            if (entity != null)
            {
                timeline.Add(entity);
            }
            timelineCache.Add(entityId);
        }
    }

    /// <summary>
    /// Overwrites life, max life bonus, mana and PM with the given values and plays the death
    /// animation if the entity ends up dead. Zones are not recomputed here.
    /// </summary>
    internal void entityCharacteristicsSynchronization(int entityId, int life, int mana, int pm, int maxLifeBonus)
    {
        var entity = getEntity(entityId);
        if (entity != null)
        {
            entity.getSpellLauncherCharacteristics().getCharacteristic(Characteristics.CharacteristicNamesEnum.LIFE).setCurrentValue(life);
            entity.getSpellLauncherCharacteristics().getCharacteristic(Characteristics.CharacteristicNamesEnum.LIFE).setMaxValueBonus(maxLifeBonus);
            entity.getSpellLauncherCharacteristics().getCharacteristic(Characteristics.CharacteristicNamesEnum.MANA).setCurrentValue(mana);
            entity.getSpellLauncherCharacteristics().getCharacteristic(Characteristics.CharacteristicNamesEnum.PM).setCurrentValue(pm);
            if (!entity.isAlive())
            {
                AnimatedEntity entityMonoBehavior = entity.getVisualPrefab().GetComponent<AnimatedEntity>();
                if (entityMonoBehavior != null)
                {
                    entityMonoBehavior.die();
                }
            }
        }
    }

    /// <summary>
    /// A positive amount is damage and a negative one is healing; dead entities are ignored. For
    /// example, life 20 and damage 25 gives -5, which shows 25 as floating damage, clamps life to 0
    /// and plays the death animation. A heal of -10 at life 95 with max 100 gives 105, which is
    /// clamped to 100. Zero changes nothing.
    /// </summary>
    internal void entityTakeDamageOrHeal(int entityId, int damage)
    {
        var entity = getEntity(entityId);
        if (entity != null)
        {
            if (entity.isAlive())
            {
                var lifeCarac = entity.getSpellLauncherCharacteristics().getCharacteristic(Characteristics.CharacteristicNamesEnum.LIFE);
                AnimatedEntity entityMonoBehavior = entity.getVisualPrefab().GetComponent<AnimatedEntity>();
                lifeCarac.setCurrentValue(lifeCarac.getCurrentValue() - damage);
                if (damage > 0)
                {
                    if (entityMonoBehavior != null)
                    {
                        entityMonoBehavior.setFloatingDamage(damage);
                    }
                    if (!entity.isAlive())
                    {
                        lifeCarac.setCurrentValue(0);
                        if (entityMonoBehavior != null)
                        {
                            entityMonoBehavior.die();
                        }
                    }
                }
                else
                {
                    if (damage < 0)
                    {
                        if (entityMonoBehavior != null)
                        {
                            // The heal amount is passed as it stands, which is negative here.
                            entityMonoBehavior.setFloatingHeal(damage);
                        }

                        if (lifeCarac.getCurrentValue() > lifeCarac.getMaxValue())
                        {
                            lifeCarac.setCurrentValue(lifeCarac.getMaxValue());
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// In preparation a click asks to move the entity chosen in the selector to the cell. In
    /// battle, clicks are ignored while the controlled entity is moving. With no spell selected, a
    /// click inside the movement zone requests a move and any other click opens the details of the
    /// entity on that cell. With a spell selected, a click on a targetable cell requests the
    /// launch, a click outside the whole range clears the selection, and a click in range but not
    /// targetable does nothing.
    /// </summary>
    public void manageClick(int x, int y)
    {
        if (state == BattleStateEnum.PREPARATION_PHASE)
        {
            if (controllableEntities.Count > 0)
            {
                var controlledEntityManager = gameEventManager.battleUIElements.controlledEntitySelector.GetComponent<ControlledEntitySelectorManager>();
                gameEventManager.heroChangePositionRequest(controllableEntities[controlledEntityManager.CurrentSelectedSlotIndex].getEntityId(), x, y);
            }
        }
        else
        {
            if (state == BattleStateEnum.BATTLE_PHASE)
            {
                ModelEntity currentlyControlledEntity = getCurrentlyControlledEntity();
                if(currentlyControlledEntity != null)
                {
                    if (!currentlyControlledEntity.isMoving())
                    {
                        if (selectedSpellIndex < 0)
                        {
                            if (ZoneCalculator.positionContainedInList(new Point2D(x, y), pathZone))
                            {
                                List<Obstacle> obstacles = new List<Obstacle>();
                                foreach (ModelEntity entity in battleEntities.Values)
                                {
                                    if (entity.isAlive())
                                    {
                                        obstacles.Add(new Obstacle(entity.getX(), entity.getY(), true));
                                    }
                                }
                                // The path is computed again here against the current alive
                                // entities instead of reusing the highlighted path.
                                List<ModelNode> path = Pathfinder.findShortestPath(currentlyControlledEntity, this.mapRuntime, this, currentlyControlledEntity.getX(), currentlyControlledEntity.getY(), x, y, obstacles);
                                TacleManager.TacleResult tacleCheckResult = TacleManager.processTacleForPath(currentlyControlledEntity, this, path, true);
                                // With a tacle result, its resultingPath is sent as it is. Without
                                // one, the raw path is reversed first, so the request receives it
                                // in the opposite order from findShortestPath's output.
                                if (tacleCheckResult != null)
                                {
                                    path = tacleCheckResult.resultingPath;
                                }
                                else
                                {
                                    path.Reverse();
                                }
                                // A single-node path contains no step to take, so no request is
                                // sent.
                                if (path.Count > 1)
                                {
                                    gameEventManager.battleMoveRequest(currentlyControlledEntity, turnNumber, path);
                                }
                            }
                            else
                            {
                                var characterAt = (ModelEntity)getCharacterAtPosition(x, y);
                                if (characterAt != null)
                                {
                                    gameEventManager.battleUIElements.characterDetailsContainer.GetComponent<CharacterDetail>().setModelEntity(characterAt);
                                    gameEventManager.battleUIElements.characterDetailsContainer.SetActive(true);
                                }
                            }
                        }
                        else
                        {
                            if (ZoneCalculator.positionContainedInList(new Point2D(x, y), targettableSpellZone))
                            {
                                gameEventManager.battleLaunchSpellRequest(currentlyControlledEntity, turnNumber, selectedSpellIndex, x, y);
                            }
                            else if(!ZoneCalculator.positionContainedInList(new Point2D(x, y), spellZone))
                            {
                                this.GetPlayerContext().setSelectedSpell(-1);
                            }
                        }
                    }
                }
            }
        }
    }

    public void setConditionManager(SpellLaunchConditionManager conditionManager)
    {
        this.conditionManager = conditionManager;
    }

    /// <summary>
    /// The launch is queued as an animation rather than applied immediately.
    /// </summary>
    public void entityLaunchSpell(int entityId, int spellIndex, int x, int y, List<CharacterLaunchSpellAction.MovedEntityData> movedEntityData)
    {
        AnimationManager.getInstance().addAnimation(new CharacterLaunchSpellAction(gameEventManager, entityId, x, y, spellIndex, movedEntityData));
    }

    /// <summary>
    /// When no entity is controlled yet, this picks the first entity in the dictionary's
    /// enumeration whose controller pseudo matches the session and queues a path zone for it.
    /// Callers in update can therefore queue path work just by calling this getter.
    /// </summary>
    public ModelEntity getCurrentlyControlledEntity()
    {
        if(currentlyControlledEntity == null)
        {
            foreach (ModelEntity entity in battleEntities.Values)
            {
                if (SessionInfoModel.getInstance().getPseudo().Equals(entity.getControllerPseudo()))
                {
                    currentlyControlledEntity = entity;
                    processPathZone();
                    break;
                }
            }
        }
        return currentlyControlledEntity;
    }

    /// <summary>
    /// Unknown ids are ignored. For a known id, both zones are refreshed because moved entities
    /// change the obstacles.
    /// </summary>
    internal void changeEntityPosition(int entityId, int x, int y)
    {
        if (battleEntities.ContainsKey(entityId))
        {
            var entity = battleEntities[entityId];
            entity.setX(x);
            entity.setY(y);
            processPathZone(false);
            processSpellZone();
        }
    }

    internal void playerReadyStateChanged(String pseudo, bool ready)
    {
        if (playersReadyState.ContainsKey(pseudo))
        {
            playersReadyState[pseudo] = ready;
        }
        else
        {
            playersReadyState.Add(pseudo, ready);
        }
    }

    /// <summary>
    /// The move is queued as an animation rather than setting the position directly.
    /// </summary>
    public void setEntityPath(int entityId, List<ModelNode> path)
    {
        AnimationManager.getInstance().addAnimation(new CharacterMoveAction(gameEventManager, entityId, path));
    }

    /// <summary>
    /// When a cell is hovered, the highlighted path and the spell impact zone are computed right
    /// away on the calling thread, using the movement zone already in place. Leaving the board
    /// clears the highlight, tacle info and impact cells. The coordinates are stored either way,
    /// because update and processPathZone read them later.
    /// </summary>
    public void onHoveredCellChanged(int x, int y, bool isHovered)
    {
        if (isHovered)
        {
            this.processHighlightedPath(x, y);
            processSpellImpactZone(x, y, isHovered);
        }
        else
        {
            highlightedPath.Clear();
            realHightlightedPath.Clear();
            currentTacleInfo = null;
            spellImpactZone.Clear();
            forbidTarget.Clear();
        }
        lastHoveredState = isHovered;
        lastHoveredX = x;
        lastHoveredY = y;
    }

    /// <summary>
    /// Computes the highlight for the locally controlled entity using the current pathZone and the
    /// alive entities as obstacles.
    /// </summary>
    private void processHighlightedPath(int x, int y)
    {
        processHighlightedPath(x, y, mapRuntime, currentlyControlledEntity, this, pathZone, getDynamicObstacles(),
            highlightedPath, realHightlightedPath, out currentTacleInfo);
    }

    /// <summary>
    /// Static so the worker can run it with a request's own lists. It fills only the lists and out
    /// value it is given, and only when the target cell lies in the supplied path zone.
    /// highlightedPath gets every node except the last, so a 4-node path gives 3 cells.
    /// realHightlightedPath gets the tacle result's path without its first node, or a copy of
    /// highlightedPath when no tacle applies.
    /// </summary>
    private static void processHighlightedPath(
        int x, 
        int y,
        ModelMapRuntime mapRuntime,
        ModelEntity currentlyControlledEntity,
        ModelBattle battle,
        List<Point2D> pathZone,
        List<Obstacle> obstacles,
        List<Point2D> highlightedPath,
        List<Point2D> realHightlightedPath,
        out TacleManager.TacleResult currentTacleInfo)
    {
        highlightedPath.Clear();
        realHightlightedPath.Clear();
        currentTacleInfo = null;
        if (mapRuntime != null && currentlyControlledEntity != null)
        {
            bool found = false;
            foreach (Point2D modelGridObject in pathZone)
            {
                if (modelGridObject.x == x && modelGridObject.y == y)
                {
                    found = true;
                    break;
                }
            }
            if (found)
            {
                List<ModelNode> path = Pathfinder.findShortestPath(currentlyControlledEntity, mapRuntime, battle, currentlyControlledEntity.getX(), currentlyControlledEntity.getY(), x, y, obstacles);
                for (int i = 0; i < path.Count - 1; ++i)
                {
                    highlightedPath.Add(new Point2D(path[i].X, path[i].Y));
                }
                TacleManager.TacleResult tacleCheckResult = TacleManager.processTacleForPath(currentlyControlledEntity, battle, path, true);
                if (tacleCheckResult != null)
                {
                    currentTacleInfo = tacleCheckResult;
                    for (int i = 1; i < tacleCheckResult.resultingPath.Count; ++i)
                    {
                        realHightlightedPath.Add(new Point2D(tacleCheckResult.resultingPath[i].X, tacleCheckResult.resultingPath[i].Y));
                    }
                }
                else
                {
                    realHightlightedPath.AddRange(highlightedPath);
                }
            }
        }
    }

    public List<Point2D> getSpellZone()
    {
        return spellZone;
    }

    public List<Point2D> getTargettableSpellZone()
    {
        return targettableSpellZone;
    }

    public List<Point2D> getSpellImpactZone()
    {
        return spellImpactZone;
    }

    public List<Point2D> getForbidTargetZone()
    {
        return forbidTarget;
    }

    /// <summary>
    /// Selecting the same index again does no work. Selecting -1 clears the range zones, because
    /// processSpellZone only fills them for an index of 0 or more.
    /// </summary>
    public void onSelectedSpellChanged(int newSpellIndex)
    {
        if (selectedSpellIndex != newSpellIndex)
        {
            selectedSpellIndex = newSpellIndex;
            processSpellZone();
        }
    }

    /// <summary>
    /// Finds the selected spell in the controlled entity's hero or mob spell list. The range zone
    /// is generated around the entity from minpo to maxPO, then narrowed to targetable cells by
    /// line of sight or by removing obstacle cells, and finally the impact zone is refreshed for
    /// the last hovered cell.
    /// </summary>
    internal void processSpellZone()
    {
        spellZone.Clear();
        targettableSpellZone.Clear();
        if (selectedSpellIndex >= 0 && currentlyControlledEntity != null)
        {
            bool isAMob = currentlyControlledEntity.isMob();
            int classId = currentlyControlledEntity.getClassId();
            ModelSpell modelSpell = null;
            if (!isAMob)
            {
                if (HeroesLoader.getInstance().getHeroesModelMap().ContainsKey(classId))
                {
                    ModelHero modelHero = HeroesLoader.getInstance().getHeroesModelMap()[classId];
                    if (selectedSpellIndex < modelHero.listherospell.Count)
                    {
                        ModelHeroSpell modelHeroSpell = modelHero.listherospell[selectedSpellIndex];
                        if (SpellsLoader.getInstance().getSpellsModelMap().ContainsKey(modelHeroSpell.idspell))
                        {
                            modelSpell = SpellsLoader.getInstance().getSpellsModelMap()[modelHeroSpell.idspell];
                        }
                    }
                }
                else
                {
                    Debug.LogError("Hero model not in heroes data, we fucked up ...");
                }
            }
            else
            {
                if (MobsLoader.getInstance().getMobsModelMap().ContainsKey(classId))
                {
                    ModelMob modelMob = MobsLoader.getInstance().getMobsModelMap()[classId];
                    if (selectedSpellIndex < modelMob.listmobspell.Count)
                    {
                        ModelMobSpell modelMobSpell = modelMob.listmobspell[selectedSpellIndex];
                        if (SpellsLoader.getInstance().getSpellsModelMap().ContainsKey(modelMobSpell.idspell))
                        {
                            modelSpell = SpellsLoader.getInstance().getSpellsModelMap()[modelMobSpell.idspell];
                        }
                    }
                }
                else
                {
                    Debug.LogError("Mob model not in mobs data, we fucked up ...");
                }
            }
            
            if(modelSpell != null)
            {
                int maxPO = modelSpell.maxpo;

                // With an updatable range, the entity's current PO shifts the maximum, but it
                // never drops below minpo. For example, minpo 2, maxpo 5 and PO -4 give max(2, 1)
                // = 2, while PO +3 gives 8.
                if (modelSpell.poupdatable)
                {
                    maxPO = Math.Max(modelSpell.minpo, modelSpell.maxpo + currentlyControlledEntity.getSpellLauncherCharacteristics().getCurrentPO());
                }
                
                spellZone.AddRange(ZoneCalculator.generateZone(currentlyControlledEntity.getX(),
                    currentlyControlledEntity.getY(),
                    modelSpell.minpo,
                    maxPO,
                    modelSpell.launchzonetype));
                // Both alive entities and the map's static obstacles block targeting.
                List<Obstacle> obstacles = new List<Obstacle>();
                obstacles.AddRange(this.getDynamicObstacles());
                obstacles.AddRange(mapRuntime.getStaticObstacles());
                targettableSpellZone.AddRange(modelSpell.lineofsight ? ZoneCalculator.processLineOfSight(currentlyControlledEntity.getX(), currentlyControlledEntity.getY(), spellZone, obstacles) :
                    ZoneCalculator.excludeNonTargettableObstacles(spellZone, obstacles));
                // Cells with no map data are dropped, and so are cells that are not walkable.
                targettableSpellZone.RemoveAll(x => {
                    ModelGridObject mapData = mapRuntime.getMapData(x.x, x.y);
                    if (mapData == null)
                    {
                        return true;
                    }
                    return mapData.isaccessible != ModelGridObject.IsAccessibleEnum.yes;
                }
                );
                processSpellImpactZone(lastHoveredX, lastHoveredY, lastHoveredState);
            }
        }
    }

    /// <summary>
    /// Impact cells are produced only when a spell is selected, there is a controlled entity and
    /// targetable cells, and a cell is hovered. A hovered targetable cell either gets the spell's
    /// impact zone or, when the condition manager refuses the entity on it (which may be null for
    /// an empty cell), is marked as a forbidden target. A hovered cell outside the targetable zone
    /// leaves both lists empty.
    /// </summary>
    private void processSpellImpactZone(int x, int y, bool hovered)
    {
        spellImpactZone.Clear();
        forbidTarget.Clear();
        if (selectedSpellIndex >= 0 && currentlyControlledEntity != null && targettableSpellZone.Count > 0 && hovered)
        {
            bool isAMob = currentlyControlledEntity.isMob();
            int classId = currentlyControlledEntity.getClassId();
            ModelSpell modelSpell = null;
            if (!isAMob)
            {
                if (HeroesLoader.getInstance().getHeroesModelMap().ContainsKey(classId))
                {
                    ModelHero modelHero = HeroesLoader.getInstance().getHeroesModelMap()[classId];
                    if (selectedSpellIndex < modelHero.listherospell.Count)
                    {
                        ModelHeroSpell modelHeroSpell = modelHero.listherospell[selectedSpellIndex];
                        if (SpellsLoader.getInstance().getSpellsModelMap().ContainsKey(modelHeroSpell.idspell))
                        {
                            modelSpell = SpellsLoader.getInstance().getSpellsModelMap()[modelHeroSpell.idspell];
                        }
                    }
                }
            }
            else
            {
                if (MobsLoader.getInstance().getMobsModelMap().ContainsKey(classId))
                {
                    ModelMob modelMob = MobsLoader.getInstance().getMobsModelMap()[classId];
                    if (selectedSpellIndex < modelMob.listmobspell.Count)
                    {
                        ModelMobSpell modelMobSpell = modelMob.listmobspell[selectedSpellIndex];
                        if (SpellsLoader.getInstance().getSpellsModelMap().ContainsKey(modelMobSpell.idspell))
                        {
                            modelSpell = SpellsLoader.getInstance().getSpellsModelMap()[modelMobSpell.idspell];
                        }
                    }
                }
            }
            if (modelSpell != null)
            {
                if(hovered && ZoneCalculator.positionContainedInList(new Point2D(x, y), targettableSpellZone))
                {
                    ISpellLauncher target = getCharacterAtPosition(x, y);
                    if (conditionManager.canLaunchOnTarget(currentlyControlledEntity, modelSpell, target))
                    {
                        spellImpactZone.AddRange(ZoneCalculator.getImpactZone(modelSpell, 
                            currentlyControlledEntity.getX(), 
                            currentlyControlledEntity.getY(), 
                            x, 
                            y));
                    }
                    else
	                {
                        forbidTarget.Add(new Point2D(x, y));
	                }
                }
            }
        }
    }

    public bool getDisplayPathZone()
    {
        return displayPathZone;
    }

    /// <summary>
    /// The moved entity and its coordinates are not used; any reported move triggers a refresh of
    /// both zones.
    /// </summary>
    public void onPositionChanged(ModelEntity entity, int newX, int newY, bool forceClear)
    {
        processPathZone(forceClear);
        processSpellZone();
    }

    /// <summary>
    /// The movement zone is hidden while the locally controlled entity walks and shown again in
    /// onMovementFinished; moves of other entities do not affect it.
    /// </summary>
    public void onMovementStart(ModelEntity entity)
    {
        if (entity == currentlyControlledEntity)
        {
            displayPathZone = false;
        }
    }

    public void onMovementFinished(ModelEntity entity)
    {
        if (entity == currentlyControlledEntity)
        {
            displayPathZone = true;
        }
    }

    public TacleManager.TacleResult getTacleInfo()
    {
        return currentTacleInfo;
    }

    public List<Point2D> getPathZone()
    {
        return pathZone;
    }

    public List<Point2D> getTacledPathZone()
    {
        return tacledPathZone;
    }

    public List<Point2D> getHighlightedPath()
    {
        return highlightedPath;
    }

    public List<Point2D> getRealHighlightedPath()
    {
        return realHightlightedPath;
    }

    /// <summary>
    /// forceClear empties the displayed lists at once; otherwise they keep the old result until the
    /// matching worker result arrives. The hovered entity takes priority over the controlled one,
    /// so hovering any entity previews its reach. The candidate cells are every cell from distance
    /// 1 up to the entity's current PM, and the worker then keeps those that are reachable.
    /// </summary>
    internal void processPathZone(bool forceClear = false)
    {
        if (forceClear)
        {
            pathZone.Clear();
            tacledPathZone.Clear();
            highlightedPath.Clear();
            realHightlightedPath.Clear();
            currentTacleInfo = null;
        }
        ModelEntity entityPathZone = currentlyControlledEntity;
        if(hoveredEntity != null)
        {
            entityPathZone = hoveredEntity;
        }
        if (mapRuntime != null && entityPathZone != null)
        {
            // Each request takes the next id from the shared counter, so update ignores results
            // from earlier requests that are still in flight.
            long requestId = currentPathRequestId + 1;
            currentPathRequestId = requestId;
            List<Point2D> pathCellToCheck = ZoneCalculator.generateZone(entityPathZone.getX(), entityPathZone.getY(), 1, entityPathZone.getSpellLauncherCharacteristics().getCurrentPM(), LaunchZoneTypeEnum.all);
            List<Obstacle> obstacles = getDynamicObstacles();
            bool highlightPath = false;
            // A path is highlighted only when the hovered cell is empty or holds the controlled
            // entity itself; hovering another entity clears the highlight at once.
            if (lastHoveredState && (hoveredEntity == null || currentlyControlledEntity == hoveredEntity))
            {
                highlightPath = true;
            }
            else
            {
                highlightedPath.Clear();
                realHightlightedPath.Clear();
                currentTacleInfo = null;
            }
            PathZoneRequest pathZoneRequest = new PathZoneRequest(requestId, entityPathZone, currentlyControlledEntity, pathCellToCheck, obstacles, mapRuntime, this, lastHoveredX, lastHoveredY, highlightPath);
            pathZoneWorker.addWork(pathZoneRequest);

        }
    }

    /// <summary>
    /// Every alive entity's cell is an obstacle, including the cell of the entity whose path is
    /// being computed.
    /// </summary>
    private List<Obstacle> getDynamicObstacles()
    {
        var obstacles = new List<Obstacle>();
        foreach (ModelEntity entity in battleEntities.Values)
        {
            if (entity.isAlive())
            {
                obstacles.Add(new Obstacle(entity.getX(), entity.getY(), true));
            }
        }
        return obstacles;
    }

    /// <summary>
    /// Returns the first alive entity on the cell, or null; dead entities are skipped even when
    /// they share the cell.
    /// </summary>
    public ISpellLauncher getCharacterAtPosition(int x, int y)
    {
        foreach (ModelEntity entity in battleEntities.Values)
        {
            if (entity.isAlive() && entity.getX() == x && entity.getY() == y)
            {
                return entity;
            }
        }
        return null;
    }

    /// <summary>
    /// Static, so it is shared by every ModelBattle instance. It is incremented in processPathZone
    /// and compared in update.
    /// </summary>
    private static long currentPathRequestId = 0;

    /// <summary>
    /// Two queues, each guarded by its own mutex: the main thread enqueues requests and dequeues
    /// results, while the worker thread dequeues requests, runs them and enqueues those that
    /// finished. Each WaitOne is paired with its ReleaseMutex inside the same method, so every
    /// mutex is released by the thread that took it.
    /// </summary>
    private class PathZoneProcessorWorker : BaseThread
    {
        private Mutex pathZoneRequestsMutex;
        private Queue<PathZoneRequest> pathZoneRequests;
        private Mutex pathZoneRequestResultsMutex;
        private Queue<PathZoneRequest> pathZoneRequestsResults;

        /// <summary>
        /// Start() is called as soon as the worker is built, and since the only instance is a
        /// static field, this happens when ModelBattle is first initialized.
        /// </summary>
        public PathZoneProcessorWorker()
        {
            pathZoneRequests = new Queue<PathZoneRequest>();
            pathZoneRequestsResults = new Queue<PathZoneRequest>();
            pathZoneRequestsMutex = new Mutex();
            pathZoneRequestResultsMutex = new Mutex();
            Start();
        }

        public void addWork(PathZoneRequest request)
        {
            pathZoneRequestsMutex.WaitOne();
            pathZoneRequests.Enqueue(request);
            pathZoneRequestsMutex.ReleaseMutex();
        }

        /// <summary>
        /// Read by a running request to see whether newer work is waiting, in which case it stops
        /// early.
        /// </summary>
        public int getQueueLength()
        {
            pathZoneRequestsMutex.WaitOne();
            var queueLength = pathZoneRequests.Count;
            pathZoneRequestsMutex.ReleaseMutex();
            return queueLength;
        }

        /// <summary>
        /// Polls for work and sleeps 5 ms when the queue is empty. A request that returns early or
        /// throws leaves its processed flag false and never reaches the results queue, so update
        /// never applies it.
        /// </summary>
        public override void RunThread()
        {
            while (true)
            {
                PathZoneRequest request = null;
                pathZoneRequestsMutex.WaitOne();
                if (pathZoneRequests.Count > 0)
                {
                    request = pathZoneRequests.Dequeue();
                }
                pathZoneRequestsMutex.ReleaseMutex();
                if (request != null)
                {
                    request.run();
                    if (request.fullyProcessed())
                    {
                        pathZoneRequestResultsMutex.WaitOne();
                        pathZoneRequestsResults.Enqueue(request);
                        pathZoneRequestResultsMutex.ReleaseMutex();
                    }
                }
                else
                {
                    Thread.Sleep(5);
                }
            }
        }

        /// <summary>
        /// Does not block: it returns null when no result is ready, which ends the drain loop in
        /// update.
        /// </summary>
        public PathZoneRequest getResultIfAvailable()
        {
            PathZoneRequest request = null;
            pathZoneRequestResultsMutex.WaitOne();
            if (pathZoneRequestsResults.Count > 0)
            {
                request = pathZoneRequestsResults.Dequeue();
            }
            pathZoneRequestResultsMutex.ReleaseMutex();
            return request;
        }
    }

    /// <summary>
    /// One worker and one background thread serve all battles.
    /// </summary>
    private static PathZoneProcessorWorker pathZoneWorker = new PathZoneProcessorWorker();

    /// <summary>
    /// Holds one request's inputs as captured on the main thread, plus the lists it fills. The
    /// candidate cells and obstacles are new lists built per call, while the entities, map runtime
    /// and battle are the live objects and are read from the worker thread. Its output lists are
    /// handed back only after processed is set.
    /// </summary>
    private class PathZoneRequest
    {
        private long id;
        private ModelEntity entityPathZone;
        private ModelEntity currentlyControlledEntity;
        private List<Point2D> pathCellToCheck;
        private List<Obstacle> obstacles;
        private ModelMapRuntime mapRuntime;
        private ModelBattle battle;
        private int lastHoveredX;
        private int lastHoveredY;
        private bool processHighlightedPath;

        public List<Point2D> getPathZone()
        {
            return pathZone;
        }

        public List<Point2D> getTacledPathZone()
        {
            return tacledPathZone;
        }

        public List<Point2D> getHighlightedPath()
        {
            return highlightedPath;
        }

        public List<Point2D> getRealHighlightedPath()
        {
            return realHightlightedPath;
        }

        public TacleManager.TacleResult getCurrentTacleInfo()
        {
            return currentTacleInfo;
        }

        private List<Point2D> pathZone = new List<Point2D>();
        private List<Point2D> tacledPathZone = new List<Point2D>();
        private List<Point2D> highlightedPath = new List<Point2D>();
        private List<Point2D> realHightlightedPath = new List<Point2D>();

        private TacleManager.TacleResult currentTacleInfo;

        private bool processed = false;

        public PathZoneRequest(long id,
            ModelEntity entityPathZone,
            ModelEntity currentlyControlledEntity,
            List<Point2D> pathCellToCheck,
            List<Obstacle> obstacles,
            ModelMapRuntime mapRuntime,
            ModelBattle battle,
            int lastHoveredX,
            int lastHoveredY,
            bool processHighlightedPath)
        {
            this.id = id;
            this.entityPathZone = entityPathZone;
            this.currentlyControlledEntity = currentlyControlledEntity;
            this.pathCellToCheck = pathCellToCheck;
            this.obstacles = obstacles;
            this.mapRuntime = mapRuntime;
            this.battle = battle;
            this.lastHoveredX = lastHoveredX;
            this.lastHoveredY = lastHoveredY;
            this.processHighlightedPath = processHighlightedPath;
        }

        public bool fullyProcessed()
        {
            return processed;
        }

        /// <summary>
        /// For each accessible candidate cell, a cell joins the zone when its shortest path has
        /// more than one node and at most current-PM steps. With PM 3, a 4-node path (3 steps) is
        /// kept and a 5-node path is not. A cell is marked as tacled when the tacle result's path
        /// is shorter than the raw path.
        /// </summary>
        public void run()
        {
            try
            {
                foreach (Point2D modelGridObject in pathCellToCheck)
                {
                    if (pathZoneWorker.getQueueLength() > 0)
                    {
                        // Requests are sequential, if there are more requests than the current one we can drop it
                        return;
                    }
                    ModelGridObject mapData = mapRuntime.getMapData(modelGridObject.x, modelGridObject.y);
                    if (mapData != null && mapData.isaccessible == ModelGridObject.IsAccessibleEnum.yes)
                    {
                        List<ModelNode> path = Pathfinder.findShortestPath(entityPathZone, mapRuntime, battle, entityPathZone.getX(), entityPathZone.getY(), modelGridObject.x, modelGridObject.y, obstacles);
                        if (path.Count > 1 && path.Count - 1 <= entityPathZone.getSpellLauncherCharacteristics().getCurrentPM())
                        {
                            pathZone.Add(modelGridObject);
                        }
                        TacleManager.TacleResult tacleCheckResult = TacleManager.processTacleForPath(entityPathZone, battle, path, true);
                        if (tacleCheckResult != null && tacleCheckResult.resultingPath.Count < path.Count)
                        {
                            tacledPathZone.Add(modelGridObject);
                        }
                    }
                }
                if (pathZoneWorker.getQueueLength() > 0)
                {
                    // Requests are sequential, if there are more requests than the current one we can drop it
                    return;
                }
                // The highlight is computed against this request's freshly built pathZone, not the
                // one currently shown.
                if (processHighlightedPath)
                {
                    ModelBattle.processHighlightedPath(lastHoveredX, lastHoveredY, mapRuntime, currentlyControlledEntity, battle, pathZone, obstacles,
                        highlightedPath,
                        realHightlightedPath,
                        out currentTacleInfo);
                }
                else
                {
                    highlightedPath.Clear();
                    realHightlightedPath.Clear();
                    currentTacleInfo = null;
                }
                processed = true;
            }
            catch(Exception)
            {
                // Drop this request, UI is dead anyway
            }
            
        }

        public long getId()
        {
            return id;
        }
    }

    /// <summary>
    /// Holds one deferred state effect with its launcher and target until the final pass of
    /// applyEffectsOnConcernedEntities.
    /// </summary>
    private class StateEffectPostApplication
    {
        private ModelEntity launcher;
        private ModelEntity target;
        private ModelSpellEffect effect;

        public StateEffectPostApplication(ModelEntity launcher, ModelEntity target, ModelSpellEffect effect)
        {
            this.launcher = launcher;
            this.target = target;
            this.effect = effect;
        }

        public ModelEntity getLauncher()
        {
            return launcher;
        }

        public ModelEntity getTarget()
        {
            return target;
        }

        public ModelSpellEffect getEffect()
        {
            return effect;
        }
    }

    /// <summary>
    /// Returns -1 when no entity is controlled by this session.
    /// </summary>
    public int getMyTeamId()
    {
        if (controllableEntities.Count > 0)
        {
            return controllableEntities[0].getTeamId();
        }
        return -1;
    }

    /// <summary>
    /// Scans the timeline rather than battleEntities, so entities missing from the timeline are
    /// never counted. The object casts compare references, so only the reference entity itself is
    /// excluded.
    /// </summary>
    public List<ModelEntity> getAliveAllies(ISpellLauncher referenceEntity)
    {
        List<ModelEntity> result = new List<ModelEntity>();
        foreach (ModelEntity entity in timeline)
        {
            if (entity.isSpellLauncherAlive() && (object)entity != (object)referenceEntity && entity.getTeamId() == referenceEntity.getTeamId())
            {
                result.Add(entity);
            }
        }
        return result;
    }

    /// <summary>
    /// Only the team id is compared; the reference entity can never appear here because it shares
    /// its own team.
    /// </summary>
    public List<ModelEntity> getAliveEnemies(ISpellLauncher referenceEntity)
    {
        List<ModelEntity> result = new List<ModelEntity>();
        foreach (ModelEntity entity in timeline)
        {
            if (entity.isSpellLauncherAlive() && entity.getTeamId() != referenceEntity.getTeamId())
            {
                result.Add(entity);
            }
        }
        return result;
    }

    public ModelMapRuntime getMap()
    {
        return this.mapRuntime;
    }

    /// <summary>
    /// For transformation_aura, the value must split into exactly a resource path and a prefab
    /// name; the aura assets load through AurasLoader and are attached in the callback. For
    /// update_pm and update_mana, the value is shown as a sign and a magnitude: "-2" on update_pm
    /// shows "-", 2 and "PM". Other effect names do nothing here.
    /// </summary>
    public void onSpellEffectApplicationStart(ModelSpellEffect e)
    {
        if (e.Effectname.Equals("transformation_aura"))
        {
            string[] values = e.value.Split(';');
            if(values.Length == 2)
            {
                string resourcesPath = values[0];
                string prefabName = values[1];
                ModelEntity target = (ModelEntity)e.getTarget();
                if (target.getVisualPrefab() != null)
                {
                    AnimatedEntity entityMonoBehavior = target.getVisualPrefab().GetComponent<AnimatedEntity>();
                    if (entityMonoBehavior != null)
                    {
                        AurasLoader.getInstance().loadAssetsForAuras("prefabs_auras_base",
                            resourcesPath,
                            prefabName, (gameObject) => {
                                entityMonoBehavior.setAura(resourcesPath, gameObject);
                            });
                    }
                }
            }
        }
        else
        {
            if (e.Effectname.Equals("update_pm") || e.Effectname.Equals("update_mana"))
            {
                int val = int.Parse(e.value);
                string animText = "+";
                if (val < 0)
                {
                    animText = "-";
                    val = -val;
                }
                string type = "";
                switch (e.Effectname)
                {
                    case "update_pm":
                        type = "PM";
                        break;
                    case "update_mana":
                        type = "Mana";
                        break;
                    default:
                        break;
                }
                ModelEntity target = (ModelEntity)e.getTarget();
                if (target.getVisualPrefab() != null)
                {
                    AnimatedEntity entityMonoBehavior = target.getVisualPrefab().GetComponent<AnimatedEntity>();
                    if (entityMonoBehavior != null)
                    {
                        entityMonoBehavior.setFloatingCarac(animText, val, type);
                    }
                }
            }
        }
    }

    /// <summary>
    /// remove_state removes every apply_state effect on the target whose value equals its own. The
    /// matches are collected first and removed in one call, so the collection being enumerated is
    /// not changed during the loop.
    /// </summary>
    public void onSpellEffectTriggered(ModelSpellEffect e)
    {
        if (e.Effectname.Equals("remove_state"))
        {
            ModelEntity target = (ModelEntity)e.getTarget();
            List<ModelSpellEffect> toRemove = new List<ModelSpellEffect>();
            foreach (ModelSpellEffect eff in target.getSpellLauncherCharacteristics().getAppliedEffectsForDisplay())
            {
                if (eff.Effectname.Equals("apply_state") && eff.value.Equals(e.value))
                {
                    toRemove.Add(eff);
                }
            }
            target.getSpellLauncherCharacteristics().removeEffects(toRemove);
        }
    }

    /// <summary>
    /// Ending increase_pdv_percent_max takes its payload off both the max life bonus and the
    /// current life of a living target. For example, bonus 20, payload 20 and life 90 become bonus
    /// 0 and life 70. Ending transformation_aura removes the aura by the resource path stored in
    /// its value.
    /// </summary>
    public void onSpellEffectEnd(ModelSpellEffect e)
    {
        if (e.Effectname.Equals("increase_pdv_percent_max"))
        {
            ModelEntity target = (ModelEntity)e.getTarget();
            if (target != null && target.isSpellLauncherAlive())
            {
                var carac = target.getSpellLauncherCharacteristics().getCharacteristic(Characteristics.CharacteristicNamesEnum.LIFE);
                carac.setMaxValueBonus(carac.getMaxValueBonus() - e.payloadValue);
                carac.setCurrentValue(carac.getCurrentValue() - e.payloadValue);
            }
        }
        else
        {
            if (e.Effectname.Equals("transformation_aura"))
            {
                string[] values = e.value.Split(';');
                if (values.Length == 2)
                {
                    string resourcesPath = values[0];
                    string prefabName = values[1];
                    ModelEntity target = (ModelEntity)e.getTarget();
                    if (target.getVisualPrefab() != null)
                    {
                        AnimatedEntity entityMonoBehavior = target.getVisualPrefab().GetComponent<AnimatedEntity>();
                        if (entityMonoBehavior != null)
                        {
                            entityMonoBehavior.deleteAura(resourcesPath);
                        }
                    }
                }
            }
        }
    }
}
