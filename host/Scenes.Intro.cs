// Scene 1, the intro (new game): the private jet, its cabin tutorial and the player rig, built from the game's real
// classes with the references the scene file would set. It is loaded additively over the title, whose MainMenu,
// Fader and NotificationSystem it uses; PrivateJet destroys the whole scene (Intro, its one root) when it loads the
// island.
//
// Intro                    PrivateJet._sceneContainer
//   Player, Player Camera, Player UI      the player rig (Player()), standing at the back of the cabin
//   Item Managers, Construction UI, the item prefabs      the item managers and menus (as Items() builds them)
//   Cameras                Cameras (the rig's main camera; depth, edge, reflection and refraction cameras)
//   Sunshine, Ocean, Atmosphere (with AtmosphereStorm)    the night sea under the jet (water height 0)
//   Intro Managers         StatsManager, MaterialManager, ParticleManager
//   Private Jet            PrivateJet (and its AudioSource); Tutorial: PrivateJetTutorial
//   Jet                    PrivateJet._jetNonCrashed, 10 above the sea: Cabin Floor, Walls, Complete/Damaged, Seat
//                          (the camera's seat), Player Start, Trolley with the Cocktail Items (0 11.7 3.2), Crafting
//                          Spot (0 10.9 2: stand here), Barrier, Monitor, Dim Light, Back Lights, Jet Engine, Turbulence
//   Crashed Jet            PrivateJet._jetCrashed under water: Crashed Monitor, explosion points, Final Explosion
//   Underwater Props, Water Impact, Crash Position (0 -3 15), Life Raft (0 0.5 22: stand on it to end the intro;
//                          its Boarding Ladder, a Ladders trigger on the side facing the crash, leads up from the water)
using System.Collections.Generic;
using UnityEngine;
using Prinelix.PostEffects;

namespace Host
{
	public static partial class Scenes
	{
		public static void Intro()
		{
			var root = PlayerKit.Node("Intro", null);
			var t = root.transform;

			// ---------- the player and the items the tutorial uses ----------
			var player = Player(t);
			var start = new Vector3(0f, 10.9f, -4f);
			player.transform.position = start;
			player.GetComponent<Rigidbody>().isKinematic = false;
			t.Find("Player Camera").position = start + new Vector3(0f, 0.8f, 0f);
			Camera mainCamera = null;
			foreach (var c in player.GetComponentsInChildren<Camera>(true)) if (c.CompareTag("MainCamera")) mainCamera = c;
			var prefabs = ItemParts(t);
			PlayerKit.JoinArmClips();

			// ---------- the world under the jet ----------
			var cameras = IntroCameras(t, mainCamera);
			var sunshine = PlayerKit.Node("Sunshine", t).AddComponent<Sunshine>();
			var ocean = IntroOcean(t, cameras);
			var atmosphere = IntroAtmosphere(t);
			Build.Set(ocean, "_sunTransform", atmosphere.SunIlluminary.GameObject.transform);
			IslandParts.ImageEffects(mainCamera, atmosphere, sunshine);
			Build.Set(mainCamera.gameObject.AddComponent<CullingSettings>(), "_cameras", new[] { mainCamera });

			var managers = PlayerKit.Node("Intro Managers", t);
			managers.AddComponent<StatsManager>();
			managers.AddComponent<MaterialManager>();
			var particles = managers.AddComponent<ParticleManager>();
			particles.waterSplash_Small = IntroParticle("WaterSplash_Small", t);
			particles.waterSplash_Medium = IntroParticle("WaterSplash_Medium", t);
			particles.waterSplash_Large = IntroParticle("WaterSplash_Large", t);
			particles.waterBubbles = IntroParticle("WaterBubbles", t);
			particles.bubbleBurst = IntroParticle("BubbleBurst", t);
			particles.playerBubbles = IntroParticle("PlayerBubbles", t);

			// ---------- the jet ----------
			var jet = PlayerKit.Node("Jet", t, new Vector3(0f, 10f, 0f));
			var floor = PlayerKit.Node("Cabin Floor", jet.transform, new Vector3(0f, -0.25f, 0f));
			floor.AddComponent<BoxCollider>().size = new Vector3(3f, 0.5f, 14f);
			PlayerKit.Node("Left Wall", jet.transform, new Vector3(-1.6f, 1.5f, 0f)).AddComponent<BoxCollider>().size = new Vector3(0.2f, 3f, 14f);
			PlayerKit.Node("Right Wall", jet.transform, new Vector3(1.6f, 1.5f, 0f)).AddComponent<BoxCollider>().size = new Vector3(0.2f, 3f, 14f);
			var complete = PlayerKit.Node("Complete", jet.transform);
			PlayerKit.Renderer(complete, "JetCabin");
			var damaged = PlayerKit.Node("Damaged", jet.transform);
			PlayerKit.Renderer(damaged, "JetCabinDamaged");
			damaged.SetActive(false);
			var seat = PlayerKit.Node("Seat", jet.transform, new Vector3(0f, 1.6f, -4f));
			var playerStart = PlayerKit.Node("Player Start", jet.transform, start - jet.transform.position);
			var trolley = PlayerKit.Node("Trolley", jet.transform, new Vector3(0f, 0.55f, 3.2f));
			trolley.AddComponent<BoxCollider>().size = new Vector3(0.8f, 1.1f, 0.8f);
			var ingredients = (GameObject)Object.Instantiate(prefabs["Cocktail Items"], new Vector3(0f, 11.7f, 3.2f), Quaternion.identity);
			ingredients.name = "Cocktail Items";
			ingredients.transform.parent = trolley.transform;
			var craftingSpot = PlayerKit.Node("Crafting Spot", jet.transform, new Vector3(0f, 0.9f, 2f));
			var barrier = PlayerKit.Node("Barrier", jet.transform, new Vector3(0f, 1f, 0.5f));
			barrier.AddComponent<BoxCollider>().size = new Vector3(3f, 2f, 0.2f);
			barrier.SetActive(false);
			var monitor = PlayerKit.Node("Monitor", jet.transform, new Vector3(0f, 2f, -2f));
			PlayerKit.Renderer(monitor, "Monitor");
			var dimLight = PlayerKit.Node("Dim Light", jet.transform, new Vector3(0f, 2.5f, 0f));
			dimLight.AddComponent<Light>().intensity = 0.1f;
			var backLights = PlayerKit.Node("Back Lights", jet.transform, new Vector3(0f, 2.5f, -5f));
			var backLight = PlayerKit.Node("Back Light", backLights.transform).AddComponent<Light>();
			var backSpotLight = PlayerKit.Node("Back Spot Light", backLights.transform).AddComponent<Light>();
			backLights.SetActive(false);
			var explosionPoint = PlayerKit.Node("Explosion Point", jet.transform, new Vector3(0f, 1f, 6f));
			var turbine = PlayerKit.Node("Turbine", jet.transform, new Vector3(3f, 1f, -3f));
			var flareGun = PlayerKit.Node("Inventory Flare Gun", jet.transform);
			flareGun.SetActive(false);
			var engine = PlayerKit.Node("Jet Engine", jet.transform).AddComponent<AudioSource>();
			engine.clip = PlayerKit.Clip("JetEngine");
			engine.loop = true;
			engine.Play();
			engine.gameObject.AddComponent<AudioLowPassFilter>().enabled = false;
			var turbulence = PlayerKit.Node("Turbulence", jet.transform).AddComponent<AudioSource>();
			turbulence.clip = PlayerKit.Clip("Turbulence");

			// ---------- after the crash ----------
			var crashed = PlayerKit.Node("Crashed Jet", t, new Vector3(0f, -8f, 12f));
			PlayerKit.Renderer(crashed, "JetCrashed");
			var crashedMonitor = PlayerKit.Node("Crashed Monitor", crashed.transform, new Vector3(0f, 2f, 0f));
			var explosionPositions = new GameObject[3];
			for (int i = 0; i < explosionPositions.Length; i++)
				explosionPositions[i] = PlayerKit.Node("Explosion Point " + (i + 1), crashed.transform, new Vector3(-3f + 3f * i, 9f, 2f));
			var flameLight = PlayerKit.Node("Flame Light", crashed.transform, new Vector3(0f, 8.5f, 0f)).AddComponent<Light>();
			var finalExplosion = PlayerKit.Node("Final Explosion", crashed.transform, new Vector3(0f, 8.5f, 4f));
			crashed.SetActive(false);
			var props = PlayerKit.Node("Underwater Props", t, new Vector3(0f, -4f, 16f));
			for (int i = 0; i < 3; i++) PlayerKit.Renderer(PlayerKit.Node("Prop " + (i + 1), props.transform, new Vector3(-2f + 2f * i, 0f, 0f)), "Debris");
			var impact = PlayerKit.Node("Water Impact", t, new Vector3(0f, 0f, 12f));
			impact.AddComponent<ParticleSystem>();
			impact.SetActive(false);
			var crashPosition = PlayerKit.Node("Crash Position", t, new Vector3(0f, -3f, 15f));
			// Standing on the raft puts the player's centre 0.7 from the raft's, inside the 1 that ends the intro.
			var raft = PlayerKit.Node("Life Raft", t, new Vector3(0f, 0.5f, 22f));
			var raftCollider = raft.AddComponent<BoxCollider>();
			raftCollider.center = new Vector3(0f, -0.4f, 0f);
			raftCollider.size = new Vector3(2f, 0.4f, 2f);
			PlayerKit.Renderer(raft, "LifeRaft");
			// Its boarding ladder on the side the player swims up to: from the water W climbs over the edge onto the raft.
			IslandParts.Ladder(PlayerKit.Node("Boarding Ladder", raft.transform, new Vector3(0f, -0.5f, -1.1f)), new Vector3(1f, 0.9f, 0.8f));
			var explosion = IntroParticle("Explosion", t);

			// ---------- PrivateJet and its tutorial ----------
			var jetGo = PlayerKit.Node("Private Jet", t);
			jetGo.AddComponent<AudioSource>();
			var privateJet = jetGo.AddComponent<PrivateJet>();
			Build.Set(privateJet, "_sceneContainer", root);
			Build.Set(privateJet, "_jetCrashed", crashed);
			Build.Set(privateJet, "_jetNonCrashed", jet);
			Build.Set(privateJet, "_sittingPos", seat.transform);
			Build.Set(privateJet, "_playerControllerPos", playerStart.transform);
			Build.Set(privateJet, "_jetComplete", complete);
			Build.Set(privateJet, "_jetDamaged", damaged);
			Build.Set(privateJet, "_wakeAudio", PlayerKit.Clip("Wake"));
			Build.Set(privateJet, "_crashAudio", PlayerKit.Clip("Crash"));
			Build.Set(privateJet, "_beltWarning", PlayerKit.Clip("BeltWarning"));
			Build.Set(privateJet, "_explosionGaspClip", PlayerKit.Clip("ExplosionGasp"));
			Build.Set(privateJet, "_underwaterScreamClip", PlayerKit.Clip("UnderwaterScream"));
			// Four seconds long: EndScene waits |4 - 2.5| = 1.5 seconds on it.
			Build.Set(privateJet, "_breathlessClip", AudioClip.Create("Breathless", 4 * 44100, 1, 44100, false, false));
			Build.Set(privateJet, "_explosion", explosion);
			Build.Set(privateJet, "_explosionPos", explosionPoint.transform);
			Build.Set(privateJet, "_monitor", monitor);
			Build.Set(privateJet, "_dimLight", dimLight);
			Build.Set(privateJet, "_backLights", backLights);
			Build.Set(privateJet, "_backLight", backLight);
			Build.Set(privateJet, "_backSpotLight", backSpotLight);
			Build.Set(privateJet, "_playerCrashPosition", crashPosition.transform);
			Build.Set(privateJet, "_waterImpact", impact);
			Build.Set(privateJet, "_randomTurbulence", turbulence);
			Build.Set(privateJet, "_raft", raft);
			Build.Set(privateJet, "_crashedMonitor", crashedMonitor);
			Build.Set(privateJet, "_jetEngine", engine);
			Build.Set(privateJet, "_underwaterProps", props.transform);
			Build.Set(privateJet, "explosion", explosion);
			Build.Set(privateJet, "explosionPositions", explosionPositions);
			Build.Set(privateJet, "flameLight", flameLight);
			Build.Set(privateJet, "_finalExplosionPos", finalExplosion.transform);
			Build.Set(privateJet, "_turbine", turbine);
			Build.Set(privateJet, "_inventoryFlareGun", flareGun);

			var tutorial = PlayerKit.Node("Tutorial", t).AddComponent<PrivateJetTutorial>();
			Build.Set(tutorial, "_player", player);
			Build.Set(tutorial, "_lighterPrefab", prefabs["Tutorial Lighter"]);
			Build.Set(tutorial, "craftingTutorialPos", craftingSpot.transform);
			Build.Set(tutorial, "craftingTutorialBarrier", barrier);
		}

		static Cameras IntroCameras(Transform parent, Camera main)
		{
			var go = PlayerKit.Node("Cameras", parent);
			var cameras = go.AddComponent<Cameras>();
			var depth = PlayerKit.Node("Depth Camera", go.transform).AddComponent<Camera>();
			depth.depthTextureMode = DepthTextureMode.Depth;
			var edge = PlayerKit.Node("Edge Camera", go.transform).AddComponent<Camera>();
			var reflection = PlayerKit.Node("Reflection Camera", go.transform).AddComponent<Camera>();
			reflection.enabled = false;
			var refraction = PlayerKit.Node("Refraction Camera", go.transform).AddComponent<Camera>();
			refraction.enabled = false;
			Build.Set(cameras, "_mainCamera", main);
			Build.Set(cameras, "_depthCamera", depth);
			Build.Set(cameras, "_edgeCamera", edge);
			Build.Set(cameras, "_reflectionCamera", reflection);
			Build.Set(cameras, "_refractionCamera", refraction);
			return cameras;
		}

		static Ocean IntroOcean(Transform parent, Cameras cameras)
		{
			var go = PlayerKit.Node("Ocean", parent);
			go.layer = Layers.WATER;
			var plankton = PlayerKit.Node("Plankton", go.transform);
			plankton.SetActive(false);
			var ocean = go.AddComponent<Ocean>();
			go.AddComponent<WaterDetector>();
			Build.Set(ocean, "_material", new Material(Shader.Find("BravaNia/Ocean/Ocean")));
			Build.Set(ocean, "_material_LOD", new Material(Shader.Find("BravaNia/Ocean/Ocean LOD")));
			Build.Set(ocean, "_underwaterMaterial", new Material(Shader.Find("BravaNia/Ocean/Ocean Underwater Surface")));
			Build.Set(ocean, "_aboveVisibilityCurve", IslandParts.Curve(0f, 150f, 0.5f, 600f, 1f, 150f));
			Build.Set(ocean, "_belowVisibilityCurve", IslandParts.Curve(0f, 10f, 0.5f, 40f, 1f, 10f));
			Build.Set(ocean, "_tideCurve", IslandParts.Curve(0f, 0f, 0.5f, 1f, 1f, 0f));
			Build.Set(ocean, "_reflectionCamera", (Camera)Build.Get(cameras, "_reflectionCamera"));
			Build.Set(ocean, "_refractionCamera", (Camera)Build.Get(cameras, "_refractionCamera"));
			Build.Set(ocean, "_planktonSystem", plankton);
			Build.Set(ocean, "_bumpTexture", PlayerKit.Texture("OceanBump"));
			Build.Set(ocean, "_foamTexture", PlayerKit.Texture("OceanFoam"));
			Build.Set(ocean, "_causticsTextures", new[] { PlayerKit.Texture("Caustics") });
			Build.Set(ocean, "_middayWaterColor", new Color(0.05f, 0.35f, 0.45f, 1f));
			Build.Set(ocean, "_middayUnderwaterColor", new Color(0.1f, 0.45f, 0.55f, 1f));
			Build.Set(ocean, "_middayWaterSunColor", new Color(1f, 0.95f, 0.85f, 1f));
			Build.Set(ocean, "_morningWaterColor", new Color(0.02f, 0.1f, 0.18f, 1f));
			Build.Set(ocean, "_morningUnderwaterColor", new Color(0.02f, 0.12f, 0.2f, 1f));
			Build.Set(ocean, "_morningWaterSunColor", new Color(0.9f, 0.5f, 0.3f, 1f));
			return ocean;
		}

		static Atmosphere IntroAtmosphere(Transform parent)
		{
			var go = PlayerKit.Node("Atmosphere", parent);
			go.transform.localScale = new Vector3(900f, 900f, 900f);
			PlayerKit.Renderer(go, "Skydome");
			var sun = PlayerKit.Node("Sun", go.transform);
			var sunLight = sun.AddComponent<Light>();
			var sunRenderer = PlayerKit.Renderer(sun, "Sun");
			var moon = PlayerKit.Node("Moon", go.transform);
			var moonLight = moon.AddComponent<Light>();
			var moonRenderer = PlayerKit.Renderer(moon, "Moon");
			var atmosphere = go.AddComponent<Atmosphere>();
			var storm = go.AddComponent<AtmosphereStorm>();
			Build.Set(storm, "_weatherEvents", new List<WeatherEvent>());
			Build.Set(atmosphere, "_sunIlluminary", IslandParts.Illuminary(sun, sunLight, sunRenderer, 1f, new Gradient()));
			Build.Set(atmosphere, "_moonIlluminary", IslandParts.Illuminary(moon, moonLight, moonRenderer, 0.3f, new Gradient()));
			Build.Set(atmosphere, "_oceanTemperatureThermocline", IslandParts.Curve(0f, 1f, 1f, 33.8f / 75f));
			Build.Set(atmosphere, "_transmittance", PlayerKit.Texture("Transmittance"));
			// The inscatter table is a strip whose height is the square root of its width.
			var inscatter = new Texture2D(256, 16);
			inscatter.name = "Inscatter";
			Build.Set(atmosphere, "_inscatter", inscatter);
			Build.Set(atmosphere, "_irradiance", PlayerKit.Texture("Irradiance"));
			return atmosphere;
		}

		// A particle effect prefab (splashes, bubbles, the explosions).
		static GameObject IntroParticle(string name, Transform parent)
		{
			var go = PlayerKit.Node(name, parent);
			go.AddComponent<ParticleSystem>();
			go.AddComponent<MeshRenderer>().sharedMaterial = PlayerKit.Material(name);
			return EngineHost.Prefab(go);
		}
	}
}
