using UnityEngine;

[RequireComponent(typeof(Atmosphere))]
public class AtmosphereClouds : Singleton<AtmosphereClouds> 
{
	/// <summary>
	/// Controls the cloud color, raindrops, and placement.
	/// </summary>
	[SerializeField]
	private GameObject				_cloudsGameObject;

	/// <summary>
	/// Controls the cloud color. Should be a child of overall clouds.
	/// </summary>
	[SerializeField]
	private Renderer				_cloudsRenderer;

	/// <summary>
	/// Color of clouds.
	/// </summary>
	[SerializeField]
	private Gradient				_cloudColor;

	private Atmosphere				_atmosphere;

	#region MONO
	void Start()
	{
		_atmosphere = Singleton<Atmosphere>.Instance;
	}

	void Update()
	{
		// TimeOfDay runs in hours over 0 to 24, so scaling by 1/24 maps it onto the gradient's 0
		// to 1 key range; hour 6 samples at 0.25.
		Color cloudColor = _cloudColor.Evaluate( ( 1 / 24.0f ) * _atmosphere.TimeOfDay );
		// Setting the shared material tints every renderer that uses it, not just this one.
		_cloudsRenderer.sharedMaterial.SetColor( "_CloudColor", cloudColor );
	}
	#endregion
}
