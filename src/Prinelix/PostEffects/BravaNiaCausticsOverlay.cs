/*
 * Draws the camera image onto a textured quad placed just past the near clip plane and sized to
 * cover the whole view, using a material built in Awake from a shader found by name. The material
 * is destroyed with the component.
 */
using UnityEngine;

namespace Prinelix.PostEffects
{
	[RequireComponent(typeof(Camera))]
	public class BravaNiaCausticsOverlay : MonoBehaviour
	{
		private Material _material;
		
		private Camera _camera;
		private Transform _transform;

		void Awake()
		{
			_camera = GetComponent<Camera>();
			_transform = GetComponent<Transform>();

			_material = new Material(Shader.Find("BravaNia/Post Effects/Caustics Overlay"));
		}

		void OnDestroy()
		{
			BravaNia.DestroyImmediate(_material);
		}
		
		void OnRenderImage(RenderTexture source, RenderTexture destination)
		{
			float camNear = _camera.nearClipPlane;
			float fovWHalf = 0.5f * _camera.fieldOfView * Mathf.Deg2Rad;
			
			// toTop works out to near * tan(half vertical fov), which is half the height of the
			// near plane. For example, near 0.3 and fov 60 give about 0.173.
			float toRight = camNear / Mathf.Cos(fovWHalf);
			float toTop = Mathf.Sin(fovWHalf) * toRight;
			
			// Scaling by 1.01 puts the quad slightly beyond the near plane so it is not clipped,
			// and slightly enlarges it so it overlaps the edges of the view.
			Vector3 v3TL = _transform.position + _transform.forward * camNear * 1.01f;
			Vector3 v3R = _transform.right * _camera.aspect * toTop * 1.01f;
			Vector3 v3U = _transform.up * toTop * 1.01f;
			
			RenderTexture.active = destination;
			_material.SetTexture("_MainTex", source);
			
			GL.PushMatrix();
			_material.SetPass(0);
			
			GL.Begin (GL.QUADS);
			
			GL.TexCoord2(0, 0);
			// Corners run counter-clockwise from bottom-left, with UV (0,0) at bottom-left.
			GL.Vertex(v3TL - v3U - v3R);
			
			GL.TexCoord2(1, 0);
			GL.Vertex(v3TL - v3U + v3R);
			
			GL.TexCoord2(1, 1);
			GL.Vertex(v3TL + v3U + v3R);
			
			GL.TexCoord2(0, 1);
			GL.Vertex(v3TL + v3U - v3R);
			
			GL.End();
			GL.PopMatrix();
		}
	}
}
