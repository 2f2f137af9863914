// Jobs 26-32: clock and watch, weather, sea life, floating origin, developer console, notifications and music,
// the looks. Each job runs once on the island (or the title) as a player gives it (keys, clicks, typed text, the
// player moved into the sea as walking there would), then the rules it rests on, driven through the game's own
// methods once the scene is up. What is drawn or heard only is followed to the values handed to the engine stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Host;
using Prinelix.PostEffects;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class WorldTests
	{
		// A seed whose player starts on the island's dry land.
		const int LandSeed = 1234;
		// A spot in the island's surrounding sea (about 14 deep), 85 from the island's centre to the south-west.
		static readonly Vector3 Sea = new Vector3(-60f, -1f, -60f);
		const string ConsoleOutput = "Console/Window/Output/Label";

		static GameObject Player { get { return GameObject.FindGameObjectWithTag("Player"); } }

		static object Call(object target, string method, params object[] args)
		{
			return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, args);
		}

		static T Get<T>(object target, string field) { return (T)Build.Get(target, field); }

		static string Label(object owner, string field) { return Get<UILabel>(owner, field).text; }

		// The player set down somewhere (as walking there would bring him), settled for a moment.
		static void MovePlayer(Vector3 position, float settle = 1f)
		{
			Player.transform.position = position;
			Player.GetComponent<Rigidbody>().velocity = Vector3.zero;
			TestGame.Run(settle);
		}

		// ---------------------------------------------------------------- Job 26: clock, calendar and watch

		// Holding the watch key shows the time, date, days survived and temperature; the unit follows the General
		// options applied from the pause menu.
		[Fact]
		public void Job26_TheWatchShowsTimeDateDaysAndTemperatureInTheOptionsUnit()
		{
			Menu.NewGame(LandSeed);
			var atmosphere = Atmosphere.Instance;
			var watch = PlayerWatch.Instance;
			atmosphere.TimeOfDay = 9.5f;

			EngineHost.Hold(KeyCode.F);
			TestGame.Run(0.3f);
			Assert.True(watch.IsOpen);
			Assert.Equal("09:30", Label(watch, "_clockLabel"));
			Assert.Matches(@"^\d\d [A-Z]{3}$", Label(watch, "_dateLabel"));
			Assert.Equal(atmosphere.GetDate(), Label(watch, "_dateLabel"));
			Assert.Equal("0 DAYS SURVIVED", Label(watch, "_daysLabel"));
			Assert.Equal(atmosphere.Temperature.ToString("F1").PadLeft(5, ' ') + "F", Label(watch, "_temperatureLabel"));
			Assert.Equal(PlayerWatch.SUN_ICON, Get<UISprite>(watch, "_dayNightUISprite").spriteName);
			EngineHost.Release(KeyCode.F);
			TestGame.Run(0.2f);
			Assert.False(watch.IsOpen);

			Menu.Key(KeyCode.Escape);
			TestGame.Click(Menu.Pause + "Options");
			Menu.Pick(Menu.Options + "General/Temperature", "CELSIUS");
			TestGame.Click(Menu.Options + "Apply");
			TestGame.Click(Menu.Options + "Back");
			TestGame.Click(Menu.Pause + "Resume");

			EngineHost.Hold(KeyCode.F);
			TestGame.Run(0.3f);
			float celsius = (atmosphere.Temperature - 32f) * 0.555555f;
			Assert.Equal(celsius.ToString("F1").PadLeft(5, ' ') + "C", Label(watch, "_temperatureLabel"));
			EngineHost.Release(KeyCode.F);
		}

		// The clock runs at Atmosphere's time scale; sunset and dawn raise SunsetEvent (the night runs twice as fast
		// and lights the watch's backlight); midnight moves the date on and raises DayTick. The watch beeps more
		// often the lower a stat runs, and waits 90 seconds after it was looked at.
		[Fact]
		public void ClockTicksAtItsScaleTurnsDayAndNightAndTheWatchBeepsOnLowStats()
		{
			Menu.NewGame(LandSeed);
			var atmosphere = Atmosphere.Instance;
			int sunsets = 0, ticks = 0;
			atmosphere.SunsetEvent += () => sunsets++;
			atmosphere.DayTick += () => ticks++;

			atmosphere.TimeOfDay = 10f;
			Assert.Equal("10:00", atmosphere.GetTimeOfDay());
			float start = Time.time;
			TestGame.Run(3f);
			Assert.Equal(10f + (Time.time - start) * 20f / 3600f, atmosphere.TimeOfDay, 3);
			atmosphere.TimeScale = 3600f;
			TestGame.Run(1f);
			Assert.InRange(atmosphere.TimeOfDay, 10.95f, 11.1f);
			atmosphere.TimeScale = 20f;

			var strap = Get<Renderer>(PlayerWatch.Instance, "_watchRenderer").sharedMaterials;
			atmosphere.TimeOfDay = 18.5f;
			TestGame.Frame();
			Assert.Equal(1, sunsets);
			Assert.False(atmosphere.DayTime);
			Assert.Equal(40f, atmosphere.TimeScale);
			Assert.True(atmosphere.MoonIlluminary.Light.enabled);
			Assert.False(atmosphere.SunIlluminary.Light.enabled);
			Assert.All(strap, m => Assert.Equal(3f, m.GetFloat("_Multiplier")));

			int day = atmosphere.Day;
			string date = atmosphere.GetDate();
			atmosphere.TimeOfDay = 23.9999f;
			TestGame.Run(0.2f);
			Assert.True(atmosphere.TimeOfDay < 0.1f);
			Assert.Equal(1, ticks);
			Assert.Equal(1, atmosphere.DaysElapsed);
			Assert.NotEqual(date, atmosphere.GetDate());
			Assert.True(atmosphere.Day == day + 1 || atmosphere.Day == 0);

			atmosphere.TimeOfDay = 6.5f;
			TestGame.Frame();
			Assert.Equal(2, sunsets);
			Assert.True(atmosphere.DayTime);
			Assert.Equal(20f, atmosphere.TimeScale);
			Assert.All(strap, m => Assert.Equal(0f, m.GetFloat("_Multiplier")));

			// Beeps: the check waits _time seconds between looks at the lowest stat.
			var watch = PlayerWatch.Instance;
			var source = watch.GetComponent<AudioSource>();
			Action check = () => { Build.Set(watch, "_timer", 1000f); TestGame.Frame(); };
			PlayerStatistics.Instance.ApplyDamage(4000f);
			TestGame.Frame();
			check();
			Assert.Same(Get<AudioClip>(watch, "_beep"), source.lastOneShot);
			Assert.Equal(30f, Get<float>(watch, "_time"));
			PlayerStatistics.Instance.ApplyDamage(600f);
			TestGame.Frame();
			check();
			Assert.Equal(10f, Get<float>(watch, "_time"));
			PlayerStatistics.Instance.ApplyDamage(260f);
			TestGame.Frame();
			check();
			Assert.Same(Get<AudioClip>(watch, "_beeping"), source.clip);
			Assert.True(source.loop && source.isPlaying);
			Assert.Equal(1f, Get<float>(watch, "_time"));

			EngineHost.Hold(KeyCode.F);
			TestGame.Frame();
			EngineHost.Release(KeyCode.F);
			TestGame.Frame();
			check();
			Assert.False(source.isPlaying);
			Assert.Equal(90f, Get<float>(watch, "_time"));
		}

		// ---------------------------------------------------------------- Job 27: weather

		// The weather events of the island, made short (a two-second build, hold and dissipation) before they wake.
		static List<WeatherEvent> ShortWeather()
		{
			var events = AtmosphereStorm.Instance.WeatherEvents;
			foreach (var e in events)
			{
				Assert.False(e.gameObject.activeSelf);
				Build.Set(e, "_buildTime", 40f);
				Build.Set(e, "_duration", 40f);
				Build.Set(e, "_dissipateTime", 40f);
			}
			return events;
		}

		static AudioSource WeatherAudio(WeatherEvent e) { return Get<WeatherEvent.Audio[]>(e, "_audio")[0].AudioSource; }
		static ParticleSystem WeatherParticles(WeatherEvent e) { return Get<WeatherEvent.Particles[]>(e, "_particles")[0].ParticleSystem; }

		// A day that rolls for weather (at midnight) picks an event and its start hour; when the clock reaches it the
		// rain's sound, particles, fog and sky ramp up, hold and stop, and the event switches off.
		[Fact]
		public void Job27_ADaysRollStartsAWeatherEventThatRampsHoldsAndStops()
		{
			Menu.NewGame(LandSeed);
			var storm = AtmosphereStorm.Instance;
			var atmosphere = Atmosphere.Instance;
			ShortWeather();
			Build.Set(storm, "_percentage", 100);
			// A month's first day is 0, the storm's "last checked" before any roll, so the clock starts mid-month.
			Build.Set(atmosphere, "_day", 1);

			atmosphere.TimeOfDay = 23.9999f;
			TestGame.Run(0.2f);
			var weather = storm.CurrentWeatherEvent;
			Assert.NotNull(weather);
			Assert.InRange(weather.StartTime, 4f, 16f);
			Assert.False(weather.gameObject.activeSelf);

			atmosphere.TimeOfDay = 16.5f;
			TestGame.Run(3.2f);
			Assert.True(weather.gameObject.activeSelf);
			var audio = WeatherAudio(weather);
			var particles = WeatherParticles(weather);
			float original = Get<WeatherEvent.Audio[]>(weather, "_audio")[0].OriginalVolume;
			Assert.True(audio.isPlaying && particles.isPlaying);
			Assert.True(weather.Fog.GetComponent<Renderer>().sharedMaterial.IsKeywordEnabled("STORM_ON"));

			// Build: everything rises together to the event's values.
			while (weather.GetNormalizedFadeValue() < 1f) TestGame.Frame();
			Assert.Equal(original, audio.volume, 3);
			Assert.Equal(weather.AffectSkyPercent, Shader.GetGlobalFloat("_SkyFade"), 3);
			Assert.Equal(weather.FogVisibility, weather.Fog.Visibility, 1);
			Assert.Equal(weather.Temperature, atmosphere.Temperature, 1);
			EngineHost.Hold(KeyCode.F);
			TestGame.Frame();
			Assert.Equal(PlayerWatch.RAIN_ICON, Get<UISprite>(PlayerWatch.Instance, "_dayNightUISprite").spriteName);
			EngineHost.Release(KeyCode.F);

			// Hold, then dissipation back to nothing, and the event switches itself off.
			TestGame.Run(1.5f);
			Assert.Same(weather, storm.CurrentWeatherEvent);
			Assert.Equal(original, audio.volume, 3);
			TestGame.Run(4f);
			Assert.Null(storm.CurrentWeatherEvent);
			Assert.False(weather.gameObject.activeSelf);
			Assert.False(audio.gameObject.activeSelf);
			Assert.Equal(0f, Shader.GetGlobalFloat("_SkyFade"), 3);
			Assert.Equal(weather.Fog.OriginalVisibility, weather.Fog.Visibility, 1);
			Assert.True(weather.Fog.GetComponent<Renderer>().sharedMaterial.IsKeywordEnabled("STORM_OFF"));
		}

		// StartWeatherEvent and StopWeatherEvent act on the current event only; stopping during the build dissipates
		// from the values reached, in the dissipate time, and a later start ramps up from silence again.
		[Fact]
		public void StartAndStopWeatherEventActOnTheCurrentEventFromWhereItStands()
		{
			Menu.NewGame(LandSeed);
			var storm = AtmosphereStorm.Instance;
			var events = ShortWeather();
			storm.StartWeatherEvent();
			storm.StopWeatherEvent();
			TestGame.Frame();
			Assert.All(events, e => Assert.False(e.gameObject.activeSelf));

			var weather = events[1];
			storm.CurrentWeatherEvent = weather;
			storm.StartWeatherEvent();
			TestGame.Run(1f);
			var audio = WeatherAudio(weather);
			float original = Get<WeatherEvent.Audio[]>(weather, "_audio")[0].OriginalVolume;
			float fade = weather.GetNormalizedFadeValue();
			Assert.InRange(fade, 0.3f, 0.7f);
			Assert.Equal(original * fade, audio.volume, 2);
			Assert.Equal(WeatherParticles(weather).emissionRate / fade, Get<WeatherEvent.Particles[]>(weather, "_particles")[0].OriginalEmission, 0);
			// The storm dims the sea's colours by its fade.
			Assert.Equal(1f - fade, Shader.GetGlobalFloat("_SunFade") / Mathf.Max(0f, Atmosphere.Instance.GetAltitude()), 1);

			storm.StopWeatherEvent();
			TestGame.Frame();
			float reached = audio.volume;
			Assert.True(reached > 0f && reached < original);
			TestGame.Run(1f);
			Assert.InRange(audio.volume, reached * 0.3f, reached * 0.7f);
			TestGame.Run(1.5f);
			Assert.False(weather.gameObject.activeSelf);
			Assert.Null(storm.CurrentWeatherEvent);
			Assert.Equal(1f, Shader.GetGlobalFloat("_Inscattering"));

			storm.CurrentWeatherEvent = weather;
			storm.StartWeatherEvent();
			TestGame.Frame();
			Assert.True(audio.volume < original * 0.1f);
			Assert.Equal(original, Get<WeatherEvent.Audio[]>(weather, "_audio")[0].OriginalVolume);
		}

		// ---------------------------------------------------------------- Job 28: sea life

		// The island's shark brought near the player swimming at Sea, facing him, exploring.
		static Piscus_Creature SharkNearSwimmer(Vector3 offset)
		{
			MovePlayer(Sea);
			Assert.True(PlayerMovement.Instance.inWater);
			var shark = UnityEngine.Object.FindObjectOfType<Piscus_Creature>();
			var at = Player.transform.position + offset;
			shark.transform.position = at;
			shark.transform.rotation = Quaternion.LookRotation(Player.transform.position - at);
			shark.currentState = Piscus_Creature.BehaviourState.Explore;
			return shark;
		}

		static object State(Piscus_Creature shark) { return shark.currentState; }

		static void RunUntil(Func<bool> done, float seconds)
		{
			for (float t = 0f; t < seconds && !done(); t += Host.Program.FrameTime) TestGame.Frame();
		}

		// A swimmer within the shark's trigger becomes its target: it circles him, its attack meter fills (a
		// short-tempered shark here: aggression 100, every bite a grab), it attacks, and its bite holds him, hurts
		// him and makes him bleed; the danger music starts.
		[Fact]
		public void Job28_ASharkCirclesASwimmerAttacksAndItsBiteHurtsAndBleeds()
		{
			Menu.NewGame(LandSeed);
			var shark = SharkNearSwimmer(new Vector3(-10f, -5f, -10f));
			Build.Set(shark, "_aggression", 100f);
			Build.Set(shark, "_attackEventChance", 1f);
			float health = PlayerStatistics.Instance.healthPercent;

			RunUntil(() => Piscus_Creature.BehaviourState.CircleTarget.Equals(State(shark)), 2f);
			Assert.Equal(Piscus_Creature.BehaviourState.CircleTarget, State(shark));
			Assert.Same(Player.GetComponent<PiscusBait>(), shark.currentTarget);
			Call(SoundtrackManager.Instance, "UpdateSoundtrack");
			TestGame.Run(0.5f);
			var music = SoundtrackManager.Instance.GetComponent<AudioSource>();
			Assert.Equal("INGAME_DANGER", music.clip.name);
			Assert.True(music.isPlaying && music.loop);

			RunUntil(() => !Piscus_Creature.BehaviourState.CircleTarget.Equals(State(shark)), 6f);
			Assert.Equal(Piscus_Creature.BehaviourState.AttackPlayer, State(shark));
			Assert.True(Player.GetComponent<PiscusBait>().beingPursude);
			RunUntil(() => Piscus_Creature.BehaviourState.AttackingPlayer.Equals(State(shark)), 5f);
			Assert.Equal(Piscus_Creature.BehaviourState.AttackingPlayer, State(shark));
			Assert.True(Player.GetComponent<Rigidbody>().isKinematic);
			Assert.True(PlayerMovement.Instance.IsBusy);

			TestGame.Run(1.2f);
			Assert.Contains(PlayerStatistics.Instance.playerEffects, e => e == PlayerStatistics.StatusEffect.BLEEDING);
			Assert.InRange(health - PlayerStatistics.Instance.healthPercent, 0.14f, 0.21f);
			Assert.True(shark.GetComponent<Animation>()["Attacking"].enabled);
		}

		// A fish killed at the surface near the shark's home (85 from it, which counts only on the level of the sea) is
		// heard from beyond the shark's circling radius: it swims in to inspect the spot and explores again on arrival.
		[Fact]
		public void ASharkSwimsToInspectAFishKilledNearItsHome()
		{
			Menu.NewGame(LandSeed);
			var shark = UnityEngine.Object.FindObjectOfType<Piscus_Creature>();
			var fish = UnityEngine.Object.FindObjectOfType<InteractiveObject_FISH>();
			fish.transform.position = Sea;
			shark.transform.position = Sea + new Vector3(-21f, -4f, 0f);
			shark.currentState = Piscus_Creature.BehaviourState.Explore;
			fish.Kill();
			Assert.Equal(Piscus_Creature.BehaviourState.InspectTarget, State(shark));

			var spot = Get<Vector3>(shark, "_inspectionPosition");
			float circle = Get<float>(shark, "_curCircleRadius");
			Assert.True((shark.transform.position - spot).magnitude > circle);
			RunUntil(() => !Piscus_Creature.BehaviourState.InspectTarget.Equals(State(shark)), 20f);
			Assert.Equal(Piscus_Creature.BehaviourState.Explore, State(shark));
			Assert.True((shark.transform.position - spot).magnitude < circle + 0.5f);
		}

		// Hits from more than 5 away do nothing; a close hit costs health, bleeds and flinches; below a fifth of its
		// health a shark with a target flees until it is past its inspection radius; at no health it leaves its
		// carcass and the inspection list.
		[Fact]
		public void ASharkTakesCloseHitsFleesWhenBadlyHurtAndLeavesACarcass()
		{
			Menu.NewGame(LandSeed);
			var shark = SharkNearSwimmer(new Vector3(-4f, -3f, -4f));
			RunUntil(() => Piscus_Creature.BehaviourState.CircleTarget.Equals(State(shark)), 2f);
			var io = shark.GetComponent<InteractiveObject_PISCUS>();

			shark.transform.position = Player.transform.position + new Vector3(-8f, -3f, -8f);
			io.Damage(50f);
			Assert.Equal(100f, io.HealthPoints);

			// The hit comes as it faces away from him: a shark that has to turn round first swims a wide arc, which
			// now and then meets the sea floor and is steered back towards him.
			shark.transform.position = Player.transform.position + new Vector3(-2f, -3f, -2f);
			shark.transform.rotation = Quaternion.LookRotation(shark.transform.position - Player.transform.position);
			io.Damage(85f);
			Assert.Equal(15f, io.HealthPoints);
			Assert.Equal(Piscus_Creature.BehaviourState.Flee, State(shark));
			Assert.NotNull(GameObject.Find("UnderwaterBloodHit(Clone)"));
			var anim = shark.GetComponent<Animation>();
			Assert.True(anim["Damage_Left"].enabled || anim["Damage_Right"].enabled);
			// It swims off, fleeing while it is within its inspection radius of him, and explores once past it.
			float from = (shark.transform.position - Player.transform.position).magnitude;
			TestGame.Run(1f);
			Assert.Equal(Piscus_Creature.BehaviourState.Flee, State(shark));
			Assert.True((shark.transform.position - Player.transform.position).magnitude > from + 2f);
			float radius = Get<float>(shark, "_inspectRadius");
			shark.transform.position = Player.transform.position + new Vector3(1f, 0f, -1f).normalized * (radius + 1f) + Vector3.down * 3f;
			TestGame.Frame();
			Assert.Equal(Piscus_Creature.BehaviourState.Explore, State(shark));

			shark.transform.position = Player.transform.position + new Vector3(-2f, -3f, -2f);
			Vector3 at = shark.transform.position;
			io.Damage(20f);
			TestGame.Frame();
			Assert.True(shark == null);
			Assert.DoesNotContain(shark, PiscusInspectionManager.Instance.piscuses);
			var carcass = GameObject.Find("Shark_Carcass(Clone)");
			Assert.NotNull(carcass);
			Assert.True(new Vector2(carcass.transform.position.x - at.x, carcass.transform.position.z - at.z).magnitude < 0.01f);
		}

		// The whale notices a swimmer within 75 units, heads for a spot near him and circles there, blowing spray
		// from its airhole at the surface; the turtle and the stingray wander at their depths.
		[Fact]
		public void TheWhaleCirclesASwimmerAndSpraysWhileTurtleAndStingrayWander()
		{
			Menu.NewGame(LandSeed);
			MovePlayer(Sea);
			var node = TerrainGeneration.Instance.GetSeedNodeTransform(TerrainGeneration.Instance.PlayerTerrain.Node.Name);
			var whaleGo = (GameObject)UnityEngine.Object.Instantiate(IslandParts.Prefab("Whale"), Player.transform.position + new Vector3(0f, -1f, 0f), Quaternion.identity);
			whaleGo.transform.parent = node;
			var whale = whaleGo.GetComponent<Whale_Creature>();
			var turtle = UnityEngine.Object.FindObjectOfType<Turtle>();
			var stingray = UnityEngine.Object.FindObjectOfType<Stingray>();
			Vector3 turtleFrom = turtle.transform.position, stingrayFrom = stingray.transform.position;

			TestGame.Run(0.5f);
			Assert.Same(Player, Get<GameObject>(whale, "_inspectTarget"));
			RunUntil(() => Whale_Creature.BehaviourState.CircleTarget.Equals(whale.currentState), 8f);
			Assert.Equal(Whale_Creature.BehaviourState.CircleTarget, whale.currentState);
			TestGame.Frame();
			Assert.True(Get<ParticleSystem>(whale, "_spitParticle").isPlaying);
			Assert.Same(Get<AudioClip>(whale, "_spitAudio"), whale.GetComponent<AudioSource>().lastOneShot);
			Assert.True(whale.GetComponent<Animation>()["Swim"].enabled);

			TestGame.Run(2f);
			Assert.True((turtle.transform.position - turtleFrom).magnitude > 0.5f);
			Assert.True((stingray.transform.position - stingrayFrom).magnitude > 0.5f);
			Assert.InRange(turtle.TargetPosition.y, -15f, -1f);
			Assert.True(stingray.TargetPosition.y <= -2f);
			foreach (var creature in new SeaCreature[] { turtle, stingray })
			{
				var anim = creature.GetComponent<Animation>();
				Assert.True(anim["Swimming"].enabled || anim["Swimming_Left"].enabled || anim["Swimming_Right"].enabled);
			}
		}

		static List<Crab> CrabsOf(CrabSpawner colony)
		{
			return UnityEngine.Object.FindObjectsOfType<Crab>().Where(c => c.CrabSpawner == colony).ToList();
		}

		// A colony's crabs are born at its hole and wander near it; each breeding round every female adds a newborn
		// and every crab ages (growing with age), those past 20 die; a caught crab leaves the colony's count; the
		// counts are what the colony saves, and loading them brings that many crabs back.
		[Fact]
		public void CrabColoniesSpawnBreedAgeDieAndSaveTheirCounts()
		{
			Menu.NewGame(LandSeed);
			var colonies = UnityEngine.Object.FindObjectsOfType<CrabSpawner>();
			Assert.NotEmpty(colonies);
			var colony = colonies.OrderBy(c => CrabsOf(c).Count).First();
			var crabs = CrabsOf(colony);
			Assert.Equal(crabs.Count, Get<int>(colony, "maleCount") + Get<int>(colony, "femaleCount"));
			Assert.Equal(crabs.Count(c => c.female), Get<int>(colony, "femaleCount"));
			TestGame.Run(2f);
			Assert.All(crabs, c => Assert.True((c.transform.position - colony.transform.position).magnitude < 25f));

			// Down to a breeding pair, aged 3.
			foreach (var extra in crabs.Where(c => c != crabs.First(f => f.female) && c != crabs.First(m => !m.female)).ToList())
				extra.GetComponent<InteractiveObject_CRAB>().Damage(100f);
			TestGame.Frame();
			crabs = CrabsOf(colony);
			Assert.Equal(2, crabs.Count);
			Assert.Equal(1, Get<int>(colony, "maleCount"));
			Assert.Equal(1, Get<int>(colony, "femaleCount"));
			foreach (var c in crabs) c._crabAge = 3;

			Call(colony, "spawnCrabs");
			var grown = CrabsOf(colony);
			Assert.Equal(3, grown.Count);
			Assert.All(crabs, c => Assert.Equal(4, c._crabAge));
			Assert.Equal(2, grown.Except(crabs).Single()._crabAge);
			Assert.All(grown, c => Assert.Equal(Mathf.Max(0.5f, c._crabAge / 10f), c.transform.localScale.x, 3));

			var saved = colony.Save();
			Assert.Equal(3, saved.GetField("maleCount").GetValue<int>() + saved.GetField("femaleCount").GetValue<int>());
			Assert.False(saved.GetField("extinct").GetValue<bool>());

			foreach (var c in grown) c._crabAge = 20;
			Call(colony, "spawnCrabs");
			TestGame.Frame();
			Assert.All(grown, c => Assert.True(c == null));

			// A colony loaded from the saved counts (as NodeLoader loads it) is born again with those crabs.
			var loaded = (GameObject)UnityEngine.Object.Instantiate(IslandParts.Prefab("CrabColony"), colony.transform.position + Vector3.right * 3f, Quaternion.identity);
			loaded.transform.parent = colony.transform.parent;
			SaveManager.IsLoading += 1;
			var loadedColony = loaded.GetComponent<CrabSpawner>();
			loadedColony.Load(saved);
			TestGame.Frame();
			SaveManager.Reset();
			Assert.Equal(3, CrabsOf(loadedColony).Count);
		}

		// Each biome keeps its own fish: the island's populations swim full from the start, the pools are sized for
		// the largest population of each species, and a new biome takes over the species it shares and fills the rest
		// from the pools. Sea urchins poison the player who swims into them.
		[Fact]
		public void FishFollowTheBiomeAndSeaUrchinsPoison()
		{
			Menu.NewGame(LandSeed);
			var fish = FishSystem.Instance;
			Assert.Equal(NodeGeneration.Node.BiomeType.ISLAND, TerrainGeneration.Instance.CurrentBiome);
			foreach (var population in fish.ActualFish)
				foreach (var species in population.Value)
					Assert.Equal(population.Key == NodeGeneration.Node.BiomeType.ISLAND ? species.MaxPopulation : 0, species.ActiveFish.Count);
			var pools = Get<Dictionary<FishSystem.FishSpecies, Stack<global::Fish>>>(fish, "_fishPool");
			// Pools hold the largest population of a species less what swims: sardines 6 - 6, tangs 5 - 4, cod 4.
			Assert.Empty(pools[FishSystem.FishSpecies.SARDINE]);
			Assert.Single(pools[FishSystem.FishSpecies.TANG]);
			Assert.Equal(4, pools[FishSystem.FishSpecies.COD].Count);
			var island = fish.ActualFish[NodeGeneration.Node.BiomeType.ISLAND];
			var sardines = island.Single(p => p.FishComponent.Species == FishSystem.FishSpecies.SARDINE).ActiveFish.ToList();

			TerrainGeneration.Instance.CurrentBiome = NodeGeneration.Node.BiomeType.SHALLOW;
			var shallow = fish.ActualFish[NodeGeneration.Node.BiomeType.SHALLOW];
			var shallowSardines = shallow.Single(p => p.FishComponent.Species == FishSystem.FishSpecies.SARDINE).ActiveFish;
			Assert.Equal(sardines, shallowSardines);
			Assert.Empty(island.Single(p => p.FishComponent.Species == FishSystem.FishSpecies.SARDINE).ActiveFish);
			Assert.Equal(3, shallow.Single(p => p.FishComponent.Species == FishSystem.FishSpecies.COD).ActiveFish.Count);
			Assert.Single(pools[FishSystem.FishSpecies.COD]);
			Assert.False(fish.CheckForRespawn(FishSystem.FishSpecies.TANG));
			Assert.True(fish.CheckForRespawn(FishSystem.FishSpecies.COD));

			// An urchin in the shallows: swimming into it poisons.
			var urchin = UnityEngine.Object.FindObjectsOfType<SeaUrchins>().First();
			Assert.DoesNotContain(PlayerStatistics.Instance.playerEffects, e => e == PlayerStatistics.StatusEffect.POISON);
			MovePlayer(urchin.transform.position, 0.2f);
			Assert.Contains(PlayerStatistics.Instance.playerEffects, e => e == PlayerStatistics.StatusEffect.POISON);
		}

		// ---------------------------------------------------------------- Job 29: floating origin

		// Crossing into the next tile (as swimming there would) recentres the world: the player, the terrain tiles,
		// the nodes' objects, the origin point and the visited nodes all move by the offset RecenterWorld reports,
		// and the sea life's waypoints move with them.
		[Fact]
		public void Job29_CrossingIntoTheNextTileShiftsPlayerWorldAndOriginByOneOffset()
		{
			Menu.NewGame(LandSeed);
			var terrain = TerrainGeneration.Instance;
			var shark = UnityEngine.Object.FindObjectOfType<Piscus_Creature>();
			var colony = UnityEngine.Object.FindObjectOfType<CrabSpawner>();
			var islandTile = terrain.PlayerTerrain.transform;
			Vector3 sharkAt = shark.transform.position;
			Vector3 colonyAt = colony.transform.position, tileAt = islandTile.position, origin = terrain.WorldOriginPoint;
			Vector3 islandNode = terrain.PlayerTerrain.Node.Position;
			var offsets = new List<Vector3>();
			WorldRecenter.Instance.RecenterWorld += offset => offsets.Add(offset);

			Vector3 crossing = new Vector3(300f, 5f, 10f);
			Player.transform.position = crossing;
			TestGame.Run(1.2f);
			Assert.Single(offsets);
			Vector3 shift = offsets[0];
			Assert.Equal(new Vector3(256f, 0f, 0f), shift);
			Assert.Equal(crossing.x - shift.x, Player.transform.position.x, 3);
			Assert.Equal(crossing.z - shift.z, Player.transform.position.z, 3);
			Assert.Equal(tileAt - shift, islandTile.position);
			Assert.Equal(colonyAt - shift, colony.transform.position);
			Assert.True((shark.transform.position - (sharkAt - shift)).magnitude < 5f);
			Assert.Equal(origin - shift, terrain.WorldOriginPoint);
			Assert.Equal(islandNode - shift, terrain.VisitedTileNodes.First(n => n.Biome == NodeGeneration.Node.BiomeType.ISLAND).Position);
			Assert.Equal(terrain.PlayerTerrain.Node.Position.x, terrain.PlayerTerrain.transform.position.x + 128f, 3);
			Assert.NotEqual(NodeGeneration.Node.BiomeType.ISLAND, terrain.CurrentBiome);
			Assert.Equal(1f, Time.timeScale);
		}

		// Recenter moves only what it is given (the listed containers, the origin, the visited and detector nodes) and
		// puts the player at his offset within his node; listeners shift their stored world positions by the offset.
		[Fact]
		public void RecenterShiftsTheListedObjectsNodesAndListenersWaypoints()
		{
			Menu.NewGame(LandSeed);
			var terrain = TerrainGeneration.Instance;
			var recenter = WorldRecenter.Instance;
			var crab = UnityEngine.Object.FindObjectOfType<Crab>();
			var turtle = UnityEngine.Object.FindObjectOfType<Turtle>();
			var listed = Get<Transform[]>(recenter, "_objectsToRecenter");
			var before = listed.Select(t => t.position).ToArray();
			var detectors = terrain.DetectorNodes.Select(n => n.Position).ToArray();
			Vector3 crabGoal = Get<Vector3>(crab, "_movementTarget"), turtleGoal = turtle.TargetPosition;
			Vector3 node = terrain.PlayerTerrain.Node.Position;
			// The node the player stands on is moved off the origin, as a crossing leaves it.
			var nodeShift = new Vector3(40f, 0f, -24f);
			terrain.PlayerTerrain.Node.Position += nodeShift;
			Vector3 player = Player.transform.position;

			recenter.Recenter();
			Vector3 toCenter = new Vector3(nodeShift.x + node.x, 0f, nodeShift.z + node.z);
			for (int i = 0; i < listed.Length; i++) Assert.Equal(before[i] - toCenter, listed[i].position);
			for (int i = 0; i < detectors.Length; i++) Assert.Equal(detectors[i] - toCenter, terrain.DetectorNodes[i].Position);
			Assert.Equal(-toCenter, terrain.WorldOriginPoint);
			Assert.Equal(new Vector3(player.x - toCenter.x, player.y, player.z - toCenter.z), Player.transform.position);
			Assert.Equal(crabGoal - toCenter, Get<Vector3>(crab, "_movementTarget"));
			Assert.Equal(turtleGoal - toCenter, turtle.TargetPosition);
			Assert.Equal(1f, Time.timeScale);
		}

		// ---------------------------------------------------------------- Job 30: developer console

		static string ConsoleText() { return NGUIText.StripSymbols(TestGame.Find(ConsoleOutput).GetComponent<UILabel>().text); }

		static void OpenConsole()
		{
			Menu.Key(KeyCode.Backslash);
			TestGame.Frame();
		}

		// Types a command line and Enter into the open console; returns what it printed.
		static string Command(string line)
		{
			string before = ConsoleText();
			EngineHost.Type(line + "\n");
			TestGame.Frame();
			TestGame.Frame();
			string after = ConsoleText();
			return after.StartsWith(before) ? after.Substring(before.Length) : after;
		}

		static string[] Suggestions()
		{
			return DeveloperConsoleNGUI.Instance.GetComponentsInChildren<DeveloperConsoleSuggestion>(true)
				.Where(s => s.gameObject.activeSelf)
				.Select(s => NGUIText.StripSymbols(Get<UILabel>(s, "_label").text).Split(' ')[0]).ToArray();
		}

		// Backslash opens the console and locks the player's input; typing lists the matching visible commands,
		// shortest first; Enter runs the line (devtools.time moves the clock); Backslash closes it and gives the
		// input back.
		[Fact]
		public void Job30_BackslashOpensTheConsoleWhichSuggestsAndRunsCommandsWhileInputIsLocked()
		{
			Menu.NewGame(LandSeed);
			Assert.False(Menu.Shown("Console/Window"));
			OpenConsole();
			Assert.True(Menu.Shown("Console/Window"));
			Assert.True(PlayerMovement.Instance.IsBusy);
			Assert.False(PlayerInventory.Instance.enabled);
			Assert.False(CameraMovement.Instance.MouseLook.enabled);
			Vector3 at = Player.transform.position;
			EngineHost.Hold(KeyCode.W);
			TestGame.Run(0.5f);
			EngineHost.Release(KeyCode.W);
			Assert.True((Player.transform.position - at).magnitude < 0.05f);

			EngineHost.Type("dev");
			TestGame.Frame();
			Assert.Equal(new[] { "devtools.system", "devtools.options", "devtools.shadows" }, Suggestions());
			EngineHost.Type("tools.s");
			TestGame.Frame();
			Assert.Equal(new[] { "devtools.system", "devtools.shadows" }, Suggestions());
			EngineHost.Type("\b\b\b\b\b\b\b\b\b\b\b");
			TestGame.Frame();
			Assert.Empty(Suggestions());

			string printed = Command("devtools.time 6");
			Assert.Contains("> devtools.time 6", printed);
			Assert.Contains("Success.", printed);
			Assert.InRange(Atmosphere.Instance.TimeOfDay, 6f, 6.01f);

			Menu.Key(KeyCode.Backslash);
			Assert.False(Menu.Shown("Console/Window"));
			Assert.False(PlayerMovement.Instance.IsBusy);
			Assert.True(PlayerInventory.Instance.enabled);
			Assert.True(CameraMovement.Instance.MouseLook.enabled);
			EngineHost.Hold(KeyCode.W);
			TestGame.Run(0.5f);
			EngineHost.Release(KeyCode.W);
			Assert.True((Player.transform.position - at).magnitude > 0.3f);
		}

		// Every registered command answers as its code says, in game.
		[Fact]
		public void EveryConsoleCommandAnswersInGame()
		{
			string home = Environment.GetEnvironmentVariable("HOME");
			string fakeHome = Path.Combine(Path.GetTempPath(), "world-tests-home-" + Guid.NewGuid().ToString("N"));
			string desktop = Path.Combine(fakeHome, "Desktop");
			Directory.CreateDirectory(desktop);
			Environment.SetEnvironmentVariable("HOME", fakeHome);
			try
			{
				Menu.NewGame(LandSeed);
				OpenConsole();
				Assert.Contains("Invalid parameter. Use list", Command("help"));
				string list = Command("help list");
				foreach (var visible in new[] { "clear", "devtools.options", "devtools.shadows", "devtools.system", "fps", "help", "screenshot" })
					Assert.Contains(visible + " ", list);
				foreach (var hidden in new[] { "devtools.god", "devtools.time", "devtools.log.dump", "devtools.log.view" })
					Assert.DoesNotContain(hidden, list);
				Assert.Contains("fps [bool state] show frames per second counter", Command("help fps"));
				Assert.Contains("Failed. Help not found for nothing", Command("help nothing"));

				Assert.Contains("Invalid parameter. Use true or false.", Command("fps"));
				Assert.Contains("Invalid parameter", Command("fps maybe"));
				Assert.Contains("Success.", Command("fps true"));
				TestGame.Run(0.6f);
				var fps = TestGame.Find("Console/FPS").GetComponent<UILabel>();
				Assert.True(fps.enabled);
				Assert.Matches(@"^\d+\.\d\d FPS$", NGUIText.StripSymbols(fps.text));
				Command("fps false");
				Assert.False(fps.enabled);

				Assert.Contains("Operating System:", Command("devtools.system"));
				Assert.Contains("Preset:", Command("devtools.options list"));

				Assert.Contains("God mode toggled [True]", Command("devtools.god"));
				Assert.True(PlayerDevmode.Instance.InFlyMode);
				Assert.True(PlayerMovement.Instance.flyMode);
				Assert.False(Player.GetComponent<CapsuleCollider>().enabled);
				Assert.Contains("God mode toggled [False]", Command("devtools.god"));
				Assert.False(PlayerMovement.Instance.flyMode);
				Assert.True(Player.GetComponent<CapsuleCollider>().enabled);

				Assert.Contains("Success.", Command("devtools.shadows false"));
				Assert.False(Sunshine.Instance.enabled);
				Assert.Contains("Invalid parameter", Command("devtools.shadows off"));

				Assert.Contains("Invalid parameter. Enter a number between 0 and 24", Command("devtools.time 25"));
				Assert.Contains("Success.", Command("devtools.time 12"));
				Assert.InRange(Atmosphere.Instance.TimeOfDay, 12f, 12.01f);

				// The engine's log lines the console has cached (the console keeps them from its first wake on).
				var cached = DeveloperConsole.Instance.CachedLogs;
				Assert.NotEmpty(cached);
				string lastLog = NGUIText.StripSymbols(cached[cached.Count - 1].Message);
				string dumped = Command("devtools.log.dump");
				Assert.Contains("Success. Log file saved to: " + desktop + "/Log.txt", dumped);
				string log = File.ReadAllText(Path.Combine(desktop, "Log.txt"));
				Assert.Contains("Log File:", log);
				Assert.Contains("Operating System:", log);
				Assert.Contains(lastLog, log);
				Assert.Contains("Log(0).txt", Command("devtools.log.dump"));
				Assert.Contains(lastLog, Command("devtools.log.view false"));

				Assert.Contains("Success.", Command("screenshot"));
				Assert.True(File.Exists(Path.Combine(desktop, "Screenshot.png")));
				Assert.Null(Cameras.Main.targetTexture);

				Assert.Contains("Unrecognized command: nonsense", Command("nonsense here"));
				Command("clear");
				Assert.Equal("> clear", ConsoleText().Trim());
			}
			finally
			{
				Environment.SetEnvironmentVariable("HOME", home);
				Directory.Delete(fakeHome, true);
			}
		}

		// On the title the console opens without a player; the commands that need the game refuse: screenshot prints
		// nothing, devtools.time and devtools.god say what is missing.
		[Fact]
		public void OnTheTitleTheConsoleRefusesTheCommandsThatNeedTheGame()
		{
			Menu.Start();
			TestGame.Run(0.5f);
			OpenConsole();
			Assert.True(Menu.Shown("Console/Window"));
			Assert.Equal("> screenshot", Command("screenshot").Trim());
			Assert.Contains("Failed. No Atmosphere component found.", Command("devtools.time 12"));
			Assert.Contains("Failed. No PlayerDevmode component found.", Command("devtools.god"));
			Assert.Contains("Failed. No Sunshine component found.", Command("devtools.shadows true"));
			Menu.Key(KeyCode.Backslash);
			Assert.False(Menu.Shown("Console/Window"));
		}

		// ---------------------------------------------------------------- Job 31: notifications, fader, soundtrack

		// Notifications wait their turn: each shows (tween in, show sound), stays its time, hides (hide sound) and
		// gives way to the next; the widgets switch off after the last.
		[Fact]
		public void Job31_NotificationsShowOneAtATimeInTurn()
		{
			Menu.NewGame(LandSeed);
			TestGame.Run(3f);
			var notifications = NotificationSystem.Instance;
			var label = TestGame.Find("UI Root/Notification/Background/Label").GetComponent<UILabel>();
			var sounds = Get<AudioSource>(AudioManager.Instance, "_filteredAudio");
			Assert.False(label.enabled);

			notifications.NewNotification("First", 1f);
			notifications.NewNotification("Second", 1f);
			TestGame.Frame();
			Assert.Equal("First", label.text);
			Assert.True(label.enabled);
			Assert.Same(Get<AudioClip>(notifications, "_notificationShowSound"), sounds.lastOneShot);
			Assert.Equal(2, notifications.Notifications.Count);
			TestGame.Run(1.4f);
			Assert.Equal("First", label.text);
			Assert.Same(Get<AudioClip>(notifications, "_notificationHideSound"), sounds.lastOneShot);
			TestGame.Run(0.4f);
			Assert.Equal("Second", label.text);
			Assert.Single(notifications.Notifications);
			TestGame.Run(2f);
			Assert.Empty(notifications.Notifications);
			Assert.False(label.enabled);
		}

		// The fader darkens and clears the blackout sprite over the given time; the island's load ends clear.
		[Fact]
		public void TheFaderFadesOutAndIn()
		{
			Menu.Start();
			TestGame.Run(3f);
			var blackout = TestGame.Find("UI Root/Fader").GetComponent<UISprite>();
			Assert.Equal(0f, blackout.alpha, 2);
			Fader.Instance.FadeOut(1f);
			TestGame.Frame();
			Assert.True(blackout.alpha < 0.3f);
			TestGame.Run(0.5f);
			Assert.InRange(blackout.alpha, 0.6f, 0.99f);
			TestGame.Run(0.6f);
			Assert.Equal(1f, blackout.alpha, 2);
			Fader.Instance.FadeIn(1f);
			TestGame.Frame();
			Assert.True(blackout.alpha > 0.9f);
			TestGame.Run(1.1f);
			Assert.Equal(0f, blackout.alpha, 2);
		}

		// The title plays the menu track fading in; the island starts silent, switches to the danger track when a
		// shark targets the player, keeps it while the shark does and fades it out once none does.
		[Fact]
		public void TheSoundtrackPlaysMenuThenDangerMusicAndTheSeaFollowsTheCamera()
		{
			Menu.Start();
			TestGame.Run(2f);
			var menu = SoundtrackManager.Instance.GetComponent<AudioSource>();
			Assert.Equal("MENU_AMBIENCE", menu.clip.name);
			Assert.True(menu.isPlaying);
			Assert.InRange(menu.volume, 0.01f, 0.03f);

			Menu.NewGame(LandSeed);
			var soundtrack = SoundtrackManager.Instance;
			var music = soundtrack.GetComponent<AudioSource>();
			Assert.False(music.isPlaying);
			// A quiet background volume (the fades move 0.01 a second), so a fade in or out takes a second.
			Build.Set(soundtrack, "_maxVolume", 0.01f);
			var shark = UnityEngine.Object.FindObjectOfType<Piscus_Creature>();
			shark.currentTarget = Player.GetComponent<PiscusBait>();
			Call(soundtrack, "UpdateSoundtrack");
			TestGame.Run(1f);
			Assert.Equal("INGAME_DANGER", music.clip.name);
			Assert.True(music.isPlaying && music.loop);
			Assert.True(music.volume > 0f);
			TestGame.Run(1f);
			Assert.Equal(0.01f, music.volume, 3);
			// The next check, with the shark still after him, keeps the danger track playing.
			Call(soundtrack, "UpdateSoundtrack");
			TestGame.Run(1.5f);
			Assert.Equal("INGAME_DANGER", music.clip.name);
			Assert.Equal(0.01f, music.volume, 3);
			shark.currentTarget = null;
			Call(soundtrack, "UpdateSoundtrack");
			TestGame.Run(1.5f);
			Assert.Null(music.clip);

			// The calm sea is loudest at the surface: fainter 10% a unit above, 5% a unit below.
			var ocean = GameObject.Find("Environment Audio").GetComponent<AudioSource>();
			Assert.Equal(1f - Cameras.MainTransform.position.y * 0.1f, ocean.volume, 2);
		}

		// ---------------------------------------------------------------- Job 32: the looks

		// Going under water raises Cameras.CameraEvent: the post effects switch to the underwater set, the sun's
		// shafts and the planar reflections go off, the ocean's centre tiles take the underwater material with the
		// refraction camera, plankton and the short far clip, and the sea's sound is low-passed; surfacing undoes it.
		[Fact]
		public void Job32_GoingUnderWaterSwitchesEffectsReflectionsOceanAndSound()
		{
			// Planar reflections are on only when chosen in the Graphics options before the island loads (no preset
			// sets them, and PlanarReflections reads the option once, as it starts).
			Menu.Start();
			TestGame.Run(0.2f);
			TestGame.Click(Menu.Controls + "Options");
			TestGame.Click(Menu.Options + "GraphicsTab");
			Menu.Pick(Menu.Options + "Graphics/Reflections", "HIGH");
			TestGame.Click(Menu.Options + "Apply");
			TestGame.Click(Menu.Options + "Back");
			PlayerPrefs.SetInt("Completed_Tutorial", 1);
			TestGame.Click(Menu.Controls + "Start");
			EngineHost.Type(LandSeed.ToString());
			TestGame.Frame();
			TestGame.Click(Menu.SeedDialog + "/OK");
			TestGame.Run(4f);
			Menu.Key(KeyCode.Z);
			TestGame.Run(4f);
			var ocean = Ocean.Instance;
			var main = Cameras.Main;
			var tiles = Get<List<Renderer>>(ocean, "_centerTileRenderers");
			var plankton = Get<GameObject>(ocean, "_planktonSystem");
			var lowPass = GameObject.Find("Environment Audio").GetComponent<AudioLowPassFilter>();
			var shafts = main.GetComponent<Sunshafts>();
			var events = new List<bool>();
			Cameras.Instance.CameraEvent += under => events.Add(under);
			float farClip = main.farClipPlane;
			Assert.False(Cameras.IsUnderwater);
			Assert.True(Shader.IsKeywordEnabled("WATER_ABOVE"));
			Assert.True(Cameras.Reflection.enabled);
			Assert.All(tiles, r => Assert.Same(ocean.material, r.sharedMaterial));
			// Every ring of the sea's tiles has triangles to draw, the outer ones at a coarser step.
			Assert.All(ocean.transform.Find("Water Tiles").GetComponentsInChildren<MeshFilter>(), f => Assert.NotEmpty(f.mesh.triangles));

			MovePlayer(Sea);
			Assert.True(Cameras.MainTransform.position.y < ocean.WaterHeight);
			Assert.Equal(new[] { true }, events);
			Assert.True(Cameras.IsUnderwater);
			Assert.Equal(ocean.currentUnderwaterColor, main.backgroundColor);
			Assert.False(Cameras.Depth.enabled);
			Assert.False(Cameras.Edge.enabled);
			Assert.False(shafts.enabled);
			Assert.True(main.GetComponent<BravaNiaCausticsOverlay>().enabled);
			Assert.True(main.GetComponent<BravaNiaGodRays>().enabled);
			Assert.True(Shader.IsKeywordEnabled("WATER_BELOW"));
			Assert.False(Shader.IsKeywordEnabled("WATER_ABOVE"));
			Assert.False(Cameras.Reflection.enabled);
			Assert.All(tiles, r => Assert.Same(ocean.underwaterMaterial, r.sharedMaterial));
			Assert.True(Cameras.Refraction.enabled);
			Assert.True(plankton.activeSelf);
			Assert.Equal(ocean.BelowVisibility, main.farClipPlane, 1);
			Assert.True(lowPass.enabled);
			Assert.Equal(250f, lowPass.cutoffFrequency);
			Assert.Equal(1f - Mathf.Clamp01(-Cameras.MainTransform.position.y * 0.05f), lowPass.GetComponent<AudioSource>().volume, 2);
			Assert.True(Shader.GetGlobalFloat("_WaterDepth") < 1f);

			MovePlayer(new Vector3(0f, 3f, 0f));
			Assert.Equal(new[] { true, false }, events);
			Assert.Equal(Color.black, main.backgroundColor);
			Assert.True(Cameras.Depth.enabled && Cameras.Edge.enabled);
			Assert.True(shafts.enabled);
			Assert.False(main.GetComponent<BravaNiaCausticsOverlay>().enabled);
			Assert.True(Shader.IsKeywordEnabled("WATER_ABOVE"));
			Assert.True(Cameras.Reflection.enabled);
			Assert.All(tiles, r => Assert.Same(ocean.material, r.sharedMaterial));
			Assert.False(Cameras.Refraction.enabled);
			Assert.False(plankton.activeSelf);
			Assert.Equal(farClip, main.farClipPlane);
			Assert.False(lowPass.enabled);
			Assert.Equal(1f, Shader.GetGlobalFloat("_WaterDepth"));
		}

		// The sky follows the clock: by day the sun lights the scene in its gradient's colour and feeds the shaders
		// its direction; by night the moon takes over, the sun's shafts switch to the moon's, and the sea's colours
		// go from their midday to their morning values; the ocean grid follows the camera in whole tiles.
		[Fact]
		public void SkySunMoonAndSeaColoursFollowTheClock()
		{
			Menu.NewGame(LandSeed);
			var atmosphere = Atmosphere.Instance;
			var ocean = Ocean.Instance;
			var main = Cameras.Main;
			atmosphere.TimeOfDay = 12f;
			TestGame.Frame();
			var sun = atmosphere.SunIlluminary;
			Assert.True(sun.Light.enabled && sun.Renderer.enabled);
			Assert.Equal(sun.Intensity, sun.Light.intensity);
			Color noon = sun.Gradient.Evaluate(atmosphere.TimeOfDay / 24f);
			Assert.True(Mathf.Abs(noon.r - sun.Light.color.r) + Mathf.Abs(noon.g - sun.Light.color.g) + Mathf.Abs(noon.b - sun.Light.color.b) < 0.01f);
			Assert.Equal((Vector4)(sun.Transform.forward * -1f), Shader.GetGlobalVector("_SunDirection"));
			Assert.Same(sun.Light, Sunshine.Instance.SunLight);
			Assert.True(main.GetComponent<Sunshafts>().enabled);
			Assert.True(atmosphere.GetAltitude() > 1f);
			Assert.Equal(Color.Lerp(ocean.morningWaterColor, ocean.middayWaterColor, Mathf.Pow(atmosphere.GetAltitude() > 1f ? 1f : atmosphere.GetAltitude(), 0.6f)).r, ocean.currentWaterColor.r, 1);

			atmosphere.TimeOfDay = 0.5f;
			TestGame.Frame();
			TestGame.Frame();
			var moon = atmosphere.MoonIlluminary;
			Assert.True(moon.Light.enabled);
			Assert.False(sun.Light.enabled);
			Assert.Same(moon.Light, Sunshine.Instance.SunLight);
			Assert.Equal(ocean.morningWaterColor, ocean.currentWaterColor);
			Assert.Equal(0f, Shader.GetGlobalFloat("_SunFade"));

			var waterTiles = ocean.GetComponent<Transform>();
			MovePlayer(new Vector3(37f, 3f, -5f), 0.2f);
			Assert.Equal(Mathf.Floor(Cameras.MainTransform.position.x / 16f) * 16f, waterTiles.position.x);
			Assert.Equal(Mathf.Floor(Cameras.MainTransform.position.z / 16f) * 16f, waterTiles.position.z);
		}
	}
}
