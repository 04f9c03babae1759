/*
 * Opens the team-size selector for PvP and passes a chosen size on to matchmaking subscription.
 * Every frame, all four size buttons follow canSubscribeToMatchmaking.
 */
using UnityEngine;
using UnityEngine.UI;

public class PvpWindowManager : MonoBehaviour
{

    public LoginEventManager gameEventManager;

    public GameObject teamSizeSelectionGameObject;

    public Button button1V1Player;
    public Button button2V2Players;
    public Button button3V3Players;
    public Button button4V4Players;


    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void onPlayPvpClicked()
    {
        Debug.Log("Play pvp button clicked, select team size ...");
        // Deactivating first makes the selector's OnEnable run again, even when it is already
        // open.
        teamSizeSelectionGameObject.SetActive(false);
        teamSizeSelectionGameObject.SetActive(true);
    }

    public void subscribeToMatchmaking(int nbPlayer)
    {
        Debug.Log("Play dungeon button clicked ...");
        gameEventManager.onSubscribeToPvp(nbPlayer);
    }

    // Update is called once per frame
    void Update()
    {
        // The four buttons are all enabled or disabled by the same check.
        button1V1Player.interactable = gameEventManager.canSubscribeToMatchmaking();
        button2V2Players.interactable = gameEventManager.canSubscribeToMatchmaking();
        button3V3Players.interactable = gameEventManager.canSubscribeToMatchmaking();
        button4V4Players.interactable = gameEventManager.canSubscribeToMatchmaking();
    }
}
