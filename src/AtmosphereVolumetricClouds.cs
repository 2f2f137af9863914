/*
 * Renders a cloud material into a 512×512 texture and publishes it as the global shader texture
 * _VolClouds, so any shader can sample it. Awake creates the material and target, and OnDestroy
 * releases them.
 */
using UnityEngine;

public class AtmosphereVolumetricClouds : MonoBehaviour {

	[SerializeField]
	Material _material;
	[SerializeField]
	RenderTexture _target;
	[SerializeField]
	Texture2D _noiseTexture;
	
	int _frames = 0;

	// Properties
	public Material Material {
		get { return _material; }
	}

	void Awake() {
		_material = new Material( Shader.Find("Custom/VolumetricClouds") );
		_target = new RenderTexture( 512, 512, 0, RenderTextureFormat.ARGB32 );
		_target.isPowerOfTwo = true;
	}
	

	void OnDestroy() {
		BravaNia.Destroy( _material );
		BravaNia.Destroy( _target );
	}
	

	void Update () {
		_frames += 1;
		// The counter resets after each render, so the blit runs on every second frame.
		if( _frames == 2 )
		{
			_material.SetTexture( "_NoiseTex", _noiseTexture );
			Graphics.Blit( null, _target, _material );
			Shader.SetGlobalTexture( "_VolClouds", _target );
			_frames = 0;
		}
	}
}
