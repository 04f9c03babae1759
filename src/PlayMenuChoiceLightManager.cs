/*
 * Fades two lights between a dim and a bright intensity as the pointer hovers one of two menu
 * choices. The button scripts call the enter and exit methods, which set at most one highlight
 * flag. Each frame, Update moves each choice's fraction toward 1 or 0 at highlightSpeed per
 * second, clamps it, and blends the light intensity from it.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayMenuChoiceLightManager : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        pvmIntensityPercent = 0.0f;
        pvpIntensityPercent = 0.0f;
        highlightPvm = false;
        highlightPvp = false;
    }

    public void mouseEnterPvm()
    {
        highlightPvm = true;
        highlightPvp = false;
    }

    /// <summary>
    /// Exiting clears both flags, so both lights fade back to the dim intensity.
    /// </summary>
    public void mouseExitPvm()
    {
        highlightPvm = false;
        highlightPvp = false;
    }

    public void mouseEnterPvp()
    {
        highlightPvp = true;
        highlightPvm = false;
    }

    public void mouseExitPvp()
    {
        highlightPvp = false;
        highlightPvm = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (highlightPvm)
        {
            if (pvmIntensityPercent < 1.0f)
            {
                // With highlightSpeed 2, a fade from 0 to 1 takes half a second; a step may
                // overshoot 1, which the clamp below corrects.
                pvmIntensityPercent = pvmIntensityPercent + highlightSpeed * Time.deltaTime;
            }
        }
        else
        {
            if (pvmIntensityPercent > 0.0f)
            {
                pvmIntensityPercent = pvmIntensityPercent - highlightSpeed * Time.deltaTime;
            }
        }

        if (highlightPvp)
        {
             if (pvpIntensityPercent < 1.0f)
             {
                 pvpIntensityPercent = pvpIntensityPercent + highlightSpeed * Time.deltaTime;
             }
        }
        else
        {
            if (pvpIntensityPercent > 0.0f)
            {
                pvpIntensityPercent = pvpIntensityPercent - highlightSpeed * Time.deltaTime;
            }
        }

        // Clamping after the step keeps each fraction in 0 to 1, so intensity stays between the
        // two configured values.
        if (pvmIntensityPercent > 1.0f)
        {
            pvmIntensityPercent = 1.0f;
        }

        if (pvmIntensityPercent < 0.0f)
        {
            pvmIntensityPercent = 0.0f;
        }

        if (pvpIntensityPercent > 1.0f)
        {
            pvpIntensityPercent = 1.0f;
        }

        if (pvpIntensityPercent < 0.0f)
        {
            pvpIntensityPercent = 0.0f;
        }

        // Linear blend: with dim 1, bright 3 and fraction 0.5, intensity is 1 + 2 * 0.5 = 2.
        PvmLight.intensity = notHighlightedIntensity + (highlightedIntensity - notHighlightedIntensity) * pvmIntensityPercent;
        PvpLight.intensity = notHighlightedIntensity + (highlightedIntensity - notHighlightedIntensity) * pvpIntensityPercent;
    }

    public Light PvmLight;
    public Light PvpLight;
    public float notHighlightedIntensity;
    public float highlightedIntensity;
    private float pvmIntensityPercent;
    private float pvpIntensityPercent;
    private bool highlightPvm;
    private bool highlightPvp;
    public float highlightSpeed;
}
