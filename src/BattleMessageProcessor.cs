/*
 * Turns the text messages queued by a TcpClient component on the same object into game events,
 * once per frame. Update walks the whole queue and picks a handler by each message's first two
 * characters. It then splits the rest on the shared separator characters; prefixes are
 * case-sensitive, so "bm" and "BM" reach different branches. Simple events call the
 * LoginEventManager at once, while most battle updates are wrapped in action objects and handed to
 * the AnimationManager singleton. The private Parse methods do the same for longer payloads, and
 * the queue is emptied once the batch is done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BattleMessageProcessor : MonoBehaviour
{
    /// <summary>
    /// Receives every parsed event; nothing in this class assigns it, so it must be set on the
    /// component before messages arrive.
    /// </summary>
    public LoginEventManager gameEventManager;

    /// <summary>
    /// Shared delimiters for the parsers below: ';' usually splits top-level fields, ',' splits
    /// list entries or the fields of one entry, and '^' splits the innermost values.
    /// </summary>
    public static char[] separator1 = { ';' };
    public static char[] separator2 = { ',' };
    public static char[] separator3 = { '^' };
    public static char[] separator4 = { ':' };
    public static char[] separator5 = { '=' };
    public static char[] separator6 = { '+' };

    /// <summary>
    /// Holds the queue that Update reads and is looked up in Start. If the object has no TcpClient,
    /// every Update throws before the per-message try is reached.
    /// </summary>
    TcpClient client;

    void Start()
    {
        client = GetComponent<TcpClient>();
    }

    void Update()
    {
        // Phase codes BC, BP and BF are checked in their own chain, so a message can also match a
        // code in the chain below. A message that fails to parse is logged and skipped.
        foreach (string message in client.messageToProcess) try
        {
            if (message.StartsWith("BC"))
            {
                gameEventManager.showCharacterChoiceScreen();
            }
            else if (message.StartsWith("BP"))
            {
                AnimationManager.getInstance().addAnimation(new BattlePhaseChangeAction(gameEventManager, ModelBattle.BattleStateEnum.PREPARATION_PHASE));
            }
            else if (message.StartsWith("BF"))
            {
                AnimationManager.getInstance().addAnimation(new BattlePhaseChangeAction(gameEventManager, ModelBattle.BattleStateEnum.BATTLE_PHASE));
            }

            if (message.StartsWith("PC"))
            {
                // PC and PD carry only a pseudo, which is the rest of the message after the
                // prefix.
                gameEventManager.playerOnline(message.Substring(2));
            }
            else if (message.StartsWith("PD"))
            {
                gameEventManager.playerOffline(message.Substring(2));
            }
            else if (message.StartsWith("HC"))
            {
                ParsePlayerChooseHero(message.Substring(2));
            }
            else if (message.StartsWith("HL"))
            {
                gameEventManager.lockChoiceSentence(message.Substring(2));
            }
            else if (message.StartsWith("CM"))
            {
            }
            else if (message.StartsWith("PS"))
            {
                ParsePlayerStatusSynchronization(message.Substring(2));
            }
            else if (message.StartsWith("HS"))
            {
                ParseHeroesChoiceSynchronization(message.Substring(2));
            }
            else if (message.StartsWith("ES"))
            {
                ParseBattleEntitiesPositionSynchronization(message.Substring(2));
            }
            else if (message.StartsWith("EP"))
            {
                ParseBattleEntityPositionChangeSentence(message.Substring(2));
            }
            else if (message.StartsWith("BM"))
            {
                // The whole payload must be a map number. Outside a battle the map loads at once;
                // during a battle the change is handed to AnimationManager as a ChangeMapAction.
                int map = int.Parse(message.Substring(2));
                if (!gameEventManager.isAlreadyInBattle())
                {
                    gameEventManager.loadMap(map);
                }
                else
                {
                    AnimationManager.getInstance().addAnimation(new ChangeMapAction(gameEventManager, map));

                }
            }
            else if (message.StartsWith("PR"))
            {
                // Payload is 'pseudo;flag', and only a flag of exactly 1 means ready: 'PRalpha;1'
                // gives true, while 'PRalpha;2' gives false.
                string[] split = message.Substring(2).Split(separator1);
                string pseudo = split[0];
                bool ready;
                ready = int.Parse(split[1]) == 1 ? true : false;
                AnimationManager.getInstance().addAnimation(new CharacterReadyAction(gameEventManager, pseudo, ready));
            }
            else if (message.StartsWith("RS"))
            {
                ParsePlayerReadyStatesSynchronization(message.Substring(2));
            }
            else if (message.StartsWith("bm"))
            {
                ParseEntityMoveSentence(message.Substring(2));
            }
            else if (message.StartsWith("bs"))
            {
                ParseEntityLaunchSpellSentence(message.Substring(2));
            }
            else if (message.StartsWith("bt"))
            {
                // The turn number is required and the remaining time optional: 'bt3' yields turn 3
                // with time 0, and 'bt3;20' yields turn 3 with time 20.
                string[] parameters = message.Substring(2).Split(separator1);
                if (parameters != null)
                {
                    int turn = int.Parse(parameters[0]);
                    int timeRemained = 0;
                    if(parameters.Length > 1)
                    {
                        timeRemained = int.Parse(parameters[1]);
                    }
                    AnimationManager.getInstance().addAnimation(new ChangeTurnAction(gameEventManager, turn, timeRemained));
                }

            }
            else if (message.StartsWith("BT"))
            {
                // Needs at least two fields, or the message is dropped without an error; 'BT30;2'
                // gives time 30 and round 2.
                string[] parameters = message.Substring(2).Split(separator1);
                if (parameters != null && parameters.Length >= 2)
                {
                    int time = int.Parse(parameters[0]);
                    int round = int.Parse(parameters[1]);
                    AnimationManager.getInstance().addAnimation(new SynchronizeTimeAction(gameEventManager, time, round));
                }
            }
            else if (message.StartsWith("BN"))
            {
                // The whole payload is the turn number; any non-numeric text makes int.Parse
                // throw, and the message is dropped.
                int turn = int.Parse(message.Substring(2));
                AnimationManager.getInstance().addAnimation(new TurnNumberSynchronization(gameEventManager, turn));
            }
            else if (message.StartsWith("bd"))
            {
                int entityId = int.Parse(message.Substring(2));
                AnimationManager.getInstance().addAnimation(new CharacterDieAction(gameEventManager, entityId));
            }
            else if (message.StartsWith("bf"))
            {
                // Payload 'entityId;currentHP': 'bf7;35' gives entity 7 with 35 HP.
                string[] split = message.Substring(2).Split(separator1);
                int entityId = int.Parse(split[0]);
                int currentHP = int.Parse(split[1]);
                AnimationManager.getInstance().addAnimation(new CharacterTakeDamageAction(gameEventManager, entityId, currentHP));
            }
            else if (message.StartsWith("bp"))
            {
                // Payload 'entityId;x;y' gives the teleport destination.
                string[] split = message.Substring(2).Split(separator1);
                int entityId = int.Parse(split[0]);
                int destinationX = int.Parse(split[1]);
                int destinationY = int.Parse(split[2]);
                AnimationManager.getInstance().addAnimation(new CharacterTeleportAction(gameEventManager, entityId, destinationX, destinationY));
            }
            else if (message.StartsWith("bo"))
            {
                // Every ';' field must be an integer, and the order is kept. A bare 'bo' splits to
                // one empty string, which int.Parse rejects, so the message is dropped.
                List<int> timeline = new List<int>();
                foreach(string element in message.Substring(2).Split(separator1))
                {
                    timeline.Add(int.Parse(element));
                }
                AnimationManager.getInstance().addAnimation(new UpdateTimelineAction(gameEventManager, timeline));
            }
            else if (message.StartsWith("be"))
            {
                // Seven ';' fields: winner, surrender flag, xp, gold, gem, elo gain and level-up
                // flag. Unlike the ready flags, these flags are true for any non-zero value. For
                // example, 'be1;0;150;30;0;12;2' gives winner 1, no surrender and upLevel true.
                string[] split = message.Substring(2).Split(separator1);
                int winner = int.Parse(split[0]);
                bool surrender = int.Parse(split[1]) == 0 ? false : true;
                int xp = int.Parse(split[2]);
                int gold = int.Parse(split[3]);
                int gem = int.Parse(split[4]);
                int eloGain = int.Parse(split[5]);

                bool upLevel = int.Parse(split[6]) == 0 ? false : true;

                AnimationManager.getInstance().addAnimation(new BattleEndAction(gameEventManager, winner, surrender, xp, gold, gem, eloGain, upLevel));
            }
            else if (message.StartsWith("bc"))
            {
                // Uses ',' rather than ';' between fields: entityId, new max HP, current HP, x, y.
                string[] split = message.Substring(2).Split(separator2);
                int entityId = int.Parse(split[0]);
                int newMaxHp = int.Parse(split[1]);
                int currentHp = int.Parse(split[2]);
                int positionX = int.Parse(split[3]);
                int positionY = int.Parse(split[4]);
                AnimationManager.getInstance().addAnimation(new SynchroCharacteristicsAction(gameEventManager, entityId, newMaxHp, currentHp, positionX, positionY));
            }
            else if (message.StartsWith("bE"))
            {
                // Payload 'target;timeToApply;effects', where effects is a ',' list of '^'-joined
                // effect id, delay, duration, launcher, target and payload. An empty third field
                // sends an empty list, but a missing one throws.
                string[] split = message.Substring(2).Split(separator1);
                int targetid = int.Parse(split[0]);
                int timetoapply = int.Parse(split[1]);
                List<ModelSpellEffect> effectstosend = new List<ModelSpellEffect>();
                if (split[2].Length > 0)
                {
                    foreach (string effect in split[2].Split(separator2))
                    {
                        string[] realeffect = effect.Split(separator3);
                        int ideffect = int.Parse(realeffect[0]);
                        int delay = int.Parse(realeffect[1]);
                        int duration = int.Parse(realeffect[2]);
                        int launcherid = int.Parse(realeffect[3]);
                        int targetidd = int.Parse(realeffect[4]);
                        int payload = int.Parse(realeffect[5]);
                        // Each effect starts as a copy of the loaded definition for its id and
                        // then takes this message's timing and payload. An id absent from the map
                        // throws and drops the whole message.
                        ModelSpellEffect modelspelleffect = new ModelSpellEffect(SpellsLoader.getInstance().getSpellEffectsMap()[ideffect]);
                        modelspelleffect.nbtourdelay = delay;
                        modelspelleffect.nbtourduration = duration;
                        modelspelleffect.payloadValue = payload;
                        // Launcher and target are stored as the raw integer entity ids, boxed into
                        // the object-typed fields.
                        modelspelleffect.setLauncher(launcherid);
                        modelspelleffect.setTarget(targetidd);
                        // When the name is listed in ModelBattle.DEBUFF_IMPACTED_EFFECTS, the
                        // payload also replaces the copied value text: payload 3 makes value "3".
                        if (ModelBattle.DEBUFF_IMPACTED_EFFECTS.Contains(modelspelleffect.Effectname))
                        {
                            modelspelleffect.value = payload.ToString();
                        }
                        effectstosend.Add(modelspelleffect);
                    }
                }
                AnimationManager.getInstance().addAnimation(new SynchroEffectAction(gameEventManager, targetid, timetoapply, effectstosend));
            }
            else if (message.StartsWith("bC"))
            {
                // The condition payload is handed over unparsed.
                AnimationManager.getInstance().addAnimation(new SynchroConditionManagerAction(gameEventManager, message.Substring(2)));
            }
            else if (message.StartsWith("Es"))
            {
                // Uses the same seven ',' fields as one ES entry, with isMob true only for exactly
                // 1. The pseudo is always empty, and a single EntitySpawnAction is sent.
                string[] split = message.Substring(2).Split(separator2);
                int entityId = int.Parse(split[0]);
                bool isMob = (int.Parse(split[1]) == 1 ? true : false);
                int classId = int.Parse(split[2]);
                int teamId = int.Parse(split[3]);
                int positionX = int.Parse(split[4]);
                int positionY = int.Parse(split[5]);
                int spawnParentId = int.Parse(split[6]);

                BattleEntityModel model = new BattleEntityModel(entityId, isMob, classId, teamId, positionX, positionY, spawnParentId, "");
                
                AnimationManager.getInstance().addAnimation(new EntitySpawnAction(gameEventManager, model));
            }
            else if (message.StartsWith("CF"))
            {
                gameEventManager.onBattleKicked();
            }
            else if (message.StartsWith("zz"))
            {
                // Triggers the same manageDisconnectedFromAllServices call that the matchmaking
                // processor makes for this code.
                gameEventManager.manageDisconnectedFromAllServices();
            }
            else if(message.StartsWith("TH"))
            {
                // Three ';' integers in the order hittriggeringentity, targetentity, casterentity.
                string[] split = message.Substring(2).Split(separator1);
                int hittriggeringentity = int.Parse(split[0]);
                int targetentity = int.Parse(split[1]);
                int casterentity = int.Parse(split[2]);
                AnimationManager.getInstance().addAnimation(new TriggerHitTriggeredAction(gameEventManager, hittriggeringentity, targetentity, casterentity));
            }
            else if (message.StartsWith("TI"))
            {
                // Three ';' integers in the order invocationtriggertiger, invocationid,
                // casterentity.
                string[] split = message.Substring(2).Split(separator1);
                int invocationtriggertiger = int.Parse(split[0]);
                int invocationid = int.Parse(split[1]);
                int casterentity = int.Parse(split[2]);
                AnimationManager.getInstance().addAnimation(new TriggerInvocationTriggeredAction(gameEventManager, invocationtriggertiger, invocationid, casterentity));
            }
        }
        catch (Exception e)
        {
            Debug.Log(e.ToString());
        }
        // Clears after the whole batch, so each message is handled once.
        client.messageToProcess.Clear();
    }

    /// <summary>
    /// Reads 'entity;spell;x;y' plus an optional fifth field that lists moved entities as
    /// ','-separated 'id^x^y' triples. For example, '7;12;3;4;9^3^5' gives entity 9 moved to (3,5).
    /// The result goes straight to battleLaunchSpellSentence, not through AnimationManager.
    /// </summary>
    private void ParseEntityLaunchSpellSentence(string value)
    {
        string[] splittedValue = value.Split(separator1);
        int entityId = int.Parse(splittedValue[0]);
        int spellId = int.Parse(splittedValue[1]);
        int posX = int.Parse(splittedValue[2]);
        int posY = int.Parse(splittedValue[3]);

        List<CharacterLaunchSpellAction.MovedEntityData> moved = new List<CharacterLaunchSpellAction.MovedEntityData>();

        // Without the fifth field, the moved list stays empty.
        if(splittedValue.Length > 4)
        {
            foreach(string split in splittedValue[4].Split(separator2))
            {
                string[] parameter = split.Split(separator3);
                int eid = int.Parse(parameter[0]);
                int xmoved = int.Parse(parameter[1]);
                int ymoved = int.Parse(parameter[2]);
                moved.Add(new CharacterLaunchSpellAction.MovedEntityData(eid, xmoved, ymoved));
            }
        }

        gameEventManager.battleLaunchSpellSentence(entityId, spellId, posX, posY, moved);
    }

    /// <summary>
    /// Reads 'entity;movePointUsed' followed by one 'x,y' node per field. '4;2;3,5;3,6' gives
    /// entity 4 with path (3,5) then (3,6); with only two fields the path is empty.
    /// </summary>
    private void ParseEntityMoveSentence(string value)
    {
        string[] splittedValue = value.Split(separator1);
        int entityId = int.Parse(splittedValue[0]);
        int movePointUsed = int.Parse(splittedValue[1]);
        List<ModelNode> path = new List<ModelNode>();
        for (int index = 2; index < splittedValue.Length; index++)
        {
            string[] splittedNode = splittedValue[index].Split(separator2);
            int x = int.Parse(splittedNode[0]);
            int y = int.Parse(splittedNode[1]);
            path.Add(new ModelNode(x, y));
        }
        gameEventManager.battleMoveSentence(entityId, path);
    }

    /// <summary>
    /// Each ';' entry is 'pseudo,flag' and yields its own CharacterReadyAction; only a flag of
    /// exactly 1 counts as ready.
    /// </summary>
    private void ParsePlayerReadyStatesSynchronization(string value)
    {
        string[] playerStatuses = value.Split(separator1);
        foreach (string status in playerStatuses)
        {
            string[] statusSplit = status.Split(separator2);
            string pseudo = statusSplit[0];
            bool ready = int.Parse(statusSplit[1]) == 1 ? true : false;

            AnimationManager.getInstance().addAnimation(new CharacterReadyAction(gameEventManager, pseudo, ready));
        }
    }

    /// <summary>
    /// Reads 'entity;x;y' and reports it straight to the event manager.
    /// </summary>
    private void ParseBattleEntityPositionChangeSentence(string value)
    {
        string[] splittedValue = value.Split(separator1);
        int entityId = int.Parse(splittedValue[0]);
        int positionX = int.Parse(splittedValue[1]);
        int positionY = int.Parse(splittedValue[2]);
        gameEventManager.heroChangePositionSentence(entityId, positionX, positionY);
    }

    /// <summary>
    /// Each ';' entry has seven ',' fields (id, mob flag, class, team, x, y, spawn parent) and an
    /// optional eighth pseudo that defaults to empty. For example, '3,0,2,1,4,5,-1,alpha' is
    /// non-mob entity 3 named alpha. All entries travel in one SynchroEntitiesAction. A bad entry
    /// throws before it is sent, so no partial list is applied.
    /// </summary>
    private void ParseBattleEntitiesPositionSynchronization(string value)
    {
        List<BattleEntityModel> models = new List<BattleEntityModel>();

        string[] models2 = value.Split(separator1);
        foreach (string model in models2)
        {
            string[] modelSplit = model.Split(separator2);
            int entityId = int.Parse(modelSplit[0]);
            bool isMob = (int.Parse(modelSplit[1]) == 1 ? true : false) ;
            int classId = int.Parse(modelSplit[2]);
            int teamId = int.Parse(modelSplit[3]);
            int positionX = int.Parse(modelSplit[4]);
            int positionY = int.Parse(modelSplit[5]);
            int spawnParentId = int.Parse(modelSplit[6]);
            string pseudo = "";
            if (modelSplit.Length >= 8)
                pseudo = modelSplit[7];
            models.Add(new BattleEntityModel(entityId, isMob, classId, teamId, positionX, positionY, spawnParentId, pseudo));
        }
        AnimationManager.getInstance().addAnimation(new SynchroEntitiesAction(gameEventManager, models));
    }

    /// <summary>
    /// Reads 'pseudo;entityId;heroId'.
    /// </summary>
    private void ParsePlayerChooseHero(string value)
    {
        string[] values = value.Split(separator1);
        string pseudo = values[0];
        int entityId = int.Parse(values[1]);
        int heroId = int.Parse(values[2]);
        gameEventManager.selectHeroSentence(pseudo, entityId, heroId);
    }

    /// <summary>
    /// Each ';' entry is 'pseudo,locked,heroes', with heroes joined by '^' and locked true only for
    /// exactly 1. 'alpha,1,3^5' gives alpha locked on heroes 3 and 5. An entry with fewer than
    /// three fields or an empty hero list throws and drops the whole message.
    /// </summary>
    private void ParseHeroesChoiceSynchronization(string value)
    {
        List<HeroesChoiceModel> heroesChoiceList = new List<HeroesChoiceModel>();

        string[] manageItems = value.Split(separator1);
        if (manageItems != null)
        {
            foreach (string element in manageItems)
            {
                string[] elementSplitted = element.Split(separator2);
                string pseudo = elementSplitted[0];
                bool isLocked = int.Parse(elementSplitted[1]) == 1;

                HeroesChoiceModel heroesChoiceModel = new HeroesChoiceModel();
                heroesChoiceModel.playerPseudo = pseudo;
                heroesChoiceModel.choiceLocked = isLocked;

                foreach (string element2 in elementSplitted[2].Split(separator3))
                {
                    int heroSelected = int.Parse(element2);
                    heroesChoiceModel.heroesIds.Add(heroSelected);
                }

                heroesChoiceList.Add(heroesChoiceModel);

            }
        }

        gameEventManager.synchronizeHeroesChoice(heroesChoiceList);
    }

    /// <summary>
    /// Each ';' entry is 'pseudo,status,team'. Entries without exactly three fields are skipped
    /// rather than failing, so an empty payload sends an empty list. Status 1 becomes true and
    /// anything else false: 'alpha,1,2;beta,0,1' gives alpha true on team 2 and beta false on team
    /// 1.
    /// </summary>
    private void ParsePlayerStatusSynchronization(string value)
    {
        List<PlayerStatusEntryManager> answerList = new List<PlayerStatusEntryManager>();
        string[] manageItems = value.Split(separator1);
        if (manageItems != null)
        {
            foreach (string element in manageItems)
            {
                string[] elementSplitted = element.Split(separator2);
                if (elementSplitted != null)
                {
                    if (elementSplitted.Length != 3)
                    {
                        continue;
                    }
                    string pseudo = elementSplitted[0];
                    int status = int.Parse(elementSplitted[1]);
                    int teamid = int.Parse(elementSplitted[2]);
                    PlayerStatusEntryManager playerStatusEntryManager = new PlayerStatusEntryManager();
                    playerStatusEntryManager.pseudo = pseudo;
                    playerStatusEntryManager.status = status == 1 ? true : false;
                    playerStatusEntryManager.teamId = teamid;
                    answerList.Add(playerStatusEntryManager);
                }
            }
        }

        gameEventManager.synchronizePlayerStatus(answerList);
    }
}
