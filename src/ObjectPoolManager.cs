using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pools copies of prefabs. CreatePooled hands back an inactive copy of the same prefab when one
/// was returned before, otherwise a new instance; DestroyPooled deactivates a pooled copy and
/// detaches it from its parent, so it survives that parent and waits for reuse. An object that did
/// not come from CreatePooled is destroyed instead. Copies destroyed with their scene are skipped.
/// </summary>
public static class ObjectPoolManager
{
	private static Dictionary<GameObject, Stack<GameObject>> _inactive = new Dictionary<GameObject, Stack<GameObject>>();
	private static Dictionary<GameObject, GameObject> _prefabOf = new Dictionary<GameObject, GameObject>();

	public static GameObject CreatePooled(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		Stack<GameObject> inactive;
		if (_inactive.TryGetValue(prefab, out inactive))
		{
			while (inactive.Count > 0)
			{
				GameObject pooled = inactive.Pop();
				if (pooled == null)
				{
					_prefabOf.Remove(pooled);
					continue;
				}
				Transform pooledTransform = pooled.transform;
				pooledTransform.position = position;
				pooledTransform.rotation = rotation;
				pooled.SetActive(true);
				return pooled;
			}
		}

		GameObject instance = (GameObject)Object.Instantiate(prefab, position, rotation);
		_prefabOf[instance] = prefab;
		return instance;
	}

	public static void DestroyPooled(GameObject instance)
	{
		GameObject prefab;
		if (!_prefabOf.TryGetValue(instance, out prefab))
		{
			Object.Destroy(instance);
			return;
		}

		instance.SetActive(false);
		instance.transform.parent = null;

		Stack<GameObject> inactive;
		if (!_inactive.TryGetValue(prefab, out inactive))
		{
			inactive = new Stack<GameObject>();
			_inactive[prefab] = inactive;
		}
		inactive.Push(instance);
	}
}
