/// <summary>
/// Serializable pairing of a hero id with a spell id and numspell.
/// </summary>
[System.Serializable]
public class ModelHeroSpell
{

    public int idhero;
    public int idspell;
    public int numspell;

    public ModelHeroSpell()
    {

    }
   
}
