/*
 * Drives one loading bar. getInstance returns the most recently constructed manager.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LoadingScreenManager : MonoBehaviour
{
    private static LoadingScreenManager instance;

    private float loadingPercent;
    public Slider loadingBarSlider;
    public TextMeshProUGUI loadingBarText;

    public static LoadingScreenManager getInstance()
    {
        return instance;    
    }

    public LoadingScreenManager()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void setLoadingPercent(float loadingPercent)
    {
        this.loadingPercent = loadingPercent;
        // The input is a fraction: 0.456 becomes 45.6 on the slider and 46% in the text.
        var val = loadingPercent * 100;
        var per = Mathf.RoundToInt(val);
        loadingBarSlider.value = val;
        loadingBarText.text = "Chargement en cours ... " + per + "%";
    }
}
