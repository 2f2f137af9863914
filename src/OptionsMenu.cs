/*
 * Drives the options screen. It switches between four settings panels, tracks whether there are
 * unapplied changes, and asks for confirmation through DialogueWindow popups before dropping them.
 * Callers mark edits with SetDirtySettings and register Apply and Reset handlers through
 * SetApplyEvent and SetResetEvent. ResetDirtySettings clears the flag and, outside the main menu,
 * pushes the current Options into the running game systems.
 */
using System;
using System.Collections.Generic;
using Smooth.Slinq;
using UnityEngine;

public class OptionsMenu : Singleton<OptionsMenu>
{
	[SerializeField]
	private GameObject _optionsMenuGameObject;

	[SerializeField]
	private GeneralMenu _generalMenu;

	[SerializeField]
	private GraphicsMenu _graphicsMenu;

	[SerializeField]
	private AudioMenu _audioMenu;

	[SerializeField]
	private InputMenu _inputMenu;

	[SerializeField]
	private GameObject _dialoguePanelGameObject;

	[SerializeField]
	private GameObject _dialoguePrefab;

	[SerializeField]
	private UIButton _backUIButton;

	[SerializeField]
	private UIButton _resetUIButton;

	[SerializeField]
	private UIButton _applyUIButton;

	[SerializeField]
	private UIButton _generalUIButton;

	[SerializeField]
	private UIButton _graphicsUIButton;

	[SerializeField]
	private UIButton _audioUIButton;

	[SerializeField]
	private UIButton _inputUIButton;

	[SerializeField]
	private UILabel _applyButtonUILabel;

	[SerializeField]
	private UILabel _resetButtonUILabel;

	private List<IMenuPanel> _menuPanels;

	private IMenuPanel _currentPanel;

	private bool _changed;

    public UIButton ResetUIButton
    {
        get
        {
            return _resetUIButton;
        }
    }

    /// <summary>
    /// Switches vsync off at the quality level and loads options from disk before any panel is
    /// shown, then builds the panel list and button handlers.
    /// </summary>
    private void Awake()
	{
		QualitySettings.vSyncCount = 0;
		Options.Load();
		_menuPanels = new List<IMenuPanel>
		{
			_generalMenu,
			_graphicsMenu,
			_audioMenu,
			_inputMenu
		};
		ClearControlEvents();
		SetControlEvents();
	}

	/// <summary>
	/// The file is reloaded each time the menu opens, so option changes that were never saved are
	/// replaced by stored values when the file loads; the general panel then opens.
	/// </summary>
	public void Show()
	{
		NGUITools.SetActive(_optionsMenuGameObject, true);
		Options.Load();
		General_Click();
	}

	public void Hide()
	{
		ResetDirtySettings();
		NGUITools.SetActive(_optionsMenuGameObject, false);
	}

	public void Save()
	{
		Options.Save();
		ResetDirtySettings();
	}

	/// <summary>
	/// Apply is cleared here but not re-added by SetControlEvents; its handler comes only from
	/// SetApplyEvent.
	/// </summary>
	private void ClearControlEvents()
	{
		_backUIButton.onClick.Clear();
		_applyUIButton.onClick.Clear();
		_generalUIButton.onClick.Clear();
		_graphicsUIButton.onClick.Clear();
		_audioUIButton.onClick.Clear();
		_inputUIButton.onClick.Clear();
	}

	private void SetControlEvents()
	{
		_backUIButton.onClick.Add(new EventDelegate(Back_Click));
		_audioUIButton.onClick.Add(new EventDelegate(Audio_Click));
		_generalUIButton.onClick.Add(new EventDelegate(General_Click));
		_graphicsUIButton.onClick.Add(new EventDelegate(Graphics_Click));
		_inputUIButton.onClick.Add(new EventDelegate(Input_Click));
	}

	public void SetApplyEvent(EventDelegate.Callback callback)
	{
		_applyUIButton.onClick.Clear();
		_applyUIButton.onClick.Add(new EventDelegate(callback));
	}

	public void SetResetEvent(EventDelegate.Callback callback)
	{
		_resetUIButton.onClick.Clear();
		_resetUIButton.onClick.Add(new EventDelegate(callback));
	}

	/// <summary>
	/// With pending changes, Yes exits without saving; No has no callback, so it only closes the
	/// popup and the menu stays open.
	/// </summary>
	private void Back_Click()
	{
		if (_changed)
		{
			NewDialogue("SAVE CHANGES", "Do you really want to exit without saving changes?", delegate
			{
				Hide();
				Singleton<MainMenu>.Instance.Show();
			}, null);
			return;
		}
		Hide();
		Singleton<MainMenu>.Instance.Show();
	}

	private void General_Click()
	{
		SelectPanel(_generalMenu);
	}

	private void Graphics_Click()
	{
		SelectPanel(_graphicsMenu);
	}

	private void Audio_Click()
	{
		SelectPanel(_audioMenu);
	}

	private void Input_Click()
	{
		SelectPanel(_inputMenu);
	}

	/// <summary>
	/// Picking the panel already shown does nothing; otherwise, if there are unapplied changes, the
	/// player is asked whether to apply them before switching.
	/// </summary>
	private void SelectPanel(IMenuPanel panel)
	{
		if (_currentPanel != panel)
		{
			if (_changed)
			{
				NewDialogue("APPLY", "Do you want to apply any unsaved changes?", delegate
				{
					SelectPanel(panel, true);
				}, delegate
				{
					SelectPanel(panel, false);
				});
			}
			else
			{
				SelectPanel(panel, false);
			}
		}
	}

	/// <summary>
	/// Yes applies the outgoing panel before switching. Either way, every other panel is hidden and
	/// the dirty flag is cleared, so declined changes stop counting as pending.
	/// </summary>
	private void SelectPanel(IMenuPanel panel, bool applychanges)
	{
		if (applychanges)
		{
			_currentPanel.Apply();
		}
		_menuPanels.Slinq().Where((IMenuPanel mpanel) => mpanel != panel).ForEach(delegate(IMenuPanel mpanel)
		{
			mpanel.Hide();
		});
		panel.Show();
		_currentPanel = panel;
		ResetDirtySettings();
	}

	/// <summary>
	/// A non-null OnNoClick needs a prefab that has a No button, because NoButton is used without a
	/// check.
	/// </summary>
	public void NewDialogue(string title, string message, Action OnYesClick, Action OnNoClick)
	{
		var gameObject = NGUITools.AddChild(_dialoguePanelGameObject, _dialoguePrefab);
		var component = gameObject.GetComponent<DialogueWindow>();
		if ((bool)component)
		{
			component.SetTitle(title);
			component.SetMessage(message);
			if (OnYesClick != null)
			{
				component.YesButton.onClick.Add(new EventDelegate(delegate
				{
					OnYesClick();
				}));
			}
			if (OnNoClick != null)
			{
				component.NoButton.onClick.Add(new EventDelegate(delegate
				{
					OnNoClick();
				}));
			}
		}
	}

	public void SetDirtySettings()
	{
		_changed = true;
		_applyUIButton.isEnabled = true;
		_applyUIButton.SetState(UIButtonColor.State.Normal, true);
		_resetUIButton.isEnabled = true;
		_resetUIButton.SetState(UIButtonColor.State.Normal, true);
	}

	/// <summary>
	/// Called by Hide, Save and every panel switch. Outside the main menu it reloads input
	/// bindings, post effects, waves, mouse look, volume and player options from the current
	/// Options.
	/// </summary>
	public void ResetDirtySettings()
	{
		_changed = false;
		_applyUIButton.isEnabled = false;
		_applyUIButton.SetState(UIButtonColor.State.Disabled, true);
		_resetUIButton.isEnabled = false;
		_resetUIButton.SetState(UIButtonColor.State.Disabled, true);
		if (Game.State != GameState.MAIN_MENU)
		{
			CInputSettings.ReloadInput(Options.InputSettings);
			Singleton<PostEffectsManager>.Instance.LoadSavedOptions();
			Singleton<Ocean>.Instance.ReinitializeWaves();
			Singleton<MouseLook>.Instance.LoadSettings();
			Singleton<AudioManager>.Instance.LoadVolume();
			Singleton<PlayerUI>.Instance.LoadOptions();
			Singleton<PlayerWatch>.Instance.LoadOptions();
			Singleton<PlayerMovement>.Instance.LoadOptions();
		}
	}
}
