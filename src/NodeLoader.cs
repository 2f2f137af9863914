/*
 * Restores a saved node by instantiating each saved prefab through PrefabManager under a given
 * parent. It queues each object's load, runs the queued loads and reference fixes after a frame,
 * and then calls OnComplete. A singleton component hosts the coroutine, and a duplicate created in
 * the scene destroys itself in Awake. SaveManager.IsLoading is incremented after the Objects check
 * and decremented at the end, so overlapping loads stack the count.
 */
using System;
using System.Collections;
using System.Linq;

using Prinelix.Serialization.Json;

using Smooth.Slinq;

using UnityEngine;

public class NodeLoader : MonoBehaviour
{
    private static NodeLoader _Instance;
    public static NodeLoader Instance
    {
        get
        {
            if (!_Instance)
            {
                _Instance = new GameObject("~NodeLoader").AddComponent<NodeLoader>();
            }

            return _Instance;
        }
    }

    private void Awake()
    {
        // A second loader component removes its own game object, leaving the first instance in
        // charge.
        if (_Instance)
        {
            BravaNia.Destroy(gameObject);
            return;
        }

        _Instance = this;
    }

    public static void LoadNode(string name, Transform parent, JObject data, Action OnComplete)
    {
        Instance.StartCoroutine(Instance.LoadNode_Sequence(name, parent, data, OnComplete));
    }

    public IEnumerator LoadNode_Sequence(string name, Transform parent, JObject data, Action OnComplete)
    {
        var objectsData = data.GetField("Objects");

        // The loader returns before touching IsLoading or time, so an aborted node leaves both
        // unchanged.
        if (!objectsData)
        {
            Debug.LogError("NodeLoader::LoadNode:: No saved objects. Loading was aborted for node [" + name + "]");
            yield break;
        }

        SaveManager.IsLoading += 1;

        var originalTimeScale = Time.timeScale;
        var originalFixedDeltaTime = Time.fixedDeltaTime;

        // Time and gravity are frozen while prefabs are created, and the saved values are restored
        // before the deferred loads run.
        Time.fixedDeltaTime = 10.0f;
        Time.timeScale = 0f;

        var gravity = Physics.gravity;
        Physics.gravity = Vector3.zero;

        if (objectsData != null && !objectsData.IsNull())
        {
            // Each new object is parked 50 units further along z from (0, 2000, 0), so the third
            // one sits at (0, 2000, 100) until its saved data moves it.
            Vector3 spawnPosition = new Vector3(0, 2000, 0);

            // Only children with a prefab field are considered, and each is paired with its id
            // string.
            objectsData.Children.Slinq().Where(itemData => itemData.GetField("prefab") != null)
                .Select(itemData => new
                {
                    Id = itemData.GetField("prefab").GetValue<string>(),
                    Data = itemData
                })
                .ForEach(itemData =>
                {
                    if (!string.IsNullOrEmpty(itemData.Id))
                    {
                        var prefab = Singleton<PrefabManager>.Instance.CreatePrefabFromId(itemData.Id);

                        if (prefab)
                        {
                            var transform = prefab.GetComponent<Transform>();

                            // The position is set before parenting, so it is a world position.
                            transform.position = spawnPosition;
                            transform.parent = parent;

                            spawnPosition += new Vector3(0, 0, 50);

                            // The name is captured now so the error message can still name an
                            // object that was destroyed before the deferred load ran.
                            var prefabName = prefab.name;
                            SaveManager.DeferredLoading.Add(delegate
                            {
                                if (prefab)
                                {
                                    var saveablePrefab = prefab.GetComponent<SaveablePrefab>();

                                    // An object that fails to load is destroyed rather than left
                                    // half-restored.
                                    if(!SavingUtilities.Load(saveablePrefab, itemData.Data))
                                    {
                                        Debug.LogError("NodeLoader::LoadNode:: Error loading. Object has now been destroyed. \n\nName: " + saveablePrefab.name + "\nReference Id: " + saveablePrefab.ReferenceId);
                                        BravaNia.Destroy(saveablePrefab.gameObject);
                                    }
                                }

                                else
                                {
                                    Debug.LogError("NodeLoader::LoadNode:: Error loading prefab [" + prefabName + "]. Object was modified before loading began. \nCheck the object's Awake, Start, Update and FixedUpdate methods for missing [SaveManager.IsLoading] checks.");
                                }
                                
                            });
                        }
                    }

                    else
                    {
                        Debug.LogError("NodeLoader::LoadNode:: Error loading instantiated object with empty prefab id.");
                    }
                });
        }

        else
        {
            Debug.LogError("NodeLoader::LoadNode:: Node [" + name + "] [Objects] field is null or empty.", this);
        }

        Time.fixedDeltaTime = originalFixedDeltaTime;
        Time.timeScale = originalTimeScale;
        Physics.gravity = gravity;

        yield return new WaitForEndOfFrame();

        foreach (var deferredAction in SaveManager.DeferredLoading)
        {
            deferredAction();
        }

        foreach (var deferredAction in SaveManager.DeferredReferenceSetting)
        {
            deferredAction();
        }

        // Clearing both lists keeps the next load from running these actions again.
        SaveManager.DeferredLoading.Clear();
        SaveManager.DeferredReferenceSetting.Clear();

        // Two physics steps pass before each rigidbody under the parent is moved to its current
        // position.
        yield return new WaitForFixedUpdate();

        yield return new WaitForFixedUpdate();

        var rigidbodies = parent.GetComponentsInChildren<Rigidbody>();

        for (int i = 0; i < rigidbodies.Length; i++)
        {
            var body = rigidbodies[i];
            body.MovePosition(body.position);
        }

        if (OnComplete != null)
        {
            OnComplete();
        }

        // The decrement comes after OnComplete, so the callback still runs while loading is
        // counted.
        SaveManager.IsLoading -= 1;
    }

    /// <summary>
    /// The constructor ignores its name. Dispose clears SavingTransform and SeedTransform but
    /// leaves both fallback transforms set.
    /// </summary>
    public class NodeLoaderScope : IDisposable
    {
        public Transform FallbackSavingTransform;
        public Transform FallbackSeedTransform;
        public Transform SavingTransform;
        public Transform SeedTransform;

        public NodeLoaderScope(string name)
        {
        }

        public void Dispose()
        {
            SavingTransform = null;
            SeedTransform = null;
        }
    }
}
