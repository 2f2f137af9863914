/*
 * Applies a full-screen fog material as an image effect. Each frame it works out the four
 * view-frustum corner rays in world orientation and passes them to the shader, along with the
 * camera-to-world matrix. Awake picks the shader variant from the game state. SetCaustics switches
 * the caustics variant at runtime.
 */
using UnityEngine;

[RequireComponent( typeof(Camera) )]
public class BravaNiaVolumetricFog : MonoBehaviour {

	private Camera _camera;
	private Material _material;
	private Shader _shader;
	private RenderTexture _blit;
	
	/// <summary>
	/// These defaults are overwritten from the camera at the start of every OnRenderImage.
	/// </summary>
	private float CAMERA_NEAR = 0.5f;
	private float CAMERA_FAR = 50.0f;
	private float CAMERA_FOV = 60.0f;
	private float CAMERA_ASPECT_RATIO = 1.333333f;
	
	void Awake()
	{
		_camera = GetComponent<Camera>();
		_shader = Shader.Find("BravaNia/Post Effects/Volumetric Fog");
		if( ! _shader )
		{
			Debug.LogError("BravaNiaVolumetricFog::Start(): No fog shader found. Volumetric fog has been disabled.", this );
			// Disabling the component stops OnRenderImage, so the missing material is never used
			// for a blit.
			enabled = false;
			return;
		}
		
		_material = new Material( _shader );
		// The variant is chosen once here and is not updated if Game.State changes later.
		_material.EnableKeyword( Game.State == GameState.INTRO ? "INTRO" : "INGAME" );
		_material.DisableKeyword( Game.State == GameState.INTRO ? "INGAME" : "INTRO" );
	
		_blit = new RenderTexture( Screen.width, Screen.height, 0, RenderTextureFormat.Default );
    }
	
	void OnDestroy()
	{
		BravaNia.DestroyImmediate( _blit, false );
		BravaNia.DestroyImmediate( _material, false );
	}

	public void SetCaustics( bool caustics )
	{
		// Enabling one keyword and disabling its pair leaves exactly one variant active. This
		// needs the material that Awake creates.
		_material.EnableKeyword( caustics ? "CAUSTICS_ON" : "CAUSTICS_OFF" );
		_material.DisableKeyword( caustics ? "CAUSTICS_OFF" : "CAUSTICS_ON" );
	}

	/// <summary>
	/// Runs after opaque geometry and before transparent objects are drawn.
	/// </summary>
	[ImageEffectOpaque]
	void OnRenderImage(RenderTexture source, RenderTexture destination)
	{	
		CAMERA_NEAR = _camera.nearClipPlane;
		CAMERA_FAR = _camera.farClipPlane;
		CAMERA_FOV = _camera.fieldOfView;
		CAMERA_ASPECT_RATIO = _camera.aspect;
		
        Matrix4x4 frustumCorners = Matrix4x4.identity;
        float fovWHalf = CAMERA_FOV * 0.5f;
	
		// Half the near-plane width is near × tan(fov/2) × aspect. With near 0.5, fov 60 and
		// aspect 1.333: the half-height is 0.289 and the half-width is 0.385.
		Vector3 toRight = _camera.transform.right * CAMERA_NEAR * Mathf.Tan (fovWHalf * Mathf.Deg2Rad) * CAMERA_ASPECT_RATIO;
		Vector3 toTop = _camera.transform.up * CAMERA_NEAR * Mathf.Tan (fovWHalf * Mathf.Deg2Rad);
		
		Vector3 topLeft = _camera.transform.forward * CAMERA_NEAR - toRight + toTop;
		// The corner distance is scaled by far/near to reach the far plane. Using the values
		// above, the length is 0.694, so the scale is 69.4. The frustum is symmetric, so one scale
		// serves all four corners.
		float CAMERAScale = topLeft.magnitude * CAMERA_FAR/CAMERA_NEAR;	

		topLeft.Normalize();
		topLeft *= CAMERAScale;
	
		Vector3 topRight = _camera.transform.forward * CAMERA_NEAR + toRight + toTop;
		topRight.Normalize();
		topRight *= CAMERAScale;
			
		Vector3 bottomRight = _camera.transform.forward * CAMERA_NEAR + toRight - toTop;
		bottomRight.Normalize();
		bottomRight *= CAMERAScale;
		
		Vector3 bottomLeft = _camera.transform.forward * CAMERA_NEAR - toRight - toTop;
		bottomLeft.Normalize();
		bottomLeft *= CAMERAScale;
		
		// The shader reads the rows in the order top-left, top-right, bottom-left, bottom-right.
		frustumCorners.SetRow (0, topLeft);
		frustumCorners.SetRow (1, topRight);
		frustumCorners.SetRow (2, bottomLeft);
		frustumCorners.SetRow (3, bottomRight);
		
		_material.SetMatrix( "_InverseViewMatrix", _camera.cameraToWorldMatrix );
        _material.SetMatrix( "_FrustumCornersWS", frustumCorners );
		
		Graphics.Blit( source, destination, _material);
	}
}
