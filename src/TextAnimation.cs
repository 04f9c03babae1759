using UnityEngine;

/// <summary>
/// A timed text line in two languages.
/// </summary>
[System.Serializable]
public class TextAnimation {
	/// <summary>
	/// The start time.
	/// </summary>
	public float startTime;

	/// <summary>
	/// The text to display.
	/// </summary>
	public string valueFR;
	public string valueEN;

	/// <summary>
	/// Duration of text.
	/// </summary>
	public float duration = 0.5f;
}
