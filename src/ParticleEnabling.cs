using UnityEngine;

public class ParticleEnabling : MonoBehaviour
{
    public GameObject gameUIEvent;
    private LoginEventManager loginEventManager;
    private ParticleSystem particle;
    // Start is called before the first frame update
    void Start()
    {
        particle = GetComponent<ParticleSystem>();
        loginEventManager = gameUIEvent.GetComponent<LoginEventManager>();
    }

    // Update is called once per frame
    void Update()
    {
        // The flag is polled every frame, so the particles follow the setting within one frame.
        if(particle != null && loginEventManager != null){
            // Play or Stop is called every frame, not just when the flag changes.
            if (loginEventManager.settingButtonParticleIsPlaying) {
                particle.Play();
            }
            else
            {
                particle.Stop();
            }
        }
    }
}
