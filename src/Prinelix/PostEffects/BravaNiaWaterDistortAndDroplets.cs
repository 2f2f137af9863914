/*
 * Passes each camera frame through the water distortion and droplets shader in a single blit. If
 * the shader cannot be found, Awake disables the component.
 */
using UnityEngine;

namespace Prinelix.PostEffects
{
	[RequireComponent( typeof(Camera) )]
	public class BravaNiaWaterDistortAndDroplets : MonoBehaviour
	{
		private Shader _shader;
		private Material _material;
		
		void Awake()
		{
			_shader = Shader.Find("BravaNia/Post Effects/Water Distort and Droplets");
			
			// Disabling the component stops OnRenderImage, so the blit never runs without a
			// material.
			if( ! _shader )
			{
				Debug.LogError("BravaNia Water Distortion:: Error finding water distortion shader.", this);
				enabled = false;
				return;
			}
			
			_material = new Material( _shader );
		}
		
		void OnDestroy()
		{
			BravaNia.DestroyImmediate( _material, false );
		}
		
		void OnRenderImage( RenderTexture source, RenderTexture destination )
		{	
			Graphics.Blit( source, destination, _material );
		}
		
	}
}
