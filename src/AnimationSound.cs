using UnityEngine;

/// <summary>
/// A sound clip played once the sequence time passes startTime.
/// </summary>
[System.Serializable]
public class AnimationSound
{
    /// <summary>
	/// The start time.
	/// </summary>
    public float startTime;

    /// <summary>
    /// Sound
    /// </summary>
    public AudioClip soundToPlay;

    public float volume = 1;
}
