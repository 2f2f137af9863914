/*
 * Pushes this object's fog settings into its renderer's shared material every frame, so changes to
 * the public properties show up on the next frame. Height and visibility are sent as reciprocals,
 * and Awake records their starting values before the first push so other code can read them back
 * later.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class BravaNiaAtmosphericSphericalFogVolume : MonoBehaviour
{
	[SerializeField]
	private float _height = 80f;
	[SerializeField]
	private float _visibility = 200f;
	[SerializeField]
	private float _inscatteringIntensity = 2f;
	[SerializeField]
	private Texture2D _lookupTexture;

	private float _originalHeight;
	private float _originalVisibility;

	private Material _material;

	public float Height {
		get {
			return _height;
		}
		set {
			_height = value;
		}
	}
	
	public float Visibility {
		get {
			return _visibility;
		}
		set {
			_visibility = value;
		}
	}

	public float OriginalHeight { get { return _originalHeight; } }
	public float OriginalVisibility { get { return _originalVisibility; } }

	void Awake()
	{
		_originalHeight = _height;
		_originalVisibility = _visibility;

		_material = GetComponent<Renderer>().sharedMaterial;

		InitializeShader();
	}
	
	void Update() {
		InitializeShader();
	}
	
	void InitializeShader()
	{
		// With the default height of 80 the shader receives 1/80 = 0.0125.
		_material.SetFloat("_Height", 1.0f / _height);
		_material.SetFloat("_StartDistance", 1.0f / _visibility);
		_material.SetFloat("_InscatteringIntensity", _inscatteringIntensity);
		_material.SetTexture("_LUT", _lookupTexture);
	}
	
	public void SetStorm(bool value)
	{
		// Enabling one keyword and disabling the other leaves exactly one of STORM_ON and
		// STORM_OFF set on the shared material.
		_material.EnableKeyword(value ? "STORM_ON" : "STORM_OFF");
		_material.DisableKeyword(value ? "STORM_OFF" : "STORM_ON");
	}
}
