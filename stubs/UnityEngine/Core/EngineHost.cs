// What only the host (and the tests that reuse its scene builders) calls on the engine stand-in: the data folder,
// scene builders, prefabs and resources, the frame step, and the keyboard and mouse.
using System;
using System.Linq;

namespace UnityEngine
{
	public static class EngineHost
	{
		public static bool QuitRequested { get { return Engine.quitRequested; } }

		public static void Reset(string dataPath)
		{
			Engine.ResetAll();
			Resources.assets.Clear();
			Time.Reset();
			Input.Reset();
			Application.dataPath = dataPath;
			Application.loadedLevel = 0;
			Application.logCallback = null;
			PlayerPrefs.Reload();
		}

		public static void RegisterScene(int index, Action build) { Engine.scenes[index] = build; }
		public static void RegisterResource(string path, Object asset) { Resources.assets[path] = asset; }

		// Loads a scene now, as the first scene of a player is loaded.
		public static void LoadScene(int index)
		{
			Application.LoadLevel(index);
			Engine.EndOfFrame();
		}

		// Builds objects as a scene does: Awake and OnEnable run once the whole block is built.
		public static void Build(Action build) { using (Engine.Defer()) build(); }

		// A prefab template: kept out of the scene, never awake, copied by Instantiate.
		public static GameObject Prefab(GameObject go)
		{
			foreach (var t in go.GetComponentsInChildren<Transform>(true)) t.gameObject.isPrefab = true;
			return go;
		}

		// The object at a path of names from a root, active or not.
		public static GameObject Find(string path)
		{
			string[] parts = path.Trim('/').Split(new[] { '/' }, 2);
			foreach (var root in Engine.Roots().Where(r => r.name == parts[0]).ToArray())
			{
				if (parts.Length == 1) return root;
				var t = root.transform.Find(parts[1]);
				if (t != null) return t.gameObject;
			}
			return null;
		}

		public static void Step(float deltaTime) { Engine.Step(deltaTime); }
		public static void Run(float seconds, float deltaTime = 1f / 30f)
		{
			for (float t = 0f; t < seconds - 1e-4f && !Engine.quitRequested; t += deltaTime) Engine.Step(deltaTime);
		}

		public static void Press(KeyCode key) { Input.Press(key, true); }
		public static void Hold(KeyCode key) { Input.Press(key, false); }
		public static void Release(KeyCode key) { Input.Release(key); }
		public static void Type(string text) { Input.Type(text); }
		public static void MoveMouse(float dx, float dy) { Input.MoveMouse(dx, dy); }
		public static void SetMousePosition(Vector3 position) { Input.mousePosition = position; }
		public static void Scroll(float amount) { Input.Scroll(amount); }
	}
}
