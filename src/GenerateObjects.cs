using System.Collections.Generic;
using UnityEngine;
using Node = NodeGeneration.Node;
using TerrainManagement.Data;

/// <summary>
/// Per-tile spawner settings; the tile's PRINELIXTerrainEngine reads these fields and does the
/// placement.
/// </summary>
public class GenerateObjects : MonoBehaviour {
    public enum GenerationTypes { Procedural, Position };
    /// <summary>
    /// Chooses which engine entry point GenerateObject calls.
    /// </summary>
    public GenerationTypes generationType;

    public bool occupyPoint = false;
    public bool poolObjects = false;
    public bool saveObjects = false;

    // Used within Procedural and Position
    // List of possible objects to spawn
    public GameObject[] objects;

    // Used within Position 
    // The position from the starting terrain node
    public Vector3 manualPosition; 

    // Used within Procedural
    // The minimum height this object can spawn at
    public float minHeight;

    // Used within Procedural
    // The maximum height this object can spawn at
    public float maxHeight;

    // Used within Procedural
    // The maximum steepness this object can spawn at
    public float maxSteepness;

    // Used within Procedural
    // Only making use of the x and z position, the raycast down to the terrain position is used as the y
    public bool raycastSnap;

    // Used within Procedural and Position
    // The location on the terrain that is calculated takes this into account
    public Vector3 offsetPosition;


    // Used within Procedural
    // How many objects to try to spawn at the same time
    // More objects may be spawned if spawning at once fails
    public int spawnAmount;

    // Used within Procedural
    // Selects a random object from the objects array in the range given to limit amount of objects spawned
    // Each object will spawn the same amount of times random min-inclusive and max-inclusive
    public int minObjectCount;
    /// <summary>
    /// Both bounds are inclusive, so equal values give a fixed count per object.
    /// </summary>
    public int maxObjectCount;

    // Used within Procedural
    // A random position is found between the position and the value given here
    // X and Y will offset the node's position
    // Z will offset the y of the terrain position
    public Vector3 minPositionOffset;
    /// <summary>
    /// X and Y shift the node position while Z shifts terrain height, so these axes do not map
    /// one-to-one onto world axes.
    /// </summary>
    public Vector3 maxPositionOffset;

    // Used within Procedural
    // If any of the index's of splatTextureIndices match with the node splat texture indices,
    // at the point of the centre of the node, then this object will spawn.
    public int[] splatTextureIndicesToAffect;

    // Used within Procedural
    // A list of all the biomes this object can spawn within, it it is empty it will spawn anywhere
    public NodeGeneration.Node.BiomeType[] biomesToAffect;

    // Used within Procedural and Position
    // Bytes in the u,v space used for the position, set to 1 to place at one point
    public int detailAmountFactor;

    // Used within Procedural
    // The scale of the objects, only used if randomScale is set to true
    // Randomises from min to max using a float, the final scale is divided by 100
    public float minScale = 90;
    /// <summary>
    /// Values are percentages: the 90 to 100 defaults give a final scale between 0.9 and 1.0.
    /// </summary>
    public float maxScale = 100;

    // Used within Procedural
    // Randomises position and further adjusts y if terrain snap is true and/or raycast snap is true 
    public bool randomRotation;
    /// <summary>
    /// Scale bounds only apply when randomScale is true.
    /// </summary>
    public bool randomScale;

    // Used within Procedural and Position
    // Sets the y axis of position using the terrain tile data,
    // essential for large models/terrain which uses increased z scale, unlike
    // raycast snap this sets the y using the base of the model instead of the centre
    public bool terrainSnap;

    // Used within Procedural
    // Chance to spawn a model, default is 100 to always spawn 
    public int spawnChance;

    // Limit of models that can spawn from this object
    public int capLimit;

    // Used within Procedural
    // This generator will only be used if the node being generated has any of these biomes listed
    public bool allBiomes = true;

    /// <summary>
    /// Dispatches on generationType to the engine on the given tile; terrainTile must carry a
    /// PRINELIXTerrainEngine or the call fails with a null reference.
    /// </summary>
    public void GenerateObject(GameObject terrainTile, Transform seedParent, Transform saveParent, bool loadOccupiedPoints) {
        PRINELIXTerrainEngine terrainEngine = terrainTile.GetComponent<PRINELIXTerrainEngine>();

        // An enum value outside the two cases falls through the switch and spawns nothing.
        switch (generationType) {
            case GenerationTypes.Procedural:
                terrainEngine.GenerateProceduralObject(this, seedParent, saveParent, loadOccupiedPoints);
                break;
            case GenerationTypes.Position:
                // Position mode takes no loadOccupiedPoints, so occupied-point loading is only
                // passed on for Procedural spawners.
                terrainEngine.GenerateProceduralObjectPos(this, seedParent, saveParent);
                break;
        }
	}
}
