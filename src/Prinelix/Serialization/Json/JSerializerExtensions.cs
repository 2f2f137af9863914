/*
 * Saves a GameObject's name, tag, layer and active flag as four JObject fields, and writes them
 * back onto an existing GameObject.
 */
using UnityEngine;

namespace Prinelix.Serialization.Json
{
	public static class JSerializerExtensions
	{
		/// <summary>
		/// The GameObject's own state: name, tag, layer and whether it is active.
		/// </summary>
		public static JObject SerializeGameObject(this GameObject gameObject)
		{
			JObject data = new JObject();
			data.AddField("name", JSerializer.Serialize(gameObject.name));
			data.AddField("tag", JSerializer.Serialize(gameObject.tag));
			data.AddField("layer", JSerializer.Serialize(gameObject.layer));
			data.AddField("active", JSerializer.Serialize(gameObject.activeSelf));
			return data;
		}

		public static void DeserializeGameObject(this JObject data, GameObject gameObject)
		{
			// Fields are read by name, so their order in data doesn't matter.
			gameObject.name = data.GetField("name").GetValue<string>();
			gameObject.tag = data.GetField("tag").GetValue<string>();
			// The layer must be a whole number within int range, or GetValue throws.
			gameObject.layer = data.GetField("layer").GetValue<int>();
			// SetActive sets activeSelf, the same flag that was saved.
			gameObject.SetActive(data.GetField("active").GetValue<bool>());
		}
	}
}
