/*
 * Plays the assigned clip on this object's own AudioSource, looping at the configured volume, as
 * soon as the component starts.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class BackgroundSoundEffectAsset : MonoBehaviour
{
    public AudioClip toPlay;
    public float volume = 1;
    private AudioSource _source;

    void Start()
    {
        _source = GetComponent<AudioSource>();
        if (_source != null)
        {
            _source.clip = toPlay;
            _source.loop = true;
            _source.volume = volume;
            _source.Play();
        }
    }
}
