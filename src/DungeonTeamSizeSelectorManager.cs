/*
 * Forwards a team-size button's player count to the dungeon window's matchmaking subscription.
 */
using UnityEngine;

public class DungeonTeamSizeSelectorManager : MonoBehaviour
{
    public DungeonWindowManager dungeonWindowManager;

    public void onXPlayerClicked(int nbPlayer)
    {
        dungeonWindowManager.subscribeToMatchmaking(nbPlayer);
    }
}
