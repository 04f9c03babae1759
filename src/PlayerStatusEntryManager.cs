using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Team 1 and 2 get their colors; any other team id shows white.
/// </summary>
public class PlayerStatusEntryManager : MonoBehaviour
{
    public Text nameText;
    public string pseudo;
    public int teamId;
    public bool status;
    public Color team1Color;
    public Color team2Color;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {

        nameText.text = pseudo + " (" + (status ? "connecté" : "déconnecté") + ")";
        nameText.color = teamId == 1 ? team1Color : teamId ==2 ? team2Color : Color.white;

    }
}
