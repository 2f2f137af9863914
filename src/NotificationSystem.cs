/*
 * Shows queued text notifications one at a time in a single animated popup. NewNotification
 * appends to a list and starts the Notify coroutine only when none is running. Notify always
 * displays the list's first entry and removes it once its hide animation ends. FinishedNotifying
 * then either starts the next entry or hides the widgets and clears the running flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Notification
{
	public string Text;

	public float Duration;

	public Notification(string text, float duration)
	{
		Text = text;
		Duration = duration;
	}
}

public class NotificationSystem : Singleton<NotificationSystem>
{
	private List<Notification> _notifications = new List<Notification>();

	[SerializeField]
	private GameObject _notificationGameObject;

	[SerializeField]
	private UILabel _notificationLabel;

	[SerializeField]
	private UISprite _notificationBackgroundUISprite;

	[SerializeField]
	private TweenScale _tweenScale;

	[SerializeField]
	private TweenAlpha _tweenAlpha;

	[SerializeField]
	private AudioClip _notificationShowSound;

	[SerializeField]
	private AudioClip _notificationHideSound;

	[SerializeField]
	private float _notificationSoundVolume = 1f;

	private List<Notification> _notificationPool;

	private UIWidget[] _notificationWidgets;

	/// <summary>
	/// True while a Notify chain runs; it stops a second coroutine from showing the same head entry
	/// at the same time.
	/// </summary>
	private bool _notifying;

    public List<Notification> Notifications
    {
        get
        {
            return _notifications;
        }
        set
        {
            _notifications = value;
        }
    }

    private void Awake()
	{
		_notificationWidgets = _notificationBackgroundUISprite.GetComponentsInChildren<UIWidget>(true);
		EnableWidgets(false);
	}

	public void NewNotification(string text, float duration = 2f)
	{
		_notifications.Add(new Notification(text, duration));
		if (!_notifying)
		{
			StartCoroutine(Notify());
		}
	}

	private IEnumerator Notify()
	{
		_notifying = true;
		EnableWidgets(true);
		ResetTweeners();
		_notificationLabel.text = _notifications[0].Text;
		_tweenScale.PlayForward();
		_tweenAlpha.PlayForward();
		Singleton<AudioManager>.Instance.PlaySound(_notificationShowSound, _notificationSoundVolume, true);
		// Time on screen is the scale tween duration twice plus the entry's Duration. With a 0.3 s
		// tween and the default 2 s, the popup lasts 2.6 s. Only the scale tween's duration is
		// waited on, so the alpha tween is expected to finish within it.
		yield return new WaitForSeconds(_tweenScale.duration);
		yield return new WaitForSeconds(_notifications[0].Duration);
		_tweenScale.PlayReverse();
		_tweenAlpha.PlayReverse();
		Singleton<AudioManager>.Instance.PlaySound(_notificationHideSound, _notificationSoundVolume, true);
		yield return new WaitForSeconds(_tweenScale.duration);
		_notifications.RemoveAt(0);
		FinishedNotifying();
	}

	private void FinishedNotifying()
	{
		if (_notifications.Count == 0)
		{
			_notifying = false;
			EnableWidgets(false);
		}
		else
		{
			StartCoroutine(Notify());
		}
	}

	public void KillCurrentNotification()
	{
		StopAllCoroutines();
		ResetTweeners();
		_notifications.Clear();
		_notifying = false;
	}

	private void EnableWidgets(bool value)
	{
		UIWidget[] notificationWidgets = _notificationWidgets;
		foreach (UIWidget uIWidget in notificationWidgets)
		{
			uIWidget.enabled = value;
		}
	}

	private void ResetTweeners()
	{
		// After a reverse play the tweens already rest at their start, so they are reset only when
		// the last play went forward.
		if (_tweenScale.direction == AnimationOrTween.Direction.Forward)
		{
			_tweenScale.ResetToBeginning();
			_tweenAlpha.ResetToBeginning();
		}
	}
}
