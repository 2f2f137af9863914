using System;

using Prinelix.Serialization.Json;

using UnityEngine;

/// <summary>
/// Base of every object that is saved as an instance of a prefab. The prefab id names the template
/// PrefabManager recreates it from; the reference id names this one object, so saved objects can
/// point at each other and find each other again after a load.
/// </summary>
public class SaveablePrefab : MonoBehaviour, ISaveablePrefab
{
    /// <summary>
    /// Set on the template by PrefabManager.SetPrefabId; serialized, so every instance copies it.
    /// </summary>
    [SerializeField]
    private string _prefabId = string.Empty;

    /// <summary>
    /// Not serialized, so an instance never copies its template's id: each object makes its own on
    /// first use, and Load puts the saved one back.
    /// </summary>
    private string _referenceId;

    public string PrefabId
    {
        get { return _prefabId; }
        set { _prefabId = value; }
    }

    public string ReferenceId
    {
        get
        {
            if (string.IsNullOrEmpty(_referenceId))
            {
                _referenceId = Guid.NewGuid().ToString();
            }

            return _referenceId;
        }
        set { _referenceId = value; }
    }

    /// <summary>
    /// Subclasses add their own fields to the object this returns.
    /// </summary>
    public virtual JObject Save()
    {
        var data = new JObject();
        data.AddField("referenceId", JSerializer.Serialize(ReferenceId));
        return data;
    }

    /// <summary>
    /// Null or empty data keeps the current reference id.
    /// </summary>
    public virtual void Load(JObject data)
    {
        if (data == null || data.IsNull())
        {
            return;
        }

        var referenceId = data.GetField("referenceId");

        if (referenceId)
        {
            ReferenceId = referenceId.GetValue<string>();
        }
    }
}
