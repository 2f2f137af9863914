/*
 * Drives the player's crosshair sprites and the item-name label. LoadOptions reads the general
 * settings to decide whether the default crosshair and the label are shown.
 * ShowInteractingCrosshair switches between three crosshair states, and UpdateInteractingCrosshair
 * grows the default crosshair while a hold is timed, as PlayerInventory's InteractTimer does each
 * frame. ClearLabels either fades the label through a LeanTween value tween on this gameObject,
 * which ends in ResetFade, or resets at once; SetUILabel and ResetFade cancel that tween first so
 * a running fade cannot dim newly set text.
 */
using UnityEngine;

/// <summary>
/// PlayerUI
/// </summary>
public class PlayerUI : Singleton<PlayerUI>
{
	public enum Crosshair
	{
		DEFAULT = 0,
		INTERACTING,
		CONTEXT_MENU
	}

	/// <summary>
	/// The _UI.
	/// </summary>
	[SerializeField]
	private UIPanel _UI;

	/// <summary>
	/// The default crosshair.
	/// </summary>
	[SerializeField]
	private UISprite _defaultCrosshair;

	/// <summary>
	/// The interact crosshair.
	/// </summary>
	[SerializeField]
	private UISprite _interactCrosshair;

	/// <summary>
	/// The context crosshair.
	/// </summary>
	[SerializeField]
	private UISprite _contextCrosshair;

	[SerializeField]
	private UILabel _itemNameLabel;

	private bool _showCursor;

	private bool _showDescriptions;

	private bool _isOpen;

	/// <summary>
	/// Base scale of the default crosshair, restored by ResetInteractingCrosshair and used as the
	/// start of the growth in UpdateInteractingCrosshair.
	/// </summary>
	private float _defaultCrosshairScale = 0.3f;

	#region MonoBehaviour

	void Start()
	{
		LoadOptions();
	}

	#endregion

	#region Crosshair

	public void LoadOptions()
	{
		_showCursor = Options.GeneralSettings.ShowCrosshair;
		_showDescriptions = Options.GeneralSettings.HudInformation == Quality_HUDInformation.ITEM_NAMES;
		_defaultCrosshair.enabled = _showCursor;
		_itemNameLabel.enabled = _showDescriptions;
	}

	public void SetUILabel(string item)
	{
		// Stops any running fade so its Fade callbacks don't lower the alpha after the new text is
		// shown.
		LeanTween.cancel(gameObject);
		_itemNameLabel.alpha = 1f;
		_itemNameLabel.text = item;
		_defaultCrosshair.alpha = 1f;
	}

	void FadeLabel()
	{
		// Tweens from 1 to 0 over one second, calling Fade on each step, then ResetFade when done.
		LeanTween.value(gameObject, Fade, 1f, 0f, 1f).setOnComplete(ResetFade);
	}

	void Fade(float fade)
	{
		_itemNameLabel.alpha = fade;
		_interactCrosshair.alpha = fade;
		_contextCrosshair.alpha = fade;
		// The default crosshair dims only to half alpha while the label and the other crosshairs
		// fade fully out.
		_defaultCrosshair.alpha = Mathf.Clamp(fade, 0.5f, 1f);
	}

	public void ResetFade()
	{
		LeanTween.cancel(gameObject);
		ResetLabels();

		_itemNameLabel.alpha = 1f;
		_defaultCrosshair.alpha = 0.5f;
		_defaultCrosshair.enabled = _showCursor;
		_interactCrosshair.enabled = false;
		_contextCrosshair.enabled = false;
	}

	public void ClearLabels(bool fade = false)
	{
		if (fade)
			FadeLabel();
		else
			ResetFade();
	}

	void ResetLabels()
	{
		_itemNameLabel.text = string.Empty;
	}

	public void ShowInteractingCrosshair(Crosshair crosshair)
	{
		if (crosshair == Crosshair.DEFAULT)
		{
			_defaultCrosshair.alpha = 1f;
			_defaultCrosshair.enabled = _showCursor;
			_interactCrosshair.alpha = 0f;
			_interactCrosshair.enabled = false;
			_contextCrosshair.alpha = 0f;
			_contextCrosshair.enabled = false;
		}
		else if (crosshair == Crosshair.INTERACTING)
		{
			_interactCrosshair.alpha = 1f;
			_interactCrosshair.enabled = true;
			_defaultCrosshair.alpha = 1f;
			// Unlike the DEFAULT case, this enables the default crosshair even when ShowCrosshair
			// is off in the options.
			_defaultCrosshair.enabled = true;
			_contextCrosshair.alpha = 0f;
			_contextCrosshair.enabled = false;
		}
		else if (crosshair == Crosshair.CONTEXT_MENU)
		{
			_contextCrosshair.alpha = 1f;
			_contextCrosshair.enabled = true;
			_defaultCrosshair.alpha = 1f;
			_defaultCrosshair.enabled = true;
			_interactCrosshair.alpha = 0f;
			_interactCrosshair.enabled = false;
		}
	}

	public void ResetInteractingCrosshair(bool clearLabel = false)
	{
		_defaultCrosshair.transform.localScale = Vector3.one * _defaultCrosshairScale;
		ShowInteractingCrosshair(Crosshair.DEFAULT);

		if (clearLabel)
		{
			ResetLabels();
		}
	}

	public void UpdateInteractingCrosshair(float time)
	{
		// Time 0 gives 0.3, time 0.1 gives 0.3 + 0.24 = 0.54, and time 0.25 reaches the 0.9 cap,
		// the same hold time InteractTimer waits before interacting.
		float scale = Mathf.Clamp(_defaultCrosshairScale + 0.6f * (4f * time), 0f, 0.9f);
		_defaultCrosshair.transform.localScale = Vector3.one * scale;
	}

	#endregion
}
