/*
 * Keeps a SpellState for each launcher and spell id, where key -1 holds the launcher's own turn
 * counter. A manager starts empty, copied from another manager, or rebuilt from a serialized
 * string. Launchers must be registered through addSpellLauncher, which creates the -1 entry,
 * before queries reach them. Queries then lazily create a state for any spell not seen yet,
 * starting at the launcher's current turn. Each call to entityStartsItsTurn advances every state
 * of that launcher, and unregistered launchers get false or 0 from the queries.
 */
using System.Collections.Generic;
using UnityEngine;


public class SpellLaunchConditionManager
{
    // Contient l'état des lancé de sort par entité lanceuse donc le sort "-1" représente le tour de l'entité
    // l'objet SpellState va s'incrémenter en tour au début du tour de chaque pnj / héro
    private Dictionary<ISpellLauncher, Dictionary<int, SpellState>> battleState;

    /// <summary>
    /// Calls the empty constructor first so battleState exists. Entries are split by separator1
    /// into an entity id and its spell states. Each spell state holds spell id, launches this turn,
    /// turns before launch, current turn and a target list, separated by separator4.
    /// </summary>
    public SpellLaunchConditionManager(LoginEventManager gameEventManager, string toDeserialize) : this()
    {
        string[] allEntityStates = toDeserialize.Split(BattleMessageProcessor.separator1);
        foreach (string entityState in allEntityStates)
        {
            string[] vals = entityState.Split(BattleMessageProcessor.separator2);
            // A non-numeric id makes int.Parse throw, which aborts the whole deserialization.
            int entityId = int.Parse(vals[0]);
            ModelEntity launcher = gameEventManager.getBattleData().getEntity(entityId);
            if (launcher != null)
            {
                // Add throws if the same entity id appears twice in the string.
                battleState.Add(launcher, new Dictionary<int, SpellState>());
                string launchInfoSerialization = vals[1];
                if (launchInfoSerialization.Length > 0)
                {
                    string[] allSpellStates = launchInfoSerialization.Split(BattleMessageProcessor.separator3);
                    foreach (string spellState in allSpellStates)
                    {
                        string[] state = spellState.Split(BattleMessageProcessor.separator4);
                        int spellId = int.Parse(state[0]);
                        int nbLaunchForCurrentTurn = int.Parse(state[1]);
                        int nbTurnBeforeLaunch = int.Parse(state[2]);
                        int numCurrentTurn = int.Parse(state[3]);
                        // The -1 entry is the launcher's turn counter, so it is built without a
                        // spell, like in addSpellLauncher.
                        if (spellId == -1)
                        {
                            battleState[launcher].Add(-1, new SpellState());
                            battleState[launcher][-1].setCurrentTurn(numCurrentTurn); // à 0 en début de combat                            
                        }
                        else
                        {
                            // An id missing from the spell map throws KeyNotFoundException.
                            ModelSpell spell = SpellsLoader.getInstance().getSpellsModelMap()[spellId];
                            SpellState spellStateObject = new SpellState(launcher, spell, numCurrentTurn);
                            battleState[launcher].Add(spellId, spellStateObject);
                        }
                        // Both branches then get their launch count and remaining cooldown
                        // restored.
                        battleState[launcher][spellId].setDataAfterDeserializationStep1(nbLaunchForCurrentTurn, nbTurnBeforeLaunch);
                        string targetEntityAndApplicationDateSerialization = state[4];
                        if (targetEntityAndApplicationDateSerialization.Length > 0)
                        {
                            // Each target item is an entity id and a turn number joined by
                            // separator6.
                            string[] allTargetEntityAndApplicationDate = targetEntityAndApplicationDateSerialization.Split(BattleMessageProcessor.separator5);
                            foreach (string targetEntityAndApplicationDate in allTargetEntityAndApplicationDate)
                            {
                                if (targetEntityAndApplicationDate != null && targetEntityAndApplicationDate.Length > 0)
                                {
                                    string[] infos = targetEntityAndApplicationDate.Split(BattleMessageProcessor.separator6);
                                    // Items without exactly two parts or with an empty id are
                                    // skipped.
                                    if (infos.Length == 2 && infos[0].Length > 0)
                                    {
                                        int entityTargetId = int.Parse(infos[0]);
                                        int numTurn = int.Parse(infos[1]);
                                        // The target is passed on even when getEntity finds no
                                        // entity for that id.
                                        ModelEntity target = gameEventManager.getBattleData().getEntity(entityTargetId);
                                        battleState[launcher][spellId].setDataAfterDeserializationStep2(target, numTurn);
                                    }
                                }
                            }
                        }
                        
                    }
                } else
                {
                    Debug.LogError("SpellLaunchConditionManager deserialization - Unknown entity id " + entityId);
                }
            }
        }
    }

    public SpellLaunchConditionManager()
    {
        battleState = new Dictionary<ISpellLauncher, Dictionary<int, SpellState>>();
    }

    /// <summary>
    /// Builds new dictionaries and new SpellState objects through SpellState's copy constructor, so
    /// adding or removing entries in the copy leaves the source unchanged. The launcher keys are
    /// the same objects as in the source.
    /// </summary>
    public SpellLaunchConditionManager(SpellLaunchConditionManager toCopy)
    {
        battleState = new Dictionary<ISpellLauncher, Dictionary<int, SpellState>>();
        foreach (ISpellLauncher launcher in toCopy.battleState.Keys)
        {
            battleState.Add(launcher, new Dictionary<int, SpellState>());
            foreach (int spellId in toCopy.battleState[launcher].Keys)
            {
                SpellState objectState = new SpellState(toCopy.battleState[launcher][spellId]);
                battleState[launcher].Add(spellId, objectState);
            }
        }
    }

    public void reset()
    {
        battleState.Clear();
    }

    /// <summary>
    /// Add throws if the launcher is already registered. The -1 entry is what
    /// addSpellIfNotReferenced reads to start new spells at the current turn.
    /// </summary>
    public void addSpellLauncher(ISpellLauncher entity)
    {
        battleState.Add(entity, new Dictionary<int, SpellState>());
        battleState[entity].Add(-1, new SpellState());
    }

    public void removeSpellLauncher(ISpellLauncher entity)
    {
        battleState.Remove(entity);
    }

    /// <summary>
    /// The -1 entry is among the values, so the launcher's turn counter advances along with every
    /// spell. Unknown entities are ignored.
    /// </summary>
    public void entityStartsItsTurn(ISpellLauncher entity)
    {
        if (battleState.ContainsKey(entity))
        {
            foreach (SpellState state in battleState[entity].Values)
            {
                state.incrementTurn();
            }
        }
    }

    /// <summary>
    /// Requires the launcher to be registered with its -1 entry, otherwise the lookup throws.
    /// </summary>
    private void addSpellIfNotReferenced(ISpellLauncher launcher, ModelSpell spell)
    {
        if (!battleState[launcher].ContainsKey(spell.id))
        {
            battleState[launcher].Add(spell.id, new SpellState(launcher, spell, battleState[launcher][-1].getCurrentTurn()));
        }
    }

    public void spellLauncherLaunchSpell(ISpellLauncher launcher, ModelSpell spell, ISpellLauncher target)
    {
        // A launch by an unregistered launcher is not recorded.
        if (battleState.ContainsKey(launcher))
        {
            addSpellIfNotReferenced(launcher, spell);
            battleState[launcher][spell.id].applyLaunchOnTarget(target);
        }
    }

    // Le bool permet de forcer la non verification du RF 403
    public bool canLaunchOnTarget(ISpellLauncher launcher, ModelSpell spell, ISpellLauncher target)
    {
        // This overload always checks the target condition.
        return canLaunchOnTarget(launcher, spell, target, true);
    }
    public bool canLaunchOnTarget(ISpellLauncher launcher, ModelSpell spell, ISpellLauncher target, bool bCheckTargetCondition)
    {
        if (!battleState.ContainsKey(launcher))
        {
            return false;
        }
        // Even a query can add a state for the spell, so asking about a spell changes battleState.
        addSpellIfNotReferenced(launcher, spell);
        return battleState[launcher][spell.id].canLaunchOnTarget(target, bCheckTargetCondition);
    }

    public bool hasPrerequisiteToLaunch(ISpellLauncher launcher, ModelSpell spell)
    {
        if (!battleState.ContainsKey(launcher))
        {
            return false;
        }
        addSpellIfNotReferenced(launcher, spell);
        // A null target with the target check turned off leaves only the spell's own launch state
        // to decide.
        return battleState[launcher][spell.id].canLaunchOnTarget(null, false);

    }

    public int getRelaunchInterval(ISpellLauncher launcher, ModelSpell spell)
    {
        if (!battleState.ContainsKey(launcher))
        {
            // An unregistered launcher reports 0 turns before relaunch.
            return 0;
        }
        addSpellIfNotReferenced(launcher, spell);
        return battleState[launcher][spell.id].getNbTurnBeforeRelaunch();
    }
}
