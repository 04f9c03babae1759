/*
 * Opens the subscription page in the system browser when invoked.
 */
using UnityEngine;

public class OpenSubscribeLink : MonoBehaviour
{
    public void OpenSubscribeWebPage()
    {
        Application.OpenURL("https://subscribe.game.example");
    }
}
