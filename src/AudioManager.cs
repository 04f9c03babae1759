/*
 * Keeps a static reference to the latest started instance and sends every music change through its
 * DoubleAudioSource cross-fade. Update polls the downloading screen until it reports done, then
 * loads the menu clip from the map bundle and fades it in once; clips passed to changeMusic are
 * set to loop.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class AudioManager : MonoBehaviour
{
    private static AudioManager instance;
    private AudioClip menuMusic;
    private DoubleAudioSource doubleAudioSource;

    public static AudioManager getInstance()
    {
        return instance;
    }

    /// <summary>
    /// Becomes true once the menu music has started, so the bundle load in Update runs only one
    /// time.
    /// </summary>
    bool suus = false;

    // Start is called before the first frame update
    void Start()
    {
        instance = this;
        doubleAudioSource = GetComponent<DoubleAudioSource>();
    }

    // Update is called once per frame
    void Update()
    {
        if(!suus 
            && DownloadingScreenManager.getInstance() != null 
            && DownloadingScreenManager.getInstance().isDone)
        {
            menuMusic = DownloadingScreenManager.getInstance().getMapAssetBundle()["musics_base"].LoadAsset<AudioClip>("Dreamland (loop)");
            doubleAudioSource.CrossFade(menuMusic, 1, 5, 1);
            suus = true;
        }
    }

    public void switchToMenuMusic()
    {
        doubleAudioSource.CrossFade(menuMusic, 1, 3);
    }

    public void changeMusic(AudioClip toPlay, float maxVolume = 1, float fadingTime = 3)
    {
        doubleAudioSource.CrossFade(toPlay, maxVolume, fadingTime);
        setLoop(true);
    }

    public void setLoop(bool bLoop)
    {
        doubleAudioSource.setLoop(bLoop);
    }

}
