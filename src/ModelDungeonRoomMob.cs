/// <summary>
/// Serializable entry giving a mob id, an amount and a money range for one dungeon room.
/// </summary>
[System.Serializable]
public class ModelDungeonRoomMob
{

    public int idmob;
    public int iddungeonroom;
    public int amount;
    public int moneymin;
    public int moneymax;

    public ModelDungeonRoomMob()
    {
     
    }
   
}
