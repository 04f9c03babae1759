/*
 * Works out which combatants a spell effect reaches, then keeps only those that pass the effect's
 * conditions. getTargetConcerned builds a first list from the effect's targetconcerned mode, using
 * the launcher, the targeted cells, the two team lists, the launcher's neighbor cells or its
 * parent and children. It then drops each candidate for which effectConditionRespected returns
 * false. That check matches condition names case-insensitively and fails on the first unmet one.
 * Zone counts come from getTargetStats, living-side counts from getNonInvocationEntitiesCount, and
 * the melee check uses entityTypeMatch.
 */
using System.Collections.Generic;

public class TargetConcernedCalculator
{
    /// <summary>
    /// Always returns a new list, empty when no mode matches. Team modes find the launcher's side
    /// by list membership. A launcher in neither list gets nothing, and one in both is treated as
    /// team2, because that check runs second. Nothing is de-duplicated, so a cell listed twice in
    /// targetCells yields its occupant twice.
    /// </summary>
    public static List<ISpellLauncher> getTargetConcerned(ModelSpellEffect e, ISpellLauncher launcher, List<Point2D> targetCells, List<ISpellLauncher> team1, List<ISpellLauncher> team2, IMapBattleKnowledge map, ISpellLauncher triggerHitSource)
    {
        List<ISpellLauncher> toReturn = new List<ISpellLauncher>();

        // Added with no alive or null check, unlike every other mode.
        if (e.targetconcerned == ModelSpellEffect.TargetConcernedEnum.myself)
        {
            toReturn.Add(launcher);
        }
        else if (e.targetconcerned == ModelSpellEffect.TargetConcernedEnum.alltargeted)
        {
            // Empty cells and dead occupants are skipped, and the result keeps the order of
            // targetCells.
            foreach(Point2D p in targetCells)
            {
                ISpellLauncher entity = map.getCharacterAtPosition(p.x, p.y);
                if(entity != null && entity.isSpellLauncherAlive())
                    toReturn.Add(entity);
            }
        }
        else if (e.targetconcerned == ModelSpellEffect.TargetConcernedEnum.allally)
        {
            // A null here means the launcher is on neither team, and the branch then adds nothing.
            List<ISpellLauncher> allies = null;
            if(team1.Contains(launcher))
            {
                allies = team1;
            }

            if(team2.Contains(launcher))
            {
                allies = team2;
            }

            if (allies != null)
            {
                // No null check on entries here, so a null in the team list would throw, while the
                // everyone branch skips nulls.
                foreach(ISpellLauncher entity in allies)
                {
                    if (entity.isSpellLauncherAlive())
                        toReturn.Add(entity);
                }
            }
        }
        else if (e.targetconcerned == ModelSpellEffect.TargetConcernedEnum.allennemy)
        {
            // Enemies are simply the other list, so a launcher in both lists ends up with team1 as
            // its enemies.
            List<ISpellLauncher> ennemies = null;
            if (team1.Contains(launcher))
            {
                ennemies = team2;
            }

            if (team2.Contains(launcher))
            {
                ennemies = team1;
            }

            if (ennemies != null)
            {
                foreach (ISpellLauncher entity in ennemies)
                {
                    if (entity.isSpellLauncherAlive())
                        toReturn.Add(entity);
                }
            }
        }
        
        else if (e.targetconcerned == ModelSpellEffect.TargetConcernedEnum.allytargeted)
        {
            List<ISpellLauncher> allies = null;
            if (team1.Contains(launcher))
            {
                allies = team1;
            }

            if (team2.Contains(launcher))
            {
                allies = team2;
            }

            if (allies != null)
            {
                // Intersects the targeted cells with the launcher's team. Living occupants of
                // other teams standing in the zone are left out.
                foreach (Point2D p in targetCells)
                {
                    ISpellLauncher toCheck = map.getCharacterAtPosition(p.x, p.y);
                    if (toCheck != null && toCheck.isSpellLauncherAlive() && allies.Contains(toCheck))
                    {
                        toReturn.Add(toCheck);
                    }
                }
            }
        }
        else if (e.targetconcerned == ModelSpellEffect.TargetConcernedEnum.ennemytargeted)
        {
            List<ISpellLauncher> ennemies = null;
            if (team1.Contains(launcher))
            {
                ennemies = team2;
            }

            if (team2.Contains(launcher))
            {
                ennemies = team1;
            }

            if (ennemies != null)
            {
                foreach (Point2D p in targetCells)
                {
                    ISpellLauncher toCheck = map.getCharacterAtPosition(p.x, p.y);
                    if (toCheck != null && toCheck.isSpellLauncherAlive() && ennemies.Contains(toCheck))
                    {
                        toReturn.Add(toCheck);
                    }
                }
            }
        }
        else if (e.targetconcerned == ModelSpellEffect.TargetConcernedEnum.everyone)
        {
            // team1 members come first, then team2, and null entries are tolerated in both.
            foreach(ISpellLauncher entity in team1)
            {
                if (entity != null && entity.isSpellLauncherAlive())
                    toReturn.Add(entity);
            }
            foreach (ISpellLauncher entity in team2)
            {
                if (entity != null && entity.isSpellLauncherAlive())
                    toReturn.Add(entity);
            }
        }
        else if (e.targetconcerned == ModelSpellEffect.TargetConcernedEnum.allcac)
        {
            // Takes every living occupant next to the launcher's cell, whatever its team.
            List<Point2D> neighbors = Pathfinder.getNeighborCells(map.getMap(), launcher.getX(), launcher.getY());
            foreach(Point2D p in neighbors)
            {
                ISpellLauncher entity = map.getCharacterAtPosition(p.x, p.y);
                if (entity != null && entity.isSpellLauncherAlive())
                    toReturn.Add(entity);
            }
        }
        else if (e.targetconcerned == ModelSpellEffect.TargetConcernedEnum.allycac)
        {
            List<Point2D> neighbors = Pathfinder.getNeighborCells(map.getMap(), launcher.getX(), launcher.getY());
            foreach (Point2D p in neighbors)
            {
                ISpellLauncher entity = map.getCharacterAtPosition(p.x, p.y);
                // Sides come from getTeamId here, not from membership of team1 or team2 as in the
                // list-based modes.
                if (entity != null && entity.isSpellLauncherAlive() && entity.getTeamId() == launcher.getTeamId())
                    toReturn.Add(entity);
            }
        }
        else if (e.targetconcerned == ModelSpellEffect.TargetConcernedEnum.ennemycac)
        {
            List<Point2D> neighbors = Pathfinder.getNeighborCells(map.getMap(), launcher.getX(), launcher.getY());
            foreach (Point2D p in neighbors)
            {
                ISpellLauncher entity = map.getCharacterAtPosition(p.x, p.y);
                if (entity != null && entity.isSpellLauncherAlive() && entity.getTeamId() != launcher.getTeamId())
                    toReturn.Add(entity);
            }
        }
        else if (e.targetconcerned == ModelSpellEffect.TargetConcernedEnum.allteammate)
        {
            List<ISpellLauncher> teammates = null;
            if (team1.Contains(launcher))
            {
                teammates = team1;
            }

            if (team2.Contains(launcher))
            {
                teammates = team2;
            }

            if (teammates != null)
            {
                foreach (ISpellLauncher entity in teammates)
                {
                    // Like allally but leaves out the launcher itself, compared by reference.
                    if (entity.isSpellLauncherAlive() && entity != launcher)
                        toReturn.Add(entity);
                }
            }
        }
        else if (e.targetconcerned == ModelSpellEffect.TargetConcernedEnum.myinvocs)
        {
            // The launcher must be a ModelEntity, or the cast throws. Children are checked with
            // isAlive, not isSpellLauncherAlive, and each is cast back to ISpellLauncher.
            foreach (ModelEntity entity in ((ModelEntity)launcher).getChildren())
            {
                if (entity.isAlive())
                {
                    toReturn.Add((ISpellLauncher)entity);
                }
            }
        }
        else if (e.targetconcerned == ModelSpellEffect.TargetConcernedEnum.hitoriginentity)
        {
            // triggerHitSource is whoever caused the triggering hit. It is null when there was
            // none, and then nothing is added.
            if (triggerHitSource != null && triggerHitSource.isSpellLauncherAlive())
            {
                toReturn.Add(triggerHitSource);
            }
        }
        else if (e.targetconcerned == ModelSpellEffect.TargetConcernedEnum.summoner)
        {
            // The parent is added only while both the launcher and the summoner are alive.
            if (((ModelEntity)launcher) != null && ((ModelEntity)launcher).isAlive()
                && ((ModelEntity)launcher).getParent() != null && ((ModelEntity)launcher).getParent().isAlive())
            {
                toReturn.Add((ISpellLauncher)((ModelEntity)launcher).getParent());
            }
        }
        else if (e.targetconcerned == ModelSpellEffect.TargetConcernedEnum.allteammatenoinvoc)
        {
            // Same as allteammate, but any teammate with a parent is skipped too, so summoned
            // entities are excluded.
            List<ISpellLauncher> teammates = null;
            if (team1.Contains(launcher))
            {
                teammates = team1;
            }

            if (team2.Contains(launcher))
            {
                teammates = team2;
            }

            if (teammates != null)
            {
                foreach (ISpellLauncher entity in teammates)
                {
                    ModelEntity modelEntity = (ModelEntity)entity;
                    if (entity.isSpellLauncherAlive() && entity != launcher && modelEntity.getParent() == null)
                        toReturn.Add(entity);
                }
            }
        }

        // A null condition list skips filtering, and an empty one keeps everyone. The loop walks
        // toReturn while removing from a copy, so the list being enumerated is never modified.
        if (e.listeffectcondition != null)
        {
            List<ISpellLauncher> toRemove = new List<ISpellLauncher>(toReturn);
            foreach (ISpellLauncher entity in toReturn)
            {
                if (!effectConditionRespected(e, launcher, entity, map, targetCells))
                {
                    toRemove.Remove(entity);
                }
            }
            toReturn = toRemove;
        }

        return toReturn;
    }

    // Return true if all conditions are respected
    public static bool effectConditionRespected(ModelSpellEffect e, ISpellLauncher launcher, ISpellLauncher entity, IMapBattleKnowledge map, List<Point2D> targetCells)
    {
        foreach (ModelSpellCondition condition in e.listeffectcondition)
        {
            if ("launcher_life_percent_inferior_equal_to".Equals(condition.Name, System.StringComparison.OrdinalIgnoreCase))
            {
                // Life is a fraction of max life, so condition values are fractions. For example,
                // 300 of 1200 gives 0.25, which passes a value of 0.3 and fails 0.2. A max life of
                // 0 gives infinity or NaN rather than an exception, and NaN fails every
                // comparison.
                float life = (float)launcher.getSpellLauncherCharacteristics().getCurrentLife() / (float)launcher.getSpellLauncherCharacteristics().getMaxLife();
                // Invariant culture means the value needs a dot decimal separator, such as "0.3",
                // on every device locale. A malformed value throws FormatException, and a null one
                // throws ArgumentNullException.
                float checkVal = float.Parse(condition.value, System.Globalization.CultureInfo.InvariantCulture);
                if (life <= checkVal)
                    continue;
                else
                {
                    return false;
                }
            }
            else if ("launcher_life_percent_inferior_to".Equals(condition.Name, System.StringComparison.OrdinalIgnoreCase))
            {
                float life = (float)launcher.getSpellLauncherCharacteristics().getCurrentLife() / (float)launcher.getSpellLauncherCharacteristics().getMaxLife();
                float checkVal = float.Parse(condition.value, System.Globalization.CultureInfo.InvariantCulture);
                // Strict form: a launcher at exactly the threshold, such as 0.5 against "0.5",
                // fails here but passes the _equal_to form.
                if (life < checkVal)
                    continue;
                else
                {
                    return false;
                }
            }
            else if ("launcher_life_percent_superior_equal_to".Equals(condition.Name, System.StringComparison.OrdinalIgnoreCase))
            {
                float life = (float)launcher.getSpellLauncherCharacteristics().getCurrentLife() / (float)launcher.getSpellLauncherCharacteristics().getMaxLife();
                float checkVal = float.Parse(condition.value, System.Globalization.CultureInfo.InvariantCulture);
                if (life >= checkVal)
                    continue;
                else
                {
                    return false;
                }
            }
            else if ("launcher_life_percent_superior_to".Equals(condition.Name, System.StringComparison.OrdinalIgnoreCase))
            {
                float life = (float)launcher.getSpellLauncherCharacteristics().getCurrentLife() / (float)launcher.getSpellLauncherCharacteristics().getMaxLife();
                float checkVal = float.Parse(condition.value, System.Globalization.CultureInfo.InvariantCulture);
                if (life > checkVal)
                    continue;
                else
                {
                    return false;
                }
            }
            else if ("target_life_percent_inferior_equal_to".Equals(condition.Name, System.StringComparison.OrdinalIgnoreCase))
            {
                // Same fraction as the launcher checks, read from the candidate instead. There is
                // no null guard on the candidate here, unlike the state and PM target checks.
                float life = (float)entity.getSpellLauncherCharacteristics().getCurrentLife() / (float)entity.getSpellLauncherCharacteristics().getMaxLife();
                float checkVal = float.Parse(condition.value, System.Globalization.CultureInfo.InvariantCulture);
                if (life <= checkVal)
                    continue;
                else
                {
                    return false;
                }
            }
            else if ("target_life_percent_inferior_to".Equals(condition.Name, System.StringComparison.OrdinalIgnoreCase))
            {
                float life = (float)entity.getSpellLauncherCharacteristics().getCurrentLife() / (float)entity.getSpellLauncherCharacteristics().getMaxLife();
                float checkVal = float.Parse(condition.value, System.Globalization.CultureInfo.InvariantCulture);
                if (life < checkVal)
                    continue;
                else
                {
                    return false;
                }
            }
            else if ("target_life_percent_superior_equal_to".Equals(condition.Name, System.StringComparison.OrdinalIgnoreCase))
            {
                float life = (float)entity.getSpellLauncherCharacteristics().getCurrentLife() / (float)entity.getSpellLauncherCharacteristics().getMaxLife();
                float checkVal = float.Parse(condition.value, System.Globalization.CultureInfo.InvariantCulture);
                if (life >= checkVal)
                    continue;
                else
                {
                    return false;
                }
            }
            else if ("target_life_percent_superior_to".Equals(condition.Name, System.StringComparison.OrdinalIgnoreCase))
            {
                float life = (float)entity.getSpellLauncherCharacteristics().getCurrentLife() / (float)entity.getSpellLauncherCharacteristics().getMaxLife();
                float checkVal = float.Parse(condition.value, System.Globalization.CultureInfo.InvariantCulture);
                if (life > checkVal)
                    continue;
                else
                {
                    return false;
                }
            }
            else if ("launcher_invoc_alive".Equals(condition.Name, System.StringComparison.OrdinalIgnoreCase))
            {
                ModelEntity modelEntity = (ModelEntity)launcher;
                // The value is an integer class id, compared against getClassId of the launcher's
                // children.
                int checkVal = int.Parse(condition.value);
                bool found = false;
                foreach (ModelEntity children in modelEntity.getChildren())
                {
                    // Only living children that are mobs count. A single match is enough, so the
                    // loop stops at the first one.
                    if (children.isMob() && children.isAlive() && children.getClassId() == checkVal)
                    {
                        found = true;
                        break;
                    }
                }
                if (found)
                    continue;
                else
                {
                    return false;
                }
            }
            else if ("launcher_invoc_not_alive".Equals(condition.Name, System.StringComparison.OrdinalIgnoreCase))
            {
                ModelEntity modelEntity = (ModelEntity)launcher;
                // Exact inverse of launcher_invoc_alive: it passes only when no living mob child
                // has this class id.
                int checkVal = int.Parse(condition.value);
                bool found = false;
                foreach (ModelEntity children in modelEntity.getChildren())
                {
                    if (children.isMob() && children.isAlive() && children.getClassId() == checkVal)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                    continue;
                else
                {
                    return false;
                }
            }
            else if ("ally_target_mob_is".Equals(condition.Name, System.StringComparison.OrdinalIgnoreCase))
            {
                int checkVal = int.Parse(condition.value);
                // All three must hold: the candidate is a mob, is on the launcher's team by team
                // id, and has the given class id.
                if (entity.isMob() && entity.getTeamId() == launcher.getTeamId() && entity.getClassId() == checkVal)
                    continue;
                else
                {
                    return false;
                }
            }
            else if ("launcher_is_cac".Equals(condition.Name, System.StringComparison.OrdinalIgnoreCase))
            {
                string cac_entity_type = condition.value;
                // The candidate must stand on a cell next to the launcher, and its side must match
                // the value through entityTypeMatch. For example, "ally" with an adjacent teammate
                // passes, and an unrecognised value always fails.
                List<Point2D> neighbors = Pathfinder.getNeighborCells(map.getMap(), launcher.getX(), launcher.getY());
                if (Pathfinder.isPositionInList(new Point2D(entity.getX(), entity.getY()), neighbors) && entityTypeMatch(cac_entity_type, launcher, entity))
                    continue;
                else
                {
                    return false;
                }
            }
            else if ("launcher_alive".Equals(condition.Name, System.StringComparison.OrdinalIgnoreCase))
            {
                // The same result for every candidate, so a dead launcher empties the whole list.
                if (launcher.isSpellLauncherAlive())
                    continue;
                else
                {
                    return false;
                }
            }
            else if ("target_alive".Equals(condition.Name, System.StringComparison.OrdinalIgnoreCase))
            {
                if (entity.isSpellLauncherAlive())
                    continue;
                else
                {
                    return false;
                }
            }
            else if ("launcher_state".Equals(condition.Name, System.StringComparison.OrdinalIgnoreCase))
            {
                // A state counts only as an apply_state effect whose value matches the condition
                // ignoring case, and whose nbtourdelay is 0 or less. An effect still waiting two
                // turns does not count yet.
                List<ModelSpellEffect> launcherEffects = launcher.getSpellLauncherCharacteristics().getAppliedEffectsForDisplay();
                bool found = false;

                foreach (ModelSpellEffect appliedEffect in launcherEffects)
                {
                    if (appliedEffect.nbtourdelay <= 0 && "apply_state".Equals(appliedEffect.Effectname, System.StringComparison.OrdinalIgnoreCase)
                        && appliedEffect.value.Equals(condition.value, System.StringComparison.OrdinalIgnoreCase))
                    {
                        found = true;
                        break;
                    }
                }

                if (found)
                    continue;
                else
                {
                    return false;
                }
            }
            else if ("launcher_state_forbidden".Equals(condition.Name, System.StringComparison.OrdinalIgnoreCase))
            {
                // Same scan as launcher_state with the result inverted: passes when no active
                // apply_state matches the value.
                List<ModelSpellEffect> launcherEffects = launcher.getSpellLauncherCharacteristics().getAppliedEffectsForDisplay();
                bool found = false;

                foreach (ModelSpellEffect appliedEffect in launcherEffects)
                {
                    if (appliedEffect.nbtourdelay <= 0 && "apply_state".Equals(appliedEffect.Effectname, System.StringComparison.OrdinalIgnoreCase)
                        && appliedEffect.value.Equals(condition.value, System.StringComparison.OrdinalIgnoreCase))
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                    continue;
                else
                {
                    return false;
                }
            }
            else if ("target_state".Equals(condition.Name, System.StringComparison.OrdinalIgnoreCase))
            {
                // A null candidate counts as passing this condition rather than failing it.
                if (entity == null)
                    continue;
                List<ModelSpellEffect> entityEffects = entity.getSpellLauncherCharacteristics().getAppliedEffectsForDisplay();
                bool found = false;

                foreach (ModelSpellEffect appliedEffect in entityEffects)
                {
                    if (appliedEffect.nbtourdelay <= 0 && "apply_state".Equals(appliedEffect.Effectname, System.StringComparison.OrdinalIgnoreCase)
                        && appliedEffect.value.Equals(condition.value, System.StringComparison.OrdinalIgnoreCase))
                    {
                        found = true;
                        break;
                    }
                }

                if (found)
                    continue;
                else
                {
                    return false;
                }
            }
            else if ("target_state_forbidden".Equals(condition.Name, System.StringComparison.OrdinalIgnoreCase))
            {
                // A null candidate passes here as well, and otherwise the test inverts
                // target_state.
                if (entity == null)
                    continue;
                List<ModelSpellEffect> entityEffects = entity.getSpellLauncherCharacteristics().getAppliedEffectsForDisplay();
                bool found = false;

                foreach (ModelSpellEffect appliedEffect in entityEffects)
                {
                    if (appliedEffect.nbtourdelay <= 0 && "apply_state".Equals(appliedEffect.Effectname, System.StringComparison.OrdinalIgnoreCase)
                        && appliedEffect.value.Equals(condition.value, System.StringComparison.OrdinalIgnoreCase))
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                    continue;
                else
                {
                    return false;
                }
            }
            else if ("launcher_pm_superior_equals_to".Equals(condition.Name, System.StringComparison.OrdinalIgnoreCase))
            {
                // Names in the PM family use "equals_to", while life and zone names use
                // "equal_to", and the match forgives case only. For example, 3 PM passes "3" here
                // but fails launcher_pm_superior_to with "3".
                int checkPm = int.Parse(condition.value);
                if (launcher.getSpellLauncherCharacteristics().getCurrentPM() >= checkPm)
                    continue;
                else
                {
                    return false;
                }
            }
            else if ("launcher_pm_superior_to".Equals(condition.Name, System.StringComparison.OrdinalIgnoreCase))
            {
                int checkPm = int.Parse(condition.value);
                if (launcher.getSpellLauncherCharacteristics().getCurrentPM() > checkPm)
                    continue;
                else
                {
                    return false;
                }
            }
            else if ("launcher_pm_inferior_equals_to".Equals(condition.Name, System.StringComparison.OrdinalIgnoreCase))
            {
                int checkPm = int.Parse(condition.value);
                if (launcher.getSpellLauncherCharacteristics().getCurrentPM() <= checkPm)
                    continue;
                else
                {
                    return false;
                }
            }
            else if ("launcher_pm_inferior_to".Equals(condition.Name, System.StringComparison.OrdinalIgnoreCase))
            {
                int checkPm = int.Parse(condition.value);
                // Strict form of the check above: 2 PM passes a value of "3" here, while 3 PM
                // fails it.
                if (launcher.getSpellLauncherCharacteristics().getCurrentPM() < checkPm)
                    continue;
                else
                {
                    return false;
                }
            }
            else if ("target_pm_superior_equals_to".Equals(condition.Name, System.StringComparison.OrdinalIgnoreCase))
            {
                // Skips a null candidate as passing, the same rule as the target state checks.
                if (entity == null)
                    continue;
                int checkPm = int.Parse(condition.value);
                if (entity.getSpellLauncherCharacteristics().getCurrentPM() >= checkPm)
                    continue;
                else
                {
                    return false;
                }
            }
            else if ("target_pm_superior_to".Equals(condition.Name, System.StringComparison.OrdinalIgnoreCase))
            {
                if (entity == null)
                    continue;
                int checkPm = int.Parse(condition.value);
                if (entity.getSpellLauncherCharacteristics().getCurrentPM() > checkPm)
                    continue;
                else
                {
                    return false;
                }
            }
            else if ("target_pm_inferior_equals_to".Equals(condition.Name, System.StringComparison.OrdinalIgnoreCase))
            {
                if (entity == null)
                    continue;
                int checkPm = int.Parse(condition.value);
                if (entity.getSpellLauncherCharacteristics().getCurrentPM() <= checkPm)
                    continue;
                else
                {
                    return false;
                }
            }
            else if ("target_pm_inferior_to".Equals(condition.Name, System.StringComparison.OrdinalIgnoreCase))
            {
                if (entity == null)
                    continue;
                int checkPm = int.Parse(condition.value);
                if (entity.getSpellLauncherCharacteristics().getCurrentPM() < checkPm)
                    continue;
                else
                {
                    return false;
                }
            }
            else if ("ennemy_in_targetted_zone_superior_to".Equals(condition.Name, System.StringComparison.OrdinalIgnoreCase))
            {
                // The zone counts are rebuilt from targetCells for each such condition and each
                // candidate. Dead occupants are counted as well, since getTargetStats makes no
                // alive check.
                int checkVal = int.Parse(condition.value);
                TargetStats stats = getTargetStats(launcher, map, targetCells);
                if (stats.ennemyCount > checkVal)
                    continue;
                else
                {
                    return false;
                }
            }
            else if ("ennemy_in_targetted_zone_superior_equal_to".Equals(condition.Name, System.StringComparison.OrdinalIgnoreCase))
            {
                int checkVal = int.Parse(condition.value);
                TargetStats stats = getTargetStats(launcher, map, targetCells);
                if (stats.ennemyCount >= checkVal)
                    continue;
                else
                {
                    return false;
                }
            }
            else if ("ennemy_in_targetted_zone_inferior_to".Equals(condition.Name, System.StringComparison.OrdinalIgnoreCase))
            {
                int checkVal = int.Parse(condition.value);
                TargetStats stats = getTargetStats(launcher, map, targetCells);
                if (stats.ennemyCount < checkVal)
                    continue;
                else
                {
                    return false;
                }
            }
            else if ("ennemy_in_targetted_zone_inferior_equal_to".Equals(condition.Name, System.StringComparison.OrdinalIgnoreCase))
            {
                int checkVal = int.Parse(condition.value);
                TargetStats stats = getTargetStats(launcher, map, targetCells);
                if (stats.ennemyCount <= checkVal)
                    continue;
                else
                {
                    return false;
                }
            }
            else if ("ally_in_targetted_zone_superior_to".Equals(condition.Name, System.StringComparison.OrdinalIgnoreCase))
            {
                // The launcher's own cell counts as an ally when it is among the targeted cells.
                int checkVal = int.Parse(condition.value);
                TargetStats stats = getTargetStats(launcher, map, targetCells);
                if (stats.allyCount > checkVal)
                    continue;
                else
                {
                    return false;
                }
            }
            else if ("ally_in_targetted_zone_superior_equal_to".Equals(condition.Name, System.StringComparison.OrdinalIgnoreCase))
            {
                int checkVal = int.Parse(condition.value);
                TargetStats stats = getTargetStats(launcher, map, targetCells);
                if (stats.allyCount >= checkVal)
                    continue;
                else
                {
                    return false;
                }
            }
            else if ("ally_in_targetted_zone_inferior_to".Equals(condition.Name, System.StringComparison.OrdinalIgnoreCase))
            {
                int checkVal = int.Parse(condition.value);
                TargetStats stats = getTargetStats(launcher, map, targetCells);
                if (stats.allyCount < checkVal)
                    continue;
                else
                {
                    return false;
                }
            }
            else if ("ally_in_targetted_zone_inferior_equal_to".Equals(condition.Name, System.StringComparison.OrdinalIgnoreCase))
            {
                int checkVal = int.Parse(condition.value);
                TargetStats stats = getTargetStats(launcher, map, targetCells);
                if (stats.allyCount <= checkVal)
                    continue;
                else
                {
                    return false;
                }
            }
            else if ("entity_in_targetted_zone_superior_to".Equals(condition.Name, System.StringComparison.OrdinalIgnoreCase))
            {
                // Uses the sum of allies and enemies found in the zone, so empty cells add
                // nothing.
                int checkVal = int.Parse(condition.value);
                TargetStats stats = getTargetStats(launcher, map, targetCells);
                if (stats.entityCount > checkVal)
                    continue;
                else
                {
                    return false;
                }
            }
            else if ("entity_in_targetted_zone_superior_equal_to".Equals(condition.Name, System.StringComparison.OrdinalIgnoreCase))
            {
                int checkVal = int.Parse(condition.value);
                TargetStats stats = getTargetStats(launcher, map, targetCells);
                if (stats.entityCount >= checkVal)
                    continue;
                else
                {
                    return false;
                }
            }
            else if ("entity_in_targetted_zone_inferior_to".Equals(condition.Name, System.StringComparison.OrdinalIgnoreCase))
            {
                int checkVal = int.Parse(condition.value);
                TargetStats stats = getTargetStats(launcher, map, targetCells);
                if (stats.entityCount < checkVal)
                    continue;
                else
                {
                    return false;
                }
            }
            else if ("entity_in_targetted_zone_inferior_equal_to".Equals(condition.Name, System.StringComparison.OrdinalIgnoreCase))
            {
                int checkVal = int.Parse(condition.value);
                TargetStats stats = getTargetStats(launcher, map, targetCells);
                if (stats.entityCount <= checkVal)
                    continue;
                else
                {
                    return false;
                }
            }
            else if ("allies_alive_superior_to".Equals(condition.Name, System.StringComparison.OrdinalIgnoreCase))
            {
                int checkVal = int.Parse(condition.value);
                // Counts living allies from the map, leaving out any with a parent. For example,
                // four allies, one of them summoned, compare as 3. Whether the launcher itself is
                // included depends on getAliveAllies.
                if (getNonInvocationEntitiesCount(map.getAliveAllies(launcher)) > checkVal)
                {
                    continue;
                }
                else
                {
                    return false;
                }
            }
            else if ("allies_alive_superior_equal_to".Equals(condition.Name, System.StringComparison.OrdinalIgnoreCase))
            {
                int checkVal = int.Parse(condition.value);
                if (getNonInvocationEntitiesCount(map.getAliveAllies(launcher)) >= checkVal)
                {
                    continue;
                }
                else
                {
                    return false;
                }
            }
            else if ("allies_alive_inferior_to".Equals(condition.Name, System.StringComparison.OrdinalIgnoreCase))
            {
                int checkVal = int.Parse(condition.value);
                if (getNonInvocationEntitiesCount(map.getAliveAllies(launcher)) < checkVal)
                {
                    continue;
                }
                else
                {
                    return false;
                }
            }
            else if ("allies_alive_inferior_equal_to".Equals(condition.Name, System.StringComparison.OrdinalIgnoreCase))
            {
                int checkVal = int.Parse(condition.value);
                if (getNonInvocationEntitiesCount(map.getAliveAllies(launcher)) <= checkVal)
                {
                    continue;
                }
                else
                {
                    return false;
                }
            }
            else if ("enemies_alive_superior_to".Equals(condition.Name, System.StringComparison.OrdinalIgnoreCase))
            {
                // Same summon-free count, taken over the map's living enemies of the launcher.
                int checkVal = int.Parse(condition.value);
                if (getNonInvocationEntitiesCount(map.getAliveEnemies(launcher)) > checkVal)
                {
                    continue;
                }
                else
                {
                    return false;
                }
            }
            else if ("enemies_alive_superior_equal_to".Equals(condition.Name, System.StringComparison.OrdinalIgnoreCase))
            {
                int checkVal = int.Parse(condition.value);
                if (getNonInvocationEntitiesCount(map.getAliveEnemies(launcher)) >= checkVal)
                {
                    continue;
                }
                else
                {
                    return false;
                }
            }
            else if ("enemies_alive_inferior_to".Equals(condition.Name, System.StringComparison.OrdinalIgnoreCase))
            {
                int checkVal = int.Parse(condition.value);
                if (getNonInvocationEntitiesCount(map.getAliveEnemies(launcher)) < checkVal)
                {
                    continue;
                }
                else
                {
                    return false;
                }
            }
            else if ("enemies_alive_inferior_equal_to".Equals(condition.Name, System.StringComparison.OrdinalIgnoreCase))
            {
                int checkVal = int.Parse(condition.value);
                if (getNonInvocationEntitiesCount(map.getAliveEnemies(launcher)) <= checkVal)
                {
                    continue;
                }
                else
                {
                    return false;
                }
            }
        }
        // Reached when every condition passed or the list was empty.
        return true;
    }

    /// <summary>
    /// Counts entries whose getParent is null, which is how summoned entities are told apart across
    /// this class.
    /// </summary>
    private static int getNonInvocationEntitiesCount(List<ModelEntity> entities)
    {
        int count = 0;
        foreach (ModelEntity entity in entities)
        {
            if (entity.getParent() == null)
            {
                count++;
            }
        }
        return count;
    }


    /// <summary>
    /// entityCount is fixed in the constructor as allies plus enemies and does not follow later
    /// changes to the other two fields.
    /// </summary>
    private class TargetStats
    {
        public int allyCount;
        public int ennemyCount;
        public int entityCount;

        public TargetStats(int allyCount, int ennemyCount)
        {
            this.allyCount = allyCount;
            this.ennemyCount = ennemyCount;
            this.entityCount = allyCount + ennemyCount;
        }
    }

    /// <summary>
    /// Sorts each occupied targeted cell by comparing team ids with the launcher. For example,
    /// cells holding two teammates and one foe give 2, 1 and 3. Cells that repeat are counted
    /// again.
    /// </summary>
    private static TargetStats getTargetStats(ISpellLauncher launcher, IMapBattleKnowledge map, List<Point2D> targetCells)
    {
        int allyCount = 0;
        int ennemyCount = 0;
        foreach (Point2D p in targetCells)
        {
            ISpellLauncher entity = map.getCharacterAtPosition(p.x, p.y);
            if (entity != null)
            {
                if (entity.getTeamId() == launcher.getTeamId())
                    allyCount++;
                else
                    ennemyCount++;
            }
        }

        return new TargetStats(allyCount, ennemyCount);
    }

    /// <summary>
    /// Matches "ennemy", with that spelling, "ally" or "all", ignoring case. Any other value, null
    /// included, returns false.
    /// </summary>
    private static bool entityTypeMatch(string cacEntityType, ISpellLauncher launcher, ISpellLauncher entity)
    {
        if ("ennemy".Equals(cacEntityType, System.StringComparison.OrdinalIgnoreCase))
        {
            return launcher.getTeamId() != entity.getTeamId();
        }
        else if ("ally".Equals(cacEntityType, System.StringComparison.OrdinalIgnoreCase))
        {
            return launcher.getTeamId() == entity.getTeamId();
        }
        else if ("all".Equals(cacEntityType, System.StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        return false;
    }
}
