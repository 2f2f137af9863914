// Stand-in for Unity's AnimationCurve, Keyframe and Gradient (engine, not rebuilt): real keys and real evaluation (Hermite curve between keys, clamped outside; gradient blended between colour and alpha keys).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Keyframe
	{
		public float time, value, inTangent, outTangent;
		public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0f; outTangent = 0f; }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	[Serializable]
	public class AnimationCurve
	{
		[SerializeField] List<Keyframe> _keys = new List<Keyframe>();

		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) { if (keys != null) _keys.AddRange(keys); }

		public Keyframe[] keys
		{
			get { return _keys.ToArray(); }
			set { _keys = value == null ? new List<Keyframe>() : new List<Keyframe>(value); }
		}

		// As in Unity, the new key gets smooth tangents from its neighbours at the time it is added.
		public int AddKey(float time, float value)
		{
			int i = 0;
			while (i < _keys.Count && _keys[i].time < time) i++;
			if (i < _keys.Count && _keys[i].time == time) return -1;
			float tangent = 0f;
			bool hasPrev = i > 0, hasNext = i < _keys.Count;
			if (hasPrev && hasNext) tangent = (_keys[i].value - _keys[i - 1].value) / (_keys[i].time - _keys[i - 1].time);
			else if (hasPrev) tangent = (value - _keys[i - 1].value) / (time - _keys[i - 1].time);
			else if (hasNext) tangent = (_keys[i].value - value) / (_keys[i].time - time);
			_keys.Insert(i, new Keyframe(time, value, tangent, tangent));
			return i;
		}

		public float Evaluate(float time)
		{
			if (_keys.Count == 0) return 0f;
			// This stub has no preWrapMode or postWrapMode: times outside the keys always give the
			// end key's value, Unity's default clamp.
			if (time <= _keys[0].time) return _keys[0].value;
			if (time >= _keys[_keys.Count - 1].time) return _keys[_keys.Count - 1].value;
			int i = 1;
			while (_keys[i].time < time) i++;
			Keyframe a = _keys[i - 1], b = _keys[i];
			float dt = b.time - a.time, t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
			// Unity's Keyframe also has weighted tangents (weightedMode, inWeight, outWeight);
			// this stub has none, so every segment uses this unweighted Hermite form.
			return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * a.outTangent * dt + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * b.inTangent * dt;
		}
	}

	public struct GradientColorKey
	{
		public Color color;
		public float time;
		public GradientColorKey(Color col, float time) { color = col; this.time = time; }
	}

	public struct GradientAlphaKey
	{
		public float alpha, time;
		public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
	}

	[Serializable]
	public class Gradient
	{
		[SerializeField] GradientColorKey[] _colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
		[SerializeField] GradientAlphaKey[] _alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

		public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
		{
			_colorKeys = (GradientColorKey[])colorKeys.Clone();
			_alphaKeys = (GradientAlphaKey[])alphaKeys.Clone();
			Array.Sort(_colorKeys, (x, y) => x.time.CompareTo(y.time));
			Array.Sort(_alphaKeys, (x, y) => x.time.CompareTo(y.time));
		}

		/// <summary>
		/// This stub has no Gradient.mode, so it always blends between keys; Unity can also hold
		/// each key's colour in its Fixed mode.
		/// </summary>
		public Color Evaluate(float time)
		{
			Color c = _colorKeys[_colorKeys.Length - 1].color;
			if (time <= _colorKeys[0].time) c = _colorKeys[0].color;
			else
				for (int i = 1; i < _colorKeys.Length; i++)
					if (time <= _colorKeys[i].time)
					{
						c = Color.Lerp(_colorKeys[i - 1].color, _colorKeys[i].color, (time - _colorKeys[i - 1].time) / (_colorKeys[i].time - _colorKeys[i - 1].time));
						break;
					}
			float a = _alphaKeys[_alphaKeys.Length - 1].alpha;
			if (time <= _alphaKeys[0].time) a = _alphaKeys[0].alpha;
			else
				for (int i = 1; i < _alphaKeys.Length; i++)
					if (time <= _alphaKeys[i].time)
					{
						a = Mathf.Lerp(_alphaKeys[i - 1].alpha, _alphaKeys[i].alpha, (time - _alphaKeys[i - 1].time) / (_alphaKeys[i].time - _alphaKeys[i - 1].time));
						break;
					}
			c.a = a;
			return c;
		}
	}
}
