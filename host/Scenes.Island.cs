// Scene 2, the island: the world the island scene would hold, built from the game's real classes with the
// references the scene file would set. It is loaded additively over the title (LevelLoader), so the title's
// MainMenu (pause menu), fader, notifications, soundtrack and console stay in use.
//
// Roots, in the order they wake:
//   Cameras            Cameras; Depth Camera, Edge Camera, Reflection Camera (PlanarReflections),
//                      Refraction Camera (RefractionCullingSettings). The main camera is the player rig's.
//   Sunshine           Sunshine (the shadow plug-in's singleton)
//   Ocean              Ocean (builds its Water Tiles as it wakes); Plankton (PlanktonSystem, shown under water)
//   Atmosphere         sky dome renderer, Atmosphere, AtmosphereStorm, AtmosphereClouds; Sun, Moon, Clouds,
//                      Fog Volume (BravaNiaAtmosphericSphericalFogVolume), Weather/Rain and Weather/Storm
//                      (WeatherEvent, inactive until an event starts)
//   Terrain            TerrainGeneration (adds NodeGeneration at Start); TerrainTiles (the 3x3 tile grid goes here)
//   GeneratedSavingNodes, GeneratedSeedNodes, DumpedContainer, IslandBillboards   the node containers
//   WorldRecenter      WorldRecenter
//   Environment Audio  EnvironmentAudio with the calm-ocean AudioSource and its low-pass filter
//   Soundtrack         SoundtrackManager with the in-game ambience and danger tracks (the title's menu music is
//                      destroyed when a level loads)
//   Managers           ParticleManager, MaterialManager, LootContainerManager, PiscusInspectionManager,
//                      StatsManager, TreeManager; FishSystem (Pool child), FollowSpawn
//   (player rig and items: Player(), with PlayerDevmode for the console's devtools.god, and Items())
//   PostEffects        PostEffectsManager; the image effects it drives sit on the player's main camera
// Prefabs: the tile generators (GenerateObjects) and what they spawn — palms (with green coconuts; they fall into
// Items' logs under their leaves), potato plants, boulders (and their rocks), crab colony and crabs, shipwreck
// (LootContainerSpawner) with its loot containers, wreck module (Module), sea urchins, shark (Piscus_Creature),
// whale, turtle, stingray — the fish of FishSystem, the follow-spawn details, the island billboard and particles.
// Saveable world prefabs carry the id "World/<name>" and are listed in Items' PrefabManager (JoinItems), which also
// fills the loot tables, the module's spawns and the shark carcass's meat with Items' prefabs, and gives what a player
// can hold of the world its arm clips in Items' AnimationManager. IslandParts.Prefab(name) gives them to tests.
using System;
using System.Collections.Generic;
using UnityEngine;
using Prinelix.PostEffects;
using Biome = NodeGeneration.Node.BiomeType;

namespace Host
{
	public static partial class Scenes
	{
		public static void Island()
		{
			// The templates of an earlier island in this process were destroyed with it.
			IslandParts.ForgetPrefabs();
			// Cameras wake first: Ocean, Atmosphere and the post effects read Cameras.Main and MainTransform as they wake.
			var cameras = IslandParts.Cameras();
			var sunshine = Build.Node("Sunshine", null).AddComponent<Sunshine>();
			var ocean = IslandParts.Ocean(cameras);
			var atmosphere = IslandParts.Atmosphere();
			Build.Set(ocean, "_sunTransform", atmosphere.SunIlluminary.GameObject.transform);

			var terrain = IslandParts.Terrain();
			var recenter = Build.Node("WorldRecenter", null).AddComponent<WorldRecenter>();
			Build.Set(recenter, "_objectsToRecenter", new Transform[] {
				terrain.transform.Find("TerrainTiles"), terrain.GeneratedSavingNodesContainer, terrain.GeneratedSeedNodesContainer,
				terrain.DumpedContainerTransform, terrain.BillboardGroup.transform });

			IslandParts.EnvironmentAudio();
			IslandParts.Soundtrack();
			var managers = IslandParts.Managers();

			var player = Player();
			// The developer console's devtools.god switches the island's player into fly mode.
			player.AddComponent<PlayerDevmode>();
			Items();

			// What the scene file joins to the player rig: the main camera and its image effects, the player transform.
			var mainCamera = IslandParts.MainCamera(player);
			Build.Set(cameras, "_mainCamera", mainCamera);
			terrain.PlayerObject = player.transform;
			terrain.CameraObject = mainCamera.gameObject;
			Build.Set(recenter, "_player", player.transform);
			IslandParts.ImageEffects(mainCamera, atmosphere, sunshine);
			var plankton = (GameObject)Build.Get(ocean, "_planktonSystem");
			Build.Set(plankton.GetComponent<PlanktonSystem>(), "_transformToFollow", mainCamera.transform);
			Build.Set(mainCamera.gameObject.AddComponent<CullingSettings>(), "_cameras", new[] { mainCamera, (Camera)Build.Get(cameras, "_depthCamera") });

			// PostEffectsManager wakes last: it reads the image effects (the volumetric fog's material is made in its Awake).
			Build.Node("PostEffects", null).AddComponent<PostEffectsManager>();

			// Loot and module spawns name item prefabs, which Items() builds; saveable world prefabs get their ids.
			IslandParts.JoinItems(managers);
		}
	}

	public static class IslandParts
	{
		public const float TerrainY = -130f;

		// ---------- small builders ----------
		public static Material Material(string shader) { return new Material(Shader.Find(shader)); }

		public static Texture2D Texture(string name, int width = 4, int height = 4)
		{
			var t = new Texture2D(width, height);
			t.name = name;
			return t;
		}

		public static AudioClip Clip(string name) { return AudioClip.Create(name, 44100, 1, 44100, false, false); }

		public static MeshRenderer Renderer(GameObject go, string shader)
		{
			go.AddComponent<MeshFilter>().mesh = new Mesh();
			var r = go.AddComponent<MeshRenderer>();
			r.sharedMaterial = Material(shader);
			return r;
		}

		public static Animation Animation(GameObject go, params string[] clips)
		{
			var anim = go.AddComponent<Animation>();
			foreach (var name in clips)
			{
				var clip = new AnimationClip { name = name };
				clip.SetCurve("", typeof(Transform), "localPosition.y", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 0f)));
				anim.AddClip(clip, name);
			}
			if (clips.Length > 0) anim.clip = anim[clips[0]].clip;
			return anim;
		}

		public static Gradient Gradient(params object[] timeColor)
		{
			var keys = new GradientColorKey[timeColor.Length / 2];
			for (int i = 0; i < keys.Length; i++) keys[i] = new GradientColorKey((Color)timeColor[2 * i + 1], Convert.ToSingle(timeColor[2 * i]));
			var g = new Gradient();
			g.SetKeys(keys, new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) });
			return g;
		}

		public static AnimationCurve Curve(params float[] timeValue)
		{
			var c = new AnimationCurve();
			for (int i = 0; i + 1 < timeValue.Length; i += 2) c.AddKey(timeValue[i], timeValue[i + 1]);
			return c;
		}

		public static LayerMask Mask(params int[] layers)
		{
			int m = 0;
			foreach (var l in layers) m |= 1 << l;
			return m;
		}

		static readonly Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();
		public static void ForgetPrefabs() { _prefabs.Clear(); }
		// The world's prefab templates by name, for the builders and tests.
		public static GameObject Prefab(string name) { GameObject go; return _prefabs.TryGetValue(name, out go) ? go : null; }
		// Keeps a world prefab; a saveable one carries its prefab id, which saves name and NodeLoader recreates it by.
		static GameObject Keep(GameObject go)
		{
			_prefabs[go.name] = go;
			var saveable = go.GetComponent<SaveablePrefab>();
			if (saveable != null) saveable.PrefabId = "World/" + go.name;
			return EngineHost.Prefab(go);
		}

		// An interactive object as the prefabs carry it: rigidbody, collider, a renderer, its name and type.
		public static T Interactive<T>(GameObject go, string displayName, InteractiveObjectType type) where T : InteractiveObject
		{
			if (!go.GetComponent<Rigidbody>()) go.AddComponent<Rigidbody>();
			if (!go.GetComponent<Renderer>()) Renderer(go, "BravaNia/Interactive Object");
			var io = go.AddComponent<T>();
			io.DisplayName = displayName;
			io.TypeId = type.ToString();
			return io;
		}

		// A ladder: a trigger the casts pass through, whose Ladders makes the player climb while he is in it (and keeps
		// the object it belongs to, io, from being dragged meanwhile).
		public static void Ladder(GameObject go, Vector3 size, InteractiveObject io = null)
		{
			go.layer = Layers.IGNORE_RAYCAST;
			var rungs = go.AddComponent<BoxCollider>();
			rungs.isTrigger = true;
			rungs.size = size;
			Build.Set(go.AddComponent<Ladders>(), "_io", io);
		}

		// ---------- cameras ----------
		public static Cameras Cameras()
		{
			var root = Build.Node("Cameras", null);
			var cameras = root.AddComponent<Cameras>();
			var depth = Build.Node("Depth Camera", root.transform).AddComponent<Camera>();
			depth.depthTextureMode = DepthTextureMode.Depth;
			var edge = Build.Node("Edge Camera", root.transform).AddComponent<Camera>();
			var reflection = Build.Node("Reflection Camera", root.transform).AddComponent<Camera>();
			Build.Set(reflection.gameObject.AddComponent<PlanarReflections>(), "_reflectionCullingMask",
				Mask(0, Layers.TERRAIN, Layers.TERRAIN_OBJECTS, Layers.INTERACTIVE_TREES));
			var refraction = Build.Node("Refraction Camera", root.transform).AddComponent<Camera>();
			refraction.enabled = false;
			Build.Set(refraction.gameObject.AddComponent<RefractionCullingSettings>(), "_refractionCullingMask",
				Mask(0, Layers.TERRAIN, Layers.TERRAIN_OBJECTS, Layers.INTERACTIVE_ANIMALS, Layers.INTERACTIVE_OBJECTS));
			Build.Set(cameras, "_depthCamera", depth);
			Build.Set(cameras, "_edgeCamera", edge);
			Build.Set(cameras, "_reflectionCamera", reflection);
			Build.Set(cameras, "_refractionCamera", refraction);
			return cameras;
		}

		// The player rig's camera tagged MainCamera (the rig's first camera otherwise).
		public static Camera MainCamera(GameObject player)
		{
			Camera first = null;
			foreach (var c in player.GetComponentsInChildren<Camera>(true))
			{
				if (c.CompareTag("MainCamera")) return c;
				if (first == null) first = c;
			}
			if (first != null) first.gameObject.tag = "MainCamera";
			return first;
		}

		// The image effects on the main camera, in the order PostEffectsManager and Atmosphere look them up.
		public static void ImageEffects(Camera main, Atmosphere atmosphere, Sunshine sunshine)
		{
			var go = main.gameObject;
			go.AddComponent<SunshineCamera>();
			go.AddComponent<BravaNiaVolumetricFog>();
			go.AddComponent<SMAA>();
			go.AddComponent<FXAA>();
			go.AddComponent<SENaturalBloomAndDirtyLens>();
			go.AddComponent<Sunshafts>().SunTransform = atmosphere.SunIlluminary.GameObject.transform;
			go.AddComponent<Moonshafts>().SunTransform = atmosphere.MoonIlluminary.GameObject.transform;
			go.AddComponent<BravaNiaGodRays>().raySource = atmosphere.SunIlluminary.GameObject.transform;
			go.AddComponent<BravaNiaCausticsOverlay>();
			sunshine.SunLight = atmosphere.SunIlluminary.Light;
		}

		// ---------- ocean ----------
		public static Ocean Ocean(Cameras cameras)
		{
			var go = Build.Node("Ocean", null);
			go.layer = Layers.WATER;
			var plankton = Build.Node("Plankton", go.transform);
			var planktonSystem = plankton.AddComponent<PlanktonSystem>();
			planktonSystem.particleCount = 8;
			Build.Set(planktonSystem, "_planktonShader", Shader.Find("BravaNia/Particles/Plankton"));
			Build.Set(planktonSystem, "_planktonTextures", new[] { Texture("Plankton") });
			plankton.SetActive(false);

			var ocean = go.AddComponent<Ocean>();
			go.AddComponent<WaterDetector>();
			Build.Set(ocean, "_material", Material("BravaNia/Ocean/Ocean"));
			Build.Set(ocean, "_material_LOD", Material("BravaNia/Ocean/Ocean LOD"));
			Build.Set(ocean, "_underwaterMaterial", Material("BravaNia/Ocean/Ocean Underwater Surface"));
			// Visibility over the day (normalized time): clear at noon, short at night.
			Build.Set(ocean, "_aboveVisibilityCurve", Curve(0f, 150f, 0.25f, 300f, 0.5f, 600f, 0.75f, 300f, 1f, 150f));
			Build.Set(ocean, "_belowVisibilityCurve", Curve(0f, 10f, 0.25f, 25f, 0.5f, 40f, 0.75f, 25f, 1f, 10f));
			Build.Set(ocean, "_tideCurve", Curve(0f, 0f, 0.5f, 1f, 1f, 0f));
			Build.Set(ocean, "_reflectionCullingMask", Mask(0, Layers.TERRAIN, Layers.TERRAIN_OBJECTS));
			Build.Set(ocean, "_refractionCullingMask", Mask(0, Layers.TERRAIN, Layers.TERRAIN_OBJECTS, Layers.INTERACTIVE_ANIMALS));
			Build.Set(ocean, "_reflectionCamera", Get<Camera>(cameras, "_reflectionCamera"));
			Build.Set(ocean, "_refractionCamera", Get<Camera>(cameras, "_refractionCamera"));
			Build.Set(ocean, "_planktonSystem", plankton);
			Build.Set(ocean, "_bumpTexture", Texture("OceanBump"));
			Build.Set(ocean, "_foamTexture", Texture("OceanFoam"));
			var caustics = new Texture2D[4];
			for (int i = 0; i < caustics.Length; i++) caustics[i] = Texture("Caustics_" + i);
			Build.Set(ocean, "_causticsTextures", caustics);
			Build.Set(ocean, "_middayWaterColor", new Color(0.05f, 0.35f, 0.45f, 1f));
			Build.Set(ocean, "_middayUnderwaterColor", new Color(0.1f, 0.45f, 0.55f, 1f));
			Build.Set(ocean, "_middayWaterSunColor", new Color(1f, 0.95f, 0.85f, 1f));
			Build.Set(ocean, "_morningWaterColor", new Color(0.02f, 0.1f, 0.18f, 1f));
			Build.Set(ocean, "_morningUnderwaterColor", new Color(0.02f, 0.12f, 0.2f, 1f));
			Build.Set(ocean, "_morningWaterSunColor", new Color(0.9f, 0.5f, 0.3f, 1f));
			return ocean;
		}

		static T Get<T>(object target, string field) { return (T)Build.Get(target, field); }

		// ---------- sky ----------
		public static Atmosphere Atmosphere()
		{
			var go = Build.Node("Atmosphere", null);
			go.transform.localScale = new Vector3(900f, 900f, 900f);
			Renderer(go, "BravaNia/Atmosphere/Skydome");

			var sun = Build.Node("Sun", go.transform);
			var sunLight = sun.AddComponent<Light>();
			var sunRenderer = Renderer(sun, "BravaNia/Atmosphere/Sun");
			var moon = Build.Node("Moon", go.transform);
			var moonLight = moon.AddComponent<Light>();
			var moonRenderer = Renderer(moon, "BravaNia/Atmosphere/Moon");
			var clouds = Build.Node("Clouds", go.transform);
			var cloudsRenderer = Renderer(clouds, "BravaNia/Atmosphere/Clouds");
			var fog = Build.Node("Fog Volume", go.transform);
			Renderer(fog, "BravaNia/Atmosphere/Spherical Fog Volume");
			var fogVolume = fog.AddComponent<BravaNiaAtmosphericSphericalFogVolume>();
			Build.Set(fogVolume, "_lookupTexture", Texture("FogLUT"));

			var atmosphere = go.AddComponent<Atmosphere>();
			var storm = go.AddComponent<AtmosphereStorm>();
			var cloudsComponent = go.AddComponent<AtmosphereClouds>();

			Build.Set(atmosphere, "_sunIlluminary", Illuminary(sun, sunLight, sunRenderer, 1f,
				Gradient(0f, new Color(0.1f, 0.1f, 0.2f), 0.25f, new Color(1f, 0.55f, 0.3f), 0.5f, new Color(1f, 0.97f, 0.9f), 0.75f, new Color(1f, 0.5f, 0.25f), 1f, new Color(0.1f, 0.1f, 0.2f))));
			Build.Set(atmosphere, "_moonIlluminary", Illuminary(moon, moonLight, moonRenderer, 0.3f,
				Gradient(0f, new Color(0.55f, 0.65f, 0.9f), 0.5f, new Color(0.4f, 0.45f, 0.6f), 1f, new Color(0.55f, 0.65f, 0.9f))));
			// The clock runs: at the default time scale of 20 a game hour takes 3 real minutes (twice as fast at night).
			Build.Set(atmosphere, "_enableCycle", true);
			Build.Set(atmosphere, "_temperatureMinYear", new AnimationCurve());
			Build.Set(atmosphere, "_temperatureMaxYear", new AnimationCurve());
			Build.Set(atmosphere, "_temperatureApparentMinYear", new AnimationCurve());
			Build.Set(atmosphere, "_temperatureApparentMaxYear", new AnimationCurve());
			// Ratios to 75F against depth/7000, as InitializeOceanTemperature would key them.
			Build.Set(atmosphere, "_oceanTemperatureThermocline", Curve(0f, 1f, 500f / 7000f, 68f / 75f, 700f / 7000f, 53.6f / 75f,
				900f / 7000f, 46.4f / 75f, 1250f / 7000f, 41.8f / 75f, 2000f / 7000f, 40.1f / 75f, 1f, 33.8f / 75f));
			Build.Set(atmosphere, "_ambientGroundColorGradient",
				Gradient(0f, new Color(0.05f, 0.05f, 0.08f), 0.25f, new Color(0.35f, 0.3f, 0.25f), 0.5f, new Color(0.5f, 0.48f, 0.42f), 0.75f, new Color(0.35f, 0.28f, 0.22f), 1f, new Color(0.05f, 0.05f, 0.08f)));
			Build.Set(atmosphere, "_ambientUnderwaterGroundColorGradient",
				Gradient(0f, new Color(0.01f, 0.04f, 0.06f), 0.5f, new Color(0.1f, 0.35f, 0.45f), 1f, new Color(0.01f, 0.04f, 0.06f)));
			Build.Set(atmosphere, "_transmittance", Texture("Transmittance", 256, 64));
			// The inscatter table is a 16-wide-slice strip whose height is the square root of its width (256 x 16).
			Build.Set(atmosphere, "_inscatter", Texture("Inscatter", 256, 16));
			Build.Set(atmosphere, "_irradiance", Texture("Irradiance", 64, 16));

			Build.Set(cloudsComponent, "_cloudsGameObject", clouds);
			Build.Set(cloudsComponent, "_cloudsRenderer", cloudsRenderer);
			Build.Set(cloudsComponent, "_cloudColor",
				Gradient(0f, new Color(0.1f, 0.1f, 0.15f), 0.25f, new Color(1f, 0.7f, 0.5f), 0.5f, Color.white, 0.75f, new Color(1f, 0.6f, 0.45f), 1f, new Color(0.1f, 0.1f, 0.15f)));

			var weather = Build.Node("Weather", go.transform);
			Build.Set(storm, "_weatherEvents", new List<WeatherEvent> {
				WeatherEvent("Rain", weather.transform, fogVolume, 60, 8f, 1f, 600f, 1800f, 600f, 78f, 85f, 120f, 120f),
				WeatherEvent("Storm", weather.transform, fogVolume, 40, 6f, 0.6f, 900f, 2400f, 900f, 72f, 95f, 60f, 160f) });
			return atmosphere;
		}

		public static Atmosphere.Illuminary Illuminary(GameObject go, Light light, Renderer renderer, float intensity, Gradient gradient)
		{
			var i = new Atmosphere.Illuminary();
			Build.Set(i, "_gameObject", go);
			i.Light = light;
			i.Renderer = renderer;
			Build.Set(i, "_intensity", intensity);
			Build.Set(i, "_gradient", gradient);
			Build.Set(i, "_effects", new List<MonoBehaviour>());
			return i;
		}

		// A weather event: its rain particles and audio (low-passed under water), fog, colours, and its build, hold and
		// dissipate times in game seconds (the event divides them by Atmosphere's time scale into real seconds).
		static WeatherEvent WeatherEvent(string name, Transform parent, BravaNiaAtmosphericSphericalFogVolume fog, int percentage,
			float emission, float skyPercent, float build, float duration, float dissipate, float temperature, float humidity,
			float fogVisibility, float fogHeight)
		{
			var go = Build.Node(name, parent);
			var we = go.AddComponent<WeatherEvent>();

			var particles = Build.Node(name + " Particles", go.transform);
			var ps = particles.AddComponent<ParticleSystem>();
			ps.emissionRate = emission * 100f;
			particles.AddComponent<MeshRenderer>();
			particles.SetActive(false);
			var p = new WeatherEvent.Particles();
			Build.Set(p, "_particleSystem", ps);

			var audio = Build.Node(name + " Audio", go.transform);
			var source = audio.AddComponent<AudioSource>();
			source.clip = Clip(name + "Loop");
			source.loop = true;
			source.volume = 0.8f;
			var lowPass = audio.AddComponent<AudioLowPassFilter>();
			lowPass.enabled = false;
			audio.SetActive(false);
			var a = new WeatherEvent.Audio();
			Build.Set(a, "_audioSource", source);

			Build.Set(we, "_percentage", percentage);
			Build.Set(we, "_buildTime", build);
			Build.Set(we, "_duration", duration);
			Build.Set(we, "_dissipateTime", dissipate);
			Build.Set(we, "_temperature", temperature);
			Build.Set(we, "_humidity", humidity);
			Build.Set(we, "_fog", fog);
			Build.Set(we, "_fogVisibility", fogVisibility);
			Build.Set(we, "_fogHeight", fogHeight);
			Build.Set(we, "_affectSpecular", true);
			Build.Set(we, "_particles", new[] { p });
			Build.Set(we, "_audio", new[] { a });
			Build.Set(we, "_audioEffects", new[] { lowPass });
			Build.Set(we, "_affectIlluminaries", true);
			Build.Set(we, "_sunColorGradient", Gradient(0f, new Color(0.1f, 0.1f, 0.12f), 0.5f, new Color(0.55f, 0.58f, 0.62f), 1f, new Color(0.1f, 0.1f, 0.12f)));
			Build.Set(we, "_moonColorGradient", Gradient(0f, new Color(0.2f, 0.22f, 0.3f), 1f, new Color(0.2f, 0.22f, 0.3f)));
			Build.Set(we, "_ambientSkyColorGradient", Gradient(0f, new Color(0.05f, 0.05f, 0.06f), 0.5f, new Color(0.35f, 0.37f, 0.4f), 1f, new Color(0.05f, 0.05f, 0.06f)));
			Build.Set(we, "_ambientGroundColorGradient", Gradient(0f, new Color(0.04f, 0.04f, 0.05f), 0.5f, new Color(0.25f, 0.26f, 0.28f), 1f, new Color(0.04f, 0.04f, 0.05f)));
			Build.Set(we, "_affectSkyPercent", skyPercent);
			Build.Set(we, "_affectFogPercent", skyPercent);
			Build.Set(we, "_inscattering", false);
			go.SetActive(false);
			return we;
		}

		// ---------- terrain ----------
		public static TerrainGeneration Terrain()
		{
			var go = Build.Node("Terrain", null);
			var tiles = Build.Node("TerrainTiles", go.transform);
			var terrain = go.AddComponent<TerrainGeneration>();
			terrain.terrainParallaxMaterial = Material("BravaNia/Terrain/Terrain Parallax");
			terrain.terrainMaterial = Material("BravaNia/Terrain/Terrain");
			terrain.terrainPhysicsMat = new PhysicMaterial();
			// Heights are 0..135 units from the tile's base; at -130 an island's flat top stands a few units above the sea.
			terrain.terrainYPosition = TerrainY;
			// The player starts on the island node at the origin.
			terrain.startUpNodeType = Biome.ISLAND;
			// Biome odds that add up to 100, so every biome can be rolled.
			terrain.IslandPercentageRate = 5;
			terrain.ShallowSandPlainsPercentageRate = 5;
			terrain.ShallowPercentageRate = 10;
			terrain.MediumPercentageRate = 15;
			terrain.SandyPlainsPercentageRate = 20;
			terrain.DeepSeaPercentageRate = 15;
			terrain.BottomlessPercentageRate = 10;
			terrain.BarrenPercentageRate = 10;
			terrain.ReefPercentageRate = 10;
			terrain.updateDelay = 1f;
			// TerrainGeneration.Start sets the tile size (256), heightmap resolution (65) and stitching (10) itself.
			terrain.IslandHeightmapBase = IslandMound(65);

			terrain.GeneratedSavingNodesContainer = Build.Node("GeneratedSavingNodes", null).transform;
			terrain.GeneratedSeedNodesContainer = Build.Node("GeneratedSeedNodes", null).transform;
			Build.Set(terrain, "_dumpedContainerTransform", Build.Node("DumpedContainer", null).transform);
			terrain.BillboardGroup = Build.Node("IslandBillboards", null);
			var billboard = Build.Node("IslandBillboard", null);
			Renderer(billboard, "BravaNia/Terrain/Island Billboard");
			terrain.IslandBillboard = Keep(billboard);
			terrain.proceduralObjects = Generators();
			return terrain;
		}

		// The island's base mound: a white plateau (the inner half) fading to the sea floor at nine tenths, read as grayscale (resolution x resolution).
		static Texture2D IslandMound(int resolution)
		{
			var tex = Texture("IslandHeightmapBase", resolution, resolution);
			var pixels = new Color[resolution * resolution];
			float c = (resolution - 1) * 0.5f;
			for (int x = 0; x < resolution; x++)
				for (int y = 0; y < resolution; y++)
				{
					float d = Mathf.Sqrt((x - c) * (x - c) + (y - c) * (y - c)) / c;
					float v = Mathf.Clamp01((0.9f - d) / 0.45f);
					v = v * v * (3f - 2f * v);
					pixels[x * resolution + y] = new Color(v, v, v, 1f);
				}
			tex.SetPixels(pixels);
			tex.Apply();
			return tex;
		}

		static GenerateObjects Generator(string name, GenerateObjects.GenerationTypes type, GameObject[] objects, params Biome[] biomes)
		{
			var go = Build.Node("Generate_" + name, null);
			var g = go.AddComponent<GenerateObjects>();
			g.generationType = type;
			g.objects = objects;
			g.allBiomes = biomes.Length == 0;
			g.biomesToAffect = biomes;
			g.splatTextureIndicesToAffect = new int[0];
			g.spawnChance = 100;
			g.spawnAmount = 1;
			g.detailAmountFactor = 8;
			g.maxSteepness = 90f;
			g.minHeight = -200f;
			g.maxHeight = 200f;
			g.maxObjectCount = 1;
			g.randomRotation = true;
			Keep(go);
			return g;
		}

		// The tile generators, each the prefab a biome spawns: heights are world heights (sea level 0).
		static List<GameObject> Generators()
		{
			var list = new List<GameObject>();

			var palms = Generator("PalmTree", GenerateObjects.GenerationTypes.Procedural, new[] { PalmTree("Palm_Tree", 2), PalmTree("Palm_Tree_Tall", 3) }, Biome.ISLAND);
			palms.saveObjects = true;
			palms.occupyPoint = true;
			palms.minHeight = 0.5f;
			palms.maxHeight = 6f;
			palms.maxSteepness = 30f;
			palms.detailAmountFactor = 2;
			palms.spawnChance = 8;
			palms.maxObjectCount = 12;
			palms.capLimit = 12;
			list.Add(palms.gameObject);

			var plants = Generator("PotatoPlant", GenerateObjects.GenerationTypes.Procedural, new[] { PotatoPlant() }, Biome.ISLAND);
			plants.saveObjects = true;
			plants.occupyPoint = true;
			plants.minHeight = 0.5f;
			plants.maxHeight = 6f;
			plants.maxSteepness = 25f;
			plants.detailAmountFactor = 2;
			plants.spawnChance = 3;
			plants.maxObjectCount = 4;
			plants.capLimit = 4;
			list.Add(plants.gameObject);

			var boulders = Generator("Boulder", GenerateObjects.GenerationTypes.Procedural, new[] { Boulder() }, Biome.ISLAND, Biome.SHALLOW, Biome.BARREN);
			boulders.saveObjects = true;
			boulders.occupyPoint = true;
			boulders.minHeight = -3f;
			boulders.maxHeight = 6f;
			boulders.detailAmountFactor = 4;
			boulders.spawnChance = 5;
			boulders.maxObjectCount = 6;
			boulders.capLimit = 6;
			list.Add(boulders.gameObject);

			var crabs = Generator("CrabColony", GenerateObjects.GenerationTypes.Procedural, new[] { CrabSpawner() }, Biome.ISLAND);
			crabs.saveObjects = true;
			crabs.occupyPoint = true;
			crabs.minHeight = 0.3f;
			crabs.maxHeight = 4f;
			crabs.maxSteepness = 35f;
			crabs.detailAmountFactor = 2;
			crabs.spawnChance = 5;
			crabs.maxObjectCount = 2;
			crabs.capLimit = 2;
			list.Add(crabs.gameObject);

			var wreck = Generator("Shipwreck", GenerateObjects.GenerationTypes.Procedural, new[] { Shipwreck() },
				Biome.ISLAND, Biome.SHALLOW, Biome.SHALLOW_SAND_PLAINS, Biome.SAND_PLAINS, Biome.REEF);
			wreck.saveObjects = true;
			wreck.occupyPoint = true;
			wreck.minHeight = -25f;
			wreck.maxHeight = -2f;
			wreck.maxSteepness = 40f;
			wreck.spawnChance = 15;
			wreck.capLimit = 1;
			list.Add(wreck.gameObject);

			var module = Generator("WreckModule", GenerateObjects.GenerationTypes.Procedural, new[] { WreckModule() },
				Biome.ISLAND, Biome.SHALLOW_SAND_PLAINS, Biome.BARREN);
			module.saveObjects = true;
			module.occupyPoint = true;
			module.minHeight = -3f;
			module.maxHeight = 2f;
			module.maxSteepness = 30f;
			module.spawnChance = 20;
			module.capLimit = 1;
			list.Add(module.gameObject);

			var urchins = Generator("SeaUrchins", GenerateObjects.GenerationTypes.Procedural, new[] { SeaUrchins() },
				Biome.ISLAND, Biome.SHALLOW, Biome.REEF, Biome.BARREN);
			urchins.poolObjects = true;
			urchins.occupyPoint = true;
			urchins.raycastSnap = true;
			urchins.minHeight = -20f;
			urchins.maxHeight = -1f;
			urchins.detailAmountFactor = 6;
			urchins.spawnChance = 25;
			urchins.maxObjectCount = 6;
			list.Add(urchins.gameObject);

			// Creatures are placed at the node centre, 130 up from the tile base; they then find their own place.
			var shark = Generator("Shark", GenerateObjects.GenerationTypes.Position, new[] { Shark() },
				Biome.ISLAND, Biome.SHALLOW, Biome.MEDIUM, Biome.DEEP_SEA, Biome.REEF, Biome.BARREN);
			list.Add(shark.gameObject);

			var whale = Generator("Whale", GenerateObjects.GenerationTypes.Position, new[] { Whale() },
				Biome.DEEP_SEA, Biome.BOTTOMLESS, Biome.MEDIUM);
			whale.spawnChance = 50;
			list.Add(whale.gameObject);

			var turtle = Generator("Turtle", GenerateObjects.GenerationTypes.Position, new[] { Turtle() },
				Biome.ISLAND, Biome.SHALLOW, Biome.REEF);
			list.Add(turtle.gameObject);

			var stingray = Generator("Stingray", GenerateObjects.GenerationTypes.Position, new[] { Stingray() },
				Biome.ISLAND, Biome.SAND_PLAINS, Biome.SHALLOW_SAND_PLAINS);
			list.Add(stingray.gameObject);
			return list;
		}

		// ---------- world prefabs ----------
		// A palm: trunk, its distant-view stand-in, a stump, and its green coconuts (the log segments it falls into are
		// Items' Log, joined in JoinItems; the leaves are the top segment).
		static GameObject PalmTree(string name, int segments)
		{
			var go = Build.Node(name, null);
			var box = go.AddComponent<BoxCollider>();
			box.center = new Vector3(0f, 2.5f, 0f);
			box.size = new Vector3(0.5f, 5f, 0.5f);
			go.AddComponent<Rigidbody>().isKinematic = true;
			var trunk = Build.Node("Trunk", go.transform);
			Renderer(trunk, "BravaNia/Trees/Palm Trunk");
			var lod = Build.Node("LOD", go.transform);
			Renderer(lod, "BravaNia/Trees/Palm Billboard");
			var stump = Build.Node("Stump", go.transform);
			Renderer(stump, "BravaNia/Trees/Palm Stump");
			var tree = Interactive<InteractiveObject_TREE>(go, "Palm Tree", InteractiveObjectType.BASE);
			Build.Set(tree, "_classification", InteractiveObjectClassification.NatureObject);
			Build.Set(tree, "_isInteractive", true);
			Build.Set(tree, "_isDamageable", true);
			Build.Set(tree, "_healthPoints", 60f);
			Build.Set(tree, "_damageSound", Clip("TreeHit"));
			Build.Set(tree, "_treeTrunk", trunk.transform);
			Build.Set(tree, "_lod", lod);
			Build.Set(tree, "_stump", stump);
			Build.Set(tree, "_treeNumber", segments);
			Build.Set(tree, "_fallAudio", Clip("TreeFall"));
			Build.Set(tree, "_fruitSpawnerPrefab", FruitSpawner());
			Build.Set(tree, "_fruit", new[] { Prefab("Green_Coconut") ?? GreenCoconut() });
			Build.SetLayer(go.transform, Layers.INTERACTIVE_TREES);
			return Keep(go);
		}

		// The fruit that hangs on a palm: food, picked by interacting while it hangs.
		static GameObject GreenCoconut()
		{
			var go = Build.Node("Green_Coconut", null);
			go.AddComponent<SphereCollider>().radius = 0.12f;
			var food = Interactive<InteractiveObject_FOOD>(go, "Coconut", InteractiveObjectType.FOOD_COCONUT_GREEN);
			Build.Set(food, "_classification", InteractiveObjectClassification.Food);
			Build.Set(food, "_description", "A green coconut, full of milk.");
			Build.Set(food, "_isInteractive", true);
			Build.Set(food, "_canPickup", true);
			Build.Set(food, "_canDrag", true);
			Build.Set(food, "_canUse", true);
			Build.Set(food, "_calories", 140);
			Build.Set(food, "_hydration", 300);
			Build.Set(food, "_servings", 2);
			Build.Set(food, "_pickSound", Clip("CoconutPick"));
			Build.SetLayer(go.transform, Layers.INTERACTIVE_OBJECTS);
			return Keep(go);
		}

		static GameObject FruitSpawner()
		{
			var go = Build.Node("Palm_FruitSpawner", null);
			for (int i = 0; i < 4; i++)
			{
				var point = Build.Node("Fruit" + (i + 1), go.transform, Quaternion.Euler(0f, 90f * i, 0f) * new Vector3(0f, -0.3f, 0.35f));
				point.transform.localRotation = Quaternion.Euler(0f, 90f * i, 0f);
			}
			return Keep(go);
		}

		// The top of a felled palm: its leaves, a segment that comes loose like a log.
		static GameObject PalmLeaves()
		{
			var go = Build.Node("Palm_Leaves", null);
			go.AddComponent<BoxCollider>().size = new Vector3(3f, 0.5f, 3f);
			var leaves = Interactive<InteractiveObject_LOG>(go, "Palm Leaves", InteractiveObjectType.CRAFTING_PALM_LEAF);
			Build.Set(leaves, "_classification", InteractiveObjectClassification.Craftable);
			Build.Set(leaves, "_isInteractive", true);
			Build.Set(leaves, "_canDrag", true);
			Build.Set(leaves, "_isDamageable", true);
			Build.Set(leaves, "_healthPoints", 10f);
			Build.SetLayer(go.transform, Layers.INTERACTIVE_TREES);
			return Keep(go);
		}

		// A boulder that chips into rocks in three stages.
		static GameObject Boulder()
		{
			var go = Build.Node("Boulder", null);
			go.AddComponent<BoxCollider>().size = new Vector3(1.5f, 1f, 1.5f);
			go.AddComponent<Rigidbody>().isKinematic = true;
			var stages = new GameObject[3];
			for (int i = 0; i < 3; i++)
			{
				stages[i] = Build.Node("Stage" + i, go.transform);
				Renderer(stages[i], "BravaNia/Terrain Objects/Boulder");
				stages[i].SetActive(i == 0);
			}
			var rock = Interactive<InteractiveObject_ROCK>(go, "Boulder", InteractiveObjectType.BASE);
			Build.Set(rock, "_classification", InteractiveObjectClassification.NatureObject);
			Build.Set(rock, "_isInteractive", true);
			Build.Set(rock, "_isDamageable", true);
			Build.Set(rock, "_healthPoints", 3f);
			Build.Set(rock, "_damageSound", Clip("RockHit"));
			Build.Set(rock, "_rockPrefab", Rock());
			Build.Set(rock, "_modifiedRock0", stages[0]);
			Build.Set(rock, "_modifiedRock1", stages[1]);
			Build.Set(rock, "_modifiedRock2", stages[2]);
			Build.SetLayer(go.transform, Layers.INTERACTIVE_OBJECTS);
			return Keep(go);
		}

		// The rock a boulder gives: a crafting material to pick up.
		static GameObject Rock()
		{
			var go = Build.Node("Rock", null);
			go.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.15f, 0.2f);
			var rock = Interactive<InteractiveObject>(go, "Rock", InteractiveObjectType.CRAFTING_ROCK);
			Build.Set(rock, "_classification", InteractiveObjectClassification.Craftable);
			Build.Set(rock, "_description", "A rock. Hard enough to break things with.");
			Build.Set(rock, "_isInteractive", true);
			Build.Set(rock, "_canPickup", true);
			Build.Set(rock, "_canDrag", true);
			Build.SetLayer(go.transform, Layers.INTERACTIVE_OBJECTS);
			return Keep(go);
		}

		// A wild potato plant: grown, it gives a potato (Items' Potato, joined in JoinItems) when it is pulled.
		static GameObject PotatoPlant()
		{
			var go = Build.Node("Potato_Plant", null);
			go.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.6f, 0.6f);
			go.AddComponent<Rigidbody>().isKinematic = true;
			var model = Build.Node("Model", go.transform);
			var plant = Build.Node("Plant", model.transform);
			Renderer(plant, "BravaNia/Plants/Potato Plant");
			var io = Interactive<InteractiveObject_HARVESTPLANT>(go, "Potato Plant", InteractiveObjectType.BASE);
			Build.Set(io, "_classification", InteractiveObjectClassification.NatureObject);
			Build.Set(io, "_isInteractive", true);
			Build.Set(io, "_isDamageable", true);
			Build.Set(io, "_healthPoints", 1f);
			Build.Set(io, "_plant", plant.transform);
			Build.Set(io, "_model", model.transform);
			Build.Set(io, "_harvestPrefabsPosition", Build.Node("Harvest", go.transform, new Vector3(0f, 0.3f, 0f)).transform);
			Build.SetLayer(go.transform, Layers.INTERACTIVE_OBJECTS);
			return Keep(go);
		}

		// A crab colony: a hole with a male and a female crab prefab.
		static GameObject CrabSpawner()
		{
			var go = Build.Node("CrabColony", null);
			Renderer(go, "BravaNia/Terrain Objects/Crab Hole");
			var spawner = go.AddComponent<CrabSpawner>();
			spawner.maleCrab = Crab("Crab_Male");
			spawner.femaleCrab = Crab("Crab_Female");
			Build.Set(spawner, "holeEnterance", Build.Node("HoleEntrance", go.transform, new Vector3(0f, 0.2f, 0f)).transform);
			Build.SetLayer(go.transform, Layers.TERRAIN_OBJECTS);
			return Keep(go);
		}

		static GameObject Crab(string name)
		{
			var go = Build.Node(name, null);
			go.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.15f, 0.3f);
			var crab = go.AddComponent<Crab>();
			crab.anim = Animation(go, "Idle", "Walk", "Death");
			var io = Interactive<InteractiveObject_CRAB>(go, "Crab", InteractiveObjectType.ANIMALS_CRAB);
			Build.Set(io, "_classification", InteractiveObjectClassification.Food);
			Build.Set(io, "_isInteractive", true);
			Build.Set(io, "_canDamage", true);
			Build.Set(io, "_isDamageable", true);
			Build.Set(io, "_healthPoints", 10f);
			Build.Set(io, "_calories", 150);
			Build.Set(io, "_servings", 1);
			Build.SetLayer(go.transform, Layers.INTERACTIVE_ANIMALS);
			return Keep(go);
		}

		// A loot container: a door, loot slots and the trigger that holds what lies inside.
		public static GameObject Container(string name, LootContainerManager.Containers kind, int slots)
		{
			var go = Build.Node(name, null);
			go.AddComponent<BoxCollider>().size = new Vector3(0.8f, 0.6f, 0.5f);
			var io = Interactive<InteractiveObject_CONTAINER>(go, name.Replace('_', ' '), InteractiveObjectType.CONTAINER);
			go.GetComponent<Rigidbody>().isKinematic = true;
			var door = Build.Node("ContainerDoor", go.transform, new Vector3(0f, 0.3f, 0.25f));
			Renderer(door, "BravaNia/Interactive Object");
			var trigger = Build.Node("ContainerTrigger", go.transform);
			var box = trigger.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.size = new Vector3(0.7f, 0.5f, 0.4f);
			var containerTrigger = trigger.AddComponent<ContainerTrigger>();
			var loot = go.AddComponent<LootContainer>();
			var lootSlots = new LootContainer.Slot[slots];
			for (int i = 0; i < slots; i++)
				lootSlots[i] = new LootContainer.Slot { slotType = kind, slotPosition = Build.Node("Slot" + (i + 1), go.transform, new Vector3(-0.2f + 0.2f * i, 0.1f, 0f)).transform };
			Build.Set(loot, "_slots", lootSlots);
			Build.Set(io, "_door", door.transform);
			Build.Set(io, "_isContainer", true);
			Build.Set(io, "_isInteractive", true);
			Build.Set(io, "_objectSpawner", loot);
			Build.Set(io, "_containerTrigger", containerTrigger);
			Build.Set(io, "_openSound", Clip("ContainerOpen"));
			Build.Set(io, "_closeSound", Clip("ContainerClose"));
			Build.Set(io, "_lockedSound", Clip("ContainerLocked"));
			Build.Set(io, "_unlockSound", Clip("ContainerUnlock"));
			Build.SetLayer(go.transform, Layers.INTERACTIVE_OBJECTS);
			return Keep(go);
		}

		// A shipwreck: two container spots (a locker or a hardcase each) and its marker buoy.
		static GameObject Shipwreck()
		{
			var go = Build.Node("Shipwreck", null);
			go.AddComponent<BoxCollider>().size = new Vector3(6f, 3f, 14f);
			Renderer(go, "BravaNia/Terrain Objects/Shipwreck");
			var spawner = go.AddComponent<LootContainerSpawner>();
			var locker = Container("Locker_Small", LootContainerManager.Containers.Locker_Small, 2);
			var hardcase = Container("Hardcase", LootContainerManager.Containers.Hardcase, 1);
			var spawns = new List<LootContainerSpawner.Spawn>();
			for (int i = 0; i < 2; i++)
				spawns.Add(new LootContainerSpawner.Spawn {
					Name = "Spawn" + (i + 1),
					position = Build.Node("ContainerSpawn" + (i + 1), go.transform, new Vector3(0f, 1.6f, -3f + 6f * i)).transform,
					containers = new[] {
						new LootContainerSpawner.Container { Name = "Locker_Small", prefab = locker, rarity = 5f },
						new LootContainerSpawner.Container { Name = "Hardcase", prefab = hardcase, rarity = 5f } } });
			Build.Set(spawner, "_containerSpawn", spawns);
			var marker = Build.Node("Marker", go.transform, new Vector3(0f, 4f, 0f));
			Renderer(marker, "BravaNia/Terrain Objects/Buoy");
			marker.AddComponent<Shipwreck_Marker>();
			Build.Set(spawner, "_shipwreckMarker", marker.transform);
			Build.SetLayer(go.transform, Layers.TERRAIN_OBJECTS);
			return Keep(go);
		}

		// A wreck module: a deck piece with its platform and ladder, and spawn points Items' prefabs fill (JoinItems).
		static GameObject WreckModule()
		{
			var go = Build.Node("WreckModule", null);
			go.AddComponent<BoxCollider>().size = new Vector3(4f, 1f, 4f);
			Renderer(go, "BravaNia/Terrain Objects/Wreck Module");
			var module = go.AddComponent<Module>();
			module.Tags = new[] { "Wreck" };
			module.FortPlatform = Build.Node("Platform", go.transform, new Vector3(0f, 1f, 0f));
			module.FortLadder = Build.Node("Ladder", go.transform, new Vector3(2f, 0.5f, 0f));
			var exit = Build.Node("Exit", go.transform, new Vector3(0f, 0f, 2f)).AddComponent<ModuleConnector>();
			exit.Tags = new[] { "Wreck" };
			exit.IsDefault = true;
			Build.Set(module, "_objectSpawn", new List<Module.Spawn>());
			for (int i = 0; i < 3; i++) Build.Node("ObjectSpawn" + (i + 1), go.transform, new Vector3(-1f + i, 1.2f, 0.5f));
			Build.SetLayer(go.transform, Layers.TERRAIN_OBJECTS);
			// The ladder at the deck's edge, from halfway down its side to half a metre above it.
			Ladder(module.FortLadder, new Vector3(0.4f, 1f, 0.6f));
			return Keep(go);
		}

		static GameObject SeaUrchins()
		{
			var go = Build.Node("SeaUrchins", null);
			Renderer(go, "BravaNia/Terrain Objects/Sea Urchins");
			var trigger = go.AddComponent<SphereCollider>();
			trigger.isTrigger = true;
			trigger.radius = 0.6f;
			go.AddComponent<SeaUrchins>();
			Build.SetLayer(go.transform, Layers.TERRAIN_OBJECTS);
			return Keep(go);
		}

		// The shark: capsule body, a bait trigger child, mouth points, a tracker tag, and its carcass.
		static GameObject Shark()
		{
			var go = Build.Node("Shark_Tiger", null);
			var body = go.AddComponent<CapsuleCollider>();
			body.radius = 0.8f;
			body.height = 4f;
			body.direction = 2;
			var rb = go.AddComponent<Rigidbody>();
			rb.useGravity = false;
			var anim = Animation(go, "Swimming", "Swimming_Left", "Swimming_Right", "Attack", "Attacking", "Damage_Left", "Damage_Right");
			var trigger = Build.Node("BaitTrigger", go.transform);
			var sphere = trigger.AddComponent<SphereCollider>();
			sphere.isTrigger = true;
			trigger.AddComponent<PiscusTrigger>();
			var mouth = Build.Node("Mouth", go.transform, new Vector3(0f, 0f, 2f));
			var mouthPlayer = Build.Node("MouthPlayer", go.transform, new Vector3(0f, 0.3f, 2.2f));
			var tracker = Build.Node("Tracker", go.transform, new Vector3(0f, 0.9f, -0.5f));
			Renderer(tracker, "BravaNia/Interactive Object");

			var piscus = go.AddComponent<Piscus_Creature>();
			piscus.Species = PiscusInspectionManager.PiscusType.SHARK_TIGER;
			piscus.Predators = new PiscusInspectionManager.PiscusType[0];
			piscus.attackHumans = true;
			Build.Set(piscus, "triggerCollider", sphere);
			Build.Set(piscus, "_collisionLayermask", Mask(Layers.TERRAIN, Layers.TERRAIN_OBJECTS));
			Build.Set(piscus, "_attackingCollisionLayermask", Mask(Layers.TERRAIN));
			Build.Set(piscus, "_maxExploreDepth", -3f);
			// The bait trigger reaches past the circling radius, so a circled target stays in it. A disturbance is heard from
			// past the trigger, so the shark swims in before it arrives; a flight ends there too, out of the trigger's reach.
			Build.Set(piscus, "_triggerSize", 25f);
			Build.Set(piscus, "_inspectRadius", 30f);
			Build.Set(piscus, "_anim", anim);
			Build.Set(piscus, "_mouthPosition", mouth.transform);
			Build.Set(piscus, "_mouthPlayerPosition", mouthPlayer.transform);
			Build.Set(piscus, "_sharkTracker", tracker);

			var io = Interactive<InteractiveObject_PISCUS>(go, "Tiger Shark", InteractiveObjectType.ANIMALS_SHARK);
			Build.Set(io, "_isInteractive", true);
			Build.Set(io, "_canDamage", true);
			Build.Set(io, "_isDamageable", true);
			Build.Set(io, "_healthPoints", 100f);
			Build.Set(io, "_piscusCarcass", SharkCarcass());
			Build.SetLayer(go.transform, Layers.INTERACTIVE_ANIMALS_COLLISION);
			trigger.layer = Layers.IGNORE_RAYCAST;
			return Keep(go);
		}

		static GameObject SharkCarcass()
		{
			var go = Build.Node("Shark_Carcass", null);
			var body = go.AddComponent<CapsuleCollider>();
			body.radius = 0.8f;
			body.height = 4f;
			body.direction = 2;
			var io = Interactive<InteractiveObject_PISCUS_CARCASS>(go, "Shark Carcass", InteractiveObjectType.ANIMALS_SHARK);
			Build.Set(io, "_isInteractive", true);
			Build.Set(io, "_canDamage", true);
			Build.Set(io, "_isDamageable", true);
			Build.Set(io, "_healthPoints", 50f);
			// Where its meat falls out when it is cut up (JoinItems puts Items' shark meat there).
			Build.Set(io, "_chunkPositions", new[] { Build.Node("Chunk1", go.transform, new Vector3(0f, 0.5f, 0.8f)).transform,
				Build.Node("Chunk2", go.transform, new Vector3(0f, 0.5f, -0.8f)).transform });
			Build.SetLayer(go.transform, Layers.INTERACTIVE_OBJECTS);
			return Keep(go);
		}

		static GameObject Whale()
		{
			var go = Build.Node("Whale", null);
			var body = go.AddComponent<CapsuleCollider>();
			body.radius = 2.5f;
			body.height = 14f;
			body.direction = 2;
			go.AddComponent<Rigidbody>().useGravity = false;
			var source = go.AddComponent<AudioSource>();
			source.clip = Clip("WhaleCall");
			var anim = Animation(go, "Swim", "Dive", "RollOver");
			var airhole = Build.Node("Airhole", go.transform, new Vector3(0f, 2.4f, 3f));
			var spit = Build.Node("Spit", airhole.transform).AddComponent<ParticleSystem>();
			var tail = Build.Node("Tail", go.transform, new Vector3(0f, 0f, -7f));
			var spray = Build.Node("TailSpray", tail.transform).AddComponent<ParticleSystem>();
			var tailForce = tail.AddComponent<Whale_TailForce>();

			var whale = go.AddComponent<Whale_Creature>();
			Build.Set(whale, "_collisionLayermask", Mask(Layers.TERRAIN, Layers.TERRAIN_OBJECTS));
			Build.Set(whale, "_whaleTailForce", tailForce);
			Build.Set(whale, "_anim", anim);
			Build.Set(whale, "_airhole", airhole.transform);
			Build.Set(whale, "_tailWaterSpray", spray);
			Build.Set(whale, "_triggerAudio", Clip("WhaleTrigger"));
			Build.Set(whale, "_spitAudio", Clip("WhaleSpit"));
			Build.Set(whale, "_spitParticle", spit);
			var io = Interactive<InteractiveObject_WHALE>(go, "Whale", InteractiveObjectType.BASE);
			Build.Set(io, "_isInteractive", true);
			Build.Set(io, "_invincible", true);
			Build.SetLayer(go.transform, Layers.INTERACTIVE_ANIMALS_COLLISION);
			return Keep(go);
		}

		// A sea creature with its swim animation, wandering between waypoints at its depths.
		static void SeaCreature(SeaCreature creature, float minimumHeight, float maximumHeight, float minSpeed, float maxSpeed)
		{
			Build.Set(creature, "_minimumHeight", minimumHeight);
			Build.Set(creature, "_maximumHeight", maximumHeight);
			Build.Set(creature, "_minimumSwimmingSpeed", minSpeed);
			Build.Set(creature, "_maximumSwimmingSpeed", maxSpeed);
			Build.Set(creature, "_layermask", Mask(Layers.TERRAIN, Layers.TERRAIN_OBJECTS));
			Build.Set(creature, "_animation", Animation(creature.gameObject, "Swimming", "Swimming_Left", "Swimming_Right", "TakeDamage"));
		}

		static GameObject Turtle()
		{
			var go = Build.Node("Green_Sea_Turtle", null);
			go.AddComponent<SphereCollider>().radius = 0.5f;
			go.AddComponent<Rigidbody>().useGravity = false;
			SeaCreature(go.AddComponent<Turtle>(), -1f, -15f, 0.8f, 1.5f);
			var io = Interactive<InteractiveObject_GREEN_SEA_TURTLE>(go, "Green Sea Turtle", InteractiveObjectType.ANIMALS_FISH);
			Build.Set(io, "_isInteractive", true);
			Build.Set(io, "_canDamage", true);
			Build.Set(io, "_isDamageable", true);
			Build.Set(io, "_healthPoints", 30f);
			Build.Set(io, "_ragdollPrefab", Carcass("Green_Sea_Turtle_Dead", "Green Sea Turtle", InteractiveObjectType.ANIMALS_FISH, 800));
			Build.Set(io, "_animation", go.GetComponent<Animation>());
			Build.SetLayer(go.transform, Layers.INTERACTIVE_ANIMALS_COLLISION);
			return Keep(go);
		}

		static GameObject Stingray()
		{
			var go = Build.Node("Stingray", null);
			go.AddComponent<BoxCollider>().size = new Vector3(1.2f, 0.2f, 1.2f);
			go.AddComponent<Rigidbody>().useGravity = false;
			SeaCreature(go.AddComponent<Stingray>(), -2f, -30f, 0.6f, 1.2f);
			var io = Interactive<InteractiveObject_MIDFISH>(go, "Stingray", InteractiveObjectType.ANIMALS_STINGRAY);
			Build.Set(io, "_isInteractive", true);
			Build.Set(io, "_canDamage", true);
			Build.Set(io, "_isDamageable", true);
			Build.Set(io, "_healthPoints", 20f);
			Build.Set(io, "_ragdollPrefab", Carcass("Stingray_Dead", "Stingray", InteractiveObjectType.ANIMALS_STINGRAY, 600));
			Build.Set(io, "_animation", go.GetComponent<Animation>());
			Build.SetLayer(go.transform, Layers.INTERACTIVE_ANIMALS_COLLISION);
			return Keep(go);
		}

		// A dead creature as food that can be picked up.
		static GameObject Carcass(string name, string displayName, InteractiveObjectType type, int calories)
		{
			var go = Build.Node(name, null);
			go.AddComponent<BoxCollider>();
			var io = Interactive<InteractiveObject_FOOD>(go, displayName, type);
			Build.Set(io, "_classification", InteractiveObjectClassification.Food);
			Build.Set(io, "_isInteractive", true);
			Build.Set(io, "_canPickup", true);
			Build.Set(io, "_canDrag", true);
			Build.Set(io, "_calories", calories);
			Build.Set(io, "_servings", 2);
			Build.SetLayer(go.transform, Layers.INTERACTIVE_OBJECTS);
			return Keep(go);
		}

		// A fish of FishSystem: Fish, the fish food item, its rigidbody and animator, and the bait a dead fish makes.
		static Fish Fish(FishSystem.FishSpecies species, string displayName, InteractiveObjectType type, float minSpeed, float maxSpeed)
		{
			var go = Build.Node("Fish_" + species, null);
			go.AddComponent<SphereCollider>().radius = 0.15f;
			go.AddComponent<Rigidbody>().useGravity = false;
			go.AddComponent<Animator>();
			var fish = go.AddComponent<Fish>();
			Build.Set(fish, "_species", species);
			Build.Set(fish, "_minimumHeight", -1f);
			Build.Set(fish, "_maximumHeight", -25f);
			Build.Set(fish, "_minimumSwimmingSpeed", minSpeed);
			Build.Set(fish, "_maximumSwimmingSpeed", maxSpeed);
			var io = Interactive<InteractiveObject_FISH>(go, displayName, type);
			Build.Set(io, "_classification", InteractiveObjectClassification.Food);
			Build.Set(io, "_isInteractive", true);
			Build.Set(io, "_canDamage", true);
			Build.Set(io, "_isDamageable", true);
			Build.Set(io, "_healthPoints", 5f);
			Build.Set(io, "_calories", 200);
			Build.Set(io, "_servings", 1);
			// A fish killed in the water draws the sharks near it to inspect the spot (InteractiveObject_FISH.Kill).
			go.AddComponent<PiscusBait>().Predetors = new[] { PiscusInspectionManager.PiscusType.ALL };
			Build.SetLayer(go.transform, Layers.INTERACTIVE_ANIMALS);
			Keep(go);
			return fish;
		}

		// A follow-spawn detail (grass, shells, seaweed, coral): pooled, drawn only.
		static GameObject Detail(string name)
		{
			var go = Build.Node(name, null);
			Renderer(go, "BravaNia/Terrain Details/" + name);
			Build.SetLayer(go.transform, Layers.TERRAIN_DETAILS);
			return Keep(go);
		}

		static GameObject Particle(string name)
		{
			var go = Build.Node(name, null);
			go.AddComponent<ParticleSystem>();
			go.AddComponent<MeshRenderer>().sharedMaterial = Material("BravaNia/Particles/" + name);
			Build.Set(go.AddComponent<ParticlePoolDestroy>(), "_pool", true);
			Build.SetLayer(go.transform, Layers.PARTICLES);
			return Keep(go);
		}

		// ---------- environment and managers ----------
		// The island's music: SoundtrackManager starts silent and picks the in-game ambience or danger track.
		public static SoundtrackManager Soundtrack()
		{
			var go = Build.Node("Soundtrack", null);
			go.AddComponent<AudioSource>();
			var soundtrack = go.AddComponent<SoundtrackManager>();
			Build.Set(soundtrack, "_tracks_EDITOR", new List<SoundtrackManager.Track> {
				new SoundtrackManager.Track { Type = SoundtrackManager.TrackType.INGAME_AMBIENCE, Clip = Clip("INGAME_AMBIENCE") },
				new SoundtrackManager.Track { Type = SoundtrackManager.TrackType.INGAME_DANGER, Clip = Clip("INGAME_DANGER") } });
			return soundtrack;
		}

		public static EnvironmentAudio EnvironmentAudio()
		{
			var go = Build.Node("Environment Audio", null);
			var source = go.AddComponent<AudioSource>();
			source.clip = Clip("OceanCalm");
			source.loop = true;
			source.Play();
			go.AddComponent<AudioLowPassFilter>().enabled = false;
			var audio = go.AddComponent<EnvironmentAudio>();
			Build.Set(audio, "_oceanCalm", source);
			return audio;
		}

		public static GameObject Managers()
		{
			var go = Build.Node("Managers", null);

			var particles = go.AddComponent<ParticleManager>();
			particles.waterSplash_Small = Particle("WaterSplash_Small");
			particles.waterSplash_Medium = Particle("WaterSplash_Medium");
			particles.waterSplash_Large = Particle("WaterSplash_Large");
			particles.dustPoof = Particle("DustPoof");
			particles.bloodHit = Particle("BloodHit");
			particles.underwaterBloodHit = Particle("UnderwaterBloodHit");
			particles.waterBubbles = Particle("WaterBubbles");
			particles.woodChips = Particle("WoodChips");
			particles.bubbleBurst = Particle("BubbleBurst");
			particles.piscusAttackBlood = Particle("PiscusAttackBlood");
			particles.playerBubbles = Particle("PlayerBubbles");
			particles.PARTICLE_COOKING_SMOKE = Particle("CookingSmoke");

			go.AddComponent<MaterialManager>();
			var loot = go.AddComponent<LootContainerManager>();
			var slots = new List<LootContainerManager.Slot>();
			foreach (LootContainerManager.Containers kind in Enum.GetValues(typeof(LootContainerManager.Containers)))
				slots.Add(new LootContainerManager.Slot { Name = kind.ToString(), container = kind, items = new LootContainerManager.SlotItem[0] });
			Build.Set(loot, "_slotType", slots.ToArray());
			go.AddComponent<PiscusInspectionManager>();
			go.AddComponent<StatsManager>();
			go.AddComponent<TreeManager>();

			// Fish: one pool per species, a population per biome (every biome the terrain can roll); a pool grows when a
			// caught fish leaves its population short and every pooled fish of the species is out.
			var fishGo = Build.Node("FishSystem", go.transform);
			var pool = Build.Node("Pool", fishGo.transform);
			var fishSystem = fishGo.AddComponent<FishSystem>();
			var sardine = Fish(FishSystem.FishSpecies.SARDINE, "Sardine", InteractiveObjectType.ANIMALS_FISH, 0.8f, 1.6f);
			var tang = Fish(FishSystem.FishSpecies.TANG, "Tang", InteractiveObjectType.ANIMALS_FISH, 0.6f, 1.2f);
			var cod = Fish(FishSystem.FishSpecies.COD, "Cod", InteractiveObjectType.ANIMALS_FISH, 0.6f, 1.4f);
			var lionfish = Fish(FishSystem.FishSpecies.LIONFISH, "Lionfish", InteractiveObjectType.ANIMALS_LION_FISH, 0.3f, 0.8f);
			Build.Set(fishSystem, "_width", 40);
			Build.Set(fishSystem, "_fishCollisionDetectionLayerMask", Mask(Layers.TERRAIN, Layers.TERRAIN_OBJECTS));
			Build.Set(fishSystem, "_pooledParent", pool.transform);
			Build.Set(fishSystem, "_allowPoolGrowth", true);
			Build.Set(fishSystem, "_biomePopulations", new List<FishSystem.BiomePopulation> {
				Population(Biome.ISLAND, tang, 4, sardine, 6),
				Population(Biome.SHALLOW_SAND_PLAINS, sardine, 6, tang, 3),
				Population(Biome.SHALLOW, sardine, 6, cod, 3),
				Population(Biome.MEDIUM, cod, 4, sardine, 4),
				Population(Biome.SAND_PLAINS, cod, 3, lionfish, 2),
				Population(Biome.DEEP_SEA, cod, 3),
				Population(Biome.BOTTOMLESS, cod, 2),
				Population(Biome.BARREN, lionfish, 2),
				Population(Biome.REEF, tang, 5, lionfish, 3, sardine, 5) });

			// Follow-spawn details around the player: shells everywhere, then per biome.
			var followGo = Build.Node("FollowSpawn", go.transform);
			followGo.layer = Layers.TERRAIN_DETAILS;
			var follow = followGo.AddComponent<FollowSpawn>();
			Build.Set(follow, "GridObjects2", new[] {
				Grid("All", true, Biome.RANDOM, Detail("Shells"), 3, 40, -200f, 50f),
				Grid("Shallow", false, Biome.SHALLOW, Detail("Seaweed"), 4, 50, -40f, -1f),
				Grid("Reef", false, Biome.REEF, Detail("Coral"), 5, 60, -40f, -1f),
				Grid("SandPlains", false, Biome.SAND_PLAINS, Detail("Seagrass"), 4, 50, -60f, -1f) });
			Build.Set(follow, "GridObjects", new FollowSpawn.GridObject[0]);
			return go;
		}

		static FishSystem.BiomePopulation Population(Biome biome, params object[] fishCount)
		{
			var p = new FishSystem.BiomePopulation { Name = biome.ToString(), Biome = biome, FishSpecies = new List<FishSystem.FishPopulation>() };
			for (int i = 0; i + 1 < fishCount.Length; i += 2)
				p.FishSpecies.Add(new FishSystem.FishPopulation { FishComponent = (Fish)fishCount[i], MaxPopulation = (int)fishCount[i + 1], ActiveFish = new List<Fish>() });
			return p;
		}

		static FollowSpawn.BiomeGrid Grid(string name, bool allBiomes, Biome biome, GameObject detail, int maxObjects, int rarity, float minHeight, float maxHeight)
		{
			return new FollowSpawn.BiomeGrid {
				name = name, allBiomes = allBiomes, _biome = biome,
				biomeParameters = new[] { new FollowSpawn.GridObject {
					Name = detail.name, objectsToSpawn = new[] { detail }, rayCastMasks = Mask(Layers.TERRAIN),
					maxObjects = maxObjects, rarity = rarity, minHeight = minHeight, maxHeight = maxHeight, randomYRotation = true } } };
		}

		// ---------- joining Items' prefabs ----------
		// Fills the loot tables and the module spawns with the item prefabs PrefabManager lists, and gives the
		// world's saveable prefabs their ids there (NodeLoader recreates saved objects by id).
		public static void JoinItems(GameObject managers)
		{
			var prefabManager = UnityEngine.Object.FindObjectOfType<PrefabManager>();
			var items = new List<GameObject>();
			if (prefabManager != null)
				foreach (var reference in prefabManager.serializedPrefabReferences)
					if (reference.gameObject != null && reference.gameObject.GetComponent<InteractiveObject>() && !_prefabs.ContainsValue(reference.gameObject))
						items.Add(reference.gameObject);

			var loot = managers.GetComponent<LootContainerManager>();
			foreach (var slot in loot.slotType)
			{
				var slotItems = new List<LootContainerManager.SlotItem>();
				foreach (var item in items)
				{
					var io = item.GetComponent<InteractiveObject>();
					if (io is InteractiveObject_CONTAINER || !io.CanPickup) continue;
					slotItems.Add(new LootContainerManager.SlotItem { Name = item.name, prefab = item, rarity = 0f });
				}
				// The items share the roll evenly, with a fifth of rolls coming up empty.
				foreach (var s in slotItems) s.rarity = slotItems.Count > 0 ? 80f / slotItems.Count : 0f;
				slot.items = slotItems.ToArray();
			}

			// The palms fall into Items' logs under their leaves; the shark carcass is cut into Items' shark meat; the potato
			// plant gives Items' potato.
			var log = Scenes.ItemPrefab("Log");
			var treeManager = managers.GetComponent<TreeManager>();
			if (log != null) treeManager.treeSegments = new[] { log.transform, log.transform, log.transform };
			treeManager.leaves = PalmLeaves().transform;
			var meat = Scenes.ItemPrefab("Shark Meat");
			Build.Set(Prefab("Shark_Carcass").GetComponent<InteractiveObject_PISCUS_CARCASS>(), "meatChunks", new[] { meat, meat });
			var potato = Scenes.ItemPrefab("Potato");
			Build.Set(Prefab("Potato_Plant").GetComponent<InteractiveObject_HARVESTPLANT>(), "_harvestPrefabs", potato != null ? new[] { potato } : new GameObject[0]);

			var module = Prefab("WreckModule").GetComponent<Module>();
			var spawns = module.ObjectSpawn;
			spawns.Clear();
			for (int i = 0; i < 3 && i < items.Count; i++)
			{
				var item = items[(i * 7) % items.Count];
				if (!item.GetComponent<InteractiveObject>().CanPickup) continue;
				spawns.Add(new Module.Spawn { Name = item.name, Obj = item, SpawnChance = 60f, Position = module.transform.Find("ObjectSpawn" + (i + 1)) });
			}

			// What a player can hold of the world (the fish and crabs once killed) gets its arm clips like Items' types.
			var animations = UnityEngine.Object.FindObjectOfType<AnimationManager>();
			foreach (var prefab in _prefabs.Values)
			{
				var io = prefab.GetComponent<InteractiveObject>();
				if (io != null && (io.CanPickup || io is InteractiveObject_FISH || io is InteractiveObject_CRAB) && !animations.Combos.Exists(c => c.Type == io.Type))
					animations.Combos.Add(PlayerKit.ArmClips(io.Type));
			}
			PlayerKit.JoinArmClips();

			if (prefabManager == null) return;
			foreach (var prefab in _prefabs.Values)
			{
				var saveable = prefab.GetComponent<SaveablePrefab>();
				if (saveable != null && !Registered(prefabManager, prefab))
					prefabManager.serializedPrefabReferences.Add(new PrefabReference { gameObject = prefab, prefabId = saveable.PrefabId });
			}
		}

		static bool Registered(PrefabManager manager, GameObject prefab)
		{
			foreach (var reference in manager.serializedPrefabReferences) if (reference.gameObject == prefab) return true;
			return false;
		}
	}
}
