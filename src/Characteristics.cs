/*
 * Tracks the stats of a hero or mob and the spell effects on it, and moves those effects through
 * their turn lifecycle. Each stat is a Characteristic keyed by its enum name, holding a base, a
 * max bonus and a current value. Effects arrive through addEffect or addAllEffect, which store
 * them in appliedEffects or lastTurnApplication, change stats at once and pass any other effect to
 * the registered listeners. Each call to decrementNbTurnOnEffects counts delays and durations
 * down, sends start, triggered and end events, and queues some expired effects so their end is
 * reported on the following call. The reset methods rebuild each current stat from its max plus
 * the values of the matching effects still in appliedEffects, so removing an effect and then
 * resetting is what undoes its stat change.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The getters hand out this instance's lists and map by reference, so callers that modify them
/// change this state directly.
/// </summary>
public class Characteristics
{

    /// <summary>
    /// Keyed by CharacteristicNamesEnum.ToString(); initialize adds one entry per enum member, and
    /// every lookup uses the same ToString, so the keys stay consistent if a member is renamed.
    /// </summary>
    private Dictionary<String, Characteristic> characteristicsMap = new Dictionary<string, Characteristic>();
    /// <summary>
    /// Holds delayed effects and timed effects until decrementNbTurnOnEffects removes them; the
    /// reset methods sum the values of only these effects, never those in lastTurnApplication.
    /// </summary>
    private List<ModelSpellEffect> appliedEffects = new List<ModelSpellEffect>(); //effet sappliquant tout les tours
    /// <summary>
    /// Filled by addEffect with zero-duration effects when isSynchro is set, and by
    /// decrementNbTurnOnEffects with untriggered effects whose duration just reached exactly 0; the
    /// next decrementNbTurnOnEffects call reports an end for each and clears the list.
    /// </summary>
    private List<ModelSpellEffect> lastTurnApplication = new List<ModelSpellEffect>();//effet appliqué au debut du prochain tour puis detruit

    /// <summary>
    /// A set, so registering the same listener twice still gives one callback per event; HashSet
    /// enumeration order is unspecified, so listeners must not rely on being called in registration
    /// order.
    /// </summary>
    private HashSet<ISpellEffectTriggeredListener> listeners = new HashSet<ISpellEffectTriggeredListener>();

    /// <summary>
    /// Takes each stat's starting value from the hero model; PO is not read from it and starts at 0
    /// in initialize.
    /// </summary>
    public Characteristics(ModelHero modelClass)
    {
        initialize(modelClass.baselife, modelClass.basephysicalattack, modelClass.basemagicalattack, modelClass.basephysicaldefense, modelClass.basemagicaldefense, modelClass.basedebuffpower, modelClass.basedebuffresistance, modelClass.basebuffpower, modelClass.pm, modelClass.basemana, modelClass.basetacle, modelClass.baseescape);
    }


    /// <summary>
    /// Same as the hero constructor but reads the mob model's fields; PO again starts at 0.
    /// </summary>
    public Characteristics(ModelMob modelClass)
    {
        initialize(modelClass.lifepoints, modelClass.physicalattack, modelClass.magicalattack, modelClass.physicaldefense, modelClass.magicaldefense, modelClass.debuffpower, modelClass.debuffresistance, modelClass.buffpower, modelClass.pm, modelClass.mana, modelClass.basetacle, modelClass.baseescape);
    }

    /// <summary>
    /// Returns the live list, not a copy, so adding through it skips the cap check and the
    /// notifications of addEffect.
    /// </summary>
    public List<ModelSpellEffect> getAppliedEffects()
    {
        return appliedEffects;
    }

    /// <summary>
    /// Also the live list; its entries get their end report on the next decrementNbTurnOnEffects
    /// call.
    /// </summary>
    public List<ModelSpellEffect> getLastTurnApplicationEffects()
    {
        return lastTurnApplication;
    }

    /// <summary>
    /// Builds a new list on each call, stored effects first and then those awaiting their end
    /// report, so the caller can change it without touching this object.
    /// </summary>
    public List<ModelSpellEffect> getAppliedEffectsForDisplay()
    {
        List<ModelSpellEffect> effects = new List<ModelSpellEffect>();
        effects.AddRange(appliedEffects);
        effects.AddRange(lastTurnApplication);
        return effects;
    }

    /// <summary>
    /// Drops every listed effect from both lists without notifying listeners or restoring stats;
    /// current values keep the removed effects' changes until the matching reset method recomputes
    /// them.
    /// </summary>
    public void removeEffects(List<ModelSpellEffect> toRemove)
    {
        appliedEffects.RemoveAll(x => toRemove.Contains(x));
        lastTurnApplication.RemoveAll(x => toRemove.Contains(x));
    }

    /// <summary>
    /// Each notify helper forwards one event to every registered listener; a listener must not add
    /// or remove listeners from inside a callback, since changing a HashSet during foreach throws
    /// InvalidOperationException.
    /// </summary>
    private void notifySpellEffectTriggered(ModelSpellEffect e)
    {
        foreach (ISpellEffectTriggeredListener l in listeners)
        {
            l.onSpellEffectTriggered(e);
        }
    }

    /// <summary>
    /// Sent when an effect starts: in addEffect for an undelayed effect accepted under its cap, and
    /// in decrementNbTurnOnEffects when a delay counts down to 0.
    /// </summary>
    private void notifySpellEffectStart(ModelSpellEffect e)
    {
        foreach (ISpellEffectTriggeredListener l in listeners)
        {
            l.onSpellEffectApplicationStart(e);
        }
    }

    /// <summary>
    /// Sent only for effects held in lastTurnApplication, at the start of the next
    /// decrementNbTurnOnEffects call.
    /// </summary>
    private void notifySpellEffectEnd(ModelSpellEffect e)
    {
        foreach (ISpellEffectTriggeredListener l in listeners)
        {
            l.onSpellEffectEnd(e);
        }
    }

    public void addSpellEffectTriggeredListener(ISpellEffectTriggeredListener l)
    {
        listeners.Add(l);
    }

    public void removeSpellEffectTriggeredListener(ISpellEffectTriggeredListener l)
    {
        listeners.Remove(l);
    }

    /// <summary>
    /// Routes a new effect by its timing: a delayed effect is only stored, up to nbcumulatedmax
    /// copies with the same id, and waits for decrementNbTurnOnEffects; an undelayed effect with
    /// duration 0 or more is stored, reported as started and applied at once; an undelayed effect
    /// with negative duration is dropped. For example, with nbcumulatedmax 2 and two stored copies
    /// of id 7, a third undelayed copy replaces the stored copy with the smallest nbtourduration,
    /// without being applied or reported.
    /// </summary>
    public void addEffect(ModelSpellEffect e, bool isSynchro = false)
    {
        // Collects what must take effect during this call; only the undelayed branch and the
        // remove_state rule below fill it.
        List<ModelSpellEffect> applyOnThisTurn = new List<ModelSpellEffect>();
        //add effect
        if (e.nbtourdelay > 0)
        {
            // Counts stored effects sharing this id, including ones still in their delay.
            List<ModelSpellEffect> sameSpellList = new List<ModelSpellEffect>();
            foreach (var effect in appliedEffects)
            {
                if (effect.id == e.id)
                {
                    sameSpellList.Add(effect);
                }
            }

            // A full stack drops a delayed effect outright; unlike the undelayed branch, nothing
            // is replaced. With nbcumulatedmax 0 no delayed copy is ever stored.
            if (sameSpellList.Count < e.nbcumulatedmax)
            {
                appliedEffects.Add(e);
            }
        }
        else if (e.nbtourduration >= 0)
        {
            // Copies held in lastTurnApplication are not counted, so synchro zero-duration effects
            // of one id never block each other.
            List<ModelSpellEffect> sameSpellList = new List<ModelSpellEffect>();
            foreach (var effect in appliedEffects)
            {
                if (effect.id == e.id)
                {
                    sameSpellList.Add(effect);
                }
            }
            
            if (sameSpellList.Count < e.nbcumulatedmax)
            {
                // Zero-duration effects from addAllEffect go to lastTurnApplication so their end
                // is reported on the next decrement; without isSynchro they sit in appliedEffects,
                // where the next decrement takes them to -1 and removes them with no end report.
                if (isSynchro && e.nbtourduration <= 0)
                {
                    lastTurnApplication.Add(e);
                }
                else
                {
                    appliedEffects.Add(e);
                }

                // The stat change is made once here; decrementNbTurnOnEffects never adds it again,
                // it only sends onSpellEffectTriggered while the duration lasts.
                applyOnThisTurn.Add(e);
                notifySpellEffectStart(e);
            }
            else
            {
                // Full stack: the stored copy with the smallest nbtourduration, the first one met
                // on ties, is replaced. The new effect is not applied and not reported as started,
                // and the replaced copy gets no end report; its stat change stays until a reset
                // recomputes it.
                ModelSpellEffect minduration = null;
                foreach (ModelSpellEffect effect in sameSpellList)
                {
                    if (minduration == null)
                    {
                        minduration = effect;
                    }
                    else if (effect.nbtourduration < minduration.nbtourduration)
                    {
                        minduration = effect;
                    }
                }

                // minduration is null only when no copy with this id is stored, which here means
                // nbcumulatedmax is 0 or less; then nothing is stored.
                if (minduration != null)
                {
                    appliedEffects.Remove(minduration);
                    appliedEffects.Add(e);
                }
            }
        }
        // An instant remove_state is always passed on for this turn, even when the limit blocked
        // storing it; once only, when it was not stored.
        if (e.Effectname.Equals("remove_state")&&e.nbtourduration==0&&e.nbtourdelay==0&&!applyOnThisTurn.Contains(e)) {
            applyOnThisTurn.Add(e);
        }
        // An empty list makes this a no-op, as for every delayed effect and every effect refused
        // by the cap.
        applyEffectsOnThisTurn(applyOnThisTurn);
    }
    
    /// <summary>
    /// Adds each listed effect's value to the current value of its stat, matched by name with or
    /// without the _from_debuff suffix, and passes any other name to listeners as triggered. Only
    /// current values change, so a later reset recomputes them from max plus stored effects.
    /// int.Parse throws FormatException on a value that is not a whole number, which stops the
    /// remaining effects from being applied.
    /// </summary>
    private void applyEffectsOnThisTurn(List<ModelSpellEffect> applyOnThisTurn)
    {
        foreach (ModelSpellEffect effect in applyOnThisTurn)
        {
            //Dofus PM
            if (effect.Effectname.Equals("update_pm")||effect.Effectname.Equals("update_pm_from_debuff"))
            {
                // A negative value lowers the stat, and setCurrentValue then adds the drop to the
                // stat's cumulated decrease; no lower or upper bound is applied.
                int applyValue = int.Parse(effect.value);
                getCharacteristic(CharacteristicNamesEnum.PM).setCurrentValue(getCurrentPM() + applyValue);
            }
            //Dofus Mana
            else if (effect.Effectname.Equals("update_mana") || effect.Effectname.Equals("update_mana_from_debuff"))
            {
                int applyValue = int.Parse(effect.value);
                getCharacteristic(CharacteristicNamesEnum.MANA).setCurrentValue(getCurrentMana() + applyValue);
            }
            //Dofus Attaque physique
            else if (effect.Effectname.Equals("update_physicalattack")||effect.Effectname.Equals("update_physicalattack_from_debuff"))
            {
                int applyValue = int.Parse(effect.value);
                getCharacteristic(CharacteristicNamesEnum.PHYSICAL_ATTACK).setCurrentValue(getCurrentPhysicalAttack() + applyValue);
            }
            //Dofus Attaque magique
            else if (effect.Effectname.Equals("update_magicalattack") || effect.Effectname.Equals("update_magicalattack_from_debuff"))
            {
                int applyValue = int.Parse(effect.value);
                getCharacteristic(CharacteristicNamesEnum.MAGICAL_ATTACK).setCurrentValue(getCurrentMagicalAttack() + applyValue);
            }
            //Dofus Defense physique
            else if (effect.Effectname.Equals("update_physicaldefense") || effect.Effectname.Equals("update_physicaldefense_from_debuff"))
            {
                int applyValue = int.Parse(effect.value);
                getCharacteristic(CharacteristicNamesEnum.PHYSICAL_DEFENSE).setCurrentValue(getCurrentPhysicalDefense() + applyValue);
            }
            //Dofus Defense magique
            else if (effect.Effectname.Equals("update_magicaldefense") || effect.Effectname.Equals("update_magicaldefense_from_debuff"))
            {
                int applyValue = int.Parse(effect.value);
                getCharacteristic(CharacteristicNamesEnum.MAGICAL_DEFENSE).setCurrentValue(getCurrentMagicalDefense() + applyValue);
            }
            //Dofus pui buff
            else if (effect.Effectname.Equals("update_buffpower") || effect.Effectname.Equals("update_buffpower_from_debuff"))
            {
                int applyValue = int.Parse(effect.value);
                getCharacteristic(CharacteristicNamesEnum.BUFF_POWER).setCurrentValue(getCurrentBuffPower() + applyValue);
            }
            //Dofus Tacle
            else if (effect.Effectname.Equals("update_tacle") || effect.Effectname.Equals("update_tacle_from_debuff"))
            {
                int applyValue = int.Parse(effect.value);
                getCharacteristic(CharacteristicNamesEnum.TACLE).setCurrentValue(getCurrentTacle() + applyValue);
            }
            //Dofus Esquive
            else if (effect.Effectname.Equals("update_escape") || effect.Effectname.Equals("update_escape_from_debuff"))
            {
                int applyValue = int.Parse(effect.value);
                getCharacteristic(CharacteristicNamesEnum.ESCAPE).setCurrentValue(getCurrentEscape() + applyValue);
            }
            //Dofus Vie
            else if (effect.Effectname.Equals("increase_pdv_percent_max"))
            {
                // The value is a fraction of base life parsed with the invariant culture, so a
                // decimal point is expected whatever the system locale.
                float applyPercent = float.Parse(effect.value, CultureInfo.InvariantCulture.NumberFormat);
                Characteristic ldv = getCharacteristic(CharacteristicNamesEnum.LIFE);
                // Uses base life, not max, so stacked bonuses do not compound: base 200 and value
                // 0.5 give floor(100.0) = 100, and two such effects add 100 each.
                int applyValue = (int)Math.Floor(ldv.getBaseValue() * applyPercent);
                effect.payloadValue = applyValue;//used to reverse effect once effect duration is equal to 0.
                // Raising max as well as current keeps the gap to max unchanged, e.g. 150/200
                // becomes 250/300 with the example above; LIFE is not in resetCharacteristics, so
                // no reset removes this bonus.
                ldv.setMaxValueBonus(ldv.getMaxValueBonus() + applyValue);
                ldv.setCurrentValue(getCurrentLife() + applyValue);
            }
            //Dofus PO
            else if (effect.Effectname.Equals("update_po") || effect.Effectname.Equals("update_po_from_debuff"))
            {
                int applyValue = int.Parse(effect.value);
                getCharacteristic(CharacteristicNamesEnum.PO).setCurrentValue(getCurrentPO() + applyValue);
            }
            //Dofus Puissance de handicap
            else if (effect.Effectname.Equals("update_debuffpower") || effect.Effectname.Equals("update_debuffpower_from_debuff"))
            {
                int applyValue = int.Parse(effect.value);
                getCharacteristic(CharacteristicNamesEnum.DEBUFF_POWER).setCurrentValue(getCurrentDebuffPower() + applyValue);
            }
            //Dofus Resistance de handicap
            else if (effect.Effectname.Equals("update_debuffresistance") || effect.Effectname.Equals("update_debuffresistance_from_debuff"))
            {
                int applyValue = int.Parse(effect.value);
                getCharacteristic(CharacteristicNamesEnum.DEBUFF_RESISTANCE).setCurrentValue(getCurrentDebuffResistance() + applyValue);
            }
            else
            {
                // Covers every name the branches above do not match, including remove_state from
                // the rule in addEffect; listeners do the work for those.
                notifySpellEffectTriggered(effect);
            }
        }
    }

    /// <summary>
    /// Sets isSynchro for each effect, so zero-duration effects go to lastTurnApplication and get
    /// an end report on the next decrement. Each item passes the cap check separately, so earlier
    /// items stored in appliedEffects count toward the cap of later ones with the same id.
    /// </summary>
    public void addAllEffect(IEnumerable<ModelSpellEffect> effects)
    {
        foreach (ModelSpellEffect effect in effects)
        {
            addEffect(effect, true);
        }
    }

    /// <summary>
    /// Default form: listeners also get onSpellEffectTriggered for ongoing and newly triggered
    /// effects.
    /// </summary>
    public void decrementNbTurnOnEffects()
    {
        decrementNbTurnOnEffects(false);
    }

    /// <summary>
    /// Advances every effect by one turn. First it reports the end of each effect in
    /// lastTurnApplication and clears that list; then a delayed effect loses one delay turn and
    /// triggers at 0, and an undelayed one loses one duration turn and is removed at 0 or below.
    /// With isDecreaseNbTurnEffect true the counting is the same but onSpellEffectTriggered is not
    /// sent. For example, an effect stored with duration 2 is triggered on the first call (2 to 1),
    /// removed and queued on the second (1 to 0), and reported ended on the third.
    /// </summary>
    public void decrementNbTurnOnEffects(bool isDecreaseNbTurnEffect)
    {
        List<ModelSpellEffect> effectToRemove = new List<ModelSpellEffect>();

        // notify last turn effect end
        foreach (ModelSpellEffect e in lastTurnApplication)
        {
            notifySpellEffectEnd(e);
        }
        // Cleared before the loop below refills it, so an effect queued during this call survives
        // until the next call.
        lastTurnApplication.Clear();

        // decrement all effect

        foreach (ModelSpellEffect effect in appliedEffects)
        {
            // Delay is checked before duration, so an effect with both counts its delay down
            // first.
            if (effect.nbtourdelay > 0)
            {
                //Push attack (backlash) -> update force here
                if (effect.Effectname.Equals("ack_special_mirror_force_delayed"))
                {
                    // Reads the life characteristic returned by the target's
                    // getSpellLauncherCharacteristics, adds the life lost since its counter was
                    // last reset to payloadValue, then zeroes that counter, so each delay turn
                    // adds only newly lost life. getTarget() must return a ModelEntity; any other
                    // type throws InvalidCastException.
                    Characteristics.Characteristic characteristicLife = ((ModelEntity)effect.getTarget()).getSpellLauncherCharacteristics().getCharacteristic(Characteristics.CharacteristicNamesEnum.LIFE);
                    effect.payloadValue += characteristicLife.getCumulatedDecreasementOfValue();
                    characteristicLife.resetCumulatedDecreasementOfValue();
                }

                // The last delay turn is also counted above, so payloadValue includes losses up to
                // the trigger turn.
                effect.nbtourdelay--;
                if (effect.nbtourdelay == 0)
                {
                    // Marked as triggered so the removal step below does not queue it for an end
                    // report.
                    effect.setIsTriggered();
                    notifySpellEffectStart(effect);
                    if (!isDecreaseNbTurnEffect)
                    {
                        notifySpellEffectTriggered(effect);
                    }
                    // Queued for removal, but the removal step only removes it if nbtourduration
                    // is 0 or less; a delayed effect with a positive duration stays and, with
                    // nbtourdelay now 0, counts that duration down from the next call.
                    effectToRemove.Add(effect);
                }
            }
            else if (effect.nbtourduration >= 0)
            {
                effect.nbtourduration--;
                // An effect stored with duration 0 reaches -1 here; either way it gets no
                // triggered notification this turn.
                if (effect.nbtourduration <= 0)
                {
                    effectToRemove.Add(effect);
                }
                else if (!isDecreaseNbTurnEffect)
                {
                    notifySpellEffectTriggered(effect);
                }
            }
        }
        // Removal happens after the loop because a List cannot be modified while foreach
        // enumerates it.
        foreach (ModelSpellEffect effect in effectToRemove)
        {
            if (effect.nbtourduration <= 0)
            {
                appliedEffects.Remove(effect);
                // Only untriggered effects whose duration ended at exactly 0 get an end report
                // next call; a stored zero-duration effect that went to -1, and every triggered
                // delayed effect, are removed without one.
                if (!effect.getIsTriggered()&&effect.nbtourduration==0 )
                {
                    lastTurnApplication.Add(effect);
                }
            }
        }
    }

    /// <summary>
    /// Clears only appliedEffects; lastTurnApplication keeps its entries and their end reports, and
    /// current stat values keep their changes until reset.
    /// </summary>
    public void resetSpellEffects()
    {
        appliedEffects.Clear();
    }

    /// <summary>
    /// Called once by each constructor; it creates one Characteristic per enum member with current
    /// set to its base value, and Dictionary.Add would throw on a second call for the same
    /// instance.
    /// </summary>
    private void initialize(int baseLife, int basePhysicalAttack, int baseMagicalAttack, int basePhysicalDefense, int baseMagicalDefense, int baseDebuffPower, int baseDebuffResistance, int baseBuffPower, int basePM, int baseMana, int baseTacle, int baseEscape)
    {
        characteristicsMap.Add(CharacteristicNamesEnum.LIFE.ToString(), new Characteristic(CharacteristicNamesEnum.LIFE.ToString(), baseLife));
        characteristicsMap.Add(CharacteristicNamesEnum.PHYSICAL_ATTACK.ToString(), new Characteristic(CharacteristicNamesEnum.PHYSICAL_ATTACK.ToString(), basePhysicalAttack));
        characteristicsMap.Add(CharacteristicNamesEnum.MAGICAL_ATTACK.ToString(), new Characteristic(CharacteristicNamesEnum.MAGICAL_ATTACK.ToString(), baseMagicalAttack));
        characteristicsMap.Add(CharacteristicNamesEnum.PHYSICAL_DEFENSE.ToString(), new Characteristic(CharacteristicNamesEnum.PHYSICAL_DEFENSE.ToString(), basePhysicalDefense));
        characteristicsMap.Add(CharacteristicNamesEnum.MAGICAL_DEFENSE.ToString(), new Characteristic(CharacteristicNamesEnum.MAGICAL_DEFENSE.ToString(), baseMagicalDefense));
        characteristicsMap.Add(CharacteristicNamesEnum.DEBUFF_POWER.ToString(), new Characteristic(CharacteristicNamesEnum.DEBUFF_POWER.ToString(), baseDebuffPower));
        characteristicsMap.Add(CharacteristicNamesEnum.DEBUFF_RESISTANCE.ToString(), new Characteristic(CharacteristicNamesEnum.DEBUFF_RESISTANCE.ToString(), baseDebuffResistance));
        characteristicsMap.Add(CharacteristicNamesEnum.BUFF_POWER.ToString(), new Characteristic(CharacteristicNamesEnum.BUFF_POWER.ToString(), baseBuffPower));
        characteristicsMap.Add(CharacteristicNamesEnum.PM.ToString(), new Characteristic(CharacteristicNamesEnum.PM.ToString(), basePM));
        characteristicsMap.Add(CharacteristicNamesEnum.MANA.ToString(), new Characteristic(CharacteristicNamesEnum.MANA.ToString(), baseMana));
        characteristicsMap.Add(CharacteristicNamesEnum.TACLE.ToString(), new Characteristic(CharacteristicNamesEnum.TACLE.ToString(), baseTacle));
        characteristicsMap.Add(CharacteristicNamesEnum.ESCAPE.ToString(), new Characteristic(CharacteristicNamesEnum.ESCAPE.ToString(), baseEscape));
        // PO has no model field and starts at base 0, so its current value comes only from
        // update_po effects.
        characteristicsMap.Add(CharacteristicNamesEnum.PO.ToString(), new Characteristic(CharacteristicNamesEnum.PO.ToString(),0));
    }

    /// <summary>
    /// Recomputes every stat except LIFE from its max plus stored effect values, which also
    /// discards any PM or mana spent through usePM or useMana; lost life and the life bonus are
    /// kept.
    /// </summary>
    public void resetCharacteristics()
    {
        resetMana();
        resetPM();
        resetPhysicalAttack();
        resetMagicalAttack();
        resetPhysicalDefense();
        resetMagicalDefense();
        resetBuffPower();
        resetTacle();
        resetEscape();
        resetPO();
        resetDebuffPower();
        resetDebuffResistance();
    }

    //PM
    public int getCurrentPM()
    {
        return characteristicsMap[CharacteristicNamesEnum.PM.ToString()].getCurrentValue();
    }

    /// <summary>
    /// Current PM becomes max plus the sum of every stored PM effect, including delayed ones whose
    /// delay has not run out; e.g. max 6 with stored values 2 and -1 gives 7.
    /// </summary>
    public void resetPM()
    {
        Characteristic pm = characteristicsMap[CharacteristicNamesEnum.PM.ToString()];
        List<ModelSpellEffect> pmEffects = new List<ModelSpellEffect>();
        foreach (ModelSpellEffect se in appliedEffects)
        {
            if (se.Effectname.Equals("update_pm")||se.Effectname.Equals("update_pm_from_debuff"))
            {
                pmEffects.Add(se);
            }
        }

        int additionalPM = 0;
        foreach (ModelSpellEffect appliedEffect in pmEffects)
        {
            int nbCell = int.Parse(appliedEffect.value);
            additionalPM += nbCell;
        }
        // Overwrites any PM spent this turn; a drop here also adds to the cumulated decrease
        // counter.
        pm.setCurrentValue(pm.getMaxValue() + additionalPM);
    }

    /// <summary>
    /// Spends only when enough PM remain: with 3 current, a request of 3 leaves 0 and returns true,
    /// while a request of 4 returns false and changes nothing.
    /// </summary>
    public Boolean usePM(int toUse)
    {
        Boolean returnBoolean = false;
        Characteristic characteristicPM = characteristicsMap[CharacteristicNamesEnum.PM.ToString()];
        if (toUse <= characteristicPM.getCurrentValue())
        {
            characteristicPM.setCurrentValue(characteristicPM.getCurrentValue() - toUse);
            returnBoolean = true;
        }
        return returnBoolean;
    }

    //LIFE
    public int getCurrentLife()
    {
        return characteristicsMap[CharacteristicNamesEnum.LIFE.ToString()].getCurrentValue();
    }

    /// <summary>
    /// Max life is base plus the bonus added by increase_pdv_percent_max effects.
    /// </summary>
    public int getMaxLife()
    {
        return characteristicsMap[CharacteristicNamesEnum.LIFE.ToString()].getMaxValue();
    }

    //Mana
    public int getCurrentMana()
    {
        return characteristicsMap[CharacteristicNamesEnum.MANA.ToString()].getCurrentValue();
    }

    /// <summary>
    /// Same computation as resetPM, for MANA effects.
    /// </summary>
    public void resetMana()
    {
        Characteristic mana = characteristicsMap[CharacteristicNamesEnum.MANA.ToString()];
        List<ModelSpellEffect> manaEffects = new List<ModelSpellEffect>();
        foreach (ModelSpellEffect se in appliedEffects)
        {
            if (se.Effectname.Equals("update_mana") || se.Effectname.Equals("update_mana_from_debuff"))
            {
                manaEffects.Add(se);
            }
        }

        int additionalMana = 0;
        foreach (ModelSpellEffect appliedEffect in manaEffects)
        {
            int nbCell = int.Parse(appliedEffect.value);
            additionalMana += nbCell;
        }
        mana.setCurrentValue(mana.getMaxValue() + additionalMana);
    }

    /// <summary>
    /// Same rule as usePM: mana is spent only if toUse does not exceed the current value.
    /// </summary>
    public Boolean useMana(int toUse)
    {
        Boolean returnBoolean = false;
        Characteristic characteristicMana = characteristicsMap[CharacteristicNamesEnum.MANA.ToString()];
        if (toUse <= characteristicMana.getCurrentValue())
        {
            characteristicMana.setCurrentValue(characteristicMana.getCurrentValue() - toUse);
            returnBoolean = true;
        }

        return returnBoolean;
    }

    //Physical Attack
    public int getCurrentPhysicalAttack()
    {
        return characteristicsMap[CharacteristicNamesEnum.PHYSICAL_ATTACK.ToString()].getCurrentValue();
    }

    /// <summary>
    /// As in every reset method, int.Parse on each matching value throws on one unparsable value
    /// before setCurrentValue runs, leaving the stat unchanged.
    /// </summary>
    public void resetPhysicalAttack()
    {
        Characteristic physicalattack = characteristicsMap[CharacteristicNamesEnum.PHYSICAL_ATTACK.ToString()];
        List<ModelSpellEffect> speffect = new List<ModelSpellEffect>();
        foreach (ModelSpellEffect se in appliedEffects)
        {
            if (se.Effectname.Equals("update_physicalattack")||se.Effectname.Equals("update_physicalattack_from_debuff"))
            {
                speffect.Add(se);
            }
        }

        int addition = 0;
        foreach (ModelSpellEffect appliedEffect in speffect)
        {
            int nbCell = int.Parse(appliedEffect.value);
            addition += nbCell;
        }
        physicalattack.setCurrentValue(physicalattack.getMaxValue() + addition);
    }

    public int getCurrentTacle()
    {
        return characteristicsMap[CharacteristicNamesEnum.TACLE.ToString()].getCurrentValue();
    }

    public void resetTacle()
    {
        Characteristic tacle = characteristicsMap[CharacteristicNamesEnum.TACLE.ToString()];
        List<ModelSpellEffect> speffect = new List<ModelSpellEffect>();
        foreach (ModelSpellEffect se in appliedEffects)
        {
            if (se.Effectname.Equals("update_tacle") || se.Effectname.Equals("update_tacle_from_debuff"))
            {
                speffect.Add(se);
            }
        }

        int addition = 0;
        foreach (ModelSpellEffect appliedEffect in speffect)
        {
            int nbCell = int.Parse(appliedEffect.value);
            addition += nbCell;
        }
        tacle.setCurrentValue(tacle.getMaxValue() + addition);
    }

    public int getCurrentEscape()
    {
        return characteristicsMap[CharacteristicNamesEnum.ESCAPE.ToString()].getCurrentValue();
    }

    public void resetEscape()
    {
        Characteristic escape = characteristicsMap[CharacteristicNamesEnum.ESCAPE.ToString()];
        List<ModelSpellEffect> speffect = new List<ModelSpellEffect>();
        foreach (ModelSpellEffect se in appliedEffects)
        {
            if (se.Effectname.Equals("update_escape")||se.Effectname.Equals("update_escape_from_debuff"))
            {
                speffect.Add(se);
            }
        }

        int addition = 0;
        foreach (ModelSpellEffect appliedEffect in speffect)
        {
            int nbCell = int.Parse(appliedEffect.value);
            addition += nbCell;
        }
        escape.setCurrentValue(escape.getMaxValue() + addition);
    }


    // PO
    public int getCurrentPO()
    {
        return getCharacteristic(CharacteristicNamesEnum.PO).getCurrentValue();
    }

    /// <summary>
    /// PO's max is its base 0 plus a bonus that only setMaxValueBonus changes, so with no bonus the
    /// current PO after a reset equals the sum of stored PO effects.
    /// </summary>
    public void resetPO()
    {
        Characteristic PO = characteristicsMap[CharacteristicNamesEnum.PO.ToString()];
        List<ModelSpellEffect> speffect = new List<ModelSpellEffect>();
        foreach (ModelSpellEffect se in appliedEffects)
        {
            if (se.Effectname.Equals("update_po")||se.Effectname.Equals("update_po_from_debuff"))
            {
                speffect.Add(se);
            }
        }

        int addition = 0;
        foreach (ModelSpellEffect appliedEffect in speffect)
        {
            int nbCell = int.Parse(appliedEffect.value);
            addition += nbCell;
        }

        PO.setCurrentValue(PO.getMaxValue() + addition);
    }

    // Magical Attack
    public int getCurrentMagicalAttack()
    {
        return characteristicsMap[CharacteristicNamesEnum.MAGICAL_ATTACK.ToString()].getCurrentValue();
    }

    public void resetMagicalAttack()
    {
        Characteristic magicalattack = characteristicsMap[CharacteristicNamesEnum.MAGICAL_ATTACK.ToString()];
        List<ModelSpellEffect> speffect = new List<ModelSpellEffect>();
        foreach (ModelSpellEffect se in appliedEffects)
        {
            if (se.Effectname.Equals("update_magicalattack")||se.Effectname.Equals("update_magicalattack_from_debuff"))
            {
                speffect.Add(se);
            }
        }

        int addition = 0;
        foreach (ModelSpellEffect appliedEffect in speffect)
        {
            int nbCell = int.Parse(appliedEffect.value);
            addition += nbCell;
        }

        magicalattack.setCurrentValue(magicalattack.getMaxValue() + addition);
    }

    // Buff Power
    public int getCurrentBuffPower()
    {
        return characteristicsMap[CharacteristicNamesEnum.BUFF_POWER.ToString()].getCurrentValue();
    }

    public void resetBuffPower()
    {
        Characteristic buffpower = characteristicsMap[CharacteristicNamesEnum.BUFF_POWER.ToString()];
        List<ModelSpellEffect> speffect = new List<ModelSpellEffect>();
        foreach (ModelSpellEffect se in appliedEffects)
        {
            if (se.Effectname.Equals("update_buffpower")||se.Effectname.Equals("update_buffpower_from_debuff"))
            {
                speffect.Add(se);
            }
        }

        int addition = 0;
        foreach (ModelSpellEffect appliedEffect in speffect)
        {
            int nbCell = int.Parse(appliedEffect.value);
            addition += nbCell;
        }

        buffpower.setCurrentValue(buffpower.getMaxValue() + addition);
    }

    // Physical Defense
    public int getCurrentPhysicalDefense()
    {
        return characteristicsMap[CharacteristicNamesEnum.PHYSICAL_DEFENSE.ToString()].getCurrentValue();
    }

    public void resetPhysicalDefense()
    {
        Characteristic physicaldefense = characteristicsMap[CharacteristicNamesEnum.PHYSICAL_DEFENSE.ToString()];
        List<ModelSpellEffect> speffect = new List<ModelSpellEffect>();
        foreach (ModelSpellEffect se in appliedEffects)
        {
            if (se.Effectname.Equals("update_physicaldefense")||se.Effectname.Equals("update_physicaldefense_from_debuff"))
            {
                speffect.Add(se);
            }
        }

        int addition = 0;
        foreach (ModelSpellEffect appliedEffect in speffect)
        {
            int nbCell = int.Parse(appliedEffect.value);
            addition += nbCell;
        }

        physicaldefense.setCurrentValue(physicaldefense.getMaxValue() + addition);
    }

    public int getCurrentMagicalDefense()
    {
        return characteristicsMap[CharacteristicNamesEnum.MAGICAL_DEFENSE.ToString()].getCurrentValue();
    }

    public void resetMagicalDefense()
    {
        Characteristic magicaldefense = characteristicsMap[CharacteristicNamesEnum.MAGICAL_DEFENSE.ToString()];
        List<ModelSpellEffect> speffect = new List<ModelSpellEffect>();
        foreach (ModelSpellEffect se in appliedEffects)
        {
            if (se.Effectname.Equals("update_magicaldefense")||se.Effectname.Equals("update_magicaldefense_from_debuff"))
            {
                speffect.Add(se);
            }
        }

        int addition = 0;
        foreach (ModelSpellEffect appliedEffect in speffect)
        {
            int nbCell = int.Parse(appliedEffect.value);
            addition += nbCell;
        }

        magicaldefense.setCurrentValue(magicaldefense.getMaxValue() + addition);
    }

    // DebuffResitance
    public int getCurrentDebuffResistance()
    {
        return getCharacteristic(CharacteristicNamesEnum.DEBUFF_RESISTANCE).getCurrentValue();
    }

    public void resetDebuffResistance()
    {
        Characteristic debuffresistance = characteristicsMap[CharacteristicNamesEnum.DEBUFF_RESISTANCE.ToString()];
        List<ModelSpellEffect> speffect = new List<ModelSpellEffect>();
        foreach (ModelSpellEffect se in appliedEffects)
        {
            if (se.Effectname.Equals("update_debuffresistance") || se.Effectname.Equals("update_debuffresistance_from_debuff"))
            {
                speffect.Add(se);
            }
        }

        int addition = 0;
        foreach (ModelSpellEffect appliedEffect in speffect)
        {
            int nbCell = int.Parse(appliedEffect.value);
            addition += nbCell;
        }

        debuffresistance.setCurrentValue(debuffresistance.getMaxValue() + addition);
    }

    // Debuff Power
    public int getCurrentDebuffPower()
    {
        return getCharacteristic(CharacteristicNamesEnum.DEBUFF_POWER).getCurrentValue();
    }

    public void resetDebuffPower()
    {
        Characteristic debuffpower = characteristicsMap[CharacteristicNamesEnum.DEBUFF_POWER.ToString()];
        List<ModelSpellEffect> speffect = new List<ModelSpellEffect>();
        foreach (ModelSpellEffect se in appliedEffects)
        {
            if (se.Effectname.Equals("update_debuffpower") || se.Effectname.Equals("update_debuffpower_from_debuff"))
            {
                speffect.Add(se);
            }
        }

        int addition = 0;
        foreach (ModelSpellEffect appliedEffect in speffect)
        {
            int nbCell = int.Parse(appliedEffect.value);
            addition += nbCell;
        }

        debuffpower.setCurrentValue(debuffpower.getMaxValue() + addition);
    }


    /// <summary>
    /// Throws KeyNotFoundException only if the name is absent, which cannot happen for instances
    /// built by the constructors since initialize adds every enum member.
    /// </summary>
    public Characteristic getCharacteristic(CharacteristicNamesEnum type)
    {
        return characteristicsMap[type.ToString()];
    }

    //Necessary to compute damage while target has steroids.
    public Dictionary<string, Characteristic> getCharacteristicsMap()
    {
        // Returns the live dictionary, so changes made through it affect this object's stats
        // directly.
        return characteristicsMap;
    }
    /// <summary>
    /// One stat: a fixed base, an adjustable max bonus and a current value; current is never
    /// clamped to max or to zero.
    /// </summary>
    public class Characteristic
    {
        private String caracteristicName;
        private int basePoint;
        protected int currentValue;
        /// <summary>
        /// Sum of every drop made through setCurrentValue since the last reset; rises never
        /// subtract from it.
        /// </summary>
        protected int cumulatedDecreasementOfValue = 0;
        private int maxValueBonus;

        public int getCumulatedDecreasementOfValue()
        {
            return this.cumulatedDecreasementOfValue;
        }

        public void resetCumulatedDecreasementOfValue()
        {
            this.cumulatedDecreasementOfValue = 0;
        }

        public void setCurrentValue(int currentValue)
        {
            // For example, going from 50 to 30 adds 20, then to 40 adds nothing, then to 35 adds
            // 5, for a total of 25.
            int difference = this.currentValue - currentValue;
            if (difference > 0)
            {
                this.cumulatedDecreasementOfValue += difference;
            }

            this.currentValue = currentValue;
        }

        public int getCurrentValue()
        {
            return currentValue;
        }

        public Characteristic(string caracteristicName, int basePoint)
        {
            this.caracteristicName = caracteristicName;
            this.basePoint = basePoint;
            maxValueBonus = 0;
            // Current starts at base, because the bonus is 0 at this point.
            currentValue = getMaxValue();
        }

        public string getCaracteristicName()
        {
            return this.caracteristicName;
        }

        public int getBaseValue()
        {
            return this.basePoint;
        }

        /// <summary>
        /// Recomputed on each call, so changing the bonus moves max at once without touching
        /// current.
        /// </summary>
        public int getMaxValue()
        {
            return this.getBaseValue() + this.maxValueBonus;
        }

        //destine a la mise a jour de la data Structure
        public int getMaxValueBonus()
        {
            return this.maxValueBonus;
        }

        /// <summary>
        /// Replaces the bonus rather than adding to it; callers add to getMaxValueBonus themselves,
        /// as applyEffectsOnThisTurn does.
        /// </summary>
        public void setMaxValueBonus(int maxValueBonus)
        {
            this.maxValueBonus = maxValueBonus;
        }
    }

    /// <summary>
    /// Each member's ToString() is its key in characteristicsMap.
    /// </summary>
    public enum CharacteristicNamesEnum
    {
        LIFE,
        PHYSICAL_ATTACK,
        MAGICAL_ATTACK,
        PHYSICAL_DEFENSE,
        MAGICAL_DEFENSE,
        DEBUFF_POWER,
        DEBUFF_RESISTANCE,
        BUFF_POWER,
        PM,
        MANA,
        TACLE,
        ESCAPE,
        PO
    }


    /// <summary>
    /// Receives the events from the notify helpers: start when an effect begins, triggered for
    /// unmatched effects on arrival and for effects each turn while they last, and end for effects
    /// held in lastTurnApplication.
    /// </summary>
    public interface ISpellEffectTriggeredListener
    {
        void onSpellEffectApplicationStart(ModelSpellEffect e);
        /// <summary>
        /// Also sent when a delayed effect's delay ends, unless decrementNbTurnOnEffects was called
        /// with true.
        /// </summary>
        void onSpellEffectTriggered(ModelSpellEffect e);

        void onSpellEffectEnd(ModelSpellEffect e);
    }
}
