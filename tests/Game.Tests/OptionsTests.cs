// Jobs 9-12: the four options panels, worked as a user works them (clicks, popup choices, slider steps, keys),
// then the rules they rest on: saved values shown, Apply, Reset, the unsaved-changes dialogs, missing or broken files.
using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// xUnit makes a new instance for each test and calls Dispose after it. Each test drives the
	/// options screen through Menu and TestGame, then checks either the widgets or the settings
	/// read back from Options.json.
	/// </summary>
	public class OptionsTests : IDisposable
	{
		/// <summary>
		/// Runs after each test and puts the settings back to their defaults, so a value one test
		/// applied or loaded is not what the next test starts from.
		/// </summary>
		public void Dispose() { Menu.DefaultSettings(); }

		/// <summary>
		/// Widget paths are these prefixes plus a widget name, e.g. General + "Temperature" gives
		/// Menu.Options + "General/Temperature".
		/// </summary>
		const string General = Menu.Options + "General/";
		const string Graphics = Menu.Options + "Graphics/";
		const string Audio = Menu.Options + "Audio/";
		const string Input = Menu.Options + "Input/";

		/// <summary>
		/// With no tab, the screen stays on the panel Options opens on. The tests that pass none go
		/// on to check General widgets, so that is the panel they expect first.
		/// </summary>
		static void OpenOptions(string tab = null)
		{
			TestGame.Run(0.2f);
			TestGame.Click(Menu.Controls + "Options");
			if (tab != null) TestGame.Click(Menu.Options + tab);
		}

		// The title with Options.json holding the defaults (a player who has applied once).
		static void StartWithSavedDefaults()
		{
			// Save writes the settings Start left at their defaults. Reloading level 0 and running
			// one frame then brings the title back, so Reset and the unsaved-changes dialogs have
			// a saved file of defaults to compare against.
			Menu.Start();
			Options.Save();
			Application.LoadLevel(0);
			TestGame.Frame();
		}

		/// <summary>
		/// These helpers read what a widget shows, not the settings, so they can see edits that
		/// have not been applied.
		/// </summary>
		static string Popup(string path) { return TestGame.Find(path).GetComponent<UIPopupList>().value; }
		static bool Toggle(string path) { return TestGame.Find(path).GetComponent<UIToggle>().value; }
		static float Slider(string path) { return TestGame.Find(path).GetComponent<UISlider>().value; }

		// What Options.json holds, read back as the game reads it into settings at their defaults.
		static void ReloadSavedOptions()
		{
			// Load runs on top of the defaults, so a field the file lacks keeps its default
			// instead of a value left over from the test.
			Menu.DefaultSettings();
			Options.Load();
		}

		// Job 9: General: change the temperature unit and the crosshair, Apply writes Options.json.
		[Fact]
		public void Job09_GeneralApplyWritesTheChoicesToOptionsJson()
		{
			Menu.Start();
			OpenOptions();
			Assert.True(Menu.Shown(General + "Temperature"));
			// Apply starts disabled and is enabled by the first edit.
			Assert.False(Menu.Enabled(Menu.Options + "Apply"));
			Menu.Pick(General + "Temperature", "CELSIUS");
			// The crosshair toggle starts on, so this click turns it off, and false is what gets
			// saved.
			TestGame.Click(General + "Crosshair");
			Assert.True(Menu.Enabled(Menu.Options + "Apply"));

			TestGame.Click(Menu.Options + "Apply");
			// After Apply the button is disabled again until the next edit.
			Assert.False(Menu.Enabled(Menu.Options + "Apply"));
			ReloadSavedOptions();
			Assert.Equal(Temperature.CELSIUS, Options.GeneralSettings.Temperature);
			Assert.False(Options.GeneralSettings.ShowCrosshair);
		}

		// Job 10: Graphics: a preset fills every field, one change makes it CUSTOM, Apply saves.
		[Fact]
		public void Job10_GraphicsPresetFillsEveryFieldAndAChangeMakesItCustom()
		{
			Menu.Start();
			OpenOptions("GraphicsTab");
			// A preset pick rewrites every graphics widget at once; the ULTRA values are checked
			// field by field below.
			Menu.Pick(Graphics + "Preset", "ULTRA");
			Assert.Equal("ULTRA", Menu.Text(Graphics + "Preset/Label"));
			Assert.Equal("ONE FRAME", Popup(Graphics + "VerticalSync"));
			Assert.Equal("VERY FAR", Popup(Graphics + "DrawDistance"));
			Assert.Equal("SMAA", Popup(Graphics + "Antialiasing"));
			foreach (var field in new[] { "TextureQuality", "ShadowQuality", "AmbientOcclusion", "MotionBlur" })
				Assert.Equal("ULTRA", Popup(Graphics + field));
			foreach (var field in new[] { "Bloom", "LensEffects", "Refractions", "Caustics" })
				Assert.True(Toggle(Graphics + field), field);

			Menu.Pick(Graphics + "Preset", "LOW");
			Assert.Equal("NEAR", Popup(Graphics + "DrawDistance"));
			Assert.Equal("LOW", Popup(Graphics + "ShadowQuality"));
			Assert.Equal("OFF", Popup(Graphics + "Antialiasing"));
			Assert.False(Toggle(Graphics + "Bloom"));

			// LOW left Bloom and Refractions off, so these clicks turn them on. Any hand edit
			// relabels the preset CUSTOM, while fields such as DrawDistance keep LOW's NEAR and
			// are saved with it.
			TestGame.Click(Graphics + "Bloom");
			TestGame.Click(Graphics + "Refractions");
			Assert.Equal("CUSTOM", Menu.Text(Graphics + "Preset/Label"));
			TestGame.Click(Menu.Options + "Apply");
			ReloadSavedOptions();
			Assert.Equal(Quality_Preset.CUSTOM, Options.GraphicsSettings.Preset);
			Assert.True(Options.GraphicsSettings.Bloom);
			Assert.True(Options.GraphicsSettings.Refractions);
			Assert.Equal(Quality_DrawDistance.NEAR, Options.GraphicsSettings.DrawDistance);
		}

		// The resolution popup: the picked size reaches Screen.SetResolution on Apply.
		[Fact]
		public void PickedResolutionIsSetOnApply()
		{
			Menu.Start();
			// Full screen is set before the panel opens, so the check below shows that opening it
			// on a listed 1920 x 1080 size leaves full screen on.
			Screen.fullScreen = true;
			OpenOptions("GraphicsTab");
			Assert.Equal("1920 x 1080", Popup(Graphics + "Resolution"));
			Assert.True(Screen.fullScreen, "a screen that lists 1920 x 1080 keeps full screen");
			Assert.False(Menu.Enabled(Menu.Options + "Apply"));

			Menu.Pick(Graphics + "Resolution", "1280 x 720");
			Assert.Equal("1280 x 720", Menu.Text(Graphics + "Resolution/Label"));
			// Picking a size only changes the label; the screen stays 1920 wide until Apply calls
			// Screen.SetResolution.
			Assert.Equal(1920, Screen.width);
			TestGame.Click(Menu.Options + "Apply");
			Assert.Equal(1280, Screen.width);
			Assert.Equal(720, Screen.height);
		}

		// Job 11: Audio: step the master volume down, Apply saves it.
		[Fact]
		public void Job11_AudioVolumeStepsAndApplySavesIt()
		{
			Menu.Start();
			OpenOptions("AudioTab");
			Assert.Equal(1f, Slider(Audio + "MasterVolume"));
			// Each slider step is 0.125: two steps down take master from 1 to 0.75, and four take
			// background from 1 to 0.5.
			Menu.Slide(Audio + "MasterVolume", -2);
			Menu.Slide(Audio + "BackgroundVolume", -4);
			Assert.Equal(0.75f, Slider(Audio + "MasterVolume"));

			TestGame.Click(Menu.Options + "Apply");
			ReloadSavedOptions();
			Assert.Equal(0.75f, Options.AudioSettings.MasterVolume);
			Assert.Equal(0.5f, Options.AudioSettings.BackgroundVolume);
		}

		// Job 12: Input: a rebind takes the next key pressed; Apply saves it and the next start's CInput reads it.
		[Fact]
		public void Job12_RebindTakesTheNextKeyAndCInputReadsItAfterApply()
		{
			Menu.Start();
			OpenOptions("InputTab");
			Assert.Equal("Space", Menu.Text(Input + "Keys/Jump/Label"));
			TestGame.Click(Input + "Keys/Jump");
			// Clicking a binding puts it in a waiting state that shows this prompt, and the next
			// key pressed becomes the binding.
			Assert.Equal("Press a key ...", Menu.Text(Input + "Keys/Jump/Label"));
			Menu.Key(KeyCode.K);
			Assert.Equal("K", Menu.Text(Input + "Keys/Jump/Label"));
			// InvertY starts off, so this click turns it on, as the saved value checked below
			// shows.
			TestGame.Click(Input + "InvertY");
			TestGame.Click(Menu.Options + "Apply");

			ReloadSavedOptions();
			Assert.Equal("K", Options.InputSettings.KEYS_JUMP);
			Assert.True(Options.InputSettings.InvertY);
			// Reloading level 0 and running two frames lets the title's CInput read the saved
			// binding; holding K then counts as Jump.
			Application.LoadLevel(0);
			TestGame.Frame();
			TestGame.Frame();
			Assert.Equal("K", CInput.GetText("Jump"));
			EngineHost.Hold(KeyCode.K);
			TestGame.Frame();
			Assert.True(CInput.GetKey("Jump"));
			EngineHost.Release(KeyCode.K);
		}

		[Fact]
		public void RebindEscapeCancelsAndDefaultRestoresTheBindings()
		{
			Menu.Start();
			OpenOptions("InputTab");
			TestGame.Click(Input + "Keys/Pickup");
			// Escape cancels the wait: the old key E stays, the button is usable again, and
			// nothing counts as an edit, so Apply stays disabled.
			Menu.Key(KeyCode.Escape);
			Assert.Equal("E", Menu.Text(Input + "Keys/Pickup/Label"));
			Assert.True(Menu.Enabled(Input + "Keys/Pickup"));
			Assert.False(Menu.Enabled(Menu.Options + "Apply"));

			TestGame.Click(Input + "Keys/Forward");
			Menu.Key(KeyCode.UpArrow);
			TestGame.Click(Menu.Options + "Apply");
			// Apply updates Options.InputSettings at once, before any reload.
			Assert.Equal("UpArrow", Options.InputSettings.KEYS_FORWARD);

			// Default asks first. No keeps the applied UpArrow; Yes restores W on the panel and in
			// Options.json, as the reload after shows.
			TestGame.Click(Menu.Options + "Default");
			Assert.Equal("DEFAULT", Menu.DialogTitle());
			TestGame.Click(Menu.Dialog + "/No");
			Assert.Equal("UpArrow", Menu.Text(Input + "Keys/Forward/Label"));
			TestGame.Click(Menu.Options + "Default");
			TestGame.Click(Menu.Dialog + "/Yes");
			Assert.Equal("W", Menu.Text(Input + "Keys/Forward/Label"));
			ReloadSavedOptions();
			Assert.Equal("W", Options.InputSettings.KEYS_FORWARD);
		}

		// In game (pause menu, Options), each panel's Apply reaches the running game through ResetDirtySettings:
		// the crosshair, the anti-aliasing and bloom effects on the main camera, the listener's volume and CInput.
		[Fact]
		public void ApplyInGameReachesTheRunningGame()
		{
			// Seed 4242 starts a game, and Escape opens the pause menu, whose Options leads to the
			// same panels.
			Menu.NewGame(4242);
			Menu.Key(KeyCode.Escape);
			TestGame.Click(Menu.Pause + "Options");
			TestGame.Click(General + "Crosshair");
			TestGame.Click(Menu.Options + "Apply");
			// The crosshair widget is read from PlayerUI's private field through Host.Build.Get.
			Assert.False(((UIWidget)Host.Build.Get(PlayerUI.Instance, "_defaultCrosshair")).enabled);

			TestGame.Click(Menu.Options + "GraphicsTab");
			Menu.Pick(Graphics + "Antialiasing", "SMAA");
			TestGame.Click(Graphics + "Bloom");
			TestGame.Click(Menu.Options + "Apply");
			// Picking SMAA enables its camera effect and disables FXAA. Bloom starts on, so the
			// click turns the bloom effect off.
			Assert.True(Camera.main.GetComponent<SMAA>().enabled);
			Assert.False(Camera.main.GetComponent<FXAA>().enabled);
			Assert.False(Camera.main.GetComponent<SENaturalBloomAndDirtyLens>().enabled);

			TestGame.Click(Menu.Options + "AudioTab");
			Menu.Slide(Audio + "MasterVolume", -2);
			TestGame.Click(Menu.Options + "Apply");
			// Two steps down from 1 give 0.75, which Apply passes straight to
			// AudioListener.volume.
			Assert.Equal(0.75f, AudioListener.volume);

			TestGame.Click(Menu.Options + "InputTab");
			TestGame.Click(Input + "Keys/Jump");
			Menu.Key(KeyCode.K);
			TestGame.Click(Menu.Options + "Apply");
			Assert.Equal("K", CInput.GetText("Jump"));
		}

		// Each panel opens on what Options.json holds.
		[Fact]
		public void EachPanelShowsTheSavedValuesWhenOpened()
		{
			Menu.Start();
			// The settings are changed and saved, and Start is given the saved text, so the title
			// loads its values from the file.
			Options.GeneralSettings.Temperature = Temperature.CELSIUS;
			Options.GeneralSettings.ShowHighlighting = false;
			// Assigning a preset replaces the whole graphics block. MEDIUM brings FXAA and
			// Caustics off, as checked below.
			Options.GraphicsSettings = GraphicsPreset.MEDIUM;
			Options.AudioSettings.BackgroundVolume = 0.25f;
			Options.InputSettings.KEYS_TORCH = "T";
			Options.InputSettings.MouseSensitivity = 0.75f;
			Options.Save();
			Menu.Start(File.ReadAllText(Menu.DataFile("Options.json")));
			OpenOptions();

			Assert.Equal("CELSIUS", Popup(General + "Temperature"));
			Assert.False(Toggle(General + "Highlighting"));
			TestGame.Click(Menu.Options + "GraphicsTab");
			Assert.Equal("MEDIUM", Popup(Graphics + "Preset"));
			Assert.Equal("FXAA", Popup(Graphics + "Antialiasing"));
			Assert.False(Toggle(Graphics + "Caustics"));
			TestGame.Click(Menu.Options + "AudioTab");
			Assert.Equal(0.25f, Slider(Audio + "BackgroundVolume"));
			TestGame.Click(Menu.Options + "InputTab");
			Assert.Equal("T", Menu.Text(Input + "Keys/Torch/Label"));
			Assert.Equal(0.75f, Slider(Input + "MouseSensitivity"));
			// The panels show exactly what was saved, so nothing counts as an edit.
			Assert.False(Menu.Enabled(Menu.Options + "Apply"));
		}

		// A missing or broken Options.json leaves every panel on the defaults.
		[Fact]
		public void MissingOrBrokenOptionsFileGivesTheDefaults()
		{
			// The three cases are no file, text that is not valid JSON, and an object with no
			// fields; each must give the default values.
			foreach (var file in new[] { null, "{ broken", "{}" })
			{
				Menu.Start(file);
				OpenOptions();
				Assert.Equal("ITEM NAMES", Popup(General + "HudInformation"));
				Assert.Equal("FAHRENHEIT", Popup(General + "Temperature"));
				Assert.True(Toggle(General + "Crosshair"));
				TestGame.Click(Menu.Options + "GraphicsTab");
				Assert.Equal("HIGH", Popup(Graphics + "Preset"));
				Assert.Equal("HIGH", Popup(Graphics + "ShadowQuality"));
				TestGame.Click(Menu.Options + "AudioTab");
				Assert.Equal(1f, Slider(Audio + "MasterVolume"));
				TestGame.Click(Menu.Options + "InputTab");
				Assert.Equal("W", Menu.Text(Input + "Keys/Forward/Label"));
				// Besides the panel's label, CInput's "Forwards" binding must also fall back to W.
				Assert.Equal("W", CInput.GetText("Forwards"));
			}
		}

		// Reset asks, then Yes reloads the saved values and No keeps the edit.
		[Fact]
		public void ResetAsksThenReloadsTheSavedValues()
		{
			StartWithSavedDefaults();
			OpenOptions("AudioTab");
			Menu.Slide(Audio + "MasterVolume", -4);
			TestGame.Click(Menu.Options + "Reset");
			Assert.Equal("RESET", Menu.DialogTitle());
			TestGame.Click(Menu.Dialog + "/No");
			// No closes the dialog and keeps the edit, so the slider stays at 0.5 and Apply stays
			// enabled.
			Assert.Equal(0.5f, Slider(Audio + "MasterVolume"));
			Assert.True(Menu.Enabled(Menu.Options + "Apply"));

			TestGame.Click(Menu.Options + "Reset");
			TestGame.Click(Menu.Dialog + "/Yes");
			// Yes reloads the saved defaults into both the slider and the settings, leaving
			// nothing to apply.
			Assert.Equal(1f, Slider(Audio + "MasterVolume"));
			Assert.Equal(1f, Options.AudioSettings.MasterVolume);
			Assert.False(Menu.Enabled(Menu.Options + "Apply"));
		}

		// Switching panel or going Back with unsaved changes asks first.
		[Fact]
		public void UnsavedChangesAskBeforeSwitchingPanelOrGoingBack()
		{
			StartWithSavedDefaults();
			OpenOptions();
			Menu.Pick(General + "Temperature", "CELSIUS");
			TestGame.Click(Menu.Options + "AudioTab");
			// The APPLY dialog holds the switch: General stays shown until it is answered.
			Assert.Equal("APPLY", Menu.DialogTitle());
			Assert.True(Menu.Shown(General + "Temperature"));
			// No drops the edit and completes the switch, so the settings keep FAHRENHEIT.
			TestGame.Click(Menu.Dialog + "/No");
			Assert.True(Menu.Shown(Audio + "MasterVolume"));
			Assert.Equal(Temperature.FAHRENHEIT, Options.GeneralSettings.Temperature);

			// One step down gives 0.875, and Yes saves it before General opens.
			Menu.Slide(Audio + "MasterVolume", -1);
			TestGame.Click(Menu.Options + "GeneralTab");
			TestGame.Click(Menu.Dialog + "/Yes");
			Assert.True(Menu.Shown(General + "Temperature"));
			ReloadSavedOptions();
			Assert.Equal(0.875f, Options.AudioSettings.MasterVolume);

			Menu.Pick(General + "HudInformation", "OFF");
			TestGame.Click(Menu.Options + "Back");
			// Back asks with SAVE CHANGES. Here No keeps the Options screen open, unlike No on a
			// tab switch, which moves on.
			Assert.Equal("SAVE CHANGES", Menu.DialogTitle());
			TestGame.Click(Menu.Dialog + "/No");
			Assert.True(Menu.Shown(General + "HudInformation"));
			TestGame.Click(Menu.Options + "Back");
			TestGame.Click(Menu.Dialog + "/Yes");
			// After Yes the Options screen is gone and the title's Start control is shown.
			Assert.False(Menu.Shown(Menu.Options + "Apply"));
			Assert.True(Menu.Shown(Menu.Controls + "Start"));
			ReloadSavedOptions();
			Assert.Equal(Quality_HUDInformation.ITEM_NAMES, Options.GeneralSettings.HudInformation);
		}
	}
}
