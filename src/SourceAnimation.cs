using UnityEngine;

/// <summary>
/// An animation or trigger played on the launcher.
/// </summary>
[System.Serializable]
public class SourceAnimation {

	/// <summary>
	/// The start time.
	/// </summary>
	public float startTime;

	public AnimationTypeEnum animationType;

	/// <summary>
	/// Used only when animationType is TRIGGER.
	/// </summary>
	public string triggerName;
}
