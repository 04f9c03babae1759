using UnityEngine;

/// <summary>
/// Starts the movement of either the launcher or the targets; see how TestAnimation counts these.
/// </summary>
[System.Serializable]
public class MovedEntityAnimation
{
    /// <summary>
    /// The start time.
    /// </summary>
    public float startTime;

    /// <summary>
    /// Duration of movement.
    /// </summary>
    public float duration;

    /// <summary>
    /// What's the entity type to animate
    /// </summary>
    public MovedEntityAnimationType applyToEntityType;
}
