/*
 * Serializable record of a player's chosen hero ids and lock state.
 */
using System.Collections.Generic;

[System.Serializable]
public class HeroesChoiceModel
{
    public string playerPseudo;
    public List<int> heroesIds = new List<int>();
    public bool choiceLocked;
}
