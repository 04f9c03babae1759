using UnityEngine;

/// <summary>
/// One visual effect to spawn, with its offset and scale applied after instantiation.
/// </summary>
[System.Serializable]
public class AnimationEntity {

	/// <summary>
	/// The prefab to spawn.
	/// </summary>
	public GameObject prefabToSpawn;

	/// <summary>
	/// The offset coordinates.
	/// </summary>
	public Vector3 offset;

	/// <summary>
	/// The rotation.
	/// </summary>
	public Vector3 rotation;

	/// <summary>
	/// The scale.
	/// </summary>
	public Vector3 scale = Vector3.one;
}
