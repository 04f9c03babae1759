using UnityEngine;

/// <summary>
/// One shake of the camera with the given length and strength.
/// </summary>
[System.Serializable]
public class CameraShakeAnimation
{
    /// <summary>
    /// The start time.
    /// </summary>
    public float startTime;

    /// <summary>
    /// Duration of shake.
    /// </summary>
    public float duration = 0.5f;

    /// <summary>
    /// Magnitude of the shake.
    /// </summary>
    public float magnitude = 1f;
}
