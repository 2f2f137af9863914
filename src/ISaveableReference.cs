/*
 * Saveable object that also carries a read-write string reference id.
 */
using UnityEngine;
 
using Prinelix.Serialization.Json;
 
public interface ISaveableReference : ISaveable {
	string ReferenceId { get; set; }
}
