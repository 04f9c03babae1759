/*
 * Forwards a clicked team size to the event manager's PvP subscription.
 */
using UnityEngine;

public class PvpTeamSizeSelectorManager : MonoBehaviour
{

    public LoginEventManager gameEventManager;

    public void onXPlayerClicked(int nbPlayer)
    {
        gameEventManager.onSubscribeToPvp(nbPlayer);
    }
}
