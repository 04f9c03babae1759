/*
 * Serializable cell record for a map grid. x and z locate the cell, y is its height and
 * isaccessible classifies it. A teamfight of 1 or 2 marks a start cell for that team in
 * ModelMapRuntime, and an isObstacle value makes the runtime list the cell as a static obstacle.
 */
using System;

[Serializable]
public class ModelGridObject
{
    public enum IsAccessibleEnum { yes, notWalkable, isObstacle};


    public int id;
    public int idmap;
    public int x;
    public float y; // on elevation height
    public int z;
    public string assetbundlename;
    public string asset;
    public IsAccessibleEnum isaccessible;
    public int teamfight;
    public float rotx;
    public float roty;
    public float rotz;

    public ModelGridObject()
    {
    }

    public ModelGridObject(int id, int idMap, int x, float y, int z, string assetbundlename, string asset, IsAccessibleEnum isAccessible, int teamFight, float rotX, float rotY, float rotZ)
    {
        this.id = id;
        this.idmap = idMap;
        this.x = x;
        this.y = y;
        this.z = z;
        this.assetbundlename = assetbundlename;
        this.asset = asset;
        this.isaccessible = isAccessible;
        this.teamfight = teamFight;
        this.rotx = rotX;
        this.roty = rotY;
        this.rotz = rotZ;
    }
   
}
