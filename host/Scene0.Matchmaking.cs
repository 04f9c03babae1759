using UnityEngine;

namespace Host
{
    public partial class Scene0
    {
        /// <summary>The PvP and dungeon windows and their message boxes.</summary>
        private void BuildMatchmaking()
        {
            lem.dungeonMessageBox = Kit.Obj("DungeonMessageBox", lem.PlayDungeonSubScreen, false);
            Kit.Label(Kit.Obj("Content Group", lem.dungeonMessageBox), "Text");
            lem.pvpMessageBox = Kit.Obj("PvpMessageBox", lem.PlayPvpSubScreen, false);
            Kit.Label(Kit.Obj("Content Group", lem.pvpMessageBox), "Text");
        }
    }
}
