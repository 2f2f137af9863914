// Replacement for the LeanTween plug-in (not available): value, move and moveLocal tweens run by a hidden runner (created on first use, kept across level loads) on scaled time; the ease shapes the curve; a tween ends with its end value and then its onComplete; cancel drops a GameObject's tweens.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType
{
	linear,
	easeInQuad,
	easeOutQuad,
	easeInOutQuad,
	easeInCubic,
	easeOutCubic,
	easeInOutCubic,
	easeOutSine,
	easeOutBounce,
}

public class LTDescr
{
	internal GameObject target;
	internal float time;
	internal float passed;
	internal LeanTweenType tweenType = LeanTweenType.linear;
	internal Action onComplete;
	internal bool started;
	internal bool cancelled;

	// Value tweens
	internal Action<float> onUpdate;
	internal float from;
	internal float to;

	// Move tweens
	internal bool moveLocal;
	internal bool isMove;
	internal Vector3 fromPosition;
	internal Vector3 toPosition;

	public LTDescr setEase(LeanTweenType easeType)
	{
		tweenType = easeType;
		return this;
	}

	public LTDescr setOnComplete(Action onComplete)
	{
		this.onComplete = onComplete;
		return this;
	}

	/// <summary>
	/// Advances by dt seconds; true when finished.
	/// </summary>
	internal bool Step(float dt)
	{
		if (!started)
		{
			started = true;
			if (isMove) fromPosition = moveLocal ? target.transform.localPosition : target.transform.position;
		}

		passed += dt;
		float ratio = time > 0f ? Mathf.Clamp01(passed / time) : 1f;
		bool done = ratio >= 1f;
		float eased = done ? 1f : LeanTween.Ease(tweenType, ratio);

		if (isMove)
		{
			Vector3 p = fromPosition + (toPosition - fromPosition) * eased;
			if (moveLocal) target.transform.localPosition = p;
			else target.transform.position = p;
		}
		else if (onUpdate != null)
		{
			onUpdate(from + (to - from) * eased);
		}
		return done;
	}
}

public static class LeanTween
{
	static readonly List<LTDescr> mTweens = new List<LTDescr>();
	static LeanTweenRunner mRunner;

	public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
	{
		return Add(new LTDescr { target = gameObject, onUpdate = callOnUpdate, from = from, to = to, time = time });
	}

	public static LTDescr move(GameObject gameObject, Vector3 to, float time)
	{
		return Add(new LTDescr { target = gameObject, isMove = true, toPosition = to, time = time });
	}

	public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
	{
		return Add(new LTDescr { target = gameObject, isMove = true, moveLocal = true, toPosition = to, time = time });
	}

	/// <summary>
	/// Drops every tween of the GameObject without finishing it (no onComplete).
	/// </summary>
	public static void cancel(GameObject gameObject)
	{
		foreach (LTDescr tween in mTweens)
		{
			if (tween.target == gameObject) tween.cancelled = true;
		}
		mTweens.RemoveAll(tween => tween.cancelled);
	}

	static LTDescr Add(LTDescr tween)
	{
		if (mRunner == null)
		{
			GameObject go = new GameObject("~LeanTween");
			UnityEngine.Object.DontDestroyOnLoad(go);
			mRunner = go.AddComponent<LeanTweenRunner>();
		}
		mTweens.Add(tween);
		return tween;
	}

	/// <summary>
	/// Advances every tween; one whose GameObject is gone is dropped.
	/// </summary>
	internal static void Update(float dt)
	{
		foreach (LTDescr tween in mTweens.ToArray())
		{
			if (tween.cancelled) continue;

			if (tween.target == null)
			{
				tween.cancelled = true;
				continue;
			}

			if (tween.Step(dt))
			{
				tween.cancelled = true;
				if (tween.onComplete != null) tween.onComplete();
			}
		}
		mTweens.RemoveAll(tween => tween.cancelled);
	}

	/// <summary>
	/// The eased fraction (0 to 1 for most eases) at time fraction t.
	/// </summary>
	internal static float Ease(LeanTweenType type, float t)
	{
		switch (type)
		{
			case LeanTweenType.easeInQuad:
				return t * t;
			case LeanTweenType.easeOutQuad:
				return -t * (t - 2f);
			case LeanTweenType.easeInOutQuad:
				t *= 2f;
				if (t < 1f) return 0.5f * t * t;
				t -= 1f;
				return -0.5f * (t * (t - 2f) - 1f);
			case LeanTweenType.easeInCubic:
				return t * t * t;
			case LeanTweenType.easeOutCubic:
				t -= 1f;
				return t * t * t + 1f;
			case LeanTweenType.easeInOutCubic:
				t *= 2f;
				if (t < 1f) return 0.5f * t * t * t;
				t -= 2f;
				return 0.5f * (t * t * t + 2f);
			case LeanTweenType.easeOutSine:
				return Mathf.Sin(t * (Mathf.PI * 0.5f));
			case LeanTweenType.easeOutBounce:
				if (t < 1f / 2.75f) return 7.5625f * t * t;
				if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
				if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
				t -= 2.625f / 2.75f;
				return 7.5625f * t * t + 0.984375f;
			default:
				return t;
		}
	}
}

/// <summary>
/// The hidden object whose Update advances LeanTween's tweens.
/// </summary>
internal class LeanTweenRunner : MonoBehaviour
{
	void Update()
	{
		LeanTween.Update(Time.deltaTime);
	}
}
