/*
 * Plain serializable record of one battle entity: id, mob flag, class, team, x and y position,
 * parent entity id and pseudo. The battle message parser builds these from comma-separated entity
 * fields.
 */
using System;
using UnityEngine;

[Serializable]
public class BattleEntityModel
{
    #region Attributes

    public int entityId;
    public bool isMob;
    public int classId;
    public int teamId;
    public int x;
    public int y;
    public int parentEntityId;
    public string pseudo;

    #endregion

    public BattleEntityModel(int entityId, bool isMob, int classId, int teamId, int x, int y, int parentEntityId, string pseudo)
    {
        this.entityId = entityId;
        this.isMob = isMob;
        this.classId = classId;
        this.teamId = teamId;
        this.x = x;
        this.y = y;
        this.parentEntityId = parentEntityId;
        this.pseudo = pseudo;
    }
}
