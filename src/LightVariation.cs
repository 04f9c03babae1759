/*
 * Makes a Light's intensity swing as a cosine around its starting value by up to variationDelta,
 * with random phase and speed per instance.
 */
using UnityEngine;

public class LightVariation : MonoBehaviour {
	
	private Light lightConcerned;
	private float baseIntensity;
	private float baseOffset;
	private float variationSpeedRand;
	public float variationDelta;
	public float variationSpeed;
	
	// Use this for initialization
	void Start ()
	{
		lightConcerned = GetComponent<Light>();
		if (lightConcerned != null)
		{
			baseIntensity = lightConcerned.intensity;
			baseOffset = Random.Range(-0.5f, 0.5f);

			// Speed jitter is up to 30% of variationSpeed either way: 2 adds a value in [-0.6,
			// 0.6].
			variationSpeedRand = Random.Range(-variationSpeed * 0.3f, variationSpeed * 0.3f);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (lightConcerned != null)
		{
			lightConcerned.intensity = baseIntensity + Mathf.Cos(Time.time * (variationSpeed + variationSpeedRand) + baseOffset) * variationDelta;
		}
	}
}
