using UnityEngine;

/// <summary>
/// Music player built on two AudioSources: CrossFade starts the new clip on the idle source and
/// fades it in while the playing one fades out, so music changes without a cut.
/// </summary>
public class DoubleAudioSource : MonoBehaviour
{
    private AudioSource[] sources;
    private int current;
    private float fadeDelay;
    private float fadeDuration;
    private float fadeTime;
    private float targetVolume;
    private float startVolume;
    private bool fading;

    void Awake()
    {
        AudioSource first = GetComponent<AudioSource>();
        sources = new[] { first != null ? first : gameObject.AddComponent<AudioSource>(), gameObject.AddComponent<AudioSource>() };
    }

    /// <summary>
    /// The new clip loops unless setLoop(false) says otherwise. The fade starts after
    /// delayBeforeCrossFade seconds.
    /// </summary>
    public void CrossFade(AudioClip clip, float maxVolume, float fadingTime, float delayBeforeCrossFade = 0)
    {
        startVolume = sources[current].volume;
        current = 1 - current;
        AudioSource incoming = sources[current];
        incoming.clip = clip;
        incoming.loop = true;
        incoming.volume = 0;
        incoming.Play();
        targetVolume = maxVolume;
        fadeDelay = delayBeforeCrossFade;
        fadeDuration = fadingTime;
        fadeTime = 0;
        fading = true;
    }

    public void setLoop(bool loop)
    {
        sources[current].loop = loop;
    }

    void Update()
    {
        if (!fading)
        {
            return;
        }
        fadeTime += Time.deltaTime;
        float t = fadeDuration <= 0 ? 1 : Mathf.Clamp01((fadeTime - fadeDelay) / fadeDuration);
        if (fadeTime < fadeDelay)
        {
            return;
        }
        sources[current].volume = Mathf.Lerp(0, targetVolume, t);
        sources[1 - current].volume = Mathf.Lerp(startVolume, 0, t);
        if (t >= 1)
        {
            sources[1 - current].Stop();
            fading = false;
        }
    }
}
