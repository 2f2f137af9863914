// Jobs 1-8: title, new game, intro, world, pause, save, load and quit, run as a user gives them (clicks and keys),
// then the rules they rest on.
using System;
using System.IO;
using System.Linq;
using System.Text;
using Prinelix.Serialization.Json;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The menus' paths and a user's ways of working them: clicks, keys, popup choices and slider steps.
	public static class Menu
	{
		public const string Controls = "UI Root/Menu/Main/Controls/";
		public const string Pause = "UI Root/Menu/Main/Pause/";
		public const string Options = "UI Root/Menu/Options/";
		public const string Dialog = "UI Root/Dialogues/Dialogue(Clone)";
		public const string SeedDialog = "UI Root/Dialogues/WorldSeedDialogue(Clone)";

		// The game's Game.State (the class Game is hidden here by this namespace Game).
		public static GameState State
		{
			get { return (GameState)typeof(GameState).Assembly.GetType("Game").GetField("State").GetValue(null); }
		}

		// The settings a fresh process starts with (Options keeps them across loads when there is no Options.json),
		// on the stand-in's default screen. Also run after each of these tests, so tests that follow start clean.
		public static void DefaultSettings()
		{
			global::Options.GeneralSettings = new GeneralSettings();
			global::Options.GraphicsSettings = GraphicsPreset.HIGH;
			global::Options.AudioSettings = new AudioSettings();
			global::Options.InputSettings = new InputSettings();
			Screen.SetResolution(1920, 1080, true);
		}

		public static string DataFile(string name) { return Path.Combine(TestGame.DataFolder, "Data", name); }

		// The title on a fresh data folder, as a fresh process starts it (settings at their defaults), with the
		// given Options.json and Save.json texts in place before it wakes (null: no file; with files the title is
		// loaded again once they are in).
		public static void Start(string optionsJson = null, string saveJson = null)
		{
			DefaultSettings();
			TestGame.Start();
			if (optionsJson == null && saveJson == null) return;
			if (optionsJson != null) File.WriteAllText(DataFile("Options.json"), optionsJson);
			if (saveJson != null) File.WriteAllText(DataFile("Save.json"), saveJson);
			Application.LoadLevel(0);
			TestGame.Frame();
		}

		// A new game on the island with the settings a fresh process has (TestGame.Island: Start, the typed seed,
		// OK, Z in the intro).
		public static void NewGame(int seed)
		{
			DefaultSettings();
			TestGame.Island(seed);
			Assert.Equal(GameState.NEW_GAME, State);
		}

		public static void Key(KeyCode key) { EngineHost.Press(key); TestGame.Frame(); }

		// Pause, Save, quit to the title (Yes) and Load the save there, the seed forgotten meanwhile.
		public static void SaveQuitAndLoad()
		{
			Key(KeyCode.Escape);
			TestGame.Click(Pause + "Save");
			Key(KeyCode.Escape);
			TestGame.Click(Pause + "Quit");
			TestGame.Click(Dialog + "/Yes");
			TestGame.Run(4f);
			TerrainGeneration.WORLD_SEED = 0;
			Assert.True(Enabled(Controls + "Load"));
			TestGame.Click(Controls + "Load");
			TestGame.Run(8f);
		}

		// Opens a popup list, moves to the item with the arrow keys and chooses it with Return.
		public static void Pick(string path, string item)
		{
			var popup = TestGame.Find(path).GetComponent<UIPopupList>();
			int from = Math.Max(0, popup.items.IndexOf(popup.value)), to = popup.items.IndexOf(item);
			Assert.True(to >= 0, item + " is not an item of " + path);
			TestGame.Click(path);
			for (int i = from; i < to; i++) Key(KeyCode.DownArrow);
			for (int i = from; i > to; i--) Key(KeyCode.UpArrow);
			Key(KeyCode.Return);
		}

		// Selects a slider and steps it (0.125 a step): positive right, negative left.
		public static void Slide(string path, int steps)
		{
			TestGame.Click(path);
			for (int i = 0; i < Math.Abs(steps); i++) Key(steps > 0 ? KeyCode.RightArrow : KeyCode.LeftArrow);
		}

		public static bool Shown(string path) { var go = EngineHost.Find(path); return go != null && go.activeInHierarchy; }
		public static bool Enabled(string path) { return TestGame.Find(path).GetComponent<UIButton>().isEnabled; }
		public static string Text(string path) { return TestGame.Find(path).GetComponent<UILabel>().text; }
		public static string DialogTitle() { return Text(Dialog + "/Title"); }
	}

	public class MenuTests : IDisposable
	{
		public void Dispose() { Menu.DefaultSettings(); }

		const string ValidSave = "{\"Persistent\":{}}";

		// Job 1: the title shows its controls, greys Load without a save and fades in.
		[Fact]
		public void Job01_TitleShowsTheMainControlsGreysLoadAndFadesIn()
		{
			Menu.Start();
			var blackout = TestGame.Find("UI Root/Fader").GetComponent<UISprite>();
			TestGame.Run(0.5f);
			Assert.True(blackout.alpha > 0.9f);
			TestGame.Run(2f);

			Assert.Equal(GameState.MAIN_MENU, Menu.State);
			Assert.True(Menu.Shown(Menu.Controls + "Start") && Menu.Shown(Menu.Controls + "Options") && Menu.Shown(Menu.Controls + "Quit"));
			Assert.False(Menu.Shown(Menu.Pause + "Resume"));
			Assert.False(Menu.Shown(Menu.Options + "Apply"));
			Assert.False(Menu.Enabled(Menu.Controls + "Load"));
			Assert.Equal(0f, blackout.alpha);
		}

		[Fact]
		public void LoadIsOfferedOnlyForASaveWithAPersistentNode()
		{
			foreach (var save in new[] { "not json {", "{\"Other\":{}}" })
			{
				Menu.Start(saveJson: save);
				Assert.False(Menu.Enabled(Menu.Controls + "Load"), save);
			}
			Menu.Start(saveJson: ValidSave);
			Assert.True(Menu.Enabled(Menu.Controls + "Load"));
		}

		// Job 2: Start without a save goes straight to the seed dialog; OK takes the typed seed, fades out and
		// loads the intro as INTRO.
		[Fact]
		public void Job02_NewGameTakesTheTypedSeedAndLoadsTheIntro()
		{
			Menu.Start();
			TestGame.Run(1f);
			TestGame.Click(Menu.Controls + "Start");
			Assert.False(Menu.Shown(Menu.Dialog));
			EngineHost.Type("4242");
			TestGame.Frame();
			TestGame.Click(Menu.SeedDialog + "/OK");

			Assert.Equal(4242, TerrainGeneration.WORLD_SEED);
			Assert.Equal(GameState.INTRO, Menu.State);
			Assert.False(Menu.Shown(Menu.Controls + "Start"));
			Assert.False(Menu.Shown(Menu.SeedDialog));
			TestGame.Run(3.5f);
			Assert.True(UnityEngine.Object.FindObjectOfType<PrivateJet>() != null);
		}

		[Fact]
		public void NewGameAsksFirstOnlyWhenASaveExistsAndNoLeavesTheTitle()
		{
			Menu.Start(saveJson: ValidSave);
			TestGame.Run(1f);
			TestGame.Click(Menu.Controls + "Start");
			Assert.Equal("NEW GAME", Menu.DialogTitle());
			Assert.False(Menu.Shown(Menu.SeedDialog));

			TestGame.Click(Menu.Dialog + "/No");
			Assert.False(Menu.Shown(Menu.Dialog));
			Assert.False(Menu.Shown(Menu.SeedDialog));
			Assert.True(Menu.Shown(Menu.Controls + "Start"));

			TestGame.Click(Menu.Controls + "Start");
			TestGame.Click(Menu.Dialog + "/Yes");
			Assert.True(Menu.Shown(Menu.SeedDialog));
			Assert.Equal(GameState.MAIN_MENU, Menu.State);
		}

		[Fact]
		public void SeedDialogTakesOnlyEightDigitsAndEmptyOrZeroStillStarts()
		{
			Menu.Start();
			TestGame.Run(1f);
			TestGame.Click(Menu.Controls + "Start");
			var input = TestGame.Find(Menu.SeedDialog + "/Input").GetComponent<UIInput>();
			Assert.NotEqual("", input.value);
			EngineHost.Type("-12ab34567890");
			TestGame.Frame();
			Assert.Equal("-1234567", input.value);

			// Cancel: no game starts.
			TestGame.Click(Menu.SeedDialog + "/Cancel");
			Assert.False(Menu.Shown(Menu.SeedDialog));
			Assert.Equal(GameState.MAIN_MENU, Menu.State);

			foreach (var typed in new[] { "\b", "0" })
			{
				Menu.Start();
				TestGame.Run(1f);
				TerrainGeneration.WORLD_SEED = 0;
				TestGame.Click(Menu.Controls + "Start");
				EngineHost.Type(typed);
				TestGame.Frame();
				int before = Environment.TickCount;
				TestGame.Click(Menu.SeedDialog + "/OK");
				Assert.InRange(TerrainGeneration.WORLD_SEED, before, Environment.TickCount);
				Assert.Equal(GameState.INTRO, Menu.State);
			}
		}

		static string Note() { return Menu.Text("UI Root/Notification/Background/Label"); }

		// Holds a key until a condition holds (at most the given seconds).
		internal static void HoldUntil(KeyCode key, Func<bool> done, float seconds = 20f)
		{
			EngineHost.Hold(key);
			for (float t = 0f; t < seconds && !done(); t += Host.Program.FrameTime) TestGame.Frame();
			EngineHost.Release(key);
		}

		// Moves the mouse up or down a step at a time until a condition holds.
		static void LookUntil(float dy, Func<bool> done)
		{
			for (int i = 0; i < 20 && !done(); i++) { EngineHost.MoveMouse(0f, dy); TestGame.Run(0.5f); }
		}

		// Job 3: the intro played through as its notifications ask: walk to the trolley, craft the cocktail,
		// take the lighter from the inventory, light and drink the cocktail, go back to the seat, live through
		// the crash, swim up to the life raft and climb aboard by its ladder. The end stores Completed_Tutorial
		// and loads the island.
		[Fact]
		public void Job03_IntroTutorialAndCrashEndOnTheRaftAndLoadTheIsland()
		{
			Menu.Start();
			TestGame.Run(1f);
			TestGame.Click(Menu.Controls + "Start");
			TestGame.Click(Menu.SeedDialog + "/OK");
			TestGame.Run(16f);
			Assert.Contains("Find a serving trolly", Note());
			var player = PlayerMovement.Instance;
			HoldUntil(KeyCode.W, () => player.transform.position.z >= 2f);
			TestGame.Run(3f);
			Assert.Contains("to craft a", Note());

			EngineHost.Hold(KeyCode.Mouse0);
			TestGame.Run(0.5f);
			EngineHost.Release(KeyCode.Mouse0);
			TestGame.Frame();
			TestGame.Click("Intro/Construction UI/Popup/Menu/Scroll View/Options/Option(Clone)");
			TestGame.Run(2f);
			Assert.Contains("open your inventory", Note());
			Menu.Key(KeyCode.Tab);
			TestGame.Click("Intro/Player UI/Inventory/Items/Slot1");
			TestGame.Run(1f);
			Assert.Contains("to use the", Note());
			LookUntil(-1f, () => PlayerCrafting.Instance.HitObject is InteractiveObject_COCKTAIL);
			EngineHost.Hold(KeyCode.Mouse0);
			TestGame.Run(0.5f);
			EngineHost.Release(KeyCode.Mouse0);
			TestGame.Run(2.5f);
			Assert.Contains("drink", Note());
			Menu.Key(KeyCode.E);
			Menu.Key(KeyCode.Mouse0);
			TestGame.Run(6f);
			Assert.Contains("Head back to your seat", Note());

			HoldUntil(KeyCode.S, () => player.transform.position.z < -2.9f);
			for (int i = 0; i < 45 && !Note().Contains("Life Raft"); i++) TestGame.Run(1f);
			Assert.True(player.inWater);
			LookUntil(1f, () => Camera.main.transform.forward.y > 0.6f);
			HoldUntil(KeyCode.W, () => player.isFloating);
			LookUntil(-1f, () => Camera.main.transform.forward.y < 0f);
			// W swims on to the raft's boarding ladder, climbs it and goes over the edge onto the raft.
			HoldUntil(KeyCode.W, () => player.onLadder);
			Assert.True(player.onLadder);
			HoldUntil(KeyCode.W, () => player.transform.position.z > 21.5f && player.grounded, 5f);
			for (int i = 0; i < 20 && EngineHost.Find("Intro") != null; i++) TestGame.Run(1f);
			TestGame.Run(2f);
			Assert.Equal(1, PlayerPrefs.GetInt("Completed_Tutorial"));
			Assert.Equal(GameState.NEW_GAME, Menu.State);
			Assert.True(EngineHost.Find("Intro") == null);
			Assert.True(EngineHost.Find("Terrain") != null);
		}

		// Job 3 (skip): Z in the intro loads the island as NEW_GAME once the tutorial was completed, and does
		// nothing before.
		[Fact]
		public void IntroSkipsOnZOnlyAfterTheTutorialWasCompleted()
		{
			foreach (bool completed in new[] { false, true })
			{
				Menu.Start();
				if (completed) PlayerPrefs.SetInt("Completed_Tutorial", 1);
				TestGame.Run(1f);
				TestGame.Click(Menu.Controls + "Start");
				TestGame.Click(Menu.SeedDialog + "/OK");
				TestGame.Run(4f);
				Assert.True(EngineHost.Find("Intro") != null);
				Assert.Equal(completed, TestGame.Find("UI Root/SkipIntro").GetComponent<UILabel>().enabled);

				Menu.Key(KeyCode.Z);
				TestGame.Run(4f);
				Assert.Equal(completed ? GameState.NEW_GAME : GameState.INTRO, Menu.State);
				Assert.Equal(!completed, EngineHost.Find("Intro") != null);
				Assert.Equal(completed, EngineHost.Find("Terrain") != null);
			}
		}

		// What a world is made of, in a form two runs can be compared by: each node's biome, place and height
		// value, the heights of the generated tiles, and the objects the tiles spawn under each node (the moving
		// sea life of the seed nodes by name and count). Left out: the fruit on the trees and the crabs of the
		// colonies, whose numbers InteractiveObject_TREE and CrabSpawner roll with UnityEngine.Random, not the seed.
		static string World()
		{
			var terrain = TerrainGeneration.Instance;
			var text = new StringBuilder();
			foreach (var node in terrain.VisitedTileNodes) text.AppendLine(node.Biome + " " + node.Position + " " + node.HeightValue);
			foreach (var tile in UnityEngine.Object.FindObjectsOfType<PRINELIXTerrainEngine>().OrderBy(t => t.name))
			{
				var data = tile.TerrainCollider != null ? tile.TerrainCollider.terrainData : null;
				if (data == null) continue;
				double sum = 0;
				for (int y = 0; y < data.heightmapResolution; y++)
					for (int x = 0; x < data.heightmapResolution; x++) sum += data.GetHeight(x, y);
				text.AppendLine(tile.name + " " + tile.transform.position + " heights " + sum.ToString("R"));
			}
			var fruit = UnityEngine.Object.FindObjectsOfType<InteractiveObject_TREE>().SelectMany(t => t.Fruits).Where(f => f != null).Select(f => f.transform).ToList();
			foreach (Transform node in terrain.GeneratedSavingNodesContainer)
				foreach (Transform o in node)
					if (o.GetComponent<MonoBehaviour>() != null && !fruit.Contains(o))
						text.AppendLine(o.name + " " + o.position.ToString("F3") + " " + o.rotation.ToString("F3"));
			foreach (Transform node in terrain.GeneratedSeedNodesContainer)
				foreach (var group in node.Cast<Transform>().Where(o => !o.name.StartsWith("Crab_")).GroupBy(o => o.name).OrderBy(g => g.Key))
					text.AppendLine(group.Key + " x" + group.Count());
			return text.ToString();
		}

		// Job 4: the seed builds the nodes around an island, its tile's heights and the objects on it.
		[Fact]
		public void Job04_TheSeedBuildsNodesTerrainAndObjectsAroundTheIsland()
		{
			Menu.NewGame(777);
			var terrain = TerrainGeneration.Instance;
			Assert.Equal(777, TerrainGeneration.WORLD_SEED);
			Assert.Equal(25, terrain.VisitedTileNodes.Count);
			var centre = terrain.VisitedTileNodes.Single(n => n.Position.x == 0f && n.Position.z == 0f);
			Assert.Equal(NodeGeneration.Node.BiomeType.ISLAND, centre.Biome);
			Assert.True(terrain.VisitedTileNodes.Select(n => n.Biome).Distinct().Count() > 3);

			var tile = UnityEngine.Object.FindObjectsOfType<PRINELIXTerrainEngine>().Single(t => t.nodeName == centre.Name);
			var data = tile.TerrainCollider.terrainData;
			Assert.True(data.GetHeight(data.heightmapResolution / 2, data.heightmapResolution / 2) > data.GetHeight(0, 0));

			var saved = terrain.GetSavingNodeTransform(centre.Name).Cast<Transform>().Select(t => t.name).ToList();
			foreach (var name in new[] { "Palm_Tree(Clone)", "Shipwreck(Clone)", "WreckModule(Clone)", "CrabColony(Clone)" })
				Assert.Contains(name, saved);
			Assert.Contains(terrain.GetSeedNodeTransform(centre.Name).Cast<Transform>(), t => t.name.StartsWith("Crab_"));
		}

		[Fact]
		public void TheSameSeedGivesTheSameWorldAndAnotherSeedAnother()
		{
			Menu.NewGame(777);
			string first = World();
			Menu.NewGame(777);
			Assert.Equal(first, World());
			Menu.NewGame(778);
			Assert.NotEqual(first, World());
		}

		// Job 5: the pause key freezes time and input and shows the seed; Resume gives them back.
		[Fact]
		public void Job05_PauseFreezesTimeAndInputAndShowsTheSeed()
		{
			Menu.NewGame(4242);
			Menu.Key(KeyCode.Escape);
			Assert.True(Menu.Shown(Menu.Pause + "Resume"));
			Assert.False(Menu.Shown(Menu.Controls + "Start"));
			Assert.Equal("4242", Menu.Text(Menu.Pause + "WorldSeed"));
			float time = Atmosphere.Instance.TimeOfDay;
			TestGame.Run(1f);
			Menu.Key(KeyCode.Tab);
			Assert.Equal(0f, Time.timeScale);
			Assert.Equal(time, Atmosphere.Instance.TimeOfDay);
			Assert.False(PlayerInventory.Instance.IsOpen);
			Assert.True(PlayerMovement.Instance.IsBusy);

			TestGame.Click(Menu.Pause + "Resume");
			Assert.False(Menu.Shown(Menu.Pause + "Resume"));
			Assert.Equal(1f, Time.timeScale);
			Assert.False(PlayerMovement.Instance.IsBusy);
			TestGame.Run(1f);
			Assert.True(Atmosphere.Instance.TimeOfDay > time);
			Menu.Key(KeyCode.Tab);
			Assert.True(PlayerInventory.Instance.IsOpen);
		}

		// Job 6: pause, Save: Save.json holds a Persistent node per saveable type, the terrain's nodes hold their
		// objects, the menu closes and "Game saved." shows.
		[Fact]
		public void Job06_SaveWritesEverySaveableTypeAndTheNodesObjects()
		{
			Menu.NewGame(4242);
			Menu.Key(KeyCode.Escape);
			TestGame.Click(Menu.Pause + "Save");
			TestGame.Frame();

			Assert.False(Menu.Shown(Menu.Pause + "Resume"));
			Assert.Equal("Game saved.", Menu.Text("UI Root/Notification/Background/Label"));
			var persistent = new JObject(File.ReadAllText(FilePath.SAVE_FILE)).GetField("Persistent");
			foreach (var type in new[] { "TerrainGeneration", "PlayerMovement", "PlayerStatistics", "PlayerInventory", "Atmosphere", "StatsManager", "FollowSpawn" })
				Assert.True((bool)persistent.GetField(type), type);
			Assert.Equal(4242, persistent.GetField("TerrainGeneration").GetField("worldSeed").GetValue<int>());
			var node = persistent.GetField("TerrainGeneration").GetField("Nodes").GetField("[0]Node");
			Assert.Contains("Palm_Tree(Clone)", node.GetField("Objects").ToString());
		}

		[Fact]
		public void SavingOverASaveAsksFirstAndIsRefusedWhileALoadRuns()
		{
			Menu.NewGame(4242);
			File.WriteAllText(FilePath.SAVE_FILE, ValidSave);
			Menu.Key(KeyCode.Escape);
			TestGame.Click(Menu.Pause + "Save");
			Assert.Equal("SAVE", Menu.DialogTitle());
			TestGame.Click(Menu.Dialog + "/No");
			Assert.Equal(ValidSave, File.ReadAllText(FilePath.SAVE_FILE));
			Assert.True(Menu.Shown(Menu.Pause + "Resume"));

			SaveManager.IsLoading += 1;
			TestGame.Click(Menu.Pause + "Save");
			Assert.False(Menu.Shown(Menu.Dialog));
			SaveManager.IsLoading.Reset();

			TestGame.Click(Menu.Pause + "Save");
			TestGame.Click(Menu.Dialog + "/Yes");
			Assert.Contains("TerrainGeneration", File.ReadAllText(FilePath.SAVE_FILE));
			Assert.False(Menu.Shown(Menu.Pause + "Resume"));
		}

		// Job 7: a saved game loaded from the title puts back the player, the stats, the inventory, the time of
		// day, the seed and the nodes' objects.
		[Fact]
		public void Job07_LoadFromTheTitleBringsTheSavedGameBack()
		{
			Menu.NewGame(4242);
			var player = PlayerMovement.Instance.transform;
			HoldUntil(KeyCode.W, () => player.position.z >= 7f);
			TestGame.Run(1f);
			Assert.False(PlayerMovement.Instance.inWater);
			Vector3 standing = player.position;
			Atmosphere.Instance.TimeOfDay = 17.5f;
			PlayerStatistics.Instance.ApplyDamage(2000f);
			var knife = UnityEngine.Object.FindObjectsOfType<InteractiveObject>().First(o => o.name == "Knife");
			PlayerInventory.Instance.PickupObject(knife);
			var terrain = TerrainGeneration.Instance;
			var tree = terrain.GetCurrentSavingNodeTransform().Cast<Transform>().First(t => t.name == "Palm_Tree(Clone)");
			Vector3 treePosition = tree.position;
			UnityEngine.Object.Destroy(tree.gameObject);
			TestGame.Frame();
			// A boulder hit down to its chipped stage has given one rock; the load brings the stage back, not another rock.
			var boulder = terrain.GetCurrentSavingNodeTransform().GetComponentsInChildren<InteractiveObject_ROCK>().First();
			boulder.Damage(boulder.HealthPoints - 1.5f);
			TestGame.Frame();
			int rocks = Rocks();
			Menu.SaveQuitAndLoad();
			Assert.Equal(GameState.LOAD_GAME, Menu.State);
			Assert.Equal(4242, TerrainGeneration.WORLD_SEED);
			Assert.True(Vector3.Distance(standing, PlayerMovement.Instance.transform.position) < 0.05f, standing + " " + PlayerMovement.Instance.transform.position);
			Assert.InRange(Atmosphere.Instance.TimeOfDay, 17.5f, 17.7f);
			Assert.InRange(PlayerStatistics.Instance.healthPercent, 0.59f, 0.62f);
			Assert.Contains(PlayerInventory.Instance.InventorySlots.SelectMany(slot => slot.InteractiveObjects), o => o.DisplayName == "Knife");
			var trees = TerrainGeneration.Instance.GetCurrentSavingNodeTransform().Cast<Transform>().Where(t => t.name == "Palm_Tree(Clone)");
			Assert.DoesNotContain(trees, t => Vector3.Distance(t.position, treePosition) < 0.01f);
			Assert.NotEmpty(trees);
			Assert.Equal(rocks, Rocks());
		}

		static int Rocks() { return UnityEngine.Object.FindObjectsOfType<InteractiveObject>().Count(o => o.Type == InteractiveObjectType.CRAFTING_ROCK); }

		// A new game's wreck module shows its platform and ladder (seed 12 sets it on land), and so does the loaded game.
		[Fact]
		public void ALoadedGameShowsTheWreckModulesPlatformAndLadder()
		{
			Menu.NewGame(12);
			Menu.SaveQuitAndLoad();
			var module = UnityEngine.Object.FindObjectOfType<Module>();
			Assert.True(module.FortPlatform.activeSelf);
			Assert.True(module.FortLadder.activeSelf);
		}

		// Job 8: Quit in the pause menu asks, No stays, Yes fades out to the title.
		[Fact]
		public void Job08_QuitToTheTitleAsksThenGoesBackToTheTitle()
		{
			Menu.NewGame(4242);
			Menu.Key(KeyCode.Escape);
			TestGame.Click(Menu.Pause + "Quit");
			Assert.Equal("QUIT", Menu.DialogTitle());
			TestGame.Click(Menu.Dialog + "/No");
			Assert.True(Menu.Shown(Menu.Pause + "Resume"));
			Assert.Equal(0f, Time.timeScale);

			TestGame.Click(Menu.Pause + "Quit");
			TestGame.Click(Menu.Dialog + "/Yes");
			TestGame.Run(4f);
			Assert.Equal(GameState.MAIN_MENU, Menu.State);
			Assert.Equal(1f, Time.timeScale);
			Assert.True(EngineHost.Find("Terrain") == null);
			Assert.True(Menu.Shown(Menu.Controls + "Start"));
			Assert.False(Menu.Shown(Menu.Pause + "Resume"));
		}

		[Fact]
		public void QuitToDesktopAsksThenEndsTheProgram()
		{
			Menu.NewGame(4242);
			Menu.Key(KeyCode.Escape);
			TestGame.Click(Menu.Pause + "QuitToDesktop");
			Assert.Equal("QUIT TO DESKTOP", Menu.DialogTitle());
			TestGame.Click(Menu.Dialog + "/No");
			Assert.False(EngineHost.QuitRequested);
			Assert.True(Menu.Shown(Menu.Pause + "Resume"));
			TestGame.Click(Menu.Pause + "QuitToDesktop");
			TestGame.Click(Menu.Dialog + "/Yes");
			Assert.True(EngineHost.QuitRequested);
		}

		// Job 8 (title part): Quit ends the program.
		[Fact]
		public void Job08_TitleQuitEndsTheProgram()
		{
			Menu.Start();
			TestGame.Run(1f);
			Assert.False(EngineHost.QuitRequested);
			TestGame.Click(Menu.Controls + "Quit");
			Assert.True(EngineHost.QuitRequested);
		}
	}
}
