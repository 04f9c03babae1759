/*
 * Ties one battle participant's data record to its visual prefab and animates it over the grid.
 * setPath queues cells, and update walks them one step at a time. Each step interpolates a world
 * position between cells and writes the reached cell back into the data record. setMovementInfo
 * adds a separate timed move, which update blends in as an offset and commits when its duration
 * runs out. Each frame, update places the prefab, taking its height from the map runtime when one
 * is set, turns it to the current orientation and tells listeners about reached cells and about
 * movement starting or stopping. Hero or mob data, names and spells are looked up by class id in
 * the loader singletons.
 */
using System.Collections.Generic;
using UnityEngine;

public class ModelEntity : ISpellLauncher
{

    // data model
    private BattleEntityModel model;

    // visual model
    private GameObject visualPrefab = null;
    /// <summary>
    /// Taken from the prefab in setVisualModel and stays null when there is no prefab.
    /// </summary>
    private Animator animator = null;
    private LoginEventManager gameEventManager = null;

    /// <summary>
    /// Optional. When it is null, update keeps the prefab's own height instead of sampling
    /// elevation.
    /// </summary>
    private ModelMapRuntime map;

    /// <summary>
    /// Changed by axis-aligned path steps and by setOrientationToLookAt. update turns it into a y
    /// rotation.
    /// </summary>
    private Orientation orientation;


    private Characteristics characteristics;


    /// <summary>
    /// parent and children are set independently. setParent does not add this entity to the
    /// parent's children, and addChildEntity does not set the child's parent.
    /// </summary>
    private ModelEntity parent;
    private List<ModelEntity> children = new List<ModelEntity>();
    List<IModelEntityEventListener> listeners = new List<IModelEntityEventListener>();

    /// <summary>
    /// Remaining cells to walk. Index 0 is the cell being moved to, and isMoving is true while the
    /// list is non-empty.
    /// </summary>
    private List<ModelNode> currentPath = new List<ModelNode>();

    private Vector3 position;
    private Vector3 rotation;

    /// <summary>
    /// World-space position of the path walk. It equals the grid cell while idle and lies between
    /// two cells during a step.
    /// </summary>
    private float interpolatedX;
    private float interpolatedY;
    /// <summary>
    /// Progress from 0 to 1 across the current path step. It is reset to 0 when a step completes or
    /// while the entity is idle.
    /// </summary>
    private float movementPercent;

    /// <summary>
    /// Last movement state reported to listeners, so onMovementStart and onMovementFinished fire
    /// only when the state changes.
    /// </summary>
    private bool movingState;
    private bool movementAnimFirstUpdate;

    /// <summary>
    /// Extra offset from a timed move, added on top of interpolatedX/Y when positioning the prefab.
    /// </summary>
    private float interpolatedOffsetX;
    private float interpolatedOffsetY;
    /// <summary>
    /// Grid cell where the current timed move began; the offset is measured from here.
    /// </summary>
    private int startX;
    private int startY;
    private float movementEllapsedTime;



    /// <summary>
    /// Pending timed move, or null when none is running.
    /// </summary>
    private MovementInformation info;

    /// <summary>
    /// Pairs the destination data of a moved entity with its animation. The animation's duration
    /// sets how long update blends the move.
    /// </summary>
    public class MovementInformation
    {
        public CharacterLaunchSpellAction.MovedEntityData moveData;

        public MovedEntityAnimation animationData;

        public MovementInformation(CharacterLaunchSpellAction.MovedEntityData moveData, MovedEntityAnimation animationData)
        {
            this.moveData = moveData;
            this.animationData = animationData;
        }
    }

    /// <summary>
    /// Duplicates are not checked, so a listener added twice receives each event twice.
    /// </summary>
    public void addModelEntityEventListener(IModelEntityEventListener listener)
    {
        this.listeners.Add(listener);
    }

    public void removeModelEntityEventListener(IModelEntityEventListener listener)
    {
        this.listeners.Remove(listener);
    }

    public ModelEntity getParent()
    {
        return parent;
    }

    public void setParent(ModelEntity parent)
    {
        this.parent = parent;
    }

    public List<ModelEntity> getChildren()
    {
        return this.children;
    }

    /// <summary>
    /// Checks only this entity's parent reference, not the other entity's children list.
    /// </summary>
    public bool isChildOfEntity(ModelEntity entity)
    {
        return parent != null && parent == entity;
    }

    public bool isParentOfEntity(ModelEntity entity)
    {
        return children.Contains(entity);
    }

    public void removeChildEntity(ModelEntity entity)
    {
        children.Remove(entity);
    }

    /// <summary>
    /// Ignores an entity that is already in the list, so each child appears once.
    /// </summary>
    public void addChildEntity(ModelEntity entity)
    {
        if (!children.Contains(entity))
        {
            children.Add(entity);
        }
    }


    /// <summary>
    /// For mobs, asset loading is handed to MobsLoader along with this entity, while heroes fetch
    /// their prefab through setVisualModel right away. Characteristics are then built from the mob
    /// or hero model for the class id. Unlike getName, this lookup indexes the map directly with no
    /// ContainsKey check.
    /// </summary>
    public ModelEntity(BattleEntityModel model, LoginEventManager gameEventManager)
    {
        this.model = model;

        visualPrefab = null;
        animator = null;

        this.gameEventManager = gameEventManager;

        if(this.isMob())
        {
            MobsLoader.getInstance().loadAssetsForMobEntity(this);
        }
        else
        {
            setVisualModel();
        }

        orientation = Orientation.BOTTOM_RIGHT;

        if (isMob())
        {
            ModelMob mobModel = MobsLoader.getInstance().getMobsModelMap()[getClassId()];
            characteristics = new Characteristics(mobModel);
        }
        else
        {
            ModelHero heroModel = HeroesLoader.getInstance().getHeroesModelMap()[getClassId()];
            characteristics = new Characteristics(heroModel);
        }

    }

    /// <summary>
    /// Runs at the start of a turn: characteristics are reset first, and only then are effect turn
    /// counters decremented.
    /// </summary>
    internal void applyStartTurn()
    {

        this.getSpellLauncherCharacteristics().resetCharacteristics();

        this.getSpellLauncherCharacteristics().decrementNbTurnOnEffects();
    }

    /// <summary>
    /// Returns the localized Name from the hero or mob map, or "Undefined" when the class id has no
    /// entry.
    /// </summary>
    internal string getName()
    {

        string nameEntity = "Undefined";

        if (!this.isMob())
        {
            if(HeroesLoader.getInstance().getHeroesModelMap().ContainsKey(this.getClassId()))
            {
                nameEntity = HeroesLoader.getInstance().getHeroesModelMap()[this.getClassId()].Name;
            }
        }
        else
        {
            if(MobsLoader.getInstance().getMobsModelMap().ContainsKey(this.getClassId()))
            {
                nameEntity = MobsLoader.getInstance().getMobsModelMap()[this.getClassId()].Name;
            }
        }

        return nameEntity;
    }

    /// <summary>
    /// Does nothing until a visual prefab exists. Each call advances path walking by at most one
    /// step, advances any timed move, then positions and rotates the prefab.
    /// </summary>
    public void update(float deltaTime)
    {

        if (visualPrefab != null)
        {
            if (animator != null)
            {
                // Animator parameters are set only once the animator reports it is initialized.
                if(animator.isInitialized)
                {
                    animator.SetBool("Moving", this.isMoving());
                }
            }

            bool finishedOneMove = false;

                


            // Idle, so the position snaps to the grid cell held in the data record.
            if (!this.isMoving())
            {
                interpolatedX = getX();
                interpolatedY = getY();
                movementPercent = 0;
            }
            else
            {
                // Differences are measured from the last reached cell, which the data record holds
                // until the step ends.
                ModelNode noeudVoisin = currentPath[0];
                float difX = noeudVoisin.X - getX();
                float difY = noeudVoisin.Y - getY();

                // si 2 voisins consecutifs sont egaux ca bug => la on dit on passe au suivant
                if (difX == 0 && difY == 0)
                {
                    // The repeated node is dropped without moving this frame; the next call walks
                    // toward the following node.
                    this.currentPath.RemoveAt(0);
                }
                else
                {



                    // Only axis-aligned steps change orientation; a diagonal step keeps the
                    // previous one.
                    if (difX > 0 && difY == 0)
                    {
                        this.orientation = Orientation.TOP_RIGHT;
                    }
                    else if (difX < 0 && difY == 0)
                    {
                        this.orientation = Orientation.BOTTOM_LEFT;
                    }
                    else if (difY > 0 && difX == 0)
                    {
                        this.orientation = Orientation.TOP_LEFT;
                    }
                    else if (difY < 0 && difX == 0)
                    {
                        this.orientation = Orientation.BOTTOM_RIGHT;
                    }
                    

                    // Uses Unity's Time.deltaTime, not the deltaTime argument. At 2.5 per second
                    // one cell takes 0.4 s. For example, 0.2 s into a step from x=3 to x=4,
                    // movementPercent is 0.5 and interpolatedX is 3.5.
                    movementPercent += 2.5f * Time.deltaTime;
                    


                    // on passe au suivant on reinitialise l'offset
                    if (movementPercent >= 1)
                    {
                        // Clamped so the interpolated position lands exactly on the target cell
                        // and not past it.
                        movementPercent = 1;

                        currentPath.RemoveAt(0);

                        finishedOneMove = true;
                    }

                    // initial + (a% de la difference de pos)
                    interpolatedX = this.getX() + (movementPercent * difX);
                    interpolatedY = this.getY() + (movementPercent * difY);

                    if(finishedOneMove)
                    {
                        // The reached cell is written to the data record only after interpolation,
                        // so this frame's position is already the target cell.
                        setX(noeudVoisin.X);
                        setY(noeudVoisin.Y);

                        // important pour ne pas interferer à la frame suivante
                        movementPercent = 0;
                    }
                }


                       
            }

            // Timed moves run alongside path walking and do not affect isMoving, so they never
            // raise movement start or finish events.
            if (this.info != null)
            {
                movementEllapsedTime += deltaTime;
                // Once the duration is exceeded, the destination is committed, offsets are cleared
                // and the move counts as a reached cell for notification.
                if (movementEllapsedTime > this.info.animationData.duration)
                {
                    setX(this.info.moveData.newX);
                    setY(this.info.moveData.newY);
                    this.interpolatedOffsetX = 0;
                    this.interpolatedOffsetY = 0;
                    this.interpolatedX = this.getX();
                    this.interpolatedY = this.getY();

                    this.info = null;
                    finishedOneMove = true;
                }
                else
                {

                    // This local fraction of the duration is separate from the movementPercent
                    // field. For a move from y=2 to y=5 lasting 0.5 s, at 0.25 s it gives offsetY
                    // = 3 * 0.5 = 1.5.
                    float movementPercent = movementEllapsedTime / this.info.animationData.duration;

                    // currentPos + (percent * distance a parcourir)
                    this.interpolatedOffsetX = (this.info.moveData.newX - startX) * movementPercent;
                    this.interpolatedOffsetY = (this.info.moveData.newY - startY) * movementPercent;
                }
            }



            // interpolation de x et y décalage des casesZ
            position = visualPrefab.transform.position;
            // Grid x maps to world x and grid y to world z, with the timed-move offset added on
            // top.
            position.x = this.interpolatedX + this.interpolatedOffsetX;
            position.z = this.interpolatedY + this.interpolatedOffsetY;

            if (this.map != null)
            {
                // Height follows the terrain under the interpolated point, raised by 0.53.
                position.y = map.getElevationInterpolation(position.x, position.z) + 0.53f;
            }

            visualPrefab.transform.position = position;

            // The orientation becomes a y rotation in degrees, mapped by getOrientationRotation.
            rotation.Set(0, getOrientationRotation(), 0);
            visualPrefab.transform.eulerAngles = rotation;

            // Listeners hear about a reached cell at most once per frame, after the prefab is
            // already at the new cell.
            if (finishedOneMove)
            {
                this.notifyPositionChanged();
            }


            // Event movement
            if (movingState != isMoving())
            {
                movingState = isMoving();
                foreach (var item in listeners)
                {
                    if (movingState)
                    {
                        item.onMovementStart(this);
                    }
                    else
                    {
                        item.onMovementFinished(this);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sends the current grid cell from the data record to every listener, passing forceClear
    /// through unchanged.
    /// </summary>
    public void notifyPositionChanged(bool forceClear = false)
    {
        // on annonce le mouvement d'une case à toutes les entités
        foreach (var item in this.listeners)
        {
            item.onPositionChanged(this, this.getX(), this.getY(), forceClear);
        }
    }

    /// <summary>
    /// Fetches the prefab by mob flag and class id. When one is found, its Animator is stored and
    /// any HealthBarSpawner child is initialized with the battle UI container and this entity.
    /// </summary>
    internal void setVisualModel()
    {
        visualPrefab = gameEventManager.GetVisualPrefab(isMob(), getClassId());

        if (visualPrefab != null)
        {
            animator = visualPrefab.GetComponent<Animator>();

            HealthBarSpawner spawner = visualPrefab.GetComponentInChildren<HealthBarSpawner>();
            if (spawner != null)
            {
                spawner.initialize(this.gameEventManager.battleUIElements.entitiesNameAndLifeBarContainer, this);
            }
        }
    }

    public int getEntityId()
    {
        return this.model.entityId;
    }

    public void setMapModel(ModelMapRuntime mapRuntime)
    {
        this.map = mapRuntime;
    }

    public string getControllerPseudo()
    {
        return model.pseudo;
    }

    public void setX(int x)
    {
        this.model.x = x;
    }

    public void setY(int y)
    {
        this.model.y = y;
    }

    public Orientation getOrientation()
    {
        return orientation;
    }

    /// <summary>
    /// Maps orientation to degrees: TOP_LEFT 0, TOP_RIGHT 90, BOTTOM_RIGHT 180, BOTTOM_LEFT 270.
    /// </summary>
    private float getOrientationRotation()
    {
        float rotation = 0;

        if(orientation == Orientation.TOP_RIGHT)
        {
            rotation = 90;
        }
        else if(orientation == Orientation.BOTTOM_RIGHT)
        {
            rotation = 180;
        }
        else if(orientation == Orientation.BOTTOM_LEFT)
        {
            rotation = 270;
        }

        return rotation;
    }

    public enum Orientation
    {
        TOP_LEFT,
        TOP_RIGHT,
        BOTTOM_LEFT,
        BOTTOM_RIGHT
    }

    /// <summary>
    /// A life of zero counts as dead.
    /// </summary>
    public bool isAlive()
    {
        return characteristics.getCurrentLife() > 0;
    }

    /// <summary>
    /// Tackle is resolved against the battle data before the path is queued, and its PM and mana
    /// losses are deducted first. The path is appended to any cells still queued and costs one PM
    /// per node after the first, so a 4-node path charges 3 PM.
    /// </summary>
    public void setPath(List<ModelNode> path)
    {
        TacleManager.TacleResult tacleState = TacleManager.processTacleForPath(this, this.gameEventManager.getBattleData(), path, false);
        if(tacleState != null)
        {
            getSpellLauncherCharacteristics().usePM(tacleState.lostPM);
            getSpellLauncherCharacteristics().useMana(tacleState.lostMana);
        }

        this.currentPath.AddRange(path);
        getSpellLauncherCharacteristics().usePM(path.Count - 1);
    }

    public bool isMoving()
    {
        return currentPath.Count > 0;
    }

    public bool isSpellLauncherAlive()
    {
        return this.isAlive();
    }

    public Characteristics getSpellLauncherCharacteristics()
    {
        return characteristics;
    }

    public int getTeamId()
    {
        return model.teamId;
    }

    public bool isMob()
    {
        return model.isMob;
    }



    public GameObject getVisualPrefab()
    {
        return visualPrefab;
    }

    public int getX()
    {
        return model.x;
    }

    public int getY()
    {
        return model.y;
    }

    public int getClassId()
    {
        return this.model.classId;
    }



    /// <summary>
    /// Turns toward the target cell, then hands the cast to the prefab's HeroController, mapping
    /// grid y to world z with the given elevation as height. Returns that controller's cast time,
    /// or 0 when there is no prefab or no HeroController.
    /// </summary>
    public float launchSpell(int spellIndex, ModelSpell spell, int x, int y, float elevation, IEnumerable<ISpellLauncher> damagedEntities, IEnumerable<ISpellLauncher> affectedEntities, IEnumerable<ISpellLauncher> healedEntities, List<CharacterLaunchSpellAction.MovedEntityData> movedEntityData)
    {
        float castTime = 0;

        // before the spell : we set the orientation of the launcher if the spell is casted on a different position
        this.setOrientationToLookAt( x, y);

        if (visualPrefab != null)
        {
            HeroController heroController = visualPrefab.GetComponent<HeroController>();
            if (heroController != null)
            {
                castTime = heroController.LaunchSpell(spellIndex, new Vector3(x, elevation, y), damagedEntities, affectedEntities, healedEntities, movedEntityData, this);
            }
        }

        return castTime;
    }

    /// <summary>
    /// If a timed move is still pending, its destination is committed at once so the new move
    /// starts from there. info must not be null, because its destination is read to set the
    /// orientation.
    /// </summary>
    public void setMovementInfo(MovementInformation info)
    {
        

        if (this.info != null)
        {
            setX(this.info.moveData.newX);
            setY(this.info.moveData.newY);
        }

        this.info = info;
        this.interpolatedOffsetX= 0;
        this.interpolatedOffsetY= 0;
        this.startX = getX();
        this.startY = getY();
        this.movementEllapsedTime = 0;

        

        this.setOrientationToLookAt(this.info.moveData.newX, this.info.moveData.newY);
    }

    /// <summary>
    /// Faces the entity toward a cell. dx and dy point from the target to this entity, and the
    /// signed angle between that vector and (1,-1) picks the quadrant. For a target one cell along
    /// +x, dx=-1 and dy=0, so acos(-1/√2)=3π/4 with sign -1 gives -3π/4 and TOP_RIGHT, matching a
    /// +x path step in update.
    /// </summary>
    public void setOrientationToLookAt(int x, int y)
    {
        int dx = this.getX() - x;
        int dy = this.getY() - y;

        // do not look at if the hit is in the same cell
        if (dx != 0 || dy != 0)
        {
            double distance = System.Math.Sqrt(dx * dx + dy * dy);
            double referenceDistance = System.Math.Sqrt(2d);
            double valueForACos = (dx + dy * -1) / (distance * referenceDistance);
            // A zero sign, which happens when dx = -dy, is treated as positive. For example, dx=1
            // and dy=-1 give acos(1)=0 and BOTTOM_LEFT.
            double rotSign = System.Math.Sign(dy - -1 * dx);

            double rotation = (rotSign != 0 ? rotSign : 1) * System.Math.Acos(valueForACos);

            double PI_SUR_DEUX = System.Math.PI / 2;

            if (rotation >= 0 && rotation < PI_SUR_DEUX)
            {
                orientation = ModelEntity.Orientation.BOTTOM_LEFT;
            }
            else if (rotation >= PI_SUR_DEUX && rotation <= System.Math.PI)
            {
                orientation = ModelEntity.Orientation.BOTTOM_RIGHT;
            }
            else if (rotation <= -PI_SUR_DEUX && rotation > -System.Math.PI)
            {
                orientation = ModelEntity.Orientation.TOP_RIGHT;
            }
            else
            {
                orientation = ModelEntity.Orientation.TOP_LEFT;
            }
        }
    }

    /// <summary>
    /// Maps a spell index to its spell model. The index counts, in list order, only listed spells
    /// whose id exists in SpellsLoader, so unknown ids take no index. For spell ids [7, 99, 12]
    /// with 99 missing, index 1 yields spell 12. Returns null when the class id, the spell list or
    /// the index cannot be resolved.
    /// </summary>
    public ModelSpell getSpell(int spellIndex)
    {
        ModelSpell spell = null;

        int id = -1;
        bool found = false;

        if (isMob())
        {

            if (MobsLoader.getInstance().getMobsModelMap().ContainsKey(this.getClassId()))
            {

                ModelMob mobModel = MobsLoader.getInstance().getMobsModelMap()[this.getClassId()];

                if (mobModel.listmobspell != null)
                {
                    int i = 0;
                    foreach (ModelMobSpell mobSpell in mobModel.listmobspell)
                    {
                        if (SpellsLoader.getInstance().getSpellsModelMap().ContainsKey(mobSpell.idspell))
                        {

                            if (i == spellIndex)
                            {
                                id = mobSpell.idspell;
                                found = true;
                                break;
                            }

                            i = i + 1;

                        }
                    }
                }
            }
        }
        else
        {
            if (HeroesLoader.getInstance().getHeroesModelMap().ContainsKey(this.getClassId()))
            {

                ModelHero heroModel = HeroesLoader.getInstance().getHeroesModelMap()[getClassId()];

                if (heroModel.listherospell != null)
                {
                    int i = 0;
                    foreach (ModelHeroSpell heroSpell in heroModel.listherospell)
                    {
                        if (SpellsLoader.getInstance().getSpellsModelMap().ContainsKey(heroSpell.idspell))
                        {

                            if (i == spellIndex)
                            {
                                id = heroSpell.idspell;
                                found = true;
                                break;
                            }

                            i = i + 1;

                        }
                    }
                }
            }
        }

        if (found)
        {
            spell = SpellsLoader.getInstance().getSpellsModelMap()[id];
        }

        return spell;
    }

}
