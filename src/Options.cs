/*
 * Keeps the game's four settings objects in static fields and saves them as one JSON file at
 * Data/Options.json under the application's data path. Save wraps each object through
 * SavingUtilities in a section named general, graphics, input or audio. Load looks sections up by
 * the same names, so their order in the file does not matter. Until a load replaces them, the
 * objects hold constructor defaults, except graphics, which starts at the HIGH preset.
 */
using System;
using System.IO;
using Prinelix.Serialization.Json;

public static class Options
{
	private static GeneralSettings _generalSettings = new GeneralSettings();

	private static GraphicsSettings _graphicsSettings = GraphicsPreset.HIGH;

	private static AudioSettings _audioSettings = new AudioSettings();

	private static InputSettings _inputSettings = new InputSettings();

	public static GeneralSettings GeneralSettings
	{
		get
		{
			return _generalSettings;
		}
		set
		{
			_generalSettings = value;
		}
	}

	public static GraphicsSettings GraphicsSettings
	{
		get
		{
			return _graphicsSettings;
		}
		set
		{
			_graphicsSettings = value;
		}
	}

	public static AudioSettings AudioSettings
	{
		get
		{
			return _audioSettings;
		}
		set
		{
			_audioSettings = value;
		}
	}

	public static InputSettings InputSettings
	{
		get
		{
			return _inputSettings;
		}
		set
		{
			_inputSettings = value;
		}
	}

	/// <summary>
	/// The JSON is built before the file is opened, so a write failure, such as a missing Data
	/// folder, is only logged and leaves the in-memory settings untouched; an existing file is
	/// overwritten.
	/// </summary>
	public static void Save()
	{
		var jObject = new JObject();
		jObject.AddField("general", SavingUtilities.Save(_generalSettings));
		jObject.AddField("graphics", SavingUtilities.Save(_graphicsSettings));
		jObject.AddField("input", SavingUtilities.Save(_inputSettings));
		jObject.AddField("audio", SavingUtilities.Save(_audioSettings));
		try
		{
			var text = UnityEngine.Application.dataPath + "/Data/Options.json";
			using (var streamWriter = new StreamWriter(text))
			{
				streamWriter.Write(jObject.ToString());
			}
			UnityEngine.Debug.Log("Options::Save:: Saved.");
		}
		catch (Exception ex)
		{
			UnityEngine.Debug.LogError("Options::Save:: Could not save options to file.\nOptions settings have been reverted to defaults.\n\n" + ex);
		}
	}

	/// <summary>
	/// Each early return leaves all four objects as they were, whether the file is missing,
	/// unreadable or empty.
	/// </summary>
	public static void Load()
	{
		if (!File.Exists(UnityEngine.Application.dataPath + "/Data/Options.json"))
		{
			UnityEngine.Debug.LogWarning("Options::Load:: Could not load options Data. No file was found. \nOptions settings have been reverted to defaults.");
			return;
		}
		JObject jsonObject;
		try
		{
			using (var streamReader = new StreamReader(UnityEngine.Application.dataPath + "/Data/Options.json"))
			{
				jsonObject = new JObject(streamReader.ReadToEnd());
			}
		}
		catch (Exception ex)
		{
			UnityEngine.Debug.LogError("Options::Load:: Could not load options Data. \nOptions settings have been reverted to defaults. \n\n" + ex);
			return;
		}
		// A parsed object that is null-typed or has no children counts as no data.
		if (jsonObject == null || jsonObject.Type == JObject.FieldType.NULL || jsonObject.Children == null)
		{
			UnityEngine.Debug.LogError("Options::Load:: Could not load options Data. No Data was found. \nOptions settings have been reverted to defaults.");
			return;
		}
		var field = jsonObject.GetField("general");
		if ((bool)field)
		{
			// A present section replaces the object with a fresh default before loading into it,
			// so values missing from the section fall back to constructor defaults rather than
			// earlier settings; a missing section keeps the current object.
			_generalSettings = new GeneralSettings();
			if (!SavingUtilities.Load(_generalSettings, field))
			{
				UnityEngine.Debug.LogError("Options::Load:: Could not load [general] Data. \nGeneral settings have been reverted to defaults.");
			}
		}
		else
		{
			UnityEngine.Debug.LogError("Options::Load:: Could not load [general] Data. No Data was found. \nGeneral settings have been reverted to defaults.");
		}
		var field2 = jsonObject.GetField("graphics");
		if ((bool)field2)
		{
			// Graphics is rebuilt from new GraphicsSettings(), not from the HIGH preset, so loaded
			// graphics fall back to the plain constructor defaults.
			_graphicsSettings = new GraphicsSettings();
			if (!SavingUtilities.Load(_graphicsSettings, field2))
			{
				UnityEngine.Debug.LogError("Options::Load:: Could not load [graphics] Data. \nGeneral settings have been reverted to defaults.");
			}
		}
		else
		{
			UnityEngine.Debug.LogError("Options::Load:: Could not load [graphics] Data. No Data was found. \nGraphics settings have been reverted to defaults.");
		}
		var field3 = jsonObject.GetField("audio");
		if ((bool)field3)
		{
			_audioSettings = new AudioSettings();
			if (!SavingUtilities.Load(_audioSettings, field3))
			{
				UnityEngine.Debug.LogError("Options::Load:: Could not load [audio] Data. \nAudio settings have been reverted to defaults.");
			}
		}
		else
		{
			UnityEngine.Debug.LogError("Options::Load:: Could not load [audio] Data. No Data was found. \nAudio settings have been reverted to defaults.");
		}
		var field4 = jsonObject.GetField("input");
		if ((bool)field4)
		{
			_inputSettings = new InputSettings();
			if (!SavingUtilities.Load(_inputSettings, field4))
			{
				UnityEngine.Debug.LogError("Options::Load:: Could not load [input] Data. \nInput settings have been reverted to defaults.");
			}
		}
		else
		{
			UnityEngine.Debug.LogError("Options::Load:: Could not load [input] Data. No Data was found. \nInput settings have been reverted to defaults.");
		}
		UnityEngine.Debug.Log("Options::Load:: Loaded.");
	}
}
