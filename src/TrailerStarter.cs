/*
 * Loads the scene at build index 1 when StartTrailer is called.
 */
using UnityEngine;

public class TrailerStarter : MonoBehaviour
{
    public void StartTrailer()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(1);
    }
}
