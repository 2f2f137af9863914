/*
 * Renders sun shafts as an image effect. Each frame takes the sun colour from the Atmosphere
 * singleton and projects the ray source into viewport space. It then extracts a bright mask into a
 * temporary buffer, radially blurs it with ping-pong blits, and composites the result over the
 * source. Start enables depth-normals on the main camera, or disables this component if the shader
 * is missing.
 */
using UnityEngine;

namespace Prinelix.PostEffects
{
	[RequireComponent(typeof(Camera))]
	public class BravaNiaGodRays : MonoBehaviour
	{
		private Shader _shader;
		private Material _material;
		
		public Transform raySource;
		public Color sunColor = Color.white;
		public int radialBlurIterations = 2;
		public float sunShaftBlurRadius = 2.5f;
		public float sunShaftIntensity = 1.15f;
		public float maxRadius = 0.75f;

		void Start()
		{
			_shader = Shader.Find("BravaNia/Post Effects/God Rays");
			
			if (!_shader)
			{
				Debug.Log("BravaNia God Rays:: Could not find god rays shader. Disabled.");
				enabled = false;
				return;
			}
			
			_material = new Material(_shader);
			Cameras.Main.depthTextureMode |= DepthTextureMode.DepthNormals;
		}

		void OnDestroy()
		{
			BravaNia.DestroyImmediate(_material);
		}

		void OnRenderImage(RenderTexture source, RenderTexture destination)
		{
			sunColor = Singleton<Atmosphere>.Instance.SunIlluminary.Light.color;
			
			Vector3 v3 = Vector3.one * 0.5f;
			if (raySource)
			{
				// The viewport x and y fall in 0..1 across the screen. A negative z means the
				// point is behind the camera.
				v3 = camera.WorldToViewportPoint(raySource.position);
			}
			else
			{
				v3 = new Vector3(0.5f, 0.5f, 0.0f);
			}
			
			RenderTexture lrDepthBuffer = RenderTexture.GetTemporary(source.width, source.height, 0);
			RenderTexture tmpBuffer = RenderTexture.GetTemporary(source.width, source.height, 0);
			
			_material.SetVector("_BlurRadius4", new Vector4(1.0f, 1.0f, 0.0f, 0.0f) * sunShaftBlurRadius);
			_material.SetVector("_SunPosition", new Vector4(v3.x, v3.y, v3.z, maxRadius));
			
			// Pass 2 writes the shaft mask into tmpBuffer. It uses the unscaled blur radius and
			// the sun position, whose w component carries maxRadius.
			Graphics.Blit(source, tmpBuffer, _material, 2);
			
			// The clamp is written back to the public field, so values outside 1..4 are corrected
			// permanently.
			radialBlurIterations = Mathf.Clamp(radialBlurIterations, 1, 4);
			float radialBlurVal = sunShaftBlurRadius * (1.0f / 768.0f);
			
			_material.SetVector("_BlurRadius4", new Vector4(radialBlurVal, radialBlurVal, 0.0f, 0.0f));
			_material.SetVector("_SunPosition", new Vector4(v3.x, v3.y, v3.z, maxRadius));
			
			for (int i = 0; i < radialBlurIterations; i++)
			{
				// we update _BlurRadius each time to cheaply get a very smooth look
				
				Graphics.Blit(tmpBuffer, lrDepthBuffer, _material, 1);
				// The radius grows after each blit. With sunShaftBlurRadius 2.5 it goes 2.5/768 ≈
				// 0.0033, then 15/768 ≈ 0.0195 and 30/768 ≈ 0.039 for i = 0, and 45/768 and 60/768
				// for i = 1.
				radialBlurVal = sunShaftBlurRadius * (((i * 2.0f + 1.0f) * 6.0f)) / 768.0f;
				_material.SetVector("_BlurRadius4", new Vector4(radialBlurVal, radialBlurVal, 0.0f, 0.0f));

				Graphics.Blit(lrDepthBuffer, tmpBuffer, _material, 1);
				radialBlurVal = sunShaftBlurRadius * (((i * 2.0f + 2.0f) * 6.0f)) / 768.0f;
				_material.SetVector("_BlurRadius4", new Vector4(radialBlurVal, radialBlurVal, 0.0f, 0.0f));
			}
			
			// A sun behind the camera gets zero shaft colour.
			if (v3.z >= 0.0f)
			{
				_material.SetVector("_SunColor", new Vector4(sunColor.r, sunColor.g, sunColor.b, sunColor.a) * sunShaftIntensity);
			}
			else
			{
				_material.SetVector("_SunColor", Vector4.zero); // no backprojection !
			}
			
			_material.SetTexture("_ColorBuffer", tmpBuffer);
			// Pass 0 blends the blurred shafts from _ColorBuffer over the original image. The
			// temporary buffers are released only after this final use.
			Graphics.Blit(source, destination, _material, 0);
			
			RenderTexture.ReleaseTemporary(tmpBuffer);
			RenderTexture.ReleaseTemporary(lrDepthBuffer);
		}
	}
}
