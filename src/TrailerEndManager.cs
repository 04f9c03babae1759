/*
 * Loads the scene at build index 0 when GoToMenu is called.
 */
using UnityEngine;

public class TrailerEndManager : MonoBehaviour
{

    public void GoToMenu()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
    }
}
