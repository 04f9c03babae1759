/*
 * Serializable link from a source cell (xsrc, zsrc) on map idmapsrc to a destination cell (xdest,
 * zdest) on map idmapdest.
 */
using System;

[Serializable]
public class ModelGridTeleport
{

    public int xsrc;
    public int zsrc;
    public int idmapsrc;

    public int xdest;
    public int zdest;
    public int idmapdest;

    public ModelGridTeleport()
    {

    }

    public ModelGridTeleport(int xSrc, int zSrc, int idMapSrc, int xDest, int zDest, int idMapDest)
    {
        this.xsrc = xSrc;
        this.zsrc = zSrc;
        this.idmapsrc = idMapSrc;
        this.xdest = xDest;
        this.zdest = zDest;
        this.idmapdest = idMapDest;
    }
    
}
