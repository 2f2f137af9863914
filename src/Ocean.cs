/*
 * Builds and animates a tiled ocean surface around the main camera and keeps its shaders supplied
 * each frame. Awake prepares the refraction render texture and the three materials, creates a
 * WaveSpectrum, builds one patch mesh per LOD and lays them out in a grid of child tiles. Each
 * Update advances the wave simulation, swaps the center tiles to the underwater material when the
 * camera crosses the water height, then pushes colors, wave maps and globals to the shaders, snaps
 * the grid under the camera and computes how deep the camera is. Colors come from SetColors, which
 * blends morning and midday colors by sun altitude.
 */
using UnityEngine;
using System.Collections.Generic;

public class Ocean : Singleton<Ocean>
{
	[SerializeField]
	private float _reflectionLevel = 0.44f;
	[SerializeField]
	private float _refractionLevel = 0.16f;
	[SerializeField]
	private Material _material = null;
	public Material material { get { return _material; } }
	[SerializeField]
	private Material _material_LOD = null;
	public Material material_LOD { get { return _material_LOD; } }
	[SerializeField]
	private Material _underwaterMaterial = null;
	public Material underwaterMaterial { get { return _underwaterMaterial; } }
	[SerializeField]
	private int _anisotropicFiltering = 4;
	[SerializeField]
	private float _LODfadeDistance = 500.0f;
	[SerializeField]
	private int _fourierGridSize = 128;
	[SerializeField]
	private float _windSpeed = 6.0f;
	[SerializeField]
	private float _amplitude = 1.0f;
	[SerializeField]
	private float _inverseWaveAge = 0.8f;
	[SerializeField]
	private float _speed = 2.0f;
	[SerializeField]
	private float _lowTideHeight = 0.0f;
	[SerializeField]
	private float _highTideHeight = 0.5f;
	[SerializeField]
	private int _gridHeight = 9;
	[SerializeField]
	private int _gridWidth = 9;
	[SerializeField]
	private int _tileHeight = 16;
	[SerializeField]
	private int _tileWidth = 16;
	/// <summary>
	/// Both visibilities are filled by CalculatePlayerDepth, which runs last in Update, so
	/// UpdateMaterials and the underwater far clip plane see the previous frame's values (zero on
	/// the first frame).
	/// </summary>
	private float _aboveVisibility = 0.0f;
	private float _belowVisibility = 0.0f;
	public float BelowVisibility{get{return _belowVisibility;}}
	[SerializeField]
	private AnimationCurve _aboveVisibilityCurve;
	[SerializeField]
	private AnimationCurve _belowVisibilityCurve;
	[SerializeField]
	private bool _renderReflections = false;
	public bool RenderReflections
	{
		get { return _renderReflections;}
		set
		{
			_renderReflections = value;
		}
	}
	[SerializeField]
	private LayerMask _reflectionCullingMask;
	[SerializeField]
	private LayerMask _refractionCullingMask;
	[SerializeField]
	private AnimationCurve _tideCurve = null;
	[SerializeField]
	private Transform _sunTransform = null;
	[SerializeField]
	private Camera _reflectionCamera = null;
	[SerializeField]
	private Camera _refractionCamera = null;
	[SerializeField]
	private GameObject _planktonSystem = null;
	/// <summary>
	/// One shared mesh per LOD; every tile of that LOD points at the same instance, so changing one
	/// changes them all.
	/// </summary>
	private Mesh[] _meshLODs;
	private int _maxLOD = 11;
	/// <summary>
	/// Only LOD 0 tiles, which are the ones whose material is swapped when the camera goes under or
	/// back above the water.
	/// </summary>
	private List<Renderer> _centerTileRenderers = new List<Renderer>();
	/// <summary>
	/// Far clip plane captured before any underwater change, restored when the camera surfaces.
	/// </summary>
	private float _originalFarClip = 0.0f;
	[SerializeField]
	private Texture2D _bumpTexture = null;
	[SerializeField]
	private Texture2D _foamTexture = null;
	[SerializeField]
	private Texture2D[] _causticsTextures = null;
	private RenderTexture _underwaterRefractionTexture;
	private Color _currentWaterColor;
	public Color currentWaterColor{
		get { return _currentWaterColor;}
		set{_currentWaterColor = value;}
	}
	private Color _currentUnderwaterColor;
	public Color currentUnderwaterColor
	{
		get { return _currentUnderwaterColor;}
		set{_currentUnderwaterColor = value;}
	}
	private Color _currentWaterSunColor;
	public Color currentWaterSunColor
	{
		get { return _currentWaterSunColor;}
		set{_currentWaterSunColor = value;}
	}
	[SerializeField]
	private Color _middayWaterColor;
	public Color middayWaterColor{get{return _middayWaterColor;}}
	[SerializeField]
	private Color _middayUnderwaterColor;
	public Color middayUnderwaterColor{get{return _middayUnderwaterColor;}}
	[SerializeField]
	private Color _middayWaterSunColor;
	public Color middayWaterSunColor{get{return _middayWaterSunColor;}}
	[SerializeField]
	private Color _morningWaterColor;
	public Color morningWaterColor{get{return _morningWaterColor;}}
	[SerializeField]
	private Color _morningUnderwaterColor;
	public Color morningUnderwaterColor{get{return _morningUnderwaterColor;}}
	[SerializeField]
	private Color _morningWaterSunColor;
	public Color morningWaterSunColor{get{return _morningWaterSunColor;}}
	private float _waterHeight = 0.0f;
	public float WaterHeight{get{return _waterHeight;}}
	private bool _firstToggle = true;
	private WaveSpectrum _waves;
	private Transform _transform;
	public new Transform transform{get{return _transform;}}
	private float _waterDepth;
	public float WaterDepth{get{return _waterDepth;}}
	/// <summary>
	/// Counts Update calls so the first frame skips the per-frame wave Initialize call.
	/// </summary>
	private int _frameCount;
	/// <summary>
	/// Tracks the last known side of the water so the swap work in Update runs only on a change of
	/// side.
	/// </summary>
	private bool _underwater = false;
	
	private void Awake()
	{
		_transform = GetComponent<Transform>();
		// Shaders and the refraction target must exist before the materials are used below; on
		// failure the component disables itself and no waves or tiles are built.
		if(!InitializeOffscreenRendering())
		{
			Debug.LogError("Ocean::InitializeOffscreenRendering(): Failed.\n" +
				"Ocean script has been disabled.");
			enabled =  false;
			return;
		}

		_waves = new WaveSpectrum(_fourierGridSize, _windSpeed, _amplitude, _inverseWaveAge,
			_anisotropicFiltering);
		// Tells the surface shader how many mip levels the wave maps have, read from the spectrum
		// just created.
		_material.SetFloat("_MaxLod", _waves.MipMapLevels);
		_currentWaterColor = _middayWaterColor;
		_currentWaterSunColor = _middayWaterSunColor;
		_currentUnderwaterColor = _middayUnderwaterColor;
		// Meshes must exist before CreatePatchGrid, which assigns them by LOD index.
		CreatePatches();
		CreatePatchGrid();
	}
	private void OnDestroy()
	{
		BravaNia.DestroyImmediate(_underwaterRefractionTexture, false);
	}
	private void CreatePatches()
	{
		int verticesHeight = _tileWidth + 1;
		int verticesWidth = _tileWidth + 1;
		_meshLODs = new Mesh[_maxLOD];
		for(int m= 0; m < _meshLODs.Length; m++)
		{
			_meshLODs[m] = new Mesh();
		}
		Vector3[] originalVertices = new Vector3[verticesHeight * verticesWidth];
		Vector4[] tangents = new Vector4[verticesHeight * verticesWidth];
		Vector2[] uv = new Vector2[verticesHeight * verticesWidth];
		// UV step spreads the full 0..1 range over one tile, so each tile samples the whole
		// texture.
		Vector2 step = new Vector2(1.0f / (verticesWidth - 1.0f), 1.0f / (verticesHeight - 1.0f));
		// Scales vertex indices to world units; with a 16-unit tile and 17 vertices per row each
		// index step is 1 unit.
		Vector3 indiciesToDimensions = new Vector3(_tileWidth / (verticesWidth-1.0f), 1, _tileHeight / (verticesHeight-1.0f));
		
		// Create original vertices
		for(int z = 0; z < verticesHeight; z++)
		{
			for(int x = 0; x < verticesWidth; x++)
			{
				Vector3 indicies = new Vector3(x,0,z);
				originalVertices[z * verticesWidth + x] = Vector3.Scale(indiciesToDimensions, indicies);
				uv[z * verticesWidth + x] = Vector2.Scale( new Vector2(x,z), step);
			}
		}
		
		// Each LOD keeps every step2-th vertex of the full grid; exp is clamped to 6, so LODs
		// above 6 reuse the coarsest step.
		for(int lod = 0; lod < _maxLOD; ++lod)
		{
			int exp = Mathf.Clamp(lod,0,6); 
			Mesh mesh = _meshLODs[lod];
			int step2 = (int) Mathf.Pow(2,(float) exp);
			
			// Quads per side for this LOD; e.g. tile 16 at LOD 2 gives step2 4, triangleStep 4, a
			// 5x5 vertex grid and 32 triangles.
			int triangleStep = _tileWidth / step2;
			int vertexCount = (triangleStep+1) * (triangleStep+1);
			tangents = new Vector4[vertexCount];
			Vector3[] vertices = new Vector3[vertexCount];
			Vector3[] normals = new Vector3[vertexCount];
			Vector2[] uvarray = new Vector2[vertexCount];
			// voff and uoff count the kept rows and columns, giving the packed index in the
			// smaller array.
			for(int i = 0, voff = 0; i < verticesHeight; i += step2, voff++)
			{
				for(int j = 0, uoff = 0; j < verticesWidth; j += step2, uoff++)
				{
					vertices[voff * (triangleStep+1) + uoff] = originalVertices[i * verticesWidth + j];
					// Flat surface: tangent along +X and normal straight up; the shader is left to
					// supply wave displacement.
					tangents[voff * (triangleStep+1) + uoff] = new Vector4(1, 0, 0, -1);
					normals[voff * (triangleStep+1) + uoff] = new Vector3(0,1,0);
					uvarray[voff * (triangleStep+1) + uoff] = uv[i * verticesWidth + j];
				}
			}
			mesh.vertices = vertices;
			mesh.tangents = tangents;
			mesh.normals = normals;
			mesh.uv = uvarray;

			int side = (triangleStep + 1);
			int[] triangles = new int[triangleStep * triangleStep * 6];
			int n = 0;
			for(int y = 0; y < triangleStep; y++)
			{
				for(int x = 0; x < triangleStep; x++)
				{
					// Two triangles per quad, both listing the lower-left, upper and right corners
					// in the same winding order so all face up.
					triangles[n++] = y * side + x;
					triangles[n++] = (y+1) * side + x;
					triangles[n++] = y * side + x + 1;
					
					triangles[n++] = (y+1) * side + x;
					triangles[n++] = (y+1) * side + x + 1;
					triangles[n++] = y * side + x + 1;
				}
			}
			mesh.triangles = triangles;
		}
	}
	private void CreatePatchGrid()
	{
		GameObject waterTiles = new GameObject("Water Tiles");
		waterTiles.layer = Layers.WATER;
		Transform waterTilesTransform = waterTiles.GetComponent<Transform>();
		waterTilesTransform.parent = _transform;
		waterTilesTransform.position = Vector3.zero;
		int id = 0;
		for(int z = 0; z < _gridHeight; z++)
		{
			for(int x = 0; x < _gridWidth; x++)
			{
				// LOD is the ring distance from the center tile; on a 9x9 grid the center is (4,4)
				// and corner tiles get 4.
				int LOD = Mathf.Max(Mathf.Abs((_gridHeight/2)- z),Mathf.Abs((_gridWidth/2)- x));
				// Shifting by one makes the center tile and its ring of eight neighbours all LOD
				// 0, so a 9x9 grid uses LODs 0 to 3.
				LOD = (LOD > 0) ? LOD - 1 : 0;
				// Grid offset in tiles centered on zero; for width 9, x 0 gives -4.5, so with
				// 16-unit tiles the columns span -72 to 56.
				float tilePositionZ = (z - (_gridHeight * 0.5f));
				float tilePositionX = (x - (_gridWidth * 0.5f));
				GameObject patch = new GameObject("WaterTile " + LOD + "_" + id);
				patch.layer = Layers.WATER;
				patch.tag = "Water";
				Vector3 position = Vector3.zero;
				position.x = (tilePositionX * _tileWidth) + waterTilesTransform.position.x;
				position.z = (tilePositionZ * _tileHeight) + waterTilesTransform.position.z;
				// Each coarser ring sits 0.2 units lower, so distant tiles tuck under nearer ones.
				position.y = LOD * -0.2f;
				Transform positionTransform = patch.GetComponent<Transform>();
				positionTransform.parent = waterTilesTransform;
				positionTransform.position = position;
				MeshFilter filter = patch.AddComponent<MeshFilter>();
				filter.mesh = _meshLODs[LOD];
				
				MeshRenderer renderer = patch.AddComponent<MeshRenderer>();
				// Only LOD 0 tiles use the full material; all others share the LOD material.
				renderer.material = (LOD == 0 ) ? _material : _material_LOD;
				renderer.castShadows = false;
				renderer.receiveShadows = false;
				if(LOD == 0)
				{
					_centerTileRenderers.Add(renderer);
				}
				++id;
			}
		   
		}
	}
	private bool InitializeOffscreenRendering()
	{
		_originalFarClip = Cameras.Main.farClipPlane;
		_underwater = false;
		
		// Refraction target at a quarter of the screen size in each dimension, half-float color
		// with a 16-bit depth buffer.
		_underwaterRefractionTexture = new RenderTexture(Screen.width/4, Screen.height/4, 16, RenderTextureFormat.ARGBHalf);
		_underwaterRefractionTexture.wrapMode = TextureWrapMode.Clamp;
		_underwaterRefractionTexture.filterMode = FilterMode.Bilinear;
		_underwaterRefractionTexture.anisoLevel = 0;
		_underwaterRefractionTexture.useMipMap = false;
		_underwaterRefractionTexture.isPowerOfTwo = false;
		_underwaterRefractionTexture.Create();

		// The refraction camera writes into this texture, which UpdateMaterials hands to the
		// underwater material.
		_refractionCamera.depthTextureMode = DepthTextureMode.None;
		_refractionCamera.targetTexture = _underwaterRefractionTexture;
		_refractionCamera.cullingMask = _refractionCullingMask;

		// An existing material has its shader replaced by the one found; without one a new
		// material is created from the shader.
		Shader surfaceShader = Shader.Find("BravaNia/Ocean/Ocean");
		if(!surfaceShader)
		{
			Debug.LogError("Ocean::InitializeOffscreenRendering(): Could not find Ocean surface shader.");
			return false;
		}
		if(_material)
		{
			_material.shader = surfaceShader;
		}
		else
		{
			_material = new Material(surfaceShader);
		}

		Shader surfaceLODShader = Shader.Find("BravaNia/Ocean/Ocean LOD");
		if(!surfaceLODShader)
		{
			Debug.LogError("Ocean::InitializeOffscreenRendering(): Could not find Ocean LOD surface shader.");
			return false;
		}

		if(_material_LOD)
		{
			_material_LOD.shader = surfaceLODShader;
		}
		else
		{
			_material_LOD = new Material(surfaceLODShader);
		}
		
		Shader underwaterShader = Shader.Find("BravaNia/Ocean/Ocean Underwater Surface");
		if(!underwaterShader)
		{
			Debug.LogError("Ocean::InitializeOffscreenRendering(): Could not find Ocean underwater shader.");
			return false;
		}
		if(_underwaterMaterial)
		{
			_underwaterMaterial.shader = underwaterShader;
		}
		else
		{
			_underwaterMaterial = new Material(underwaterShader);
		}

		return true;		
	}
	private void CenterPatches()
	{
		Vector3 position = _transform.position;
		// Snaps the grid origin to whole tiles below the camera; camera x 37 with 16-unit tiles
		// gives 32, and x -5 gives -16 because Floor rounds down.
		position.x = Mathf.Floor(Cameras.MainTransform.position.x / _tileWidth) * _tileWidth;
		position.z = Mathf.Floor(Cameras.MainTransform.position.z / _tileHeight) * _tileHeight;
		_transform.position = position;
	}
	/// <summary>
	/// Uses the normalized time of day from Atmosphere to sample both visibility curves.
	/// </summary>
	private void CalculatePlayerDepth()
	{
		_aboveVisibility = _aboveVisibilityCurve.Evaluate(Singleton<Atmosphere>.Instance.NormalizedTimeOfDay);
		_belowVisibility = _belowVisibilityCurve.Evaluate(Singleton<Atmosphere>.Instance.NormalizedTimeOfDay);

		// Positive when the camera is below the water, in world units.
		float localTime = _waterHeight - Cameras.MainTransform.position.y;
		// 1 at or above the surface and falling toward 0 with depth; with below visibility 40 and
		// the camera 10 units down, 1 - 0.25 gives 0.75.
		_waterDepth = 1.0f - Mathf.Clamp01(localTime / _belowVisibility);
		
		Shader.SetGlobalFloat("_WaterDepth", _waterDepth);
	}
	private void CalculateTide()
	{
		// ocean at 0, for now, to prevent twitchiness

		_waterHeight = 0.0f;

		// Keeps the tile grid at the water height so the surface and the published shader value
		// agree.
		Vector3 position = _transform.position;
		position.y = _waterHeight;
		_transform.position = position;

		Shader.SetGlobalFloat("_WaterHeight", _waterHeight);
	}
	private void Update()
	{
		// From the second frame on, the spectrum is initialized with false every frame before
		// being updated and simulated.
		if(_frameCount > 0)
		{
			_waves.Initialize(false);
		}
		_frameCount++;
		_waves.UpdateMaterials();
		// Wave time uses real time since startup scaled by speed, so it keeps running when
		// Time.timeScale changes.
		_waves.SimulateWaves(Time.realtimeSinceStartup * _speed);

		// Entering and leaving water do mirror-image work; each branch runs once per crossing
		// because of the _underwater check.
		if(Cameras.MainTransform.position.y < _waterHeight)
		{
			if(!_underwater)
			{
				_underwater = true;
				// Flips normals on the shared LOD 0 mesh, which all center tiles use, so they face
				// the camera from below; running it again on surfacing flips them back.
				ReverseNormals.Reverse(_meshLODs[0]);
				for(int i = 0; i < _centerTileRenderers.Count; i++)
				{
					_centerTileRenderers[i].material = _underwaterMaterial;
				}
				_refractionCamera.enabled = true;
				_planktonSystem.SetActive(true);
				// Under water the view distance is cut to the current below-water visibility.
				Cameras.Main.farClipPlane = _belowVisibility; 
			}
		}
		else
		{
			if(_underwater)
			{
				_underwater = false;
				ReverseNormals.Reverse(_meshLODs[0]);
				for(int i = 0; i < _centerTileRenderers.Count; i++)
				{
					_centerTileRenderers[i].material = _material;
				}
				_refractionCamera.enabled = false;
				_planktonSystem.SetActive(false);
				Cameras.Main.farClipPlane = _originalFarClip;
			}
		}
		// Order matters: colors and materials first, then the tide sets the height, the grid is
		// centered, and depth is computed for the next frame.
		UpdateMaterials();
		CalculateTide();
		CenterPatches();
		CalculatePlayerDepth();
	}
	/// <summary>
	/// Regaining focus reinitializes the spectrum with true.
	/// </summary>
	private void OnApplicationFocus(bool focused)
	{
		if(focused)
		{
			ReinitializeWaves();
		}
	}
	public void ReinitializeWaves()
	{
		_waves.Initialize(true);
	}
	private void UpdateMaterials()
	{
		// With no Atmosphere instance, altitude 1 is used, which gives the midday colors.
		SetColors(Singleton<Atmosphere>.Instance ? Singleton<Atmosphere>.Instance.GetAltitude() : 1f);

		InitializeMaterial(_material);
		InitializeMaterial(_material_LOD);
		InitializeMaterial(_underwaterMaterial);
		// All three materials get the same wave maps; only the underwater one also receives the
		// refraction target.
		_underwaterMaterial.SetTexture("_UnderwaterRefraction", _underwaterRefractionTexture);
		
		Shader.SetGlobalFloat("_AboveVisibility", _aboveVisibility);
		Shader.SetGlobalFloat("_BelowVisibility", _belowVisibility);
		Shader.SetGlobalColor("_WaterColor", _currentWaterColor.linear);
		Shader.SetGlobalColor("_WaterSunColor", _currentWaterSunColor.linear);
		Shader.SetGlobalColor("_UnderwaterColor", _currentUnderwaterColor.linear);
		Shader.SetGlobalFloat("_Timer", Time.time * 2);
		Shader.SetGlobalVector("_BigWaves", new Vector2(0.3f,0.3f));
		Shader.SetGlobalVector("_MedWaves", new Vector2(0.3f,0.15f));
		Shader.SetGlobalVector("_SmlWaves",new Vector2(0.15f,0.1f));
		Shader.SetGlobalVector("_Direction",new Vector2(0.5f,0.0f) * -1.0f);
		Shader.SetGlobalFloat("_Speed", -0.2f);
		Shader.SetGlobalFloat("_Bend", 0.1f);
		// Cycles the caustic textures at 60 frames per second of game time; at 1.5 s with 16
		// textures that is 90 mod 16, so frame 10.
		int causticFrame = (int) (Time.time * 60.0f) % _causticsTextures.Length;
		Texture2D caustic = _causticsTextures[causticFrame];
		Shader.SetGlobalTexture("_CausticsBump", caustic);
	}
	private void InitializeMaterial(Material material)
	{
		// Grid 128 gives 1 / 64, or 0.015625.
		material.SetFloat("_FourierSize", 1.0f / (float) (_fourierGridSize * 0.5f));
		material.SetTexture("_Map0", _waves.Map0);
		material.SetTexture("_Map1", _waves.Map1);
		material.SetTexture("_Map2", _waves.Map2);
		material.SetTexture("_Map3", _waves.Map3);
		material.SetTexture("_Map4", _waves.Map4);
		material.SetTexture("_Bump", _bumpTexture);
		material.SetFloat("_LodFadeDist",_LODfadeDistance);
		material.SetFloat("_MaxLod", _waves.MipMapLevels);
		material.SetFloat("_Timer", Time.time * 2);
		material.SetVector("_BigWaves", new Vector2(0.3f,0.3f));
		material.SetVector("_MedWaves", new Vector2(0.3f,0.15f));
		material.SetVector("_SmlWaves",new Vector2(0.15f,0.1f));
		material.SetVector("_Direction",new Vector2(0.5f,0.0f) * -1.0f);
		material.SetFloat("_Speed", -0.2f);
		material.SetFloat("_Bend", 0.1f);
		material.SetFloat("_ReflectionLevel", _reflectionLevel);
		material.SetFloat("_RefractionLevel", _refractionLevel);
	}

	/// <summary>
	/// Blends morning and midday colors by sun altitude, dimmed by any active weather event.
	/// </summary>
	public void SetColors(float altitude)
	{
		float sunDirectionalMultipler = 1f;
		// The weather event's normalized fade value reduces the multiplier, so at a fade of 1 the
		// colors drop fully to morning values.
		if (Singleton<AtmosphereStorm>.Instance && Singleton<AtmosphereStorm>.Instance.CurrentWeatherEvent)
			sunDirectionalMultipler = 1f - Singleton<AtmosphereStorm>.Instance.CurrentWeatherEvent.GetNormalizedFadeValue();

		float altitudeValue = Mathf.Max(0, altitude) * sunDirectionalMultipler;

		// A 0.6 exponent lifts low altitudes for body colors: altitude 0.5 gives about 0.66. The
		// sun color uses the raw value. Color.Lerp clamps t to 0..1, so altitudes above 1 stay at
		// midday.
		float colorAltitude = Mathf.Pow(altitudeValue, 0.6f);
		_currentWaterColor = Color.Lerp(_morningWaterColor, _middayWaterColor, colorAltitude);
		_currentWaterSunColor = Color.Lerp(_morningWaterSunColor, _middayWaterSunColor, altitudeValue);
		_currentUnderwaterColor = Color.Lerp(_morningUnderwaterColor, _middayUnderwaterColor, colorAltitude);
		Shader.SetGlobalFloat("_SunFade", Mathf.Clamp01(altitudeValue));
	}
}
