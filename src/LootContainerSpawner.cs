/*
 * Places at most one container prefab at each configured spawn point, using a random generator
 * that TerrainGeneration seeds from the spawner's position. It also saves and restores its game
 * object, its transform and a generated flag. Start skips spawning while SaveManager reports
 * loading, so a restored spawner relies on Load instead. Both Start and Load move the shipwreck
 * marker under the spawner at height 0.2.
 */
using System;
using System.Collections.Generic;
using Prinelix.Serialization.Json;
using UnityEngine;

public class LootContainerSpawner : SaveablePrefab
{
    /// <summary>
    /// A spawn point and its candidate containers. Once one candidate is placed here, occupied
    /// blocks every later candidate.
    /// </summary>
    [Serializable]
    public class Spawn
    {
        [HideInInspector]
        public string Name;

        [HideInInspector]
        public Transform position;
        public Container[] containers;

        [HideInInspector]
        public bool occupied;
    }

    [Serializable]
    public class Container
    {
        [HideInInspector]
        public string Name;
        public GameObject prefab;
        /// <summary>
        /// Width of this container's slice on the 0–9 roll scale; slices stack in array order.
        /// </summary>
        public float rarity;
    }

    [HideInInspector]
    public bool debugGizmos;

    private bool _containersGenerated;

    [SerializeField]
    private Transform _shipwreckMarker;

    [SerializeField]
    private List<Spawn> _containerSpawn;

    public List<Spawn> containerSpawn
    {
        get
        {
            return _containerSpawn;
        }
    }

    private void Start()
    {
        debugGizmos = false;

        if (SaveManager.IsLoading)
        {
            return;
        }

        SpawnContainers();

        if (_shipwreckMarker)
        {
            _shipwreckMarker.transform.position = new Vector3(transform.position.x, 0.2f, transform.position.z);
        }
    }

    private void SpawnContainers()
    {
        var serverRandom = Singleton<TerrainGeneration>.Instance.GenerateLocalSeed(transform.position, 0);

        foreach (var spawn in containerSpawn)
        {
            // Next(1000) gives 0–999, and the integer division by 100 leaves a whole number from 0
            // to 9 before it becomes a float, e.g. 457 gives 4.
            float rng = serverRandom.Next(1000) / 100;
            var thresHold = 0.0f;

            foreach (var container in spawn.containers)
            {
                // Cumulative thresholds. With rarities 2, 3 and 5, the bounds are 2, 5 and 10, so
                // a roll of 4 fails the first container and picks the second. If the rarities sum
                // below the roll, nothing spawns.
                if (rng <= (thresHold + container.rarity) && !spawn.occupied)
                {
                    var loot = (GameObject)Instantiate(container.prefab, spawn.position.position, spawn.position.rotation);
                    // The transform is set again after Instantiate, with the same spawn position
                    // and rotation.
                    loot.transform.position = spawn.position.position;
                    loot.transform.rotation = spawn.position.rotation;

                    var interactive = loot.GetComponent<InteractiveObject_CONTAINER>();

                    if (interactive)
                    {
                        // The container is moved out from under the spawner to the spawner's
                        // parent, and that parent is recorded in TransformParent.
                        interactive.transform.parent = transform.parent;
                        interactive.TransformParent = transform.parent;
                    }

                    spawn.occupied = true;
                }

                thresHold += container.rarity;
            }
        }

        _containersGenerated = true;
    }

    /// <summary>
    /// Adds three fields to the base save data: the game object, the transform (keyed by its type
    /// name), and whether the containers were generated.
    /// </summary>
    public override JObject Save()
    {
        var data = base.Save();
        var goData = JSerializerExtensions.SerializeGameObject(gameObject);
        data.AddField("GameObject", goData);

        var transformData = JSerializer.Serialize(transform);
        data.AddField(transform.GetType().Name, transformData);

        data.AddField("containersGenerated", JSerializer.Serialize(_containersGenerated));

        return data;
    }

    /// <summary>
    /// Reads back the same keys that Save writes, and only when data is present. The marker is
    /// placed even when data is empty.
    /// </summary>
    public override void Load(JObject data)
    {
        base.Load(data);

        if (data != null && !data.IsNull())
        {
            var goData = data.GetField("GameObject");
            JSerializerExtensions.DeserializeGameObject(goData, gameObject);

            var transformData = data.GetField(transform.GetType().Name);
            JSerializer.DeserializeInto(transformData, transform);

            var containersGenerated = data.GetField("containersGenerated").GetValue<bool>();
            _containersGenerated = containersGenerated;
        }

        if (_shipwreckMarker)
        {
            _shipwreckMarker.transform.position = new Vector3(transform.position.x, 0.2f, transform.position.z);
        }
    }
}
