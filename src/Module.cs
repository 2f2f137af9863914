/*
 * Runs one level module from a prefab. On a fresh start it records which support objects
 * (platform, ladder) are active and rolls each spawn entry to decide whether to instantiate it.
 * While a save is loading, Start does nothing and Load restores the object, its transform and the
 * support flags. SetUpSupport keeps the flags and the active state of the two support objects in
 * step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Prinelix;
using Prinelix.Serialization.Json;

/// <summary>
/// This class is the parent class for all the modules used to build levels.
/// This class holds the script that is unique for every single module.
/// </summary>
public class Module : SaveablePrefab
{
    /// <summary>
    /// One optional object per entry: Obj is instantiated at Position's position and rotation when
    /// a roll passes SpawnChance, read as a percentage.
    /// </summary>
    [Serializable]
    public class Spawn
    {
        public string Name;
        public Transform Position;
        public GameObject Obj;

        public float SpawnChance;
    }

    #region Fields
    public string[] Tags;

    public GameObject FortPlatform;
    public GameObject FortLadder;

    /// <summary>
    /// These are written by Save and read by Load; SetUpSupport leaves them unchanged on modules
    /// missing either support object.
    /// </summary>
    bool _hasPlatform = false;
    bool _hasLadder = false;

    [SerializeField]
    private List<Spawn> _objectSpawn;
    #endregion

    #region Properties
    public List<Spawn> ObjectSpawn { get { return _objectSpawn; } }
    #endregion

    #region Methods
    /// <summary>
    /// This method retrives all the exits a module has.
    /// </summary>
    /// <returns></returns>
    public ModuleConnector[] GetExits()
    {
        // This overload also returns a connector on this object itself, but skips connectors on
        // inactive children.
        return GetComponentsInChildren<ModuleConnector>();
    }
    #endregion

    #region Module Control
    public void Start()
    {
        // Load restores the support state instead, and no objects are spawned.
        if (SaveManager.IsLoading) return;

        // A new module records the supports it shows, so that a save keeps them.
        SetUpSupport(FortPlatform && FortPlatform.activeSelf, FortLadder && FortLadder.activeSelf);

        if (_objectSpawn.Count > 0)
        {
            SpawnObjects();
        }
    }

    private void SpawnObjects()
    {
        System.Random random = TerrainGeneration.Instance.GenerateLocalSeed(transform.position, 0);
        foreach (Spawn spawn in _objectSpawn)
        {
            // Integer division gives a whole number from 0 to 99 before it becomes a float; for
            // example, a draw of 537 gives 53, which passes a SpawnChance of 60 but not 50.
            float chance = random.Next(1000) / 10;

            if (chance <= spawn.SpawnChance)
            {
                // Spawn object
                GameObject gObject = (GameObject)Instantiate(spawn.Obj,
                                                   spawn.Position.position,
                                                   spawn.Position.rotation);
                
                gObject.transform.position = spawn.Position.position;
                gObject.transform.rotation = spawn.Position.rotation;

                InteractiveObject interactObj = gObject.GetComponent<InteractiveObject>();
                if (interactObj)
                {
                    // Interactive objects go under the module's parent, not the module, and that
                    // parent is also stored in TransformParent.
                    interactObj.transform.parent = transform.parent;
                    interactObj.TransformParent = transform.parent;
                }
            }
        }
    }

    public void SetUpSupport(bool platform = false, bool ladder = false)
    {
        // Calls on modules missing either support object are ignored.
        if (FortLadder == null || FortPlatform == null) return;

        _hasLadder = ladder;
        _hasPlatform = platform;

        FortPlatform.SetActive(_hasPlatform);
        // A ladder is shown only with a platform: (false, true) turns both off and stores
        // _hasLadder as false.
        if (!_hasPlatform)
            _hasLadder = false;
        FortLadder.SetActive(_hasLadder);
    }
    #endregion

    #region Save & Load
    public override Prinelix.Serialization.Json.JObject Save()
    {
        JObject retVal = base.Save();
        JObject gameObj = gameObject.SerializeGameObject();
        retVal.AddField("GameObject", gameObj);

        JObject objTransform = JSerializer.Serialize(transform);
        // The key is the transform's runtime type name, and Load looks up the same key, so both
        // must see the same type.
        retVal.AddField(transform.GetType().Name, objTransform);

        retVal.AddField("hasPlatform", JSerializer.Serialize(_hasPlatform));
        retVal.AddField("hasLadder", JSerializer.Serialize(_hasLadder));
        return retVal;
    }

    public override void Load(Prinelix.Serialization.Json.JObject data)
    {
        base.Load(data);
        if (data != null && !data.IsNull())
        {
            JObject gameObj = data.GetField("GameObject");
            gameObj.DeserializeGameObject(gameObject);

            JObject objTransform = data.GetField(transform.GetType().Name);
            JSerializer.DeserializeInto(objTransform, transform);

            bool hasPlatform = data.GetField("hasPlatform").GetValue<bool>();
            _hasPlatform = hasPlatform;

            bool hasLadder = data.GetField("hasLadder").GetValue<bool>();
            _hasLadder = hasLadder;
        }

        // This runs even when data is null, applying whatever flags the module already holds.
        SetUpSupport(_hasPlatform, _hasLadder);
    }
    #endregion
}
