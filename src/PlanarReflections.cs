/*
 * Drives a camera that renders a mirrored view of the scene into a small texture and hands it to
 * the ocean surface material as its reflection. SetReflections reads the graphics setting, either
 * turns the whole object off and switches the material keywords, or creates a render texture sized
 * by quality. Each frame OnPreCull mirrors the main camera about the water height, OnPreRender
 * disables pixel lights and inverts backface culling, and OnPostRender restores both, then blurs
 * the result unless quality is LOW and assigns it. It depends on the Ocean singleton, fetched in
 * Start.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class PlanarReflections : Singleton<PlanarReflections> 
{
	[SerializeField]
	private LayerMask _reflectionCullingMask;
	[SerializeField]
	private Quality_OFF_ULTRA _reflectionQuality = Quality_OFF_ULTRA.HIGH;
	private RenderTexture _reflectionTexture;
	private RenderTexture _blurredTexture;
	private Material _blurMaterial;
	private int _oldPixelLightCount;
	private Camera _camera;
	private Transform _cameraTransform;
	private Ocean _ocean;
	
	private void Awake()
	{
		_camera = GetComponent<Camera>();
		_cameraTransform = _camera.GetComponent<Transform>();
		_camera.depthTextureMode = DepthTextureMode.None;
		_camera.cullingMask = _reflectionCullingMask;
		_camera.clearFlags = CameraClearFlags.Color;

		Shader blurShader = Shader.Find("BravaNia/Post Effects/Gaussian Blur");
		if(blurShader)
		{
			_blurMaterial = new Material(blurShader);
		}
		else
		{
			Debug.LogError("PlanarReflections::Start(): Could not find Gaussian Blur shader.");
		}
	}

	private void Start()
	{
		// The Ocean singleton must exist before SetReflections, which writes keywords to its
		// material.
		_ocean = Singleton<Ocean>.Instance;
		SetReflections();
	}
	private void OnDestroy()
	{
		BravaNia.DestroyImmediate(_blurMaterial, false);
		BravaNia.DestroyImmediate(_reflectionTexture, false);
		// The last blurred texture is still held from the previous frame, so it is released here.
		if(_blurredTexture){ RenderTexture.ReleaseTemporary(_blurredTexture); _blurredTexture = null;}
		if(Singleton<Cameras>.Instance){ Singleton<Cameras>.Instance.CameraEvent -= ToggleReflections;}
	}
	
	private void ToggleReflections (bool underwater)
	{
		_camera.enabled = !underwater;
	}
	
	public void SetReflections()
	{
		// No rebuild when a texture already exists and the setting has not changed.
		if(_reflectionTexture && _reflectionQuality == Options.GraphicsSettings.Reflections)
			return;

		int texWidth = 128;

		_reflectionQuality = Options.GraphicsSettings.Reflections;

		// OFF turns off the camera, this component and its GameObject, and switches the ocean
		// shader to its no-reflection variant.
		if(_reflectionQuality == Quality_OFF_ULTRA.OFF)
		{
			_camera.enabled = false;
			enabled = false;
			gameObject.SetActive(false);
			_ocean.material.EnableKeyword("PLANAR_REFLECTIONS_OFF");
			_ocean.material.DisableKeyword("PLANAR_REFLECTIONS_ON");
			return;	
		}
		gameObject.SetActive(true);
		_camera.enabled = true;
		enabled = true;
		_ocean.material.EnableKeyword("PLANAR_REFLECTIONS_ON");
		_ocean.material.DisableKeyword("PLANAR_REFLECTIONS_OFF");	
		switch (_reflectionQuality)
		{
		case Quality_OFF_ULTRA.ULTRA:
			texWidth = 256;
			break;
		case Quality_OFF_ULTRA.HIGH:
			texWidth= 128;
			break;
		case Quality_OFF_ULTRA.LOW:
		case Quality_OFF_ULTRA.MEDIUM:
		default:
			texWidth = 128; 
			break;
		}
		// Any earlier texture is destroyed before the camera gets the new one; ULTRA uses 256
		// square, every other level 128.
		BravaNia.Destroy(_reflectionTexture);
		_reflectionTexture = new RenderTexture(texWidth, texWidth, 16, RenderTextureFormat.ARGBHalf);
		_reflectionTexture.wrapMode = TextureWrapMode.Clamp;
		_reflectionTexture.filterMode = FilterMode.Point;
		_reflectionTexture.anisoLevel = 0;
		_reflectionTexture.useMipMap = false;
		_reflectionTexture.isPowerOfTwo = true;
		_reflectionTexture.Create();
		
		_camera.targetTexture = null;
		_camera.targetTexture = _reflectionTexture;
		// Registers for camera events so the reflection camera is disabled while the view is
		// underwater.
		if(Singleton<Cameras>.Instance){ Singleton<Cameras>.Instance.CameraEvent += ToggleReflections;}
	}

	private void OnPreCull()
	{
		Matrix4x4 oldProjMatrix = Matrix4x4.zero;
		Matrix4x4 reflectionMatrix = Matrix4x4.zero;
		Vector4 plane = Vector4.zero;

		// The water plane is given as up normal plus the current water height, so the mirror
		// follows CalculateTide.
		CameraHelper.CalculateReflectionMatrix(ref reflectionMatrix, new Vector4(0,1,0, _ocean.WaterHeight));
		
		Color clearColor = _ocean.currentWaterColor;
		// Zero alpha marks pixels where nothing reflected was drawn.
		clearColor.a = 0;
		_camera.backgroundColor = clearColor;
		
		// Mirrors the main camera's position across the water plane and composes its view matrix
		// with the reflection.
		_cameraTransform.position = reflectionMatrix.MultiplyPoint3x4(Cameras.MainTransform.position);
		_cameraTransform.rotation = Cameras.MainTransform.rotation;
		_camera.worldToCameraMatrix = Cameras.Main.worldToCameraMatrix * reflectionMatrix;

		_camera.projectionMatrix = Cameras.Main.projectionMatrix;
		oldProjMatrix = Cameras.Main.projectionMatrix;
		// The water plane in this camera's space goes into an oblique projection built from the
		// main camera's projection, which limits drawing to what lies above the water.
		plane = CameraHelper.CameraSpacePlane (_camera, new Vector3(0.0f, _ocean.WaterHeight, 0.0f), Vector3.up, 1.0f);
		CameraHelper.CalculateObliqueMatrix(ref oldProjMatrix, plane);
		_camera.projectionMatrix = oldProjMatrix;

		return;
	}
	private void OnPreRender()
	{
		// Pixel lights are saved and turned off to keep the reflection pass cheap; OnPostRender
		// restores the count.
		_oldPixelLightCount = QualitySettings.pixelLightCount;
		QualitySettings.pixelLightCount = 0;
		// Mirroring flips triangle winding, so backface culling is inverted for this render only.
		GL.SetRevertBackfacing(true);
	}
	private void OnPostRender()
	{
		QualitySettings.pixelLightCount = _oldPixelLightCount;
		GL.SetRevertBackfacing(false);

		// One blur pass with a vertical offset of one texel; a 128-wide texture gives about
		// 0.0078.
		if (_reflectionQuality != Quality_OFF_ULTRA.LOW && _blurMaterial)
		{
			RenderTexture tmpTexture = RenderTexture.GetTemporary(_reflectionTexture.width, _reflectionTexture.height, 0);
			Graphics.Blit(_reflectionTexture, tmpTexture);

			RenderTexture tmpTexture2 = RenderTexture.GetTemporary(_reflectionTexture.width, _reflectionTexture.height, 0);
			float offset = 1.0f / _reflectionTexture.width;
			_blurMaterial.SetVector("_Offsets", new Vector4(0.0f, offset, 0.0f, 0.0f));
			Graphics.Blit(tmpTexture, tmpTexture2, _blurMaterial);
			RenderTexture.ReleaseTemporary(tmpTexture);
			tmpTexture = tmpTexture2;
			// The blurred temporary stays assigned to the material until the next frame, when the
			// previous one is released.
			_ocean.material.SetTexture("_Reflection", tmpTexture);
			if(_blurredTexture){ RenderTexture.ReleaseTemporary(_blurredTexture);}
			_blurredTexture = tmpTexture;
		}
		else
		{
			_ocean.material.SetTexture("_Reflection", _reflectionTexture);
		}
	}
}
