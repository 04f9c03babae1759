/*
 * Serializable room record that belongs to a dungeon through iddungeon and to a map through idmap,
 * and carries its list of mob entries.
 */
using System.Collections.Generic;

[System.Serializable]
public class ModelDungeonRoom
{

    public int id;
    public int iddungeon;
    public int numroom;
    public int idmap;
    public string name;
    public List<ModelDungeonRoomMob> modeldungeonroommobs;

    public ModelDungeonRoom()
    {
        this.modeldungeonroommobs = new List<ModelDungeonRoomMob>();
    }

    public ModelDungeonRoom(ModelDungeonRoom toCopy)
    {
        this.copy(toCopy);
    }

    /// <summary>
    /// Copies only the five scalar fields and leaves modeldungeonroommobs untouched. The copy
    /// constructor skips the parameterless one, so that list stays null.
    /// </summary>
    public void copy(ModelDungeonRoom model)
    {
        id = model.id;
        iddungeon = model.iddungeon;
        numroom = model.numroom;
        idmap = model.idmap;
        name = model.name;
    }

}
