/*
 * Builds the PvP and dungeon play screens that BuildMenu created under the menu. It attaches their
 * window managers, team-size pickers and matchmaking message boxes, all reporting to lem. Each
 * size button passes its team size as an int to one shared onXPlayerClicked handler, so adding a
 * size means one more Kit.Button with a new number. MessageBox makes the same waiting box for both
 * screens: its cancel leaves the queue through lem and hides the box. lem.PlayPvpSubScreen and
 * lem.PlayDungeonSubScreen must already exist, so this runs after BuildMenu.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public partial class Scene0
    {
        /// <summary>The PvP and dungeon windows and their message boxes.</summary>
        private void BuildMatchmaking()
        {
            // A (re)connection to matchmaking sends the waiting subscription again.
            Kit.On(matchmakingClient.onConnectedEvent, lem, "onMatchmakingReconnection");

            GameObject pvp = lem.PlayPvpSubScreen;
            PvpWindowManager pvpWindow = Kit.Add<PvpWindowManager>(pvp);
            pvpWindow.gameEventManager = lem;
            Kit.Button(pvp, "Play", "Jouer", pvpWindow, "onPlayPvpClicked");
            // Built with the false flag, unlike the dungeon's TeamSize group further down.
            pvpWindow.teamSizeSelectionGameObject = Kit.Obj("TeamSize", pvp, false);
            PvpTeamSizeSelectorManager pvpSizes = Kit.Add<PvpTeamSizeSelectorManager>(pvpWindow.teamSizeSelectionGameObject);
            pvpSizes.gameEventManager = lem;
            // The PvP window keeps references to all four size buttons, though their clicks go to
            // pvpSizes with the size as argument.
            pvpWindow.button1V1Player = Kit.Button(pvpSizes.gameObject, "1v1", "1 contre 1", pvpSizes, "onXPlayerClicked", 1);
            pvpWindow.button2V2Players = Kit.Button(pvpSizes.gameObject, "2v2", "2 contre 2", pvpSizes, "onXPlayerClicked", 2);
            pvpWindow.button3V3Players = Kit.Button(pvpSizes.gameObject, "3v3", "3 contre 3", pvpSizes, "onXPlayerClicked", 3);
            pvpWindow.button4V4Players = Kit.Button(pvpSizes.gameObject, "4v4", "4 contre 4", pvpSizes, "onXPlayerClicked", 4);
            // Team control skips the size picker's handler and subscribes straight through lem.
            Kit.Button(pvpSizes.gameObject, "TeamControl", "Contrôle d'équipe", lem, "onSubscribeToPvpTeamControl");
            lem.pvpMessageBox = MessageBox("PvpMessageBox", pvp);

            GameObject dungeon = lem.PlayDungeonSubScreen;
            DungeonWindowManager dungeonWindow = Kit.Add<DungeonWindowManager>(dungeon);
            dungeonWindow.gameEventManager = lem;
            dungeonWindow.DungeonListContainer = Kit.Obj("List", dungeon);
            // Each dungeon row is a Toggle; a value change calls onEntrySelected on that row with
            // the Toggle itself as argument.
            dungeonWindow.DungeonEntryPrefab = Kit.Prefab("DungeonEntry", entry =>
            {
                DungeonEntryManager row = entry.AddComponent<DungeonEntryManager>();
                Toggle toggle = entry.AddComponent<Toggle>();
                Kit.On(toggle.onValueChanged, row, "onEntrySelected", toggle);
                row.dungeonNameText = Kit.Label(entry, "Name");
            });
            dungeonWindow.DungeonNameText = Kit.Label(dungeon, "Name");
            dungeonWindow.DungeonDescriptionText = Kit.Label(dungeon, "Description");
            dungeonWindow.playButton = Kit.Button(dungeon, "Play", "Jouer", dungeonWindow, "onPlayDungeonClicked");
            dungeonWindow.teamSizeSelectionGameObject = Kit.Obj("TeamSize", dungeon);
            DungeonTeamSizeSelectorManager dungeonSizes = Kit.Add<DungeonTeamSizeSelectorManager>(dungeonWindow.teamSizeSelectionGameObject);
            // The dungeon picker reports to the dungeon window, not to lem as the PvP picker does.
            dungeonSizes.dungeonWindowManager = dungeonWindow;
            // Dungeon sizes run from 2 to 4 players; there is no one-player button here.
            dungeonWindow.button2Players = Kit.Button(dungeonSizes.gameObject, "2Players", "2 joueurs", dungeonSizes, "onXPlayerClicked", 2);
            dungeonWindow.button3Players = Kit.Button(dungeonSizes.gameObject, "3Players", "3 joueurs", dungeonSizes, "onXPlayerClicked", 3);
            dungeonWindow.button4Players = Kit.Button(dungeonSizes.gameObject, "4Players", "4 joueurs", dungeonSizes, "onXPlayerClicked", 4);
            lem.dungeonMessageBox = MessageBox("DungeonMessageBox", dungeon);
        }

        /// <summary>A matchmaking message box: its "Content Group/Text" and a cancel button that leaves the queue.</summary>
        private GameObject MessageBox(string name, GameObject parent)
        {
            GameObject box = Kit.Obj(name, parent, false);
            Kit.Label(Kit.Obj("Content Group", box), "Text");
            // Cancel runs two handlers: lem leaves the matchmaking queue, and the box deactivates
            // itself through SetActive(false).
            Button cancel = Kit.Button(box, "Cancel", "Annuler", lem, "onCancelSubscriptionToMatchmaking");
            Kit.On(cancel.onClick, box, "SetActive", false);
            return box;
        }
    }
}
