/// <summary>
/// Serializable pairing of a mob id with a spell id and numspell.
/// </summary>
[System.Serializable]
public class ModelMobSpell
{

    public int idmob;
    public int idspell;
    public int numspell;

    public ModelMobSpell()
    {

    }
   
}
