using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An animation played on every listed target; damaged entities are appended when the sequence is
/// initialized.
/// </summary>
[System.Serializable]
public class TargetAnimation {
	/// <summary>
	/// The start time.
	/// </summary>
	public float startTime;

	public AnimationTypeEnum animationType;

	public List<AnimatedEntity> targets;
}
