// Starts the game as the host does, on a fresh temporary data folder, and steps it.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	public static class TestGame
	{
		public static string DataFolder { get; private set; }

		// The title scene (0), loaded on a fresh data folder.
		public static void Start()
		{
			DataFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(DataFolder);
			// The settings a fresh process starts with, whatever an earlier test left in them.
			global::Options.GeneralSettings = new GeneralSettings();
			global::Options.GraphicsSettings = GraphicsPreset.HIGH;
			global::Options.AudioSettings = new AudioSettings();
			global::Options.InputSettings = new InputSettings();
			Host.Scenes.Start(DataFolder);
		}

		// A new game on the island as a returning player starts one: Start, the seed typed into the seed dialog,
		// OK, then Z in the intro (Completed_Tutorial is set) and the island's load.
		public static void Island(int seed)
		{
			Start();
			PlayerPrefs.SetInt("Completed_Tutorial", 1);
			Run(1f);
			Click("UI Root/Menu/Main/Controls/Start");
			EngineHost.Type(seed.ToString());
			Frame();
			Click("UI Root/Dialogues/WorldSeedDialogue(Clone)/OK");
			Run(4f);
			EngineHost.Press(KeyCode.Z);
			Run(4f);
		}

		public static void Run(float seconds) { EngineHost.Run(seconds, Host.Program.FrameTime); }
		public static void Frame() { EngineHost.Step(Host.Program.FrameTime); }
		public static void Click(string path) { UICamera.Click(Find(path)); Frame(); }
		public static GameObject Find(string path)
		{
			var go = EngineHost.Find(path);
			Assert.True(go != null, path + " not found");
			return go;
		}
	}
}
