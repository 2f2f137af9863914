/*
 * Contract to turn any object into a JObject, and to return an object rebuilt from such data.
 */
using UnityEngine;

using Prinelix.Serialization.Json;

public interface ISerializer
{
	JObject Serialize(object instance);

	object Deserialize(JObject data);
}
