/*
 * Tracks how one launcher has used one spell across turns and decides whether that spell may be
 * cast now. canLaunchOnTarget applies its checks in layers: the launcher is alive and has enough
 * mana, then either the cooldown (intervalrelance) or the per-turn cap (nbbyturn), then the target
 * type and per-target cap, and finally the spell's condition list. applyLaunchOnTarget records a
 * cast, and incrementTurn clears the per-turn counters before advancing the turn. Saved counters
 * are restored through the two setDataAfterDeserialization steps, and the copy constructor gives
 * each copy its own per-target dictionary so their counts can diverge.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SpellState
{
    private ISpellLauncher launcher;
    private ModelSpell spell;
    /// <summary>
    /// Casts since the last reset; it is only compared with nbbyturn when intervalrelance is 0.
    /// </summary>
    private int nbLaunchThisTurn;
    /// <summary>
    /// Casts per target since the last reset; a target with no entry has not been cast on this
    /// turn.
    /// </summary>
    private Dictionary<ISpellLauncher, int> nbLaunchPerTarget;
    /// <summary>
    /// Turn of the most recent cast; canLaunchOnTarget and getNbTurnBeforeRelaunch subtract it from
    /// currentTurn to measure the cooldown.
    /// </summary>
    private int lastLaunchTurn;
    private int currentTurn;

    /// <summary>
    /// Leaves launcher and spell null and lastLaunchTurn at 0.
    /// </summary>
    public SpellState()
    {
        this.nbLaunchThisTurn = 0;
        this.nbLaunchPerTarget = new Dictionary<ISpellLauncher, int>();
        this.currentTurn = 0;
    }

    public SpellState(ISpellLauncher launcher, ModelSpell spell, int currentTurn)
    {
        this.launcher = launcher;
        this.spell = spell;
        this.nbLaunchThisTurn = 0;
        this.nbLaunchPerTarget = new Dictionary<ISpellLauncher, int>();
        // When intervalrelanceisinit is set, the spell starts on cooldown as if it had been cast
        // on turn 1: with interval 3 and currentTurn 1 the difference is 0, so it first becomes
        // castable on turn 4. Otherwise lastLaunchTurn is placed so the gap already equals the
        // interval on turn 1: interval 3 gives -2, and 1 - (-2) = 3 passes.
        if (spell.intervalrelanceisinit)
        {
            this.lastLaunchTurn = 1;
        }
        else
        {
            this.lastLaunchTurn = -spell.intervalrelance + 1;
        }

        this.currentTurn = currentTurn;
    }

    /// <summary>
    /// Restores the counters only; currentTurn is set separately through setCurrentTurn.
    /// </summary>
    public void setDataAfterDeserializationStep1(int nbLaunchThisTurn, int lastLaunchTurn)
    {
        this.nbLaunchThisTurn = nbLaunchThisTurn;
        this.lastLaunchTurn = lastLaunchTurn;
    }

    /// <summary>
    /// Called once per saved target. Dictionary.Add throws ArgumentException if the same target is
    /// added twice, and the dictionary is not cleared first.
    /// </summary>
    public void setDataAfterDeserializationStep2(ISpellLauncher target, int nbLaunchOnTarget)
    {
        this.nbLaunchPerTarget.Add(target, nbLaunchOnTarget);
    }

    /// <summary>
    /// Launcher and spell references are shared, but the per-target counts are copied entry by
    /// entry, so later casts on either instance do not affect the other.
    /// </summary>
    public SpellState(SpellState toCopy)
    {
        this.launcher = toCopy.launcher;
        this.spell = toCopy.spell;
        this.nbLaunchThisTurn = toCopy.nbLaunchThisTurn;
        this.nbLaunchPerTarget = new Dictionary<ISpellLauncher, int>();
        foreach (ISpellLauncher key in toCopy.nbLaunchPerTarget.Keys)
        {
            this.nbLaunchPerTarget.Add(key, toCopy.nbLaunchPerTarget[key]);
        }

        this.lastLaunchTurn = toCopy.lastLaunchTurn;
        this.currentTurn = toCopy.currentTurn;
    }

    public void setCurrentTurn(int currentTurn)
    {
        this.currentTurn = currentTurn;
    }

    /// <summary>
    /// lastLaunchTurn is kept, so a cooldown survives a reset while the per-turn and per-target
    /// counts start over.
    /// </summary>
    public void reset()
    {
        this.nbLaunchThisTurn = 0;
        this.nbLaunchPerTarget.Clear();
    }

    /// <summary>
    /// A null target stands for a cast with no entity as the target. Passing false for
    /// bCheckTargetCondition skips only the target-type check; the per-target cap and the condition
    /// list still apply.
    /// </summary>
    public bool canLaunchOnTarget(ISpellLauncher target, bool bCheckTargetCondition)
    {
        bool result = false;
        bool bCanLaunch = false;
        if (this.launcher.isSpellLauncherAlive() &&
            this.launcher.getSpellLauncherCharacteristics().getCurrentMana() >= this.spell.launchcost)
        {
            // With no cooldown, nbbyturn caps casts per turn, and a value of 0 or less means no
            // limit. When intervalrelance is non-zero, nbbyturn is not consulted at all.
            if (this.spell.intervalrelance == 0)
            {
                if (this.spell.nbbyturn > 0)
                {
                    if (this.nbLaunchThisTurn < this.spell.nbbyturn)
                    {
                        bCanLaunch = true;
                    }
                }
                else
                {
                    bCanLaunch = true;
                }
            }
            else
            {
                // Example: interval 2 and a cast on turn 5 give a difference of 1 on turn 6
                // (refused) and 2 on turn 7 (allowed).
                if (this.currentTurn - this.lastLaunchTurn >= this.spell.intervalrelance)
                {
                    bCanLaunch = true;
                }
            }
        }

        if (bCanLaunch)
        {
            if (target != null)
            {
                if (!bCheckTargetCondition ||
                    this.targetTypeConditionMatch(this.launcher, target, this.spell))
                {
                    // A target not yet in the dictionary has no casts this turn and is allowed.
                    // Once it has been cast on, nbbytarget caps it; 0 or less means no limit, as
                    // for nbbyturn.
                    if (this.nbLaunchPerTarget.ContainsKey(target))
                    {
                        if (this.spell.nbbytarget <= 0 || this.nbLaunchPerTarget[target] < this.spell.nbbytarget)
                        {
                            result = true;
                        }
                    }
                    else
                    {
                        result = true;
                    }
                }
            }
            else
            {
                // A null target has no per-target count, so only the target-type check can refuse
                // it here.
                if (!bCheckTargetCondition ||
                    this.targetTypeConditionMatch(this.launcher, null, this.spell))
                {
                    result = true;
                }
            }
        }


        if (result)
        {
            // The condition list is evaluated only after every earlier check has passed.
            result = this.checkSpellLaunchConditions(target);
        }

        return result;
    }

    /// <summary>
    /// Combines all conditions with AND and stops at the first one that fails. A null or empty
    /// list, or a condition whose name matches no branch, leaves the result true. Names are
    /// compared ignoring case.
    /// </summary>
    private bool checkSpellLaunchConditions(ISpellLauncher target)
    {
        bool result = true;

        if (this.spell.listspellcondition != null && this.spell.listspellcondition.Count > 0)
        {
            foreach (ModelSpellCondition cond in this.spell.listspellcondition)
            {
                // A state counts as present only if an apply_state effect with the same value is
                // already active; effects with nbtourdelay above 0 are still delayed and are
                // ignored.
                if ("launcher_state".Equals(cond.Name, StringComparison.OrdinalIgnoreCase))
                {
                    List<ModelSpellEffect> launcherEffects =
                        this.launcher.getSpellLauncherCharacteristics().getAppliedEffectsForDisplay();
                    bool bFound = false;
                    foreach (ModelSpellEffect effect in launcherEffects)
                    {
                        if (effect.nbtourdelay <= 0 && "apply_state".Equals(effect.Effectname) &&
                            effect.value.Equals(cond.value))
                        {
                            bFound = true;
                            break;
                        }
                    }

                    if (!bFound)
                    {
                        result = false;
                        break;
                    }
                }
                else if ("launcher_state_forbidden".Equals(cond.Name, StringComparison.OrdinalIgnoreCase))
                {
                    List<ModelSpellEffect> launcherEffects =
                        this.launcher.getSpellLauncherCharacteristics().getAppliedEffectsForDisplay();
                    bool bFound = false;
                    foreach (ModelSpellEffect effect in launcherEffects)
                    {
                        if (effect.nbtourdelay <= 0 && "apply_state".Equals(effect.Effectname) &&
                            effect.value.Equals(cond.value))
                        {
                            bFound = true;
                            break;
                        }
                    }

                    if (bFound)
                    {
                        result = false;
                        break;
                    }
                }
                else if ("target_state".Equals(cond.Name, StringComparison.OrdinalIgnoreCase))
                {
                    // With no target, a target_state condition is skipped and therefore passes.
                    if (target != null)
                    {
                        List<ModelSpellEffect> targetEffects =
                            target.getSpellLauncherCharacteristics().getAppliedEffectsForDisplay();
                        bool bFound = false;
                        foreach (ModelSpellEffect effect in targetEffects)
                        {
                            if (effect.nbtourdelay <= 0 && "apply_state".Equals(effect.Effectname) &&
                                effect.value.Equals(cond.value))
                            {
                                bFound = true;
                                break;
                            }
                        }

                        if (!bFound)
                        {
                            result = false;
                            break;
                        }
                    }
                }
                else if ("target_state_forbidden".Equals(cond.Name, StringComparison.OrdinalIgnoreCase))
                {
                    // As with target_state, a null target lets this condition pass.
                    if (target != null)
                    {
                        List<ModelSpellEffect> targetEffects =
                            target.getSpellLauncherCharacteristics().getAppliedEffectsForDisplay();
                        bool bFound = false;
                        foreach (ModelSpellEffect effect in targetEffects)
                        {
                            if (effect.nbtourdelay <= 0 && "apply_state".Equals(effect.Effectname) &&
                                effect.value.Equals(cond.value))
                            {
                                bFound = true;
                                break;
                            }
                        }

                        if (bFound)
                        {
                            result = false;
                            break;
                        }
                    }
                }
                else if ("launcher_life_percent_inferior_equal_to".Equals(cond.Name, StringComparison.OrdinalIgnoreCase))
                {
                    // Life is taken as a fraction of the LIFE maximum, so the reference value is
                    // also a fraction: current 30 of max 100 gives 0.3, which passes a limit of
                    // "0.5". The bound is inclusive.
                    float percentLife = (float) this.launcher.getSpellLauncherCharacteristics().getCurrentLife() /
                                        (float) this.launcher.getSpellLauncherCharacteristics()
                                            .getCharacteristic(Characteristics.CharacteristicNamesEnum.LIFE).getMaxValue();
                    // Invariant culture means a dot is the decimal separator whatever the machine
                    // locale is; a non-numeric value throws FormatException.
                    float refValue = float.Parse(cond.value, System.Globalization.CultureInfo.InvariantCulture);
                    if (percentLife > refValue)
                    {
                        result = false;
                        break;
                    }
                }
                else if ("launcher_life_percent_superior_equal_to".Equals(cond.Name, StringComparison.OrdinalIgnoreCase))
                {
                    float percentLife = (float) this.launcher.getSpellLauncherCharacteristics().getCurrentLife() /
                                        (float) this.launcher.getSpellLauncherCharacteristics()
                                            .getCharacteristic(Characteristics.CharacteristicNamesEnum.LIFE).getMaxValue();
                    // Inclusive lower bound: current 50 of max 100 passes a limit of "0.5" and
                    // fails "0.6".
                    float refValue = float.Parse(cond.value, System.Globalization.CultureInfo.InvariantCulture);
                    if (percentLife < refValue)
                    {
                        result = false;
                        break;
                    }
                }
                else if ("launcher_invoc_alive".Equals(cond.Name, StringComparison.OrdinalIgnoreCase))
                {
                    // The cast throws InvalidCastException if the launcher is not a ModelEntity.
                    // The condition passes when a living mob child of the launcher has the given
                    // class id.
                    ModelEntity launcherEntity = (ModelEntity) this.launcher;
                    int refValue = int.Parse(cond.value);
                    bool bFound = false;
                    foreach (ModelEntity childEntity in launcherEntity.getChildren())
                    {
                        if (childEntity.isMob() && childEntity.isAlive() && childEntity.getClassId() == refValue)
                        {
                            bFound = true;
                            break;
                        }
                    }

                    if (!bFound)
                    {
                        result = false;
                        break;
                    }
                }
                else if ("launcher_invoc_not_alive".Equals(cond.Name, StringComparison.OrdinalIgnoreCase))
                {
                    // Same search as launcher_invoc_alive, inverted: any living mob child with
                    // that class id blocks the cast.
                    ModelEntity launcherEntity = (ModelEntity) this.launcher;
                    int refValue = int.Parse(cond.value);
                    bool bFound = false;
                    foreach (ModelEntity childEntity in launcherEntity.getChildren())
                    {
                        if (childEntity.isMob() && childEntity.isAlive() && childEntity.getClassId() == refValue)
                        {
                            bFound = true;
                            break;
                        }
                    }

                    if (bFound)
                    {
                        result = false;
                        break;
                    }
                }
                else if ("ally_target_mob_is".Equals(cond.Name, StringComparison.OrdinalIgnoreCase))
                {
                    // A null target passes. A target that is not a mob fails, and a mob must match
                    // both the class id and the launcher's team.
                    if (target != null)
                    {
                        if (target.isMob())
                        {
                            int refValue = int.Parse(cond.value);
                            if (!(target.getClassId() == refValue &&
                                  target.getTeamId() == this.launcher.getTeamId()))
                            {
                                result = false;
                                break;
                            }
                        }
                        else
                        {
                            result = false;
                            break;
                        }
                    }
                }
                else if ("target_is_summoner".Equals(cond.Name, StringComparison.OrdinalIgnoreCase))
                {
                    // Unlike the other target conditions, a null target fails here. The object
                    // casts make this a reference comparison between the launcher's parent and the
                    // target, even if == is overloaded.
                    if (target != null)
                    {
                        if ((object)((ModelEntity) this.launcher).getParent() != (object) target)
                        {
                            result = false;
                            break;
                        }
                    }
                    else
                    {
                        result = false;
                        break;
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Team-based types require both team ids to be positive, so an entity with team 0 or a
    /// negative team never counts as an ally or an enemy. A typetarget value not listed here leaves
    /// the result true.
    /// </summary>
    private bool targetTypeConditionMatch(ISpellLauncher launcher, ISpellLauncher target, ModelSpell spell)
    {
        bool result = true;

        if (spell.typetarget == ModelSpell.TypeTargetEnum.ennemy)
        {
            result = launcher.getTeamId() > 0 && target != null && target.getTeamId() > 0 &&
                     launcher.getTeamId() != target.getTeamId();
        }
        else if (spell.typetarget == ModelSpell.TypeTargetEnum.ally)
        {
            result = launcher.getTeamId() > 0 && target != null && target.getTeamId() > 0 &&
                     launcher.getTeamId() == target.getTeamId();
        }
        else if (spell.typetarget == ModelSpell.TypeTargetEnum.emptycell)
        {
            // An emptycell spell is allowed only when no entity is targeted.
            result = (target == null);
        }
        else if (spell.typetarget == ModelSpell.TypeTargetEnum.perso)
        {
            result = (target != null) && !target.isMob();
        }
        else if (spell.typetarget == ModelSpell.TypeTargetEnum.mob)
        {
            result = (target != null) && target.isMob();
        }
        else if (spell.typetarget == ModelSpell.TypeTargetEnum.everyone)
        {
            // everyone accepts any non-null target whatever its team.
            result = (target != null);
        }
        else if (spell.typetarget == ModelSpell.TypeTargetEnum.mobally)
        {
            result = launcher.getTeamId() > 0 && target != null && target.getTeamId() > 0 &&
                     launcher.getTeamId() == target.getTeamId() && target.isMob();
        }
        else if (spell.typetarget == ModelSpell.TypeTargetEnum.persoally)
        {
            result = launcher.getTeamId() > 0 && target != null && target.getTeamId() > 0 &&
                     launcher.getTeamId() == target.getTeamId() && !target.isMob();
        }
        else if (spell.typetarget == ModelSpell.TypeTargetEnum.mobennemy)
        {
            result = launcher.getTeamId() > 0 && target != null && target.getTeamId() > 0 &&
                     launcher.getTeamId() != target.getTeamId() && target.isMob();
        }
        else if (spell.typetarget == ModelSpell.TypeTargetEnum.persoennemy)
        {
            result = launcher.getTeamId() > 0 && target != null && target.getTeamId() > 0 &&
                     launcher.getTeamId() != target.getTeamId() && !target.isMob();
        }

        return result;
    }

    /// <summary>
    /// Remaining cooldown turns, clamped at 0. Example: interval 3, last cast on turn 5 and current
    /// turn 6 give 3 - 1 = 2. Spells limited only by nbbyturn always report 0.
    /// </summary>
    public int getNbTurnBeforeRelaunch()
    {
        if (this.spell.intervalrelance > 0)
        {
            int nbTurn = this.spell.intervalrelance - (this.currentTurn - this.lastLaunchTurn);
            if (nbTurn < 0)
            {
                nbTurn = 0;
            }

            return nbTurn;
        }

        return 0;
    }

    /// <summary>
    /// Records a cast without running canLaunchOnTarget or touching mana. The cooldown starts from
    /// currentTurn, so currentTurn must already hold the right value when this is called.
    /// </summary>
    public void applyLaunchOnTarget(ISpellLauncher target)
    {
        this.lastLaunchTurn = this.currentTurn;
        this.nbLaunchThisTurn++;
        if (target != null)
        {
            if (!this.nbLaunchPerTarget.ContainsKey(target))
            {
                // The entry is created at 0 and then incremented, so the first cast on a target
                // stores 1.
                this.nbLaunchPerTarget.Add(target, 0);
            }

            this.nbLaunchPerTarget[target]++;
        }
    }

    /// <summary>
    /// Reset comes before the increment, so the per-turn and per-target counts cover exactly one
    /// turn while lastLaunchTurn carries the cooldown forward.
    /// </summary>
    public void incrementTurn()
    {
        this.reset();
        this.currentTurn++;
    }

    public int getCurrentTurn()
    {
        return this.currentTurn;
    }
}
