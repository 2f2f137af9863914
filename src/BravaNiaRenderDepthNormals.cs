/*
 * Turns its own camera into a depth-only copy of Cameras.Main and renders, through a replacement
 * shader, into a depth texture. That texture is then exposed globally under _textureName.
 */
using UnityEngine;

[RequireComponent( typeof(Camera) )]
public class BravaNiaRenderDepthNormals : MonoBehaviour {

	// Culling
	[SerializeField] LayerMask _cullingMask;

	// General Properties
	[SerializeField] bool _screenSize = false;
	[SerializeField] string _textureName;
	/// <summary>
	/// Only used when _screenSize is set, and it divides by integer division: 1920/2 gives 960. A
	/// value of 0 throws a division error in Awake.
	/// </summary>
	[SerializeField] int _downsample = 1;
	[SerializeField] int _size = 512;
	
	
	void Awake () {
		// Setup camera to be a silent replica of Cameras.Main
		camera.fieldOfView = Cameras.Main.fieldOfView;
		camera.nearClipPlane = Cameras.Main.nearClipPlane;
		camera.farClipPlane = Cameras.Main.farClipPlane;
		camera.cullingMask = _cullingMask;
	
		// Calculate size
		Vector2 size = _screenSize ? new Vector2(Screen.width/_downsample, Screen.height/_downsample) : new Vector2( _size, _size );
		
		// Create depth texture
		RenderTexture depth = new RenderTexture( (int)size.x, (int)size.y, 16, RenderTextureFormat.Depth );
		camera.targetTexture = depth;
		camera.depthTextureMode = DepthTextureMode.None;
		// Objects are drawn with the replacement subshader whose RenderType tag matches their own.
		// Objects with no matching tag are skipped.
		camera.SetReplacementShader( Shader.Find("Hidden/Camera-CustomDepthTexture"), "RenderType");
	
		// Set global texture
		Shader.SetGlobalTexture( _textureName, depth );
	}
	

	void OnDestroy() {
		// Detaches the depth texture so the camera stops rendering into it.
		camera.targetTexture = null;
	}
	
}
