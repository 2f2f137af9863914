using UnityEngine;

public class FireFlicker : MonoBehaviour {

	[SerializeField] private float _minIntensity;
	[SerializeField] private float _maxIntensity;

	private float _random;

	private Light _light;

	// Use this for initialization
	void Start ()
	{

		_light = GetComponent<Light>();
		// A random row of the noise field, so lights started together flicker differently.
		_random = Random.Range(0.0f, int.MaxValue);

	}

	// Update is called once per frame
	void Update ()
	{

		// Samples noise at 5 units per second; PerlinNoise returns values roughly between 0 and 1,
		// so intensity stays near the min to max range.
		float noise = Mathf.PerlinNoise(_random, Time.time * 5);
		_light.intensity = Mathf.Lerp(_minIntensity, _maxIntensity, noise);

	}

}
