/*
 * Holds the general settings with their defaults and converts them to and from a JSON object keyed
 * by the field names. Load reads HudInformation, ShowCrosshair and Language unconditionally, while
 * Temperature and ShowHighlighting are applied only when GetField returns an object that tests
 * true; otherwise those two keep their current values, FAHRENHEIT and true on a fresh instance.
 */
using Prinelix.Serialization.Json;

public class GeneralSettings : ISaveable
{
	public Quality_HUDInformation HudInformation = Quality_HUDInformation.ITEM_NAMES;
	public bool ShowCrosshair = true;
	public string Language = "English";
	public bool ShowHighlighting = true;
	public Temperature Temperature = Temperature.FAHRENHEIT;

	public JObject Save()
	{
		JObject data = new JObject();
		data.AddField("HudInformation", JSerializer.Serialize(HudInformation));
		data.AddField("ShowCrosshair", JSerializer.Serialize(ShowCrosshair));
		data.AddField("Language", JSerializer.Serialize(Language));
		data.AddField("ShowHighlighting", JSerializer.Serialize(ShowHighlighting));
		data.AddField("Temperature", JSerializer.Serialize(Temperature));
		return data;
	}

	public void Load(JObject data)
	{
		HudInformation = JSerializer.Deserialize<Quality_HUDInformation>(data.GetField("HudInformation"));
		ShowCrosshair = data.GetField("ShowCrosshair").GetValue<bool>();
		Language = data.GetField("Language").GetValue<string>();

		JObject temperatureJObject = data.GetField("Temperature");
		if (temperatureJObject)
		{
			Temperature = JSerializer.Deserialize<Temperature>(temperatureJObject);
		}

		JObject showHighlightingJObject = data.GetField("ShowHighlighting");
		if (showHighlightingJObject)
		{
			ShowHighlighting = showHighlightingJObject.GetValue<bool>();
		}
	}
}
