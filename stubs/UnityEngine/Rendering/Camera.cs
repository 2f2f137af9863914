// Stand-in for Unity's Camera (engine, not rebuilt): plain, it keeps its settings and renders nothing; rays and projections use a real perspective from fieldOfView, aspect and the transform.
namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
	[System.Flags] public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2 }

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public int cullingMask = -1;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Color backgroundColor = new Color(0.192f, 0.302f, 0.475f, 0f);
		public DepthTextureMode depthTextureMode;
		public RenderTexture targetTexture;
		public float[] layerCullDistances = new float[32];
		public bool layerCullSpherical;
		internal Shader replacementShader;
		internal string replacementTag;
		float _aspect = -1f;
		bool _hasView, _hasProjection;
		Matrix4x4 _view, _projection;

		public static Camera main
		{
			get
			{
				foreach (Object o in FindObjectsOfType(typeof(Camera)))
				{
					Camera c = (Camera)o;
					if (c.enabled && c.CompareTag("MainCamera")) return c;
				}
				return null;
			}
		}

		public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
		public float aspect
		{
			get { return _aspect > 0f ? _aspect : (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f); }
			set { _aspect = value; }
		}

		public Matrix4x4 worldToCameraMatrix
		{
			get { return _hasView ? _view : Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * transform.worldToLocalMatrix; }
			set { _view = value; _hasView = true; }
		}
		public Matrix4x4 cameraToWorldMatrix { get { return worldToCameraMatrix.inverse; } }
		public Matrix4x4 projectionMatrix
		{
			get { return _hasProjection ? _projection : Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane); }
			set { _projection = value; _hasProjection = true; }
		}

		/// <summary>
		/// Unity's Render draws the camera's view into targetTexture or the screen at once, but
		/// this does nothing, and the shader and tag stored by SetReplacementShader are never drawn
		/// with.
		/// </summary>
		public void Render() { }
		public void SetReplacementShader(Shader shader, string replacementTag) { replacementShader = shader; this.replacementTag = replacementTag; }

		Vector3 ViewDirection(float vx, float vy)
		{
			float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector3((vx * 2f - 1f) * tan * aspect, (vy * 2f - 1f) * tan, 1f);
		}

		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 d = transform.rotation * ViewDirection(position.x, position.y);
			return new Ray(transform.position + d * nearClipPlane, d);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return ViewportPointToRay(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			if (Mathf.Abs(p.z) < 1e-6f) return new Vector3(0.5f, 0.5f, p.z);
			return new Vector3(p.x / (p.z * tan * aspect) * 0.5f + 0.5f, p.y / (p.z * tan) * 0.5f + 0.5f, p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
		}
	}
}
