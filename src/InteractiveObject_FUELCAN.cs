/*
 * Holds a particle system and a fuel rate for other code to read.
 */
using Prinelix.Serialization.Json;
using UnityEngine;

public class InteractiveObject_FUELCAN : InteractiveObject
{
    public ParticleSystem particles;

	// In sec
	public float fuelPerSecond = 1f;
}
