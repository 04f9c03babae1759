/*
 * Asks the AudioManager to switch to this map's looping clip, retrying every frame until the
 * manager exists, then stops after one successful request.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapMusicAsset : MonoBehaviour
{
    public AudioClip toPlay;
    public float volume = 1;
    private bool callSuccess = false;

    void Start()
    {
        startMusicIfNotStarted();
    }

    void Update()
    {
        startMusicIfNotStarted();
    }

    private void startMusicIfNotStarted()
    {
        if(!callSuccess && AudioManager.getInstance() != null)
        {
            AudioManager.getInstance().changeMusic(toPlay, volume);
            callSuccess = true;
        }
    }
}
