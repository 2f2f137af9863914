/*
 * Lets the player edit master and background volume: each slider change is written straight into
 * Options.AudioSettings and marks the shared OptionsMenu dirty. Awake clears the slider handlers,
 * sets the sliders from the stored settings, and only then attaches handlers, so those first
 * assignments run with no handler attached. Show registers this panel's apply and reset callbacks
 * with OptionsMenu, reloads the options and refreshes the sliders; reset does the same reload
 * after a confirmation and then clears the dirty flag.
 */
using Prinelix.Serialization.Json;
using UnityEngine;

public class AudioMenu : Singleton<AudioMenu>, IMenuPanel
{
	[SerializeField] private GameObject _audioMenuGameObject = null;
	[SerializeField] private UIButton _audioButton = null;
	[SerializeField] private UISlider _masterVolumeUISlider = null;
	[SerializeField] private UISlider _backgroundVolumeUISlider = null;

	private OptionsMenu _optionsMenu = null;

	private void Awake()
	{
		_optionsMenu = OptionsMenu.Instance;
		if (!_optionsMenu) { Debug.Log("AudioMenu::Start(): Could not find an instance of OptionsMenu component."); }

		ClearControlEvents();
		SetControlsSelections();
		SetControlEvents();
	}

	public void Show()
	{
		// Light grey marks this panel's tab button as the active one; Hide sets it back to dark
		// grey.
		_audioButton.defaultColor = new Color32(215, 215, 215, 255);
		NGUITools.SetActive(_audioMenuGameObject, true);

		_optionsMenu.SetApplyEvent(AudioMenuApply_Click);
		_optionsMenu.SetResetEvent(AudioMenuReset_Click);

		Options.Load();
		SetControlsSelections();
	}

	public void Hide()
	{
		_audioButton.defaultColor = new Color32(50, 50, 50, 255);
		NGUITools.SetActive(_audioMenuGameObject, false);
	}

	public void Apply()
	{
		AudioMenuApply_Click();
	}

	private void ClearControlEvents()
	{
		_masterVolumeUISlider.onChange.Clear();
		_backgroundVolumeUISlider.onChange.Clear();
	}

	private void SetControlEvents()
	{
		_masterVolumeUISlider.onChange.Add(new EventDelegate(MasterVolume_Change));
		_backgroundVolumeUISlider.onChange.Add(new EventDelegate(BackgroundVolume_Change));
	}

	private void SetControlsSelections()
	{
		_masterVolumeUISlider.value = Options.AudioSettings.MasterVolume;
		_backgroundVolumeUISlider.value = Options.AudioSettings.BackgroundVolume;
	}

	private void AudioMenuApply_Click()
	{
		_optionsMenu.Save();
	}

	private void AudioMenuReset_Click()
	{
		// No callback is passed for No, so declining keeps the unsaved slider edits.
		_optionsMenu.NewDialogue("RESET", "Do you really want to revert back to previous audio settings?", delegate
		{
			Options.Load();
			SetControlsSelections();
			_optionsMenu.ResetDirtySettings();

		}, null);
	}

	private void MasterVolume_Change()
	{
		Options.AudioSettings.MasterVolume = _masterVolumeUISlider.value;
		_optionsMenu.SetDirtySettings();
	}

	private void BackgroundVolume_Change()
	{
		Options.AudioSettings.BackgroundVolume = _backgroundVolumeUISlider.value;
		_optionsMenu.SetDirtySettings();
	}
}
