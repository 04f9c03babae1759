using UnityEngine;

namespace Host
{
    public partial class Scene0
    {
        /// <summary>The hero choice screen and the battle scene with its camera, map and interface.</summary>
        private void BuildBattle()
        {
            lem.battleScene = Kit.Obj("BattleScene", (Transform)null, false);
        }
    }
}
