/*
 * Computes how much mana and PM a moving entity loses to tackles along a path, and how much of
 * that path it can still walk. processTacleForPath walks the path step by step and uses
 * getEntitiesAround to find adjacent entities of other teams. For each of them it compares the
 * mover's escape with that entity's tacle, and the losses build up against the mover's current
 * mana and PM. It returns null when no step is tackled, otherwise a TacleResult with the losses
 * and the walkable prefix.
 */
using System.Collections.Generic;
using UnityEngine;

public class TacleManager
{
    public class TacleResult
    {
        public int lostMana;
        public int lostPM;
        public List<ModelNode> resultingPath;

        public TacleResult(int losedMana, int losedPM, List<ModelNode> resultingPath)
        {
            this.lostMana = losedMana;
            this.lostPM = losedPM;
            this.resultingPath = resultingPath;
        }
    }


    /// <summary>
    /// The path is copied so the caller's list keeps its order; with the default reversed = true it
    /// is walked from its last element, while Pathfinder passes false.
    /// </summary>
    public static TacleResult processTacleForPath(ModelEntity entity, ModelBattle battle, List<ModelNode> path, bool reversed = true)
    {
        TacleResult result = null;
        List<ModelNode> invertedPath = new List<ModelNode>();
        invertedPath.AddRange(path);
        if (reversed)
        {
            invertedPath.Reverse();
        }

        bool isTacled = false;

        Point2D point = new Point2D(0, 0);
        int lostEntityMana = 0;
        int lostEntityPM = 0;
        // Stops at Count - 1, so the final node is never checked for tacklers.
        for (int i = 0; i < invertedPath.Count - 1; i++)
        {
            float mana = 1;
            bool isTacledAtStep = false;
            ModelNode node = invertedPath[i];
            point.x = node.X;
            point.y = node.Y;

            // Get entities around...
            List<ModelEntity> entitiesAround = getEntitiesAround(entity, battle, point);
            if (entitiesAround.Count > 0)
            {
                // Pour chaque entité autour, on choppe le tacle sur le stuff des entités situées autour ça doit bien marcher non ?
                foreach (ModelEntity entityTackler in entitiesAround)
                {
                    // Example: escape 0 against tacle 0 gives 2 / 4 = 0.5, which tackles, while
                    // escape 6 against tacle 0 gives 8 / 4 = 2, which has no effect; two tacklers
                    // at 0.5 multiply mana down to 0.25.
                    float coeffCE = (entity.getSpellLauncherCharacteristics().getCurrentEscape() + 2f) / (2f * (entityTackler.getSpellLauncherCharacteristics().getCurrentTacle() + 2f));
                    if (coeffCE < 1)
                    {
                        isTacledAtStep = true;
                        isTacled = true;

                        mana *= coeffCE;
                    }
                }
            }

            int lostManaOnStep = 0;
            int lostPMOnStep = 0;
            if (isTacledAtStep)
            {
                if (lostEntityMana < entity.getSpellLauncherCharacteristics().getCurrentMana())
                {
                    float enoughToLose = entity.getSpellLauncherCharacteristics().getCurrentMana() - (lostEntityMana);
                    // Removes the share (1 - mana) of what is still left, rounded up: 10 mana at
                    // factor 0.5 loses ceil(10 - 5) = 5, and the next tackled step at 0.5 loses
                    // ceil(5 - 2.5) = 3.
                    lostManaOnStep = (int) System.Math.Ceiling(enoughToLose - (enoughToLose * mana));
                }
                if (lostEntityPM < entity.getSpellLauncherCharacteristics().getCurrentPM())
                {
                    float enoughToLose = entity.getSpellLauncherCharacteristics().getCurrentPM() - lostEntityPM;
                    lostPMOnStep = (int)System.Math.Ceiling(enoughToLose - (enoughToLose * mana));
                }
            }

            // Checked before this step's losses are added: with PM 3 and 1 already lost, the loop
            // stops at i = 2 and drops that step's loss.
            if (i >= entity.getSpellLauncherCharacteristics().getCurrentPM() - lostEntityPM)
            {
                break;
            }
            
            lostEntityMana += lostManaOnStep;
            lostEntityPM += lostPMOnStep;
            // Once every PM is lost, no later step is evaluated.
            if (lostEntityPM >= entity.getSpellLauncherCharacteristics().getCurrentPM())
            {
                break;
            }
        }

        if (isTacled)
        {
            List<ModelNode> posesnodes = new List<ModelNode>();
            // The loop below keeps nodes while ittera <= usedStep, so resultingPath holds usedStep
            // + 1 nodes, or the whole path if it is shorter; PM 4 with 2 lost keeps the first 3
            // nodes.
            int usedStep = entity.getSpellLauncherCharacteristics().getCurrentPM() - lostEntityPM;

            int ittera = 0;
            foreach (ModelNode node in invertedPath)
            {
                if (ittera > usedStep)
                {
                    break;
                }

                posesnodes.Add(node);
                ittera +=1 ;
            }

            result = new TacleResult(lostEntityMana, lostEntityPM, posesnodes);
        }


        return result;
    }

    /// <summary>
    /// Only the four orthogonal neighbours of the position are examined.
    /// </summary>
    private static List<ModelEntity> getEntitiesAround(ModelEntity mover, ModelBattle battle, Point2D position)
    {
        List<ModelEntity> entitiesAround = new List<ModelEntity>();

        ModelEntity e = ((ModelEntity)battle.getCharacterAtPosition(position.x - 1, position.y));
        addEntityToTaclerListIfNeeded(mover, battle, e, entitiesAround);

        e = ((ModelEntity)battle.getCharacterAtPosition(position.x + 1, position.y));
        addEntityToTaclerListIfNeeded(mover, battle, e, entitiesAround);
        
        e = ((ModelEntity)battle.getCharacterAtPosition(position.x, position.y - 1));
        addEntityToTaclerListIfNeeded(mover, battle, e, entitiesAround);

        e = ((ModelEntity)battle.getCharacterAtPosition(position.x, position.y + 1));
        addEntityToTaclerListIfNeeded(mover, battle, e, entitiesAround);

        return entitiesAround;
    }

    private static void addEntityToTaclerListIfNeeded(ModelEntity mover, ModelBattle battle, ModelEntity e, List<ModelEntity> entitiesAround)
    {
        if (e != null)
        {
            // Empty cells and entities with the mover's team id are skipped, so only other teams
            // can tackle.
            if (mover.getTeamId() != e.getTeamId())
            {
                entitiesAround.Add(e);
            }
        }
    }

}
