/*
 * Applies full-screen antialiasing by blitting through a shader chosen by _mode. The material is
 * built in Start and destroyed in OnDisable. OnEnable re-runs Start so that re-enabling rebuilds
 * the material.
 */
using UnityEngine;

[RequireComponent( typeof(Camera) )]
public class FXAA : MonoBehaviour
{
	public enum AAMode
	{
		FXAA,
		FXAA_FAST
	}
	
	[SerializeField] AAMode _mode;
	
	Shader _shader;
	Material _material;

	public AAMode mode {
		get { return _mode; }
		set { _mode = value; }
	}
	
	public Shader shader {
		get { return _shader; }
		set { _shader = value; }
	}
	
	public Material material {
		get { return _material; }
		set { _material = value; }
	}
	
	void Start()
	{
		// FXAA_FAST loads the SSAA shader instead of the FXAA one.
		if( _mode == AAMode.FXAA )
		{
			_shader = Shader.Find("BravaNia/Post Effects/FXAA");    
		}
		else if( _mode == AAMode.FXAA_FAST )
		{
			_shader = Shader.Find("BravaNia/Post Effects/SSAA"); 
		}
		

		if( ! _shader )
		{
		    Debug.LogError("FXAA::Start(): No antialiasing shader found. FXAA has been disabled.");
			enabled = false;
			return;
		}
		
		_material = new Material( _shader );
	}
	
	void OnEnable()
	{
		// Rebuilding here restores the material that OnDisable destroyed, and it picks up any mode
		// changed while the component was disabled.
		Start();
	}
	
	void OnDisable()
	{
		BravaNia.Destroy( _material );
	}
	
	void OnRenderImage( RenderTexture source, RenderTexture destination )
	{
		Graphics.Blit( source, destination, _material );
	}
	
}
