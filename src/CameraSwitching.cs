/*
 * Makes the main camera orthographic while enabled, and perspective again when disabled.
 */
using UnityEngine;

public class CameraSwitching : MonoBehaviour
{
    void OnEnable()
    {
        Camera.main.orthographic = true;
    }

    private void OnDisable()
    {
        Camera.main.orthographic = false;
    }
}
