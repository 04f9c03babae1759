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
            // The camera looks down on its target, which MapLoader puts at the map's centre.
            CameraAutoTarget target = map.autoTarget = Kit.Add<CameraAutoTarget>("CameraTarget", scene);
            target.playZoneParent = map.PlayZoneObject;
            Camera camera = Kit.Add<Camera>("Camera", target.gameObject);
            camera.tag = "MainCamera";
            camera.orthographic = true;
            camera.transform.localPosition = new Vector3(-10, 10, -10);
            camera.transform.localEulerAngles = new Vector3(35.26f, 45, 0);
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
                slot.cooldown = Kit.Obj("Cooldown", slot.gameObject, false);
                slot.text = Kit.Label(slot.gameObject, "Turns");
                slot.image = Kit.Add<Image>("Icon", slot.gameObject, false);
                bar.slots.Add(slot);
            }
            elements.actionBarSlotsManager = bar;
            elements.spellInfo = Kit.Obj("SpellInfo", ui, false);
            elements.endOfBattleScreen = Kit.Add<ResultScreenManager>("EndOfBattle", ui, false);

            lem.BattlePlayerStatusContentGO = Kit.Obj("Players", ui);
            lem.BattlePlayerStatusEntryPrefab = Kit.Prefab("Player", entry =>
            {
                PlayerStatusEntryManager status = entry.AddComponent<PlayerStatusEntryManager>();
                status.nameText = Kit.Label(entry, "Name");
                status.team1Color = Team1Color;
                status.team2Color = Team2Color;
            });
        }
    }
}
