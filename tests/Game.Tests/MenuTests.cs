// Jobs 1-8: title, new game, intro, world, pause, save, load and quit, run as a user gives them (clicks and keys),
// then the rules they rest on.
using System;
using System.IO;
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
			set { typeof(GameState).Assembly.GetType("Game").GetField("State").SetValue(null, value); }
		}

		public static string DataFile(string name) { return Path.Combine(TestGame.DataFolder, "Data", name); }

		// The title on a fresh data folder, as a fresh process starts it (settings at their defaults), with the
		// given Options.json and Save.json texts in place before it wakes (null: no file). The title is loaded
		// again once the files are in: TestGame.Start sets FilePath.SAVE_FILE only after its title has woken.
		public static void Start(string optionsJson = null, string saveJson = null)
		{
			global::Options.GeneralSettings = new GeneralSettings();
			global::Options.GraphicsSettings = GraphicsPreset.HIGH;
			global::Options.AudioSettings = new AudioSettings();
			global::Options.InputSettings = new InputSettings();
			TestGame.Start();
			if (optionsJson != null) File.WriteAllText(DataFile("Options.json"), optionsJson);
			if (saveJson != null) File.WriteAllText(DataFile("Save.json"), saveJson);
			Application.LoadLevel(0);
			TestGame.Frame();
		}

		public static void Key(KeyCode key) { EngineHost.Press(key); TestGame.Frame(); }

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

	public class MenuTests
	{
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
