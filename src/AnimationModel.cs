using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A timed group of effects spawned on one kind of target once the sequence time passes startTime.
/// </summary>
[System.Serializable]
public class AnimationModel {

	/// <summary>
	/// The start time.
	/// </summary>
	public float startTime;

	/// <summary>
	/// The prefabs to spawn.
	/// </summary>
	public List<AnimationEntity> prefabsToSpawn = new List<AnimationEntity>();

	/// <summary>
	/// The type of the target.
	/// </summary>
	public TargetType targetType;

	/// <summary>
	/// Should we exclude the launcher from the targets ?
	/// </summary>
	public bool excludeLauncherFromTargetEvenIfTargetted;
	/// <summary>
	/// Limits spawning to entities that are also in the damaged list.
	/// </summary>
	public bool onlyOnDamagedEntity;
	/// <summary>
	/// Flight time used only by TARGET_PROJECTILE.
	/// </summary>
	public float secondsForTrajectory;
	/// <summary>
	/// When set, the effect is moved up to the anchor's parent after spawning, so it stops
	/// following the anchor.
	/// </summary>
	public bool detachedFromLauncher;
	/// <summary>
	/// When set, the offset is added in world axes instead of the anchor's local axes.
	/// </summary>
	public bool relativeToWorld;

	/// <summary>
	/// The type of the target.
	/// </summary>
	public enum TargetType {
		LAUNCHER,
		TARGET,
		CELL_TARGETTED,
		ALLY,
		HEALED,
		TARGET_PROJECTILE
	}
}
