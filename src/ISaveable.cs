using UnityEngine;
 
using Prinelix.Serialization.Json;
 
/// <summary>
/// Load takes the JObject form that Save returns, so both sides must agree on its keys and shapes.
/// </summary>
public interface ISaveable {
	 /// <summary>
	 /// Interface to all the objects that will be serializable
	 /// </summary>
	 /// <returns>Data encapsulation for object's variable</returns>
	JObject Save();

	/// <summary>
	/// Loads the specified object variables from the data.
	/// </summary>
	/// <param name="data">The encapsulated set of object variables to be loaded.</param>
	void Load(JObject data);
}
