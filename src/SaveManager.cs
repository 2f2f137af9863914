using System;
using System.Collections.Generic;
using System.IO;

using Prinelix.Serialization.Json;

using UnityEngine;

/// <summary>
/// Writes the game to Save.json and starts loading it back. The file holds one "Persistent" node
/// with the data of every scene-wide saveable under its type name, which is how
/// LevelLoader.LoadScene finds each one; objects made from prefabs are saved inside the world's
/// nodes by TerrainGeneration, and in the inventory by PlayerInventory.
/// </summary>
public static class SaveManager
{
    /// <summary>
    /// Raised for the whole of a game load and for each node load, so objects created meanwhile
    /// wait for their saved data instead of setting themselves up.
    /// </summary>
    public static Condition IsLoading;

    /// <summary>
    /// Loads queued while a scene or node is being loaded, run once everything is queued.
    /// </summary>
    public static List<Action> DeferredLoading = new List<Action>();

    /// <summary>
    /// Reference lookups queued by loads, run after all of DeferredLoading so every target exists.
    /// </summary>
    public static List<Action> DeferredReferenceSetting = new List<Action>();

    public static void Reset()
    {
        IsLoading.Reset();
        DeferredLoading.Clear();
        DeferredReferenceSetting.Clear();
    }

    /// <summary>
    /// True when Save.json exists and parses with a "Persistent" node.
    /// </summary>
    public static bool ValidateSaveFile()
    {
        if (!File.Exists(FilePath.SAVE_FILE))
        {
            return false;
        }

        try
        {
            var data = new JObject(File.ReadAllText(FilePath.SAVE_FILE));
            var persistentData = data.GetField("Persistent");

            return persistentData != null && !persistentData.IsNull();
        }
        catch (Exception exception)
        {
            Debug.LogError("SaveManager::ValidateSaveFile(): Error reading save file.\n" + exception);
            return false;
        }
    }

    public static void Save(Action onDone)
    {
        var persistentData = new JObject();

        foreach (var behaviour in UnityEngine.Object.FindObjectsOfType(typeof(MonoBehaviour)))
        {
            // The same filter LevelLoader.LoadScene loads with.
            if (behaviour is ISaveable && !(behaviour is ISaveableReference) && !(behaviour is ISaveablePrefab))
            {
                var saveableData = SavingUtilities.Save((ISaveable)behaviour);

                if (saveableData != null)
                {
                    persistentData.AddField(behaviour.GetType().Name, saveableData);
                }
                else
                {
                    Debug.LogError("SaveManager::Save(): Error saving persistent object [" + behaviour.GetType().Name + "].");
                }
            }
        }

        var data = new JObject();
        data.AddField("Persistent", persistentData);

        Directory.CreateDirectory(Path.GetDirectoryName(FilePath.SAVE_FILE));
        File.WriteAllText(FilePath.SAVE_FILE, data.ToString());

        Debug.Log("SaveManager::Save(): Saved game to [" + FilePath.SAVE_FILE + "].");

        if (onDone != null)
        {
            onDone();
        }
    }

    /// <summary>
    /// Loads the level through LevelLoader. When a saved game is being loaded, IsLoading is raised
    /// first, so the level's objects see it as they are created; LevelLoader resets it once the save
    /// is in.
    /// </summary>
    public static void Load(int level, Action<int> OnProgress, Action OnStart, Action OnComplete)
    {
        if (Game.State == GameState.LOAD_GAME)
        {
            IsLoading += 1;
        }

        LevelLoader.Load(level, OnProgress, OnStart, OnComplete);
    }
}
