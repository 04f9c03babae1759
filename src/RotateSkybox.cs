/*
 * Spins the skybox by setting its rotation from elapsed time each frame.
 */
using UnityEngine;

public class RotateSkybox : MonoBehaviour
{
    public float RotateSpeed = 1.2f;

    void Update()
    {
        RenderSettings.skybox.SetFloat("_Rotation", Time.time * RotateSpeed);
    }
}
