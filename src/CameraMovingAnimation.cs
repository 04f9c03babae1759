using UnityEngine;

/// <summary>
/// A camera move relative to the launcher, started at startTime.
/// </summary>
[System.Serializable]
public class CameraMovingAnimation
{
    /// <summary>
    /// The start time.
    /// </summary>
    public float startTime;

    /// <summary>
    /// The destination position offset of the camera.
    /// </summary>
    public Vector3 destCoordOffset;

    /// <summary>
    /// The destination rotation of the camera.
    /// </summary>
    public Vector3 destRot;

    /// <summary>
    /// Wether to init the camera position with its current position
    /// </summary>
    public bool initCamera;
    /// <summary>
    /// Lets a static move take the launcher's facing into account.
    /// </summary>
    public bool faceOrientation;

    /// <summary>
    /// Duration of movement.
    /// </summary>
    public float duration = 0.5f;
}
