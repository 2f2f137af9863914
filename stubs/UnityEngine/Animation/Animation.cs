// Stand-in for Unity's legacy Animation, AnimationState, AnimationClip and the Animator (engine, not rebuilt): plain, nothing is posed; they keep their clips, settings and which state is playing.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	public class AnimationClip : Object
	{
		public float length { get; private set; }
		// The clip's length is the time of the last key of its curves, as in Unity.
		public void SetCurve(string relativePath, System.Type type, string propertyName, AnimationCurve curve)
		{
			// Only the clip's length grows; unlike Unity, the curve is not kept, so nothing is
			// animated.
			Keyframe[] keys = curve != null ? curve.keys : new Keyframe[0];
			if (keys.Length > 0) length = Mathf.Max(length, keys[keys.Length - 1].time);
		}
	}

	[System.Serializable]
	public class AnimationState
	{
		internal readonly List<Transform> mixingTransforms = new List<Transform>();
		public string name;
		[SerializeField] internal AnimationClip _clip;
		public AnimationClip clip { get { return _clip; } }
		public bool enabled;
		public float weight;
		public WrapMode wrapMode;
		public float speed = 1f;
		public int layer;
		public float time;
		public float length { get { return clip != null ? clip.length : 0f; } }
		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}

		public static implicit operator bool(AnimationState state) { return !ReferenceEquals(state, null); }

		/// <summary>
		/// The transform is only listed: recursive is ignored here, whereas Unity also mixes the
		/// children when recursive is true.
		/// </summary>
		public void AddMixingTransform(Transform mix, bool recursive = true) { mixingTransforms.Add(mix); }
	}

	public class Animation : Behaviour
	{
		[SerializeField] List<AnimationState> states = new List<AnimationState>();
		public AnimationClip clip;
		[SerializeField] WrapMode _wrapMode;

		public WrapMode wrapMode
		{
			get { return _wrapMode; }
			set { _wrapMode = value; foreach (AnimationState s in states) s.wrapMode = value; }
		}

		public bool isPlaying { get { foreach (AnimationState s in states) if (s.enabled) return true; return false; } }

		public AnimationState this[string name]
		{
			get { foreach (AnimationState s in states) if (s.name == name) return s; return null; }
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			AnimationState s = this[newName];
			if (s == null) states.Add(s = new AnimationState { name = newName });
			s._clip = clip;
			s.wrapMode = _wrapMode;
		}

		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(string animation, PlayMode mode = PlayMode.StopSameLayer)
		{
			AnimationState target = this[animation];
			if (target == null) return false;
			foreach (AnimationState s in states)
				if (s != target && (mode == PlayMode.StopAll || s.layer == target.layer)) { s.enabled = false; s.weight = 0f; }
			target.enabled = true;
			target.weight = 1f;
			return true;
		}

		/// <summary>
		/// No fade, unlike Unity: the weights jump at once as in Play, and fadeLength is ignored.
		/// </summary>
		public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer) { Play(animation, mode); }

		public void Stop() { foreach (AnimationState s in states) { s.enabled = false; s.weight = 0f; s.time = 0f; } }
		public void Stop(string name) { AnimationState s = this[name]; if (s != null) { s.enabled = false; s.weight = 0f; s.time = 0f; } }
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		public float speed = 1f;
		public bool applyRootMotion;

		public void SetFloat(string name, float value) { parameters[name] = value; }
		public void SetBool(string name, bool value) { parameters[name] = value; }
		public float GetFloat(string name) { object v; return parameters.TryGetValue(name, out v) && v is float ? (float)v : 0f; }
		public bool GetBool(string name) { object v; return parameters.TryGetValue(name, out v) && v is bool && (bool)v; }
	}
}
