using System;

using Prinelix.Serialization.Json;

using UnityEngine;

/// <summary>
/// Saves and loads single objects, catching what goes wrong so one broken object doesn't stop the
/// rest of a save or load.
/// </summary>
public static class SavingUtilities
{
    /// <summary>
    /// The object's saved data, or null when saving it failed.
    /// </summary>
    public static JObject Save(ISaveable saveable)
    {
        try
        {
            return saveable.Save();
        }
        catch (Exception exception)
        {
            Debug.LogError("SavingUtilities::Save(): Error saving [" + saveable.GetType().Name + "].\n" + exception);
            return null;
        }
    }

    /// <summary>
    /// False when there is no object or no data, or when loading threw.
    /// </summary>
    public static bool Load(ISaveable saveable, JObject data)
    {
        if (saveable == null || data == null)
        {
            return false;
        }

        try
        {
            saveable.Load(data);
            return true;
        }
        catch (Exception exception)
        {
            Debug.LogError("SavingUtilities::Load(): Error loading [" + saveable.GetType().Name + "].\n" + exception);
            return false;
        }
    }

    /// <summary>
    /// The object's saved data with its prefab id under "prefab", the shape LoadPrefabFromJData and
    /// NodeLoader read back; null when it has no prefab id or saving failed.
    /// </summary>
    public static JObject SavePrefabToJObject(SaveablePrefab saveablePrefab)
    {
        if (!saveablePrefab)
        {
            return null;
        }

        if (string.IsNullOrEmpty(saveablePrefab.PrefabId))
        {
            Debug.LogError("SavingUtilities::SavePrefabToJObject(): [" + saveablePrefab.name + "] has no prefab id.", saveablePrefab);
            return null;
        }

        var data = Save(saveablePrefab);

        if (data == null)
        {
            return null;
        }

        data.AddField("prefab", JSerializer.Serialize(saveablePrefab.PrefabId));
        return data;
    }

    /// <summary>
    /// Creates the object named by the data's "prefab" id and loads the data into it; null, with
    /// nothing left behind, when either step fails.
    /// </summary>
    public static GameObject LoadPrefabFromJData(JObject data)
    {
        var prefabField = data == null ? null : data.GetField("prefab");

        if (!prefabField || prefabField.Type != JObject.FieldType.STRING)
        {
            Debug.LogError("SavingUtilities::LoadPrefabFromJData(): Data has no prefab id.");
            return null;
        }

        var prefabId = prefabField.GetValue<string>();
        var gameObject = Singleton<PrefabManager>.Instance.CreatePrefabFromId(prefabId);

        if (!gameObject)
        {
            return null;
        }

        var saveablePrefab = gameObject.GetComponent<SaveablePrefab>();

        if (!Load(saveablePrefab, data))
        {
            Debug.LogError("SavingUtilities::LoadPrefabFromJData(): Error loading prefab [" + prefabId + "]. Object has now been destroyed.");
            BravaNia.Destroy(gameObject);
            return null;
        }

        return gameObject;
    }

    /// <summary>
    /// The active object of type T with that reference id, or null.
    /// </summary>
    public static T FindObjectByReferenceIdOfType<T>(string referenceId) where T : SaveablePrefab
    {
        if (string.IsNullOrEmpty(referenceId))
        {
            return null;
        }

        foreach (T candidate in UnityEngine.Object.FindObjectsOfType<T>())
        {
            if (candidate.ReferenceId == referenceId)
            {
                return candidate;
            }
        }

        return null;
    }
}
