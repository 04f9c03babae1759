/*
 * Opens the support forum page in the system browser when invoked.
 */
using UnityEngine;

public class OpenSupportLink : MonoBehaviour
{
    public void OpenSupportWebPage()
    {
        Application.OpenURL("https://website.game.example/forums/");
    }
}
