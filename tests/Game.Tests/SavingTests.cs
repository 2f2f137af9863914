// What the game's own savers write comes back through the JSON text (Options.json here; the world's savers
// are tested through Save.json in the save and load jobs).
using System.IO;
using System.Linq;
using Prinelix.Serialization.Json;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class SavingTests
	{
		/// <summary>
		/// Each settings group gets at least one non-default value before saving. Every group is
		/// then replaced by a fresh default instance before loading. So an assertion can pass only
		/// if its value was read back from the written Options.json, not kept in memory.
		/// </summary>
		[Fact]
		public void OptionsRoundTripEachSettingsGroupThroughOptionsJson()
		{
			TestGame.Start();
			Options.GeneralSettings = new GeneralSettings { Temperature = Temperature.CELSIUS, ShowCrosshair = false };
			Options.GraphicsSettings = new GraphicsSettings { Preset = Quality_Preset.CUSTOM, FieldOfView = 0.25f, ShadowQuality = Quality_OFF_ULTRA.LOW, Bloom = true };
			Options.AudioSettings = new AudioSettings { MasterVolume = 0.3f };
			Options.InputSettings = new InputSettings { KEYS_JUMP = "J", InvertY = true };
			Options.Save();

			Options.GeneralSettings = new GeneralSettings();
			Options.GraphicsSettings = new GraphicsSettings();
			Options.AudioSettings = new AudioSettings();
			Options.InputSettings = new InputSettings();
			Options.Load();

			Assert.Equal(Temperature.CELSIUS, Options.GeneralSettings.Temperature);
			Assert.False(Options.GeneralSettings.ShowCrosshair);
			Assert.Equal(Quality_Preset.CUSTOM, Options.GraphicsSettings.Preset);
			Assert.Equal(0.25f, Options.GraphicsSettings.FieldOfView);
			Assert.Equal(Quality_OFF_ULTRA.LOW, Options.GraphicsSettings.ShadowQuality);
			Assert.True(Options.GraphicsSettings.Bloom);
			Assert.Equal(0.3f, Options.AudioSettings.MasterVolume);
			Assert.Equal("J", Options.InputSettings.KEYS_JUMP);
			Assert.True(Options.InputSettings.InvertY);
		}

		[Fact]
		public void BrokenOptionsJsonKeepsTheSettingsWithoutACrash()
		{
			TestGame.Start();
			Options.AudioSettings = new AudioSettings { MasterVolume = 0.7f };
			// The written text breaks off inside an unfinished object and cannot parse. The test
			// passes only if Load returns normally and MasterVolume keeps the 0.7 set just before,
			// not the 0.1 found in the file.
			File.WriteAllText(Application.dataPath + "/Data/Options.json", "{\"audio\": {\"MasterVolume\": 0.1,");
			Options.Load();
			Assert.Equal(0.7f, Options.AudioSettings.MasterVolume);
		}

		/// <summary>
		/// The atmosphere and one knife are each saved to text, then every saved value is changed.
		/// Each is then loaded back from its own text through a JObject. Day and DaysElapsed are
		/// captured first, as the seeded island set them.
		/// </summary>
		[Fact]
		public void AtmosphereAndAnItemComeBackFromTheirSavedText()
		{
			TestGame.Island(1234);
			var atmosphere = Atmosphere.Instance;
			atmosphere.TimeOfDay = 17.25f;
			int day = atmosphere.Day, daysElapsed = atmosphere.DaysElapsed;
			var atmosphereText = atmosphere.Save().ToString();

			var item = Object.FindObjectsOfType<InteractiveObject>().First(o => o.name == "Knife");
			item.transform.position = new Vector3(3f, 2f, 1f);
			item.rigidbody.isKinematic = true;
			item.rigidbody.velocity = new Vector3(0f, 0f, 0f);
			item.DurabilityPoints = 7f;
			item.CanUse = false;
			var itemText = item.Save().ToString();

			atmosphere.TimeOfDay = 3f;
			item.transform.position = Vector3.zero;
			item.rigidbody.isKinematic = false;
			item.DurabilityPoints = 1f;
			item.CanUse = true;
			atmosphere.Load(new JObject(atmosphereText));
			item.Load(new JObject(itemText));

			Assert.Equal(17.25f, atmosphere.TimeOfDay);
			Assert.Equal(day, atmosphere.Day);
			Assert.Equal(daysElapsed, atmosphere.DaysElapsed);
			// Position is compared within a distance of 0.001 rather than exactly, allowing for
			// float rounding on its way through the text.
			Assert.True(Vector3.Distance(new Vector3(3f, 2f, 1f), item.transform.position) < 0.001f);
			Assert.True(item.rigidbody.isKinematic);
			Assert.Equal(7f, item.DurabilityPoints);
			Assert.False(item.CanUse);
		}
	}
}
