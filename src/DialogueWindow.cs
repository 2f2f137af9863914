/*
 * A popup with a title, a message and Yes/No buttons that destroy the popup's own GameObject when
 * clicked. Callers fill the labels through SetTitle and SetMessage and can attach more click
 * handlers to the exposed buttons. Subclasses override Show, which Start calls once.
 */
using System;
using UnityEngine;

public class DialogueWindow : MonoBehaviour
{
	[SerializeField]
	private UILabel _titleLabel;

	[SerializeField]
	private UILabel _messageLabel;

	[SerializeField]
	private UIButton _yesButton;

	[SerializeField]
	private UIButton _noButton;

    public UIButton YesButton
    {
        get
        {
            return _yesButton;
        }
    }

    public UIButton NoButton
    {
        get
        {
            return _noButton;
        }
    }

    /// <summary>
    /// Registered in Awake, so the self-destroy handler is listed before any handler a caller adds
    /// later; the No button is optional and skipped when absent.
    /// </summary>
    protected virtual void Awake()
	{
		_yesButton.onClick.Add(new EventDelegate(() =>
		{
			BravaNia.Destroy<GameObject>(gameObject);
		}));
		if ((bool)_noButton)
		{
			_noButton.onClick.Add(new EventDelegate(() =>
			{
				BravaNia.Destroy<GameObject>(gameObject);
			}));
		}
	}

	protected virtual void Start()
	{
		Show();
	}

	protected virtual void Show()
	{
	}

	/// <summary>
	/// The title is upper-cased, so it must not be null.
	/// </summary>
	public void SetTitle(string title)
	{
		if ((bool)_titleLabel)
		{
			_titleLabel.text = title.ToUpper();
		}
	}

	public void SetMessage(string message)
	{
		if ((bool)_messageLabel)
		{
			_messageLabel.text = message;
		}
	}
}
