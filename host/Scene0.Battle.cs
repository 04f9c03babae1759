using System.Collections.Generic;
using System.Linq;
using DuloGames.UI;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public partial class Scene0
    {
        private static readonly Color Team1Color = new Color(0.2f, 0.4f, 1f);
        private static readonly Color Team2Color = new Color(1f, 0.2f, 0.2f);

        /// <summary>
        /// The hero choice screen (the player rows and their hero slots, the lock button), the
        /// loading screen, and the battle scene: its camera over the map, the map loader and the
        /// cell overlay, and the battle interface (ready and end turn buttons, the hero to place,
        /// the nameplates the heroes' HealthBarSpawner makes, the action bar, the players).
        /// </summary>
        private void BuildBattle()
        {
            // The choice screen is one of the menu's screens: showing it shows the menu, the map's
            // arrival hides both.
            GameObject choice = lem.CharacterChoiceScreen;
            choice.transform.SetParent(lem.menuScreen.transform, false);
            if (lem.friendDetailsManager == null) lem.friendDetailsManager = Kit.Add<FriendDetailsManager>("FriendDetails", canvas, false);
            GameObject slotPrefab = Kit.Prefab("Slot", slot =>
            {
                slot.AddComponent<Toggle>();
                HeroSlotChoiceManager hero = slot.AddComponent<HeroSlotChoiceManager>();
                hero.heroNameText = Kit.Label(slot, "Name");
                hero.heroAvatar = Kit.Add<Image>("Avatar", slot);
            });
            lem.PlayerStatusEntryPrefab = Kit.Prefab("Row", row =>
            {
                HeroSelectionManager player = row.AddComponent<HeroSelectionManager>();
                player.playerNameText = Kit.Label(row, "Name");
                player.HeroSlotContainer = Kit.Obj("Slots", row);
                player.HeroChoiceSlotPrefab = slotPrefab;
            });
            lem.PlayerStatusAllyContentGO = Kit.Obj("Allies", choice);
            lem.PlayerStatusEnnemyContentGO = Kit.Obj("Ennemies", choice);
            LockButtonManager lockButton = Kit.Add<LockButtonManager>("Lock", choice);
            lockButton.gameEventManager = lem;
            lockButton.buttonText = Kit.Label(lockButton.gameObject, "Text");
            Kit.On(lockButton.gameObject.AddComponent<Button>().onClick, lem, "lockChoiceRequest");

            lem.loadingScreenManager = Kit.Add<LoadingScreenManager>("LoadingScreen", canvas, false);
            lem.loadingScreenManager.loadingBarSlider = Kit.Slider(lem.loadingScreenManager.gameObject, "Bar", 0, 100);
            lem.loadingScreenManager.loadingBarText = Kit.Tmp(lem.loadingScreenManager.gameObject, "Text");

            GameObject scene = lem.battleScene = Kit.Obj("BattleScene", (Transform)null, false);
            // The loader runs while the battle scene is still hidden.
            MapLoader map = lem.mapLoader = Kit.Add<MapLoader>("MapLoader", managers);
            map.gameEventManager = lem;
            map.PlayZoneObject = Kit.Obj("PlayZone", scene);
            map.DecorationObject = Kit.Obj("Decorations", scene);
            map.CharactersObject = Kit.Obj("Characters", scene);
            map.directionalLight = Kit.Add<Light>("Light", scene);
            // The camera looks down on its target, which MapLoader puts at the map's centre, from
            // a rig; spells shake it about the rig and move the target.
            CameraAutoTarget target = map.autoTarget = Kit.Add<CameraAutoTarget>("CameraTarget", scene);
            target.playZoneParent = map.PlayZoneObject;
            GameObject rig = Kit.Obj("Rig", target.gameObject);
            rig.transform.localPosition = new Vector3(-10, 10, -10);
            rig.transform.localEulerAngles = new Vector3(35.26f, 45, 0);
            Camera camera = Kit.Add<Camera>("Camera", rig);
            camera.gameObject.tag = "MainCamera";
            camera.orthographic = true;
            camera.gameObject.AddComponent<CameraShaking>().cameraTarget = target.gameObject;
            lem.cellOverlayPrefab = Kit.Prefab("Cell", cell =>
            {
                cell.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "Cell" };
                cell.AddComponent<BoxCollider>().size = new Vector3(1, 0.1f, 1);
                CellColorationManager colors = cell.AddComponent<CellColorationManager>();
                colors.team1Color = Team1Color;
                colors.team2Color = Team2Color;
                colors.pathColor = new Color(0.2f, 0.8f, 0.2f);
                colors.pathHighlightColor = new Color(1f, 1f, 0.2f);
                colors.targettableColor = new Color(0.4f, 0.6f, 1f);
                colors.nonTargettableColor = new Color(0.6f, 0.6f, 0.6f);
                colors.targettedColor = new Color(1f, 0.6f, 0f);
                colors.forbidTargetColor = new Color(0.6f, 0f, 0f);
                colors.defaultColor = Color.white;
            });

            GameObject ui = new GameObject("BattleCanvas", typeof(RectTransform), typeof(Canvas));
            ui.transform.SetParent(scene.transform, false);
            BattleUIElements elements = lem.battleUIElements;
            elements.battleCamera = camera;
            elements.battleCameraTarget = target;
            ReadyButtonManager ready = Kit.Add<ReadyButtonManager>("Ready", ui);
            ready.gameEventManager = lem;
            ready.buttonText = Kit.Tmp(ready.gameObject, "Text");
            Kit.On(ready.gameObject.AddComponent<Button>().onClick, ready, "onReadyButtonClicked");
            elements.readyButton = ready.gameObject;
            EndTurnButtonManager endTurn = Kit.Add<EndTurnButtonManager>("EndTurn", ui, false);
            endTurn.gameEventManager = lem;
            endTurn.buttonText = Kit.Tmp(endTurn.gameObject, "Text", "FIN DU TOUR");
            Kit.On(endTurn.gameObject.AddComponent<Button>().onClick, endTurn, "onEndTurnButtonClicked");
            elements.endTurnButton = endTurn.gameObject;
            ControlledEntitySelectorManager selector = Kit.Add<ControlledEntitySelectorManager>("HeroToPlace", ui, false);
            selector.playerNameText = Kit.Label(selector.gameObject, "Player");
            selector.HeroSlotContainer = Kit.Obj("Slots", selector.gameObject);
            selector.HeroChoiceSlotPrefab = slotPrefab;
            elements.controlledEntitySelector = selector.gameObject;

            elements.entitiesNameAndLifeBarContainer = Kit.Obj("Nameplates", ui);
            GameObject nameplate = Kit.Prefab("Nameplate", plate =>
            {
                CharacterCursorManager cursor = plate.AddComponent<CharacterCursorManager>();
                cursor.backgroundPanel = Kit.Obj("Background", plate);
                cursor.characterName = Kit.Label(plate, "Name");
                cursor.playerName = Kit.Label(plate, "Player");
                cursor.lifeSlider = Kit.Slider(plate, "Life");
                cursor.manaSlider = Kit.Slider(plate, "Mana");
                cursor.team1TextColor = Team1Color;
                cursor.team2TextColor = Team2Color;
            });
            // Each hero and mob prefab's HealthBarSpawner refers to the nameplate prefab.
            Assets.Finishers[typeof(HealthBarSpawner)] = c => ((HealthBarSpawner)c).UIHealthAndManaPrefab = nameplate;

            ActionBarSpellSlots bar = Kit.Add<ActionBarSpellSlots>("ActionBar", ui);
            bar.gameEventManager = lem;
            for (int i = 0; i < 8; i++)
            {
                SpellSlotManager slot = Kit.Add<SpellSlotManager>("Spell", bar.gameObject);
                slot.gameObject.AddComponent<UISpellSlot>();
                Kit.On(slot.gameObject.AddComponent<Button>().onClick, bar, "spellSelected", i);
                slot.cooldown = Kit.Obj("Cooldown", slot.gameObject, false);
                slot.cooldown.AddComponent<Image>().sprite = new Sprite { name = "recharge" };
                slot.text = Kit.Label(slot.gameObject, "Turns");
                slot.image = Kit.Add<Image>("Icon", slot.gameObject, false);
                bar.slots.Add(slot);
            }
            elements.actionBarSlotsManager = bar;
            SpellInfo spellInfo = Kit.Add<SpellInfo>("SpellInfo", ui, false);
            spellInfo.image = Kit.Add<Image>("Icon", spellInfo.gameObject);
            spellInfo.Name = Kit.Tmp(spellInfo.gameObject, "Name");
            spellInfo.ShortDetail = Kit.Tmp(spellInfo.gameObject, "Detail");
            spellInfo.Description = Kit.Tmp(spellInfo.gameObject, "Description");
            Kit.Button(spellInfo.gameObject, "Close", "X", spellInfo, "close");
            elements.spellInfo = spellInfo.gameObject;
            BuildBattleHud(ui, elements);

            lem.BattlePlayerStatusContentGO = Kit.Obj("Players", ui);
            lem.BattlePlayerStatusEntryPrefab = Kit.Prefab("Player", entry =>
            {
                PlayerStatusEntryManager status = entry.AddComponent<PlayerStatusEntryManager>();
                status.nameText = Kit.Label(entry, "Name");
                status.team1Color = Team1Color;
                status.team2Color = Team2Color;
            });
        }

        /// <summary>
        /// The battle's play: the turn banner, the timer bar, the timeline, the character detail
        /// panel, the tackle cost at the pointer, the controlled hero's life, mana and PM, the end of
        /// battle screen; the spells' animations and the map's music and ambience that the bundles'
        /// prefabs refer to.
        /// </summary>
        private void BuildBattleHud(GameObject ui, BattleUIElements elements)
        {
            NotifBattle notif = Kit.Add<NotifBattle>("TurnNotif", ui, false);
            notif.timeout = 2;
            notif.text = Kit.Tmp(notif.gameObject, "Text");
            elements.beginTurnNotif = notif.gameObject;

            UIProgressBar timeBar = Kit.Add<UIProgressBar>("TimeBar", ui);
            TimeBarFillManager fill = Kit.Add<TimeBarFillManager>(timeBar.gameObject);
            Kit.Set(fill, "progressBar", timeBar);
            Kit.Set(fill, "gameEventManager", lem);

            TimelineManager timeline = Kit.Add<TimelineManager>("Timeline", ui);
            timeline.gameEventManager = lem;
            Sprite unknown = new Sprite { name = "inconnu" };
            timeline.timelineEntryPrefab = Kit.Prefab("Entry", entry =>
            {
                entry.AddComponent<Toggle>();
                TimelineHeroEntryManager manager = entry.AddComponent<TimelineHeroEntryManager>();
                Kit.On(entry.AddComponent<Button>().onClick, manager, "onEntryClicked");
                manager.avatar = Kit.Add<Image>("Avatar", entry);
                manager.defaultAvatar = unknown;
                manager.lifeSlider = Kit.Slider(entry, "Life");
                manager.manaSlider = Kit.Slider(entry, "Mana");
                manager.nameText = Kit.Label(entry, "Name");
            });

            CharacterDetail detail = Kit.Add<CharacterDetail>("CharacterDetail", ui, false);
            Kit.Set(detail, "allyColor", Team1Color);
            Kit.Set(detail, "enemyColor", Team2Color);
            Image background = Kit.Add<Image>("Background", detail.gameObject);
            background.sprite = new Sprite { name = "fond_detail" };
            Kit.Set(detail, "backgroundObj", background);
            detail.TextCharacterDetails = Kit.Tmp(detail.gameObject, "Text");
            detail.TextEffects = Kit.Tmp(detail.gameObject, "Effects");
            Button close = Kit.Button(detail.gameObject, "Close", "X", lem, "onCharacterDetailClose");
            Kit.OnHover(close.gameObject, lem, "onCharacterDetailCloseHover", "onCharacterDetailCloseOver");
            elements.characterDetailsCloseButtonParticle = Kit.Obj("Particle", close.gameObject, false);
            elements.characterDetailsCloseButtonParticle.AddComponent<ParticleSystem>();
            elements.characterDetailsContainer = detail.gameObject;

            TacleInfoManager tacle = Kit.Add<TacleInfoManager>("TacleInfo", ui);
            tacle.gameEventManager = lem;
            tacle.manaLostText = Kit.Label(tacle.gameObject, "Mana");
            tacle.pmLostText = Kit.Label(tacle.gameObject, "Pm");

            UserInfoManager userInfo = Kit.Add<UserInfoManager>("UserInfo", ui);
            userInfo.gameEventManager = lem;
            userInfo.characterNameText = Kit.Tmp(userInfo.gameObject, "Name");
            userInfo.lifeSlider = Kit.Slider(userInfo.gameObject, "Life");
            userInfo.lifeText = Kit.Label(userInfo.gameObject, "LifeText");
            userInfo.manaSlider = Kit.Slider(userInfo.gameObject, "Mana");
            userInfo.manaText = Kit.Label(userInfo.gameObject, "ManaText");
            userInfo.pmText = Kit.Tmp(userInfo.gameObject, "Pm");

            ResultScreenManager end = Kit.Add<ResultScreenManager>("EndOfBattle", ui, false);
            GameObject e = end.gameObject;
            end.titleBGHanOuais = Kit.Add<Image>("TitleBackground", e);
            end.titleBGHanOuais.sprite = new Sprite { name = "bandeau" };
            end.titleHanOuais = Kit.Tmp(e, "Title");
            end.victoryColor = new Color(1, 0.8f, 0.2f);
            end.defeatColor = new Color(0.4f, 0.4f, 0.4f);
            end.starGO = Kit.Obj("Star", e);
            end.starGO.AddComponent<Image>().sprite = new Sprite { name = "etoile" };
            end.decedeMoiGO = Kit.Obj("Defeat", e);
            end.decedeMoiGO.AddComponent<Image>().sprite = new Sprite { name = "tombe" };
            end.battleDurationText = Kit.Tmp(e, "Duration");
            end.xpReward = Reward<XPRewardManager>(e, "Xp");
            end.goldReward = Reward<RewardManager>(e, "Gold");
            end.gemReward = Reward<RewardManager>(e, "Gems");
            end.saveFailedMessage = Kit.Obj("SaveFailed", e);
            Kit.Label(end.saveFailedMessage, "Text", "La sauvegarde du combat a échoué.");
            end.winnerMusic = new AudioClip { name = "Victoire" };
            end.loserMusic = new AudioClip { name = "Défaite" };
            Kit.Button(e, "Return", "Retour au menu", lem, "onEndBattleReturnToMenuButtonClicked");
            elements.endOfBattleScreen = end;

            // What the bundles' prefabs hold that a bundle line can't: each character's spell
            // animations (in the order of its spells), its damage animation's state, the map's music
            // and ambience clips.
            Assets.Finishers[typeof(ClassesSpells)] = c => ((ClassesSpells)c).spells = SpellAnimations[c.gameObject.name].Select(spell => new ClassesSpellModel { animationPrefab = SpellAnimation(spell) }).ToList();
            Assets.Finishers[typeof(AnimationNameMapping)] = c => ((AnimationNameMapping)c).TakeDamageStr = "TakeDamage";
            Assets.Finishers[typeof(MapMusicAsset)] = c => ((MapMusicAsset)c).toPlay = new AudioClip { name = "Plaine" };
            Assets.Finishers[typeof(BackgroundSoundEffectAsset)] = c =>
            {
                ((BackgroundSoundEffectAsset)c).toPlay = new AudioClip { name = "Vent" };
                ((BackgroundSoundEffectAsset)c).volume = 0.5f;
            };
        }

        private static readonly Dictionary<string, string[]> SpellAnimations = new Dictionary<string, string[]>
        {
            { "Guerrier", new[] { "frappe", "cri" } }, { "Mage", new[] { "feu", "soin" } }, { "Bouftou", new[] { "morsure" } },
        };

        private static T Reward<T>(GameObject parent, string name) where T : RewardManager
        {
            T reward = Kit.Add<T>(name, parent);
            reward.quantityText = Kit.Tmp(reward.gameObject, "Quantity");
            return reward;
        }

        /// <summary>
        /// A spell's animation: its sound, the caster's trigger, the damage animation of the hit,
        /// an impact on the cell, a short shake, and the camera closing on the caster then back.
        /// </summary>
        private static GameObject SpellAnimation(string spell)
        {
            GameObject impact = Kit.Prefab("Impact", go => go.AddComponent<ParticleSystem>());
            return Kit.Prefab(spell, go =>
            {
                TestAnimation animation = go.AddComponent<TestAnimation>();
                animation.TotalDuration = 1;
                animation.sounds.Add(new AnimationSound { soundToPlay = new AudioClip { name = spell } });
                animation.sourceAnimations.Add(new SourceAnimation { animationType = AnimationTypeEnum.TRIGGER, triggerName = "Attack" });
                animation.targetAnimations.Add(new TargetAnimation { startTime = 0.4f, animationType = AnimationTypeEnum.TAKE_DAMAGE, targets = new List<AnimatedEntity>() });
                AnimationModel onCell = new AnimationModel { startTime = 0.4f, targetType = AnimationModel.TargetType.CELL_TARGETTED };
                onCell.prefabsToSpawn.Add(new AnimationEntity { prefabToSpawn = impact });
                animation.animations.Add(onCell);
                animation.shakes.Add(new CameraShakeAnimation { startTime = 0.4f, duration = 0.2f, magnitude = 0.1f });
                animation.camerasStatic.Add(new CameraMovingAnimation { destCoordOffset = new Vector3(0, 3, 0) });
                animation.camerasStatic.Add(new CameraMovingAnimation { startTime = 0.8f, initCamera = true });
            });
        }
    }
}
