/*
 * Loads a Unity scene additively and reports progress as an integer percent. When the game state
 * is LOAD_GAME, it also restores the scene's saveable objects from the save file, then fades the
 * picture and audio back in. A lazily created singleton component hosts the coroutines: Load
 * starts Load_Sequence, which calls LoadScene for the restore. Restore work is queued on
 * SaveManager.DeferredLoading and run after a frame, followed by
 * SaveManager.DeferredReferenceSetting. The component destroys its own game object at the end, so
 * the next access to Instance builds a new one.
 */
using UnityEngine;

using System;
using System.Collections;
using System.IO;

using System.Linq;

using Prinelix.Serialization.Json;

public class LevelLoader : MonoBehaviour
{
    /// <summary>
    /// Unity's bool conversion treats a destroyed component as false, so the getter recreates the
    /// loader after Load_Sequence destroys it.
    /// </summary>
    private static LevelLoader _Instance;
    public static LevelLoader Instance
    {
        get
        {
            if (!_Instance)
            {
                _Instance = new GameObject("~LevelLoader").AddComponent<LevelLoader>();
            }

            return _Instance;
        }
    }

    /// <summary>
    /// Any of the callbacks may be null; each is checked before it is invoked.
    /// </summary>
    public static void Load(int level, Action<int> OnProgress, Action OnStart, Action OnComplete)
    {
        Instance.StartCoroutine(Instance.Load_Sequence(level, OnProgress, OnStart, OnComplete));
    }

    private IEnumerator Load_Sequence(int level, Action<int> OnProgress, Action OnStart, Action OnComplete, float fadeDuration = 3f, float fadeDelay = 1f)
    {
        if (OnStart != null)
        {
            OnStart();
        }

        // Audio stays silent for the whole load and is ramped back up only after the fade-in
        // starts.
        AudioListener.volume = 0f;

        var async = Application.LoadLevelAdditiveAsync(level);

        while (!async.isDone)
        {
            if (OnProgress != null)
                OnProgress((int)(async.progress * 100));

            yield return null;
        }

        // A new game skips the save restore entirely; only LOAD_GAME reads the save file.
        if (Game.State == GameState.LOAD_GAME)
        {
            yield return StartCoroutine(LoadScene());
        }

        // Shader warmup, asset unloading and garbage collection all finish before OnComplete and
        // before the fade-in begins.
        Shader.WarmupAllShaders();

        Resources.UnloadUnusedAssets();
        System.GC.Collect();

        if(OnComplete != null)
        {
            OnComplete();
        }

        SaveManager.Reset();

        yield return new WaitForSeconds(fadeDelay);

        Singleton<Fader>.Instance.FadeIn(fadeDuration);

        float timer = 0.0f;
        // Volume rises by deltaTime / fadeDuration of the master volume each frame, reaching about
        // it after fadeDuration seconds; it is then set to exactly the master volume.
        float rate = Options.AudioSettings.MasterVolume / fadeDuration;

        // Example: MasterVolume 0.9 and fadeDuration 3 give a rate of 0.3 per second, so at 60
        // frames per second each frame adds 0.005.
        while (timer < fadeDuration)
        {
            timer += Time.deltaTime;
            AudioListener.volume += rate * Time.deltaTime;
            yield return null;
        }

        // Frame steps rarely add up to the exact target, so the volume is set directly to remove
        // any overshoot or shortfall.
        AudioListener.volume = Options.AudioSettings.MasterVolume;
        Singleton<PlayerMovement>.Instance.IsBusy.Reset();
        Singleton<CameraMovement>.Instance.IsBusy.Reset();

        // The loader removes itself; a later Load call creates a fresh instance through Instance.
        BravaNia.Destroy(gameObject);
    }

    /// <summary>
    /// Gathers every scene behaviour that is ISaveable but neither ISaveableReference nor
    /// ISaveablePrefab. For each one it queues a load from the save file's Persistent node, keyed
    /// by type name, then runs all queued loads and reference fixes. A missing file or empty data
    /// ends the coroutine early, without running any queued actions.
    /// </summary>
    private IEnumerator LoadScene()
    {
        Debug.Log("LevelLoader:: Started loading scene.");

        yield return new WaitForEndOfFrame();

        yield return new WaitForEndOfFrame();

        if (!File.Exists(FilePath.SAVE_FILE))
        {
            Debug.LogError("LevelLoader:: Error loading save file. File does not exist.", this);
            yield break;
        }

        JObject data;
        using (var reader = new StreamReader(FilePath.SAVE_FILE))
        {
            // The whole file is read into memory and parsed in one step.
            data = new JObject(reader.ReadToEnd());
        }

        if (data == null || data.IsNull())
        {
            Debug.LogError("LevelLoader:: Error loading save file. Data was null or empty.", this);
            yield break;
        }

        var originalTimeScale = Time.timeScale;
        var originalFixedDeltaTime = Time.fixedDeltaTime;

        // Time and gravity are frozen while the objects are gathered, and the saved values are put
        // back before the deferred actions run.
        Time.fixedDeltaTime = 10.0f;
        Time.timeScale = 0f;

        var gravity = Physics.gravity;
        Physics.gravity = Vector3.zero;

        var persistentData = data.GetField("Persistent");

        if (persistentData != null && !persistentData.IsNull())
        {
            // Sorting on a bool puts false first, so TerrainGeneration is queued first,
            // PlayerMovement second, and everything else follows. The queued loads run in this
            // order.
            FindObjectsOfType(typeof(MonoBehaviour))
                .Where(behaviour => behaviour is ISaveable && !(behaviour is ISaveableReference) && !(behaviour is ISaveablePrefab))
                .OrderBy(behaviour => !(behaviour is TerrainGeneration))
                .ThenBy(behaviour => !(behaviour is PlayerMovement))
                .Select(behaviour => behaviour as ISaveable)
				.ToList()
                .ForEach(delegate (ISaveable saveableObject)
                {
                    // The save node is found by the runtime type name, so two objects of the same
                    // type would both read the same node.
                    var saveableObjectField = persistentData.GetField(saveableObject.GetType().Name);

					if(saveableObjectField)
					{
						// The closure captures this object and its field, so the actual load waits
						// until the deferred list runs.
						SaveManager.DeferredLoading.Add(delegate 
						{
							if (!SavingUtilities.Load(saveableObject, saveableObjectField))
								Debug.LogError("LevelLoader:: Error loading persistent object [" + saveableObject.GetType().Name + "].", this);
						});
					}

					else
					{
						Debug.LogWarning("LevelLoader:: No Data was saved for persistent object [" + saveableObject.GetType().Name + "].", this);
					}
                });
        }

        else
        {
            Debug.LogError("LevelLoader:: [Persistent] node is null or empty.", this);
        }

        Time.fixedDeltaTime = originalFixedDeltaTime;
        Time.timeScale = originalTimeScale;
        Physics.gravity = gravity;

        yield return new WaitForEndOfFrame();

        // All object loads run before any reference setting, so references resolve against fully
        // loaded objects. This method leaves both lists filled.
        foreach (var deferredAction in SaveManager.DeferredLoading)
        {
            deferredAction();
        }

        foreach (var deferredAction in SaveManager.DeferredReferenceSetting)
        {
            deferredAction();
        }

        Debug.Log("LevelLoader:: Finished loading scene.");
    }
}
