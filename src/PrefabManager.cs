/*
 * Keeps a registry that maps prefab game objects to string ids. A serialized list of
 * PrefabReference holds the persisted copy, and it is copied into a dictionary on Awake and
 * OnEnable for lookups. SetPrefabId writes an id to the dictionary, the list and the prefab's
 * SaveablePrefab together, and RemovePrefab clears all three. GetPrefabId makes a new GUID for a
 * registered prefab whose id is empty. CreatePrefabFromId instantiates by id and rejects copies
 * without a SaveablePrefab. ExecuteInEditMode makes these hooks run outside play mode as well.
 */
using System;

using System.Collections.Generic;

using System.Linq;

using Smooth.Slinq;

using UnityEngine;

[ExecuteInEditMode]
public class PrefabManager : Singleton<PrefabManager>
{
    /// <summary>
    /// Static, so the path list is filled only by the first manager to wake in the running domain.
    /// </summary>
    private static bool _initialized;
    public static bool Initialized
    {
        get
        {
            return _initialized;
        }
    }

    [SerializeField]
    private List<PrefabReference> _serializedPrefabReferences = new List<PrefabReference>();

    public List<PrefabReference> serializedPrefabReferences
    {
        get { return _serializedPrefabReferences; }
        set
        {
            _serializedPrefabReferences = value;
        }
    }

    private Dictionary<GameObject, string> _prefabReferences = new Dictionary<GameObject, string>();

    public Dictionary<GameObject, string> prefabReferences
    {
        get
        {
            return _prefabReferences;
        }
    }

    private HashSet<string> _prefabPaths = new HashSet<string>();
    public HashSet<string> prefabPaths
    {
        get { return _prefabPaths; }
        set
        {
            _prefabPaths = value;
        }
    }

    /// <summary>
    /// OnEnable also calls this method, so the dictionary is rebuilt from the serialized list on
    /// every enable.
    /// </summary>
    void Awake()
    {
        if (!_initialized)
        {
            InitializePrefabPaths();
        }

        _initialized = true;

        DeserializePrefabReferences();
    }

    void OnEnable()
    {
        Awake();
    }

    private void InitializePrefabPaths()
    {
        _prefabPaths.Add("Prefabs/StrandedObjects/Animals/");
        _prefabPaths.Add("Prefabs/StrandedObjects/Building/");
        _prefabPaths.Add("Prefabs/StrandedObjects/Containers/");
        _prefabPaths.Add("Prefabs/StrandedObjects/Crafting/");
        _prefabPaths.Add("Prefabs/StrandedObjects/Easter Eggs/");
        _prefabPaths.Add("Prefabs/StrandedObjects/Food/");
        _prefabPaths.Add("Prefabs/StrandedObjects/Medical/");
        _prefabPaths.Add("Prefabs/StrandedObjects/Shipwrecks/");
        _prefabPaths.Add("Prefabs/StrandedObjects/Tools/");
        _prefabPaths.Add("Prefabs/StrandedObjects/Trees/");
        _prefabPaths.Add("Prefabs/StrandedObjects/Tutorial/");
    }

    private void DeserializePrefabReferences()
    {
        // An empty list returns before Clear, so any dictionary entries from an earlier call
        // remain.
        if (_serializedPrefabReferences == null || _serializedPrefabReferences.Count == 0)
        {
            Debug.LogWarning("PrefabManager::DeserializePrefabReferences(): Serialized prefab references was null or empty.", this);
            return;
        }
        
        _prefabReferences.Clear();

        foreach (var reference in _serializedPrefabReferences)
        {
            // Dictionary.Add throws if the same game object appears twice in the serialized list.
            _prefabReferences.Add(reference.gameObject, reference.prefabId);
        }
    }

    /// <summary>
    /// Overwrites or adds the id in the component, the dictionary and the serialized list, so all
    /// three agree afterward.
    /// </summary>
    public void SetPrefabId(GameObject go, string id)
    {
        var saveablePrefab = go.GetComponent<SaveablePrefab>();

        if (saveablePrefab)
        {
            saveablePrefab.PrefabId = id;
        }

        if (_prefabReferences.ContainsKey(go))
        {
            _prefabReferences[go] = id;
        }

        else
        {
            _prefabReferences.Add(go, id);
        }

        var existingReference = _serializedPrefabReferences.Slinq().FirstOrDefault(reference => reference.gameObject == go);

        if (existingReference != null)
        {
            existingReference.prefabId = id;
        }

        else
        {
            _serializedPrefabReferences.Add(new PrefabReference()
            {
                gameObject = go,
                prefabId = id
            });
        }
    }

    /// <summary>
    /// Returns an empty string for an unregistered prefab. A registered prefab gets its stored id,
    /// or a new GUID when that id is empty, and the id is written back through SetPrefabId.
    /// </summary>
    public string GetPrefabId(GameObject go)
    {
        string id = string.Empty;

        if (_prefabReferences.ContainsKey(go))
        {
            if(!string.IsNullOrEmpty(_prefabReferences[go]))
            {
                id = _prefabReferences[go];
                Debug.Log("PrefabManager::GetPrefabId(): Prefab was already in references. Found a prefab id of [" + id + "] for prefab [" + go.name + "]", this);
            }

            else
            {
                id = Guid.NewGuid().ToString();
                Debug.Log("PrefabManager::GetPrefabId(): Prefab was already in references but it's id was empty. Created a new prefab id of [" + id + "] for prefab [" + go.name + "]", this);
            }
            
            SetPrefabId(go, id);
        }

        return id;
    }

    /// <summary>
    /// Returns null after logging in each of three cases: the id is unknown, instantiation fails,
    /// or the copy lacks SaveablePrefab, which is then destroyed.
    /// </summary>
    public GameObject CreatePrefabFromId(string id)
    {
        var prefabReference = GetPrefab(id);

        if (prefabReference)
        {
            var gameObject = (GameObject)Instantiate(prefabReference);
            if (gameObject)
            {
                if(!gameObject.GetComponent<SaveablePrefab>())
                {
                    Debug.LogError("PrefabManager:CreatePrefabFromId(): Something went horribly wrong." +
                                   "Somehow a prefab reference of [" + id + "] was created without the prefab having a SaveablePrefab component.", this);
                    BravaNia.Destroy(gameObject);
                    return null;
                }

                return gameObject;
            }

            Debug.LogError("PrefabManager::CreatePrefabFromId(): Error instantiating prefab.", this);
            return null;
        }

        Debug.LogError("PrefabManager::CreatePrefabFromId(): Prefab id of [" + id + "] not found.", this);
        return null;
    }

    /// <summary>
    /// Linear scan by value. If two prefabs share an id, the first one in dictionary enumeration
    /// order wins, and the method returns null when nothing matches.
    /// </summary>
    public GameObject GetPrefab(string id)
    {
        foreach (var reference in _prefabReferences)
        {
            if (reference.Value == id)
            {
                return reference.Key;
            }
        }

        return null;
    }

    /// <summary>
    /// Clears the component's id and drops the prefab from both the dictionary and the serialized
    /// list.
    /// </summary>
    public void RemovePrefab(GameObject prefab)
    {
        var saveablePrefab = prefab.GetComponent<SaveablePrefab>();

        if (saveablePrefab)
        {
            saveablePrefab.PrefabId = string.Empty;
        }

        if (_prefabReferences.ContainsKey(prefab))
        {
            _prefabReferences.Remove(prefab);
        }

        var existingPrefabReference = _serializedPrefabReferences.Slinq().FirstOrDefault(reference => reference.gameObject == prefab);

        if (existingPrefabReference != null)
        {
            _serializedPrefabReferences.Remove(existingPrefabReference);
        }
    }
}
