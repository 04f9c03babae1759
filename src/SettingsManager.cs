/*
 * Applies and saves the player's audio and graphics settings. Each change handler sets a mixer
 * parameter or quality setting and writes the value to PlayerPrefs. initialize reads the saved
 * values, falling back to defaults, and runs the handlers once so the saved state takes effect at
 * launch. The quality handler reapplies the frame rate cap, so the vSync selector must hold a
 * valid index when it runs.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;

public class SettingsManager : MonoBehaviour
{
    public AudioMixer mixer;
    public Slider musicVolumeSlider;
    public Slider spellVolumeSlider;
    public SelectFieldManager presetQualitySelector;
    public RenderPipelineAsset[] presetQualities;
    public SelectFieldManager graphicsVSyncSelector;


    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }


    public void onMusicLevelVolumeChanged(float value)
    {
        // The value goes to the mixer parameter of the same name and is stored under that name.
        mixer.SetFloat("musicVolume", value);
        PlayerPrefs.SetFloat("musicVolume", value);
    }

    public void onSpellEffectLevelVolumeChanged(float value)
    {
        mixer.SetFloat("spellVolume", value);
        PlayerPrefs.SetFloat("spellVolume", value);
    }

    public void onQualityPresetChanged(int value)
    {
        presetQualitySelector.selectValueByIndex(value, true);
        // Indexes 0 to 5 select both a quality level and the matching pipeline asset. Other values
        // change nothing but are still stored.
        if (value >= 0 && value <= 5)
        {
            QualitySettings.SetQualityLevel(value);
            QualitySettings.renderPipeline = presetQualities[value];
        }

        PlayerPrefs.SetInt("presetQuality", value);
        // Quality levels carry their own vSync setting, so the frame cap is set again after
        // switching.
        onVSyncChanged(graphicsVSyncSelector.getSelectedIndex());
       
    }

    private RenderPipelineAsset getDefaultGraphicsSettings()
    {
        var newSettings = new UniversalRenderPipelineAsset();

        newSettings.supportsCameraDepthTexture = true;
        newSettings.supportsCameraOpaqueTexture = true;
        newSettings.supportsHDR = true;

        newSettings.msaaSampleCount = 0; // off
        newSettings.renderScale = 1; // off

        newSettings.shadowDistance = 0; // off

        return newSettings;
    }

    public void onVSyncChanged(int value)
    {
        graphicsVSyncSelector.selectValueByIndex(value, true);

        // vSync is turned off because Unity ignores targetFrameRate while vSyncCount is above 0.
        QualitySettings.vSyncCount = 0;  

        switch (value)
        {
            // 24 fps
            case 0:
                Application.targetFrameRate = 24;
                break;
            // 30 fps
            case 1:
                Application.targetFrameRate = 30;
                break;
            // 60 fps
            case 2:
                Application.targetFrameRate = 60;
                break;
            // 72 fps
            case 3:
                Application.targetFrameRate = 72;
                break;
            // 144 fps
            case 4:
                Application.targetFrameRate = 144;
                break;
            // 240 fps
            case 5:
                Application.targetFrameRate = 240;
                break;
            // Unlimited
            case 6:
                Application.targetFrameRate = 10000;
                break;
        }

        // An index outside 0 to 6 leaves the frame rate as it was and is not saved.
        if (value >= 0 && value <= 6)
        {
            PlayerPrefs.SetInt("vsync", value);
        }

    }


    internal void initialize() {
        // Defaults when nothing is saved: music -10, spell 0, preset 2, and frame cap index 2,
        // which is 60 fps.
        musicVolumeSlider.value = PlayerPrefs.GetFloat("musicVolume", -10);
        spellVolumeSlider.value = PlayerPrefs.GetFloat("spellVolume", 0);
        int presetQuality = PlayerPrefs.GetInt("presetQuality", 2);
        int vsync = PlayerPrefs.GetInt("vsync", 2);

        onMusicLevelVolumeChanged(musicVolumeSlider.value);
        onSpellEffectLevelVolumeChanged(spellVolumeSlider.value); 
        onQualityPresetChanged(presetQuality);
        onVSyncChanged(vsync);
    }
}
