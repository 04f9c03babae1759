/*
 * Serializable map definition holding the map's grid position, PVP flag and lock state, plus its
 * decorations, grid objects and teleports. The name field stores a key that the Name getter
 * translates through LangLoader.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ModelMap
{
    public enum CanBePVPEnum {yes,no};

    public int id;
    [SerializeField]
    public string name;
    public CanBePVPEnum canbepvp;
    public int x;
    public int y;
    public bool locked;
    public List<ModelDecoration> modelDecorations;
    public List<ModelGridObject> modelGridObjects;
    public List<ModelGridTeleport> modelGridTeleports;

    public string Name 
    { 
        set 
        {
            this.name = value;
        }
        get
        {
            return LangLoader.getInstance().getValue(this.name);
        }
    }

    public ModelMap()
    {
        this.id = 0;
        this.Name = "";
        this.canbepvp = CanBePVPEnum.yes;
        this.x = 0;
        this.y = 0;
        this.locked = false;
        this.modelDecorations = new List<ModelDecoration>();
        this.modelGridObjects = new List<ModelGridObject>();
        this.modelGridTeleports = new List<ModelGridTeleport>();
    }

    /// <summary>
    /// Unlike the parameterless constructor, this one leaves the three lists null, and it stores
    /// the z argument in y.
    /// </summary>
    public ModelMap(int idMap, string name, int x, int z, CanBePVPEnum canBePVP = CanBePVPEnum.yes)
    {
        this.id = idMap;
        this.Name = name;
        this.x = x;
        this.y = z;
        this.canbepvp = canBePVP;
    }

   
}
