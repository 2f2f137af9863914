/*
 * Serializable pair of a prefab game object and its id string, stored in PrefabManager's list; the
 * properties wrap the private serialized fields.
 */
using System;
using UnityEngine;

[Serializable]
public class PrefabReference
{
    [SerializeField]
    private GameObject _gameObject;

    [SerializeField]
    private string _prefabId;

    public GameObject gameObject
    {
        get { return _gameObject; }
        set
        {
            _gameObject = value;
        }
    }

    public string prefabId
    {
        get { return _prefabId; }
        set
        {
            _prefabId = value;
        }
    }
}
