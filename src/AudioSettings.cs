/*
 * Holds the two volume levels, each defaulting to 1.0, and converts them to and from a JSON object
 * keyed masterVolume and backgroundVolume.
 */
using Prinelix.Serialization.Json;
using UnityEngine;

public class AudioSettings : ISaveable
{
	public float MasterVolume = 1.0f;
	public float BackgroundVolume = 1.0f;

	public JObject Save()
	{
		JObject data = new JObject();
		data.AddField("masterVolume", JSerializer.Serialize(MasterVolume));
		data.AddField("backgroundVolume", JSerializer.Serialize(BackgroundVolume));
		return data;
	}

	public void Load(JObject data)
	{
		// Both keys are read without a presence check, as Save always writes them.
		float masterVolume = data.GetField("masterVolume").GetValue<float>();
		MasterVolume = masterVolume;

		float backgroundVolume = data.GetField("backgroundVolume").GetValue<float>();
		BackgroundVolume = backgroundVolume;
	}
}
