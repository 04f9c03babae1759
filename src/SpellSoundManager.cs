using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SpellSoundManager : MonoBehaviour
{

    /// <summary>
    /// Null until Start runs; the last Start wins if several exist.
    /// </summary>
    private static SpellSoundManager instance;
    private AudioSource spellSoundAudioSource;

    public static SpellSoundManager getInstance()
    {
        return instance;
    }

    // Start is called before the first frame update
    void Start()
    {
        instance = this;
        spellSoundAudioSource = GetComponent<AudioSource>();
    }

    // Update is called once per frame
    void Update()
    {
        if(instance == null)
        {
            instance = this;
        }
    }

    public void PlaySound(AudioClip sound, float volume)
    {
        // PlayOneShot lets spell sounds overlap on the one source without cutting each other off.
        spellSoundAudioSource.PlayOneShot(sound, volume);
    }
}
