// Stand-in for Unity's Input and Event (engine, not rebuilt): keys, axes, mouse and typed text, fed by the host.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>(), _down = new HashSet<KeyCode>(), _up = new HashSet<KeyCode>(), _releaseAfterFrame = new HashSet<KeyCode>();
		static readonly Queue<Event> _events = new Queue<Event>();
		static string _typed = "", _typedNext = "";
		static Vector2 _mouseDelta, _mouseDeltaNext;
		static float _scroll, _scrollNext;

		public static Vector3 mousePosition { get; internal set; }
		public static string inputString { get { return _typed; } }
		public static bool anyKey { get { return _held.Count > 0; } }
		public static bool anyKeyDown { get { return _down.Count > 0; } }

		public static bool GetKey(KeyCode key) { return _held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return _down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return _up.Contains(key); }
		public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }
		public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }
		public static bool GetKeyUp(string name) { return GetKeyUp(KeyFromName(name)); }
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

		static KeyCode KeyFromName(string name)
		{
			foreach (KeyCode k in System.Enum.GetValues(typeof(KeyCode)))
				if (string.Equals(k.ToString(), name.Replace(" ", ""), System.StringComparison.OrdinalIgnoreCase)) return k;
			// An unknown name gives KeyCode.None here, so the key reads as not held. Unity throws
			// an ArgumentException instead.
			return KeyCode.None;
		}

		// The default axes of Unity's input manager.
		public static float GetAxisRaw(string axisName)
		{
			switch (axisName)
			{
				case "Horizontal": return (GetKey(KeyCode.D) || GetKey(KeyCode.RightArrow) ? 1f : 0f) - (GetKey(KeyCode.A) || GetKey(KeyCode.LeftArrow) ? 1f : 0f);
				case "Vertical": return (GetKey(KeyCode.W) || GetKey(KeyCode.UpArrow) ? 1f : 0f) - (GetKey(KeyCode.S) || GetKey(KeyCode.DownArrow) ? 1f : 0f);
				case "Mouse X": return _mouseDelta.x;
				case "Mouse Y": return _mouseDelta.y;
				case "Mouse ScrollWheel": return _scroll;
				case "Jump": return GetKey(KeyCode.Space) ? 1f : 0f;
				case "Fire1": return GetKey(KeyCode.Mouse0) || GetKey(KeyCode.LeftControl) ? 1f : 0f;
				case "Fire2": return GetKey(KeyCode.Mouse1) || GetKey(KeyCode.LeftAlt) ? 1f : 0f;
				case "Submit": return GetKey(KeyCode.Return) ? 1f : 0f;
				case "Cancel": return GetKey(KeyCode.Escape) ? 1f : 0f;
			}
			// An axis name not listed above gives 0 here. Unity throws an ArgumentException for an
			// axis that is not set up.
			return 0f;
		}
		/// <summary>
		/// Returns the raw value with no smoothing. Unity's GetAxis eases keyboard axes toward
		/// their target over several frames.
		/// </summary>
		public static float GetAxis(string axisName) { return GetAxisRaw(axisName); }
		public static bool GetButton(string buttonName) { return GetAxisRaw(buttonName) != 0f; }
		/// <summary>
		/// True whenever this button is held and any key went down this frame, even if the button
		/// itself was held earlier. Unity's GetButtonDown is true only in the frame that button was
		/// pressed.
		/// </summary>
		public static bool GetButtonDown(string buttonName) { return GetButton(buttonName) && _down.Count > 0; }
		/// <summary>
		/// True when any key came up this frame and this button is not held. Unity's GetButtonUp is
		/// true only in the frame that button itself was released.
		/// </summary>
		public static bool GetButtonUp(string buttonName) { return _up.Count > 0 && !GetButton(buttonName); }

		internal static void Press(KeyCode key, bool releaseAfterFrame)
		{
			if (_held.Add(key)) _down.Add(key);
			if (releaseAfterFrame) _releaseAfterFrame.Add(key);
			_events.Enqueue(new Event { type = EventType.KeyDown, keyCode = key });
		}
		internal static void Release(KeyCode key)
		{
			if (_held.Remove(key)) _up.Add(key);
			_events.Enqueue(new Event { type = EventType.KeyUp, keyCode = key });
		}
		internal static void Type(string text)
		{
			_typedNext += text;
			foreach (char c in text) _events.Enqueue(new Event { type = EventType.KeyDown, character = c });
		}
		internal static void MoveMouse(float dx, float dy) { _mouseDeltaNext += new Vector2(dx, dy); mousePosition += new Vector3(dx, dy, 0f); }
		internal static void Scroll(float amount) { _scrollNext += amount; }

		// Called before a frame's scripts run: what the host fed since the last frame becomes this frame's input.
		internal static void BeginFrame()
		{
			_typed = _typedNext; _typedNext = "";
			_mouseDelta = _mouseDeltaNext; _mouseDeltaNext = Vector2.zero;
			_scroll = _scrollNext; _scrollNext = 0f;
		}
		internal static Event TakeEvent() { return _events.Count > 0 ? _events.Dequeue() : new Event { type = EventType.Repaint }; }
		internal static void EndFrame()
		{
			_down.Clear(); _up.Clear();
			foreach (var k in _releaseAfterFrame.ToArray()) { _releaseAfterFrame.Remove(k); Release(k); }
		}
		internal static void Reset()
		{
			_held.Clear(); _down.Clear(); _up.Clear(); _releaseAfterFrame.Clear(); _events.Clear();
			_typed = _typedNext = ""; _mouseDelta = _mouseDeltaNext = Vector2.zero; _scroll = _scrollNext = 0f;
			mousePosition = Vector3.zero;
		}
	}

	public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8, Used = 12 }

	public class Event
	{
		public static Event current { get; set; }
		public EventType type { get; set; }
		public KeyCode keyCode { get; set; }
		public char character { get; set; }
		public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }
		public bool isMouse { get { return type <= EventType.MouseDrag; } }
		public int button { get; set; }
		public bool shift { get; set; }
		public bool control { get; set; }
		public bool alt { get; set; }
		public Vector2 mousePosition { get; set; }
		public void Use() { type = EventType.Used; }
	}
}
