// Slips in the game's code, each shown through the job it breaks (job numbers of shared/JOBS.md).
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Host;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class SlipTests
	{
		/// <summary>
		/// Finds an instance method by name, public or not, and invokes it, so tests can drive the
		/// game's private steps. A missing name makes GetMethod return null, and Invoke then throws
		/// NullReferenceException.
		/// </summary>
		static object Call(object target, string method, params object[] args)
		{
			return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, args);
		}

		// The game's Game.State (the class Game is hidden here by the namespace Game).
		static void SetState(GameState state) { typeof(GameState).Assembly.GetType("Game").GetField("State").SetValue(null, state); }

		/// <summary>
		/// Makes a one-second mono clip, 44100 samples at 44100 Hz and not streamed. The assertions
		/// compare clips only by identity, so the samples never matter.
		/// </summary>
		static AudioClip Clip(string name) { return AudioClip.Create(name, 44100, 1, 44100, false, false); }

		// A new game's island (scene 2) over the title, as the intro's end loads it.
		static void LoadIsland()
		{
			TestGame.Start();
			// The state is set before LoadLevel so the load runs as a new game; the five seconds
			// let the island come up before the test goes on.
			SetState(GameState.NEW_GAME);
			MainMenu.Instance.LoadLevel(2);
			TestGame.Run(5);
		}

		// An AudioManager with its two sources: filtered (muffled under water) and unfiltered.
		static AudioManager Audio(out AudioSource filtered, out AudioSource unfiltered)
		{
			// Only the two private source fields are wired; every other field of the manager keeps
			// its default.
			var manager = Build.Add<AudioManager>("AudioManager", null);
			filtered = Build.Add<AudioSource>("Filtered", manager.transform);
			unfiltered = Build.Add<AudioSource>("Unfiltered", manager.transform);
			Build.Set(manager, "_filteredAudio", filtered);
			Build.Set(manager, "_unfilteredAudio", unfiltered);
			return manager;
		}

		/// <summary>
		/// Builds a root object named name carrying a Rigidbody, a BoxCollider and a T, and returns
		/// the T. Callers fill in the item's own fields afterwards.
		/// </summary>
		static T Item<T>(string name) where T : InteractiveObject
		{
			return (T)Build.Go(name, null, typeof(Rigidbody), typeof(BoxCollider), typeof(T)).GetComponent(typeof(T));
		}

		// ---- Job 3: intro (cabin tutorial, crash) ----

		// The intro after the wake-up, crafted and back in the seat: the jet goes down and lands in the sea.
		static PrivateJet CrashTheJet()
		{
			TestGame.Start();
			SetState(GameState.INTRO);
			MainMenu.Instance.LoadLevel(1);
			TestGame.Run(12);
			var jet = Object.FindObjectOfType<PrivateJet>();
			// Marking the craft tutorial done and putting the player on the seat's position take
			// the place of the player's own steps. After 35 seconds the jet must report _crashed,
			// or every test built on this fails here.
			PrivateJetTutorial.Instance.craftTutorialComplete = true;
			GameObject.FindGameObjectWithTag("Player").transform.position = ((Transform)Build.Get(jet, "_sittingPos")).position;
			TestGame.Run(35);
			Assert.True((bool)Build.Get(jet, "_crashed"));
			return jet;
		}

		[Fact]
		public void CabinLightsStopFlickeringOnceTheJetIsDown()
		{
			var lights = (GameObject)Build.Get(CrashTheJet(), "_backLights");
			bool lit = lights.activeSelf, flickered = false;
			// Over 150 frames after the crash, this records whether the back lights' active state
			// ever differs from its state at the start; any change fails.
			for (int i = 0; i < 150; i++) { TestGame.Frame(); flickered |= lights.activeSelf != lit; }
			Assert.False(flickered);
		}

		[Fact]
		public void TurbulenceStopsWhenTheJetGoesDown()
		{
			var turbulence = (AudioSource)Build.Get(CrashTheJet(), "_randomTurbulence");
			// The test stops the source itself, so if it is still silent 41 seconds later, nothing
			// in the crashed jet started it again.
			turbulence.Stop();
			TestGame.Run(41);
			Assert.False(turbulence.isPlaying);
		}

		[Fact]
		public void LitCocktailShowsItsFlameAgainWhenPutDown()
		{
			TestGame.Start();
			Build.Add<PrivateJetTutorial>("Tutorial", null);
			Build.Add<AnimationManager>("AnimationManager", null);
			var cocktail = Item<InteractiveObject_COCKTAIL>("Cocktail");
			var flame = Build.Go("Flame", cocktail.transform);
			flame.SetActive(false);
			Build.Set(cocktail, "flamingCocktail", flame);

			// The cocktail is lit, then held, which hides its flame. Putting it down with
			// Hold(false) must show the flame again.
			cocktail.Light();
			cocktail.Hold(true);
			Assert.False(flame.activeSelf);
			cocktail.Hold(false);
			Assert.True(flame.activeSelf);
		}

		// The crash's explosions are instantiated, not pooled.
		[Fact]
		public void FinishedNonPooledEffectIsDestroyed()
		{
			TestGame.Start();
			var effect = Build.Go("Explosion", null, typeof(ParticleSystem), typeof(ParticlePoolDestroy));
			TestGame.Frame();
			TestGame.Frame();
			// Unity's overloaded == reports a destroyed object as null, so this checks that
			// ParticlePoolDestroy destroyed the effect within two frames, not that the reference
			// is null.
			Assert.True(effect == null);
		}

		// ---- Job 4: world (follow-spawn grid) ----

		[Fact]
		public void FollowSpawnCellGetsItsAnyBiomeDetailsWhenNoBiomeIsFoundUnderIt()
		{
			TestGame.Start();
			Build.Add<WorldRecenter>("WorldRecenter", null);
			var terrain = Build.Add<TerrainGeneration>("Terrain", null);
			var tile = Build.Add<PRINELIXTerrainEngine>("Tile", null);
			tile.Node = new NodeGeneration.Node();
			Build.Set(terrain, "_playerTerrain", tile);
			Build.Add<BoxCollider>("Sea floor", null).size = new Vector3(100f, 1f, 100f);
			var follow = Build.Add<FollowSpawn>("FollowSpawn", null);
			Build.Set(follow, "_transform", follow.transform);
			var shell = EngineHost.Prefab(new GameObject("Shell"));
			// There are two grids: a DEEP_SEA grid with no parameters, and an allBiomes grid with
			// one shell at rarity 100 whose raycast mask ~0 takes every layer. With the sea-floor
			// box under the origin, CreateGridObjects must place exactly one shell under the
			// cell's Grid.
			Build.Set(follow, "GridObjects2", new[] {
				new FollowSpawn.BiomeGrid { _biome = NodeGeneration.Node.BiomeType.DEEP_SEA, biomeParameters = new FollowSpawn.GridObject[0] },
				new FollowSpawn.BiomeGrid { allBiomes = true, biomeParameters = new[] { new FollowSpawn.GridObject { objectsToSpawn = new[] { shell }, rayCastMasks = ~0, rarity = 100 } } } });

			var cell = new FollowSpawn.SpawnGrid(new GameObject("Cell").transform);
			Call(follow, "CreateGridObjects", cell);
			Assert.Equal(1, cell.Grid.childCount);
		}

		// ---- Job 4: world (tiles shown and recycled as the player moves) ----

		[Fact]
		public void CrossingIntoTheNextTileRecyclesAShownTileWithoutError()
		{
			LoadIsland();
			var errors = new List<string>();
			// Only log lines mentioning CheckLoadTiles are collected, so other engine output
			// cannot fail the test.
			Application.RegisterLogCallback((condition, stack, type) => { if (condition.Contains("CheckLoadTiles")) errors.Add(condition); });
			var player = GameObject.FindGameObjectWithTag("Player").transform;
			// Near the west edge the west tile is shown; crossing east recycles that column.
			player.position = new Vector3(-100f, 4f, 0f);
			// Two seconds at each position let the tile checks run before and after the 240-unit
			// jump east.
			TestGame.Run(2);
			player.position = new Vector3(140f, 4f, 0f);
			TestGame.Run(2);
			Assert.Empty(errors);
		}

		// ---- Job 6: save game (a roof built in play) ----

		[Fact]
		public void RoofPlacedOnAFoundationSavesItsFoundation()
		{
			LoadIsland();
			var camera = Cameras.MainTransform;
			var foundation = Item<ConstructionObject_FOUNDATION>("Foundation");
			foundation.Supports = 4;
			var roofLevel = Build.Go("Roof Level", foundation.transform, typeof(BoxCollider), typeof(FoundationTrigger));
			roofLevel.layer = Layers.CONSTRUCTION_TRIGGER;
			roofLevel.GetComponent<FoundationTrigger>().IsRoofLevel = true;
			// The trigger, marked as roof level on the construction-trigger layer, is set 1.5
			// units ahead of the camera, so Placing finds it and CanPlace turns true. The roof's
			// saved "foundation" field must then hold the foundation's ReferenceId.
			roofLevel.transform.position = camera.position + camera.forward * 1.5f;

			var roof = Item<ConstructionObject_ROOF>("Roof");
			roof.Placing();
			Assert.True(roof.CanPlace);
			var saved = roof.Save().GetField("foundation");
			Assert.NotNull(saved);
			Assert.Equal(foundation.ReferenceId, saved.GetValue<string>());
		}

		// ---- Job 7: load game ----

		[Fact]
		public void ModuleWithOnlyAPlatformLoadsWithoutError()
		{
			TestGame.Start();
			var module = Build.Add<Module>("Module", null);
			module.FortPlatform = Build.Go("Platform", module.transform);
			// Load receives null while only FortPlatform is set; Record.Exception returns null
			// when the call completes without throwing.
			Assert.Null(Record.Exception(() => module.Load(null)));
		}

		// ---- Job 10: options, graphics ----

		[Fact]
		public void ReflectionsSettingComesBackAfterOptionsLoad()
		{
			TestGame.Start();
			Options.GraphicsSettings.Reflections = Quality_OFF_ULTRA.HIGH;
			Options.Save();
			// HIGH is saved, then OFF is set in memory only, so only a value read back from
			// Options.json can make it HIGH again.
			Options.GraphicsSettings.Reflections = Quality_OFF_ULTRA.OFF;
			Options.Load();
			Assert.Equal(Quality_OFF_ULTRA.HIGH, Options.GraphicsSettings.Reflections);
		}

		// ---- Job 11: options, audio (the master volume after a level load) ----

		[Fact]
		public void LevelLoadFadesInToTheSavedMasterVolume()
		{
			TestGame.Start();
			// MasterVolume is changed in memory without calling Save; after eight seconds of the
			// level load, AudioListener.volume must match it to three decimals.
			Options.AudioSettings.MasterVolume = 0.5f;
			SetState(GameState.NEW_GAME);
			MainMenu.Instance.LoadLevel(2);
			TestGame.Run(8);
			Assert.Equal(0.5f, AudioListener.volume, 3);
		}

		// ---- Jobs 9 and 12: options menu tabs, input rebind buttons ----

		[Fact]
		public void OptionsTabsHoldOneHandlerEachAfterRewiring()
		{
			TestGame.Start();
			var options = TestGame.Find("UI Root").GetComponent<OptionsMenu>();
			// Awake's wiring again, as when the buttons already hold the scene's handlers.
			Call(options, "ClearControlEvents");
			Call(options, "SetControlEvents");
			Assert.Single(TestGame.Find("UI Root/Menu/Options/AudioTab").GetComponent<UIButton>().onClick);
		}

		[Fact]
		public void RotateRebindButtonHoldsItsHandlersOnceAfterRewiring()
		{
			TestGame.Start();
			var input = TestGame.Find("UI Root/Menu/Options/Input").GetComponent<InputMenu>();
			Call(input, "ClearControlEvents");
			Call(input, "SetControlEvents");
			// After the same clear-and-set, the rotate button must hold exactly two onClick
			// handlers.
			Assert.Equal(2, ((UIButton)Build.Get(input, "_rotateUIButton")).onClick.Count);
		}

		// ---- Job 21: tools and harvest ----

		[Fact]
		public void UnmuffledToolHitPlaysUnfiltered()
		{
			TestGame.Start();
			AudioSource filtered, unfiltered;
			var audio = Audio(out filtered, out unfiltered);
			var axe = Item<InteractiveObject>("Axe");
			axe.audioManager = audio;
			axe.Unmuffled = true;
			axe.DurabilityPoints = 10f;
			var tree = Item<InteractiveObject>("Tree");
			tree.IsDamageable = true;
			tree.HealthPoints = 100f;
			tree.DamageSound = Clip("chop");

			// An unmuffled axe hitting a damageable tree must play the tree's DamageSound through
			// the unfiltered source and leave the filtered source untouched.
			axe.DamageObject(tree);
			Assert.Same(tree.DamageSound, unfiltered.lastOneShot);
			Assert.Null(filtered.lastOneShot);
		}

		// ---- Job 22: fire (lighter) ----

		[Fact]
		public void UnmuffledLighterFlickPlaysUnfiltered()
		{
			TestGame.Start();
			AudioSource filtered, unfiltered;
			var audio = Audio(out filtered, out unfiltered);
			var flick = Clip("flick");
			audio.Combos.Add(new AudioManager.AudioCombo { Type = InteractiveObjectType.TOOLS_LIGHTER, Combos = new List<AudioManager.AudioTypeCombo> { new AudioManager.AudioTypeCombo { Type = InteractiveObjectType.BASE, Value = flick } } });
			var lighter = Item<InteractiveObject_LIGHTER>("Lighter");
			// TypeId matches the name of the combo's Type, so the lighter is paired with the flick
			// clip registered under BASE.
			lighter.TypeId = "TOOLS_LIGHTER";
			lighter.audioManager = audio;
			lighter.Unmuffled = true;
			Build.Set(lighter, "_light", Build.Add<Light>("Light", lighter.transform));
			Build.Set(lighter, "_particles", Build.Add<ParticleSystem>("Particles", lighter.transform));

			// Burn gets a single null argument. The assertions run right after StartCoroutine, so
			// they see only what the coroutine did before its first yield.
			lighter.StartCoroutine((IEnumerator)Call(lighter, "Burn", new object[] { null }));
			Assert.Same(flick, unfiltered.lastOneShot);
			Assert.Null(filtered.lastOneShot);
		}

		// ---- Job 26: clock and calendar (December's temperature) ----

		[Fact]
		public void DecembersTemperatureStaysBetweenDecemberAndJanuary()
		{
			LoadIsland();
			var atmosphere = Atmosphere.Instance;
			// _month 11 and _day 7 are written straight into the private fields at noon; one frame
			// later the computed Temperature must fall in the range.
			Build.Set(atmosphere, "_month", 11);
			Build.Set(atmosphere, "_day", 7);
			atmosphere.TimeOfDay = 12f;
			TestGame.Frame();
			Assert.InRange(atmosphere.Temperature, 80.1f, 81.2f);
		}

		// ---- Job 28: sea life (whale) ----

		[Fact]
		public void WhaleCallsOnceAndThenWaitsForTheNextGap()
		{
			TestGame.Start();
			Build.Go("Player", null, typeof(Rigidbody), typeof(CapsuleCollider), typeof(PlayerMovement));
			var whale = Build.Add<Whale_Creature>("Whale", null);
			var call = Clip("whale call");
			Build.Set(whale, "_triggerAudio", call);
			// A large _lastWhaleNoise lets the first call play at once.
			Build.Set(whale, "_lastWhaleNoise", 500f);
			var first = Build.Add<AudioSource>("Source", whale.transform);
			Build.Set(whale, "_audioSrc", first);
			Call(whale, "PlayWhaleNoise");
			Assert.Same(call, first.lastOneShot);

			// The next frame, with a fresh source to hear whether it calls again.
			var second = Build.Add<AudioSource>("Source 2", whale.transform);
			// Swapping in a second source keeps the first call's lastOneShot from hiding a repeat;
			// the second call, straight after the first, must play nothing.
			Build.Set(whale, "_audioSrc", second);
			Call(whale, "PlayWhaleNoise");
			Assert.Null(second.lastOneShot);
		}

		// ---- Job 30: developer console (the error log it shows) ----

		[Fact]
		public void LogErrorWithoutMessageKeepsItsPrefix()
		{
			TestGame.Start();
			string logged = null;
			Application.RegisterLogCallback((condition, stack, type) => logged = condition);
			// The callback keeps only the last condition logged. LogError with a null message on
			// an object named Broken must still give the prefix, the name and "Error.".
			Build.Add<ParticlePoolDestroy>("Broken", null).LogError(null);
			Assert.Equal("ErrorHandler::LogError(): Broken, Error.", logged);
		}
	}
}
