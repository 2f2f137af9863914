/*
 * Saveable object with a reference id from ISaveableReference, plus a read-write prefab id.
 */
using UnityEngine;
 
using Prinelix.Serialization.Json;
 
public interface ISaveablePrefab : ISaveable, ISaveableReference {
	string PrefabId { get; set; }
}
