// Stand-in for the engine's player loop (engine, not rebuilt): object registry, Awake/OnEnable/Start/Update order,
// coroutines, Invoke, end-of-frame Destroy and level loading. Messages are found by name through reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		static readonly List<GameObject> _objects = new List<GameObject>();
		static readonly List<Component> _components = new List<Component>();
		static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
		internal static readonly List<Component> colliders = new List<Component>();
		static bool _compact;
		static readonly List<Object> _destroyQueue = new List<Object>();
		static readonly List<KeyValuePair<float, Object>> _delayedDestroy = new List<KeyValuePair<float, Object>>();
		static readonly HashSet<MonoBehaviour> _invoking = new HashSet<MonoBehaviour>();
		static readonly List<Component> _pendingRefresh = new List<Component>();
		internal static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
		internal static readonly List<KeyValuePair<int, AsyncOperation>> pendingLoads = new List<KeyValuePair<int, AsyncOperation>>();
		static int _deferDepth;
		internal static bool quitRequested;
		internal static float fixedAccumulator;

		internal static void ResetAll()
		{
			foreach (var go in _objects.ToArray()) if (!go.destroyed) DestroyNow(go);
			_objects.Clear(); _components.Clear(); _behaviours.Clear(); colliders.Clear(); _destroyQueue.Clear(); _delayedDestroy.Clear();
			_invoking.Clear(); _pendingRefresh.Clear(); pendingLoads.Clear(); scenes.Clear();
			_deferDepth = 0; quitRequested = false; fixedAccumulator = 0f;
		}

		// ---------- registry ----------
		internal static void Register(GameObject go) { _objects.Add(go); }
		internal static void Register(Component c)
		{
			_components.Add(c);
			if (c is MonoBehaviour) _behaviours.Add((MonoBehaviour)c);
			if (c is Collider) colliders.Add(c);
			if (_deferDepth > 0) _pendingRefresh.Add(c);
		}

		// Destroyed objects leave the registry once a frame rather than one by one.
		static void Compact()
		{
			if (!_compact) return;
			_compact = false;
			_objects.RemoveAll(o => o.destroyed);
			_components.RemoveAll(c => c.destroyed);
			_behaviours.RemoveAll(c => c.destroyed);
			colliders.RemoveAll(c => c.destroyed);
		}
		internal static IEnumerable<GameObject> LiveObjects() { return _objects.Where(g => !g.destroyed && !g.isPrefab); }
		internal static IEnumerable<GameObject> Roots() { return LiveObjects().Where(g => g.transform.parent == null); }

		internal static IEnumerable<Object> FindObjects(Type type)
		{
			if (typeof(GameObject).IsAssignableFrom(type)) return LiveObjects().Where(g => g.activeInHierarchy).Cast<Object>();
			return _components.Where(c => !c.destroyed && type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy).Cast<Object>();
		}

		static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();
		internal static Type FindType(string name)
		{
			Type t;
			if (_types.TryGetValue(name, out t)) return t;
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				try { t = asm.GetTypes().FirstOrDefault(x => x.Name == name || x.FullName == name); } catch (ReflectionTypeLoadException) { }
				if (t != null) break;
			}
			return _types[name] = t;
		}

		internal static void OnCreatePrimitive(GameObject go, PrimitiveType type)
		{
			// This stub gives a Cylinder, Plane or Quad a BoxCollider, unlike Unity, which gives a
			// Cylinder a CapsuleCollider and a Plane or Quad a MeshCollider.
			foreach (var n in new[] { "MeshFilter", "MeshRenderer", type == PrimitiveType.Sphere ? "SphereCollider" : type == PrimitiveType.Capsule ? "CapsuleCollider" : "BoxCollider" })
			{
				var t = FindType(n);
				if (t != null) go.AddComponent(t);
			}
		}

		// ---------- lifecycle ----------
		internal sealed class DeferScope : IDisposable
		{
			public void Dispose()
			{
				if (--_deferDepth > 0) return;
				var pending = _pendingRefresh.ToArray();
				_pendingRefresh.Clear();
				foreach (var c in pending) Refresh(c);
			}
		}
		internal static IDisposable Defer() { _deferDepth++; return new DeferScope(); }

		internal static void RefreshTree(GameObject go)
		{
			if (_deferDepth > 0) { _pendingRefresh.AddRange(go.transform.InChildren(typeof(Component), true)); return; }
			foreach (var c in go.transform.InChildren(typeof(Component), true).ToArray()) Refresh(c);
		}

		internal static void Refresh(Component c)
		{
			if (_deferDepth > 0) { _pendingRefresh.Add(c); return; }
			if (c.destroyed || c.attachedTo == null) return;
			bool active = c.attachedTo.activeInHierarchy;
			var mb = c as MonoBehaviour;
			if (active && !c.awoken)
			{
				c.awoken = true;
				if (mb != null) Call(mb, "Awake", null);
				if (c.destroyed) return;
			}
			bool on = active && (!(c is Behaviour) || ((Behaviour)c).enabled);
			if (on && !c.onEnabled)
			{
				c.onEnabled = true;
				if (mb != null) Call(mb, "OnEnable", null);
			}
			else if (!on && c.onEnabled)
			{
				c.onEnabled = false;
				if (mb != null) Call(mb, "OnDisable", null);
			}
			if (!active && mb != null) mb.StopAllCoroutines();
		}

		internal static void QueueDestroy(Object o) { if (!_destroyQueue.Contains(o)) _destroyQueue.Add(o); }
		internal static void DelayedDestroy(Object o, float at) { _delayedDestroy.Add(new KeyValuePair<float, Object>(at, o)); }

		internal static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			var go = o as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				foreach (var c in go.components.ToArray()) DestroyComponent(c);
				go.destroyed = true;
				go.transform.SetParentLocal(null);
				_compact = true;
				return;
			}
			var comp = o as Component;
			if (comp is Transform) { DestroyNow(comp.gameObject); return; }
			if (comp != null) { DestroyComponent(comp); comp.attachedTo.components.Remove(comp); return; }
			o.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			var mb = c as MonoBehaviour;
			if (mb != null)
			{
				if (c.onEnabled) { c.onEnabled = false; Call(mb, "OnDisable", null); }
				if (c.awoken) Call(mb, "OnDestroy", null);
				mb.StopAllCoroutines();
				mb.CancelInvoke();
			}
			c.destroyed = true;
			_compact = true;
		}

		// ---------- messages ----------
		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> _methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		internal static MethodInfo Method(Type type, string name)
		{
			Dictionary<string, MethodInfo> byName;
			if (!_methods.TryGetValue(type, out byName)) _methods[type] = byName = new Dictionary<string, MethodInfo>();
			MethodInfo m;
			if (byName.TryGetValue(name, out m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition)
					.OrderBy(x => x.GetParameters().Length).FirstOrDefault();
			return byName[name] = m;
		}

		internal static object Invoke(object target, string name, object arg = null)
		{
			var m = Method(target.GetType(), name);
			if (m == null) return null;
			var ps = m.GetParameters();
			try { return m.Invoke(target, ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) }); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
		}

		internal static bool Call(Component target, string name, object arg)
		{
			var m = Method(target.GetType(), name);
			if (m == null) return false;
			var result = Invoke(target, name, arg);
			var routine = result as IEnumerator;
			if (routine != null && target is MonoBehaviour) StartCoroutine((MonoBehaviour)target, routine, null);
			return true;
		}

		// ---------- coroutines and Invoke ----------
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			var co = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			co.stack.Push(routine);
			owner.coroutines.Add(co);
			Advance(co);
			return co;
		}

		static void Advance(Coroutine co)
		{
			while (!co.done)
			{
				var top = co.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); co.Stop(); return; }
				if (co.done) return;
				if (!moved)
				{
					co.stack.Pop();
					if (co.stack.Count == 0) { co.Stop(); return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator) { co.stack.Push((IEnumerator)y); continue; }
				co.waiting = y;
				if (y is WaitForSeconds) co.resumeAt = Time.time + ((WaitForSeconds)y).seconds;
				return;
			}
		}

		enum Phase { Update, Fixed, EndOfFrame }

		static void StepCoroutines(Phase phase)
		{
			foreach (var mb in _behaviours.Where(m => m.coroutines.Count > 0).ToArray())
				foreach (var co in mb.coroutines.ToArray())
				{
					if (co.done || mb.destroyed) continue;
					object w = co.waiting;
					bool ready;
					if (w is WaitForFixedUpdate) ready = phase == Phase.Fixed;
					else if (w is WaitForEndOfFrame) ready = phase == Phase.EndOfFrame;
					else if (phase != Phase.Update) ready = false;
					else if (w is WaitForSeconds) ready = Time.time >= co.resumeAt;
					else if (w is Coroutine) ready = ((Coroutine)w).done;
					else if (w is AsyncOperation) ready = ((AsyncOperation)w).isDone;
					else ready = true;
					if (ready) Advance(co);
				}
		}

		internal static void Invoking(MonoBehaviour mb) { _invoking.Add(mb); }

		static void StepInvokes()
		{
			foreach (var mb in _invoking.ToArray())
			{
				if (mb.destroyed) { _invoking.Remove(mb); continue; }
				foreach (var inv in mb.invokes.ToArray())
				{
					if (Time.time < inv.due || !mb.invokes.Contains(inv)) continue;
					if (inv.repeat > 0f) inv.due += inv.repeat; else mb.invokes.Remove(inv);
					Call(mb, inv.method, null);
				}
				if (mb.invokes.Count == 0) _invoking.Remove(mb);
			}
		}

		// ---------- the frame ----------
		static IEnumerable<MonoBehaviour> Running()
		{
			return _behaviours.Where(m => !m.destroyed && m.onEnabled).ToArray();
		}

		static void Broadcast(string message)
		{
			foreach (var mb in Running())
				if (mb.onEnabled && mb.started && Method(mb.GetType(), message) != null) Invoke(mb, message, null);
		}

		static void RunStarts()
		{
			foreach (var mb in Running())
				if (!mb.started && mb.onEnabled)
				{
					mb.started = true;
					Call(mb, "Start", null);
				}
		}

		internal static void Step(float dt)
		{
			Input.BeginFrame();
			Time.Advance(dt);
			RunStarts();
			if (Time.timeScale > 0f)
			{
				fixedAccumulator += Time.deltaTime;
				float fixedStep = Time.fixedDeltaTime;
				while (fixedAccumulator >= fixedStep)
				{
					fixedAccumulator -= fixedStep;
					Time.inFixedStep = true;
					try
					{
						Broadcast("FixedUpdate");
						// Coroutines waiting on WaitForFixedUpdate resume here, before
						// Physics.Simulate. Unity instead resumes them after the physics step and
						// its trigger and collision messages.
						StepCoroutines(Phase.Fixed);
						Physics.Simulate();
					}
					finally { Time.inFixedStep = false; }
				}
			}
			Broadcast("Update");
			StepInvokes();
			StepCoroutines(Phase.Update);
			Broadcast("LateUpdate");
			// Every event since the last frame is sent this frame, one OnGUI each, then the frame's Repaint.
			bool repaint;
			do
			{
				Event.current = Input.TakeEvent();
				repaint = Event.current.type == EventType.Repaint;
				Broadcast("OnGUI");
			} while (!repaint);
			Event.current = null;
			StepCoroutines(Phase.EndOfFrame);
			EndOfFrame();
			Input.EndFrame();
		}

		internal static void EndOfFrame()
		{
			foreach (var d in _delayedDestroy.Where(d => d.Key <= Time.time).ToArray())
			{
				_delayedDestroy.Remove(d);
				QueueDestroy(d.Value);
			}
			DestroyQueued();
			var loads = pendingLoads.ToArray();
			pendingLoads.Clear();
			foreach (var load in loads) LoadScene(load.Key, load.Value);
			DestroyQueued();
			Compact();
		}

		static void DestroyQueued()
		{
			while (_destroyQueue.Count > 0)
			{
				var batch = _destroyQueue.ToArray();
				_destroyQueue.Clear();
				foreach (var o in batch) DestroyNow(o);
			}
		}

		// A null operation is a LoadLevel: everything but DontDestroyOnLoad objects goes first.
		static void LoadScene(int index, AsyncOperation op)
		{
			if (op == null)
			{
				foreach (var root in Roots().Where(r => !r.dontDestroy).ToArray()) DestroyNow(root);
				Application.loadedLevel = index;
			}
			Action build;
			if (scenes.TryGetValue(index, out build))
				using (Defer()) build();
			else Debug.LogError("Level " + index + " couldn't be loaded: no scene builder registered.");
			if (op != null) op.isDone = true;
			else foreach (var mb in Running()) Call(mb, "OnLevelWasLoaded", index);
		}
	}
}
