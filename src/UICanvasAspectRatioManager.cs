/*
 * Re-tunes the CanvasScaler on this object whenever the screen size changes, checked after each
 * frame's updates.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICanvasAspectRatioManager : MonoBehaviour
{
    CanvasScaler scaler;
    private Vector2 lastResolution;

    void Start()
    {
        scaler = GetComponent<CanvasScaler>();
    }

    void LateUpdate()
    {
        if (scaler != null)
        {
            Vector2 currentRes = new Vector2(Screen.width, Screen.height);
            if (lastResolution != currentRes)
            {
                ApplyGoodFitStrategy(currentRes);
            }

            lastResolution = currentRes;
        }
    }

    private void ApplyGoodFitStrategy(Vector2 currentRes)
    {
        float ratio = currentRes.x / currentRes.y;

        // Wider than 1.75, e.g. 1920x1080 at 1.78, matches height; narrower, such as 1600x1200 at
        // 1.33, matches width.
        if (ratio > 1.75)
        {
            scaler.matchWidthOrHeight = 1;
        }
        else
        {
            scaler.matchWidthOrHeight = 0;
        }
    }
}
