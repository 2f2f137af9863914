/*
 * Contract to turn a Unity Component into a JObject, and to write such data back onto an existing
 * instance.
 */
using UnityEngine;

using Prinelix;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;

public interface IComponentSerializer
{
	JObject Serialize(Component component);

	void Deserialize(JObject data, Component instance);
}
