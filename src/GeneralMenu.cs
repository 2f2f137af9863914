/*
 * Lets the player edit general settings: HUD information level, temperature unit, crosshair and
 * highlighting. Popup lists hold the Description attribute texts of the Quality_HUDInformation and
 * Temperature enums, and a selection is mapped back from that text to the enum member, so the text
 * is the only link between list and setting. Each change handler writes to Options.GeneralSettings
 * and marks the shared OptionsMenu dirty only when the value really differs. Show registers this
 * panel's apply and reset callbacks with OptionsMenu and reloads the options before refreshing the
 * controls.
 */
using System.Collections.Generic;
using Prinelix.Reflection;
using UnityEngine;

public class GeneralMenu : Singleton<GeneralMenu>, IMenuPanel
{
	[SerializeField] private GameObject _generalMenuGameObject = null;

	[SerializeField] private UIButton _generalButton = null;
	[SerializeField] private UIToggle _showCrosshairUIToggle = null;
	[SerializeField] private UIToggle _showHighlightingUIToggle = null;
	[SerializeField] private UIPopupList _hudInformationPopupList = null;
	[SerializeField] private UIPopupList _temperaturePopupList = null;
	[SerializeField] private UILabel _hudInformationPopupListUILabel = null;
	[SerializeField] private UILabel _temperaturePopupListUILabel = null;

	private OptionsMenu _optionsMenu = null;

	private void Awake()
	{
		_optionsMenu = OptionsMenu.Instance;
		if (!_optionsMenu) { Debug.Log("GeneralMenu::Start(): Could not find an instance of OptionsMenu component."); }

		ClearControlEvents();
		// The lists are filled before SetControlsSelections, so they hold their items when their
		// values are set, and handlers are attached last.
		PopulateControls();
		SetControlsSelections();
		SetControlEvents();
	}

	public void Show()
	{
		_generalButton.defaultColor = new Color32(215, 215, 215, 255);
		NGUITools.SetActive(_generalMenuGameObject, true);

		_optionsMenu.SetApplyEvent(GeneralMenuApply_Click);
		_optionsMenu.SetResetEvent(GeneralMenuReset_Click);

		Options.Load();
		SetControlsSelections();
	}

	public void Hide()
	{
		_generalButton.defaultColor = new Color32(50, 50, 50, 255);
		NGUITools.SetActive(_generalMenuGameObject, false);
	}

	public void Apply()
	{
		GeneralMenuApply_Click();
	}

	private void ClearControlEvents()
	{
		_hudInformationPopupList.onChange.Clear();
		_temperaturePopupList.onChange.Clear();
		_showCrosshairUIToggle.onChange.Clear();
		_showHighlightingUIToggle.onChange.Clear();
	}

	private void SetControlEvents()
	{
		_hudInformationPopupList.onChange.Add(new EventDelegate(HudInformation_Changed));
		// Each popup gets two handlers: the settings update first, then the label's
		// SetCurrentSelection.
		_hudInformationPopupList.onChange.Add(new EventDelegate(_hudInformationPopupListUILabel.SetCurrentSelection));
		_temperaturePopupList.onChange.Add(new EventDelegate(Temperature_Changed));
		_temperaturePopupList.onChange.Add(new EventDelegate(_temperaturePopupListUILabel.SetCurrentSelection));
		_showCrosshairUIToggle.onChange.Add(new EventDelegate(ShowCrosshair_Changed));
		_showHighlightingUIToggle.onChange.Add(new EventDelegate(Highlighting_Changed));
	}

	private void SetControlsSelections()
	{
		// Enum values are shown by their Description text; writing back an unchanged setting this
		// way is ignored by the change handlers' equality checks.
		_hudInformationPopupList.value = TypeUtilities.GetDescriptionAttribute(Options.GeneralSettings.HudInformation);
		_temperaturePopupList.value = TypeUtilities.GetDescriptionAttribute(Options.GeneralSettings.Temperature);
		_showCrosshairUIToggle.value = Options.GeneralSettings.ShowCrosshair;
		_showHighlightingUIToggle.value = Options.GeneralSettings.ShowHighlighting;
	}

	private void PopulateControls()
	{
		IEnumerable<string> qualityDescriptions_HUDInformation = TypeUtilities.GetDescriptionAttributes(typeof(Quality_HUDInformation));
		// A new list replaces any items set in the editor, so the popup holds exactly the enum
		// descriptions.
		_hudInformationPopupList.items = new List<string>();
		_hudInformationPopupList.items.AddRange(qualityDescriptions_HUDInformation);

		IEnumerable<string> qualityDescriptions_Temperature = TypeUtilities.GetDescriptionAttributes(typeof(Temperature));
		_temperaturePopupList.items = new List<string>();
		_temperaturePopupList.items.AddRange(qualityDescriptions_Temperature);
	}

	private void GeneralMenuApply_Click()
	{
		_optionsMenu.Save();
	}

	private void GeneralMenuReset_Click()
	{
		// Confirming reloads the saved options, refreshes the controls and clears the dirty flag;
		// declining does nothing here.
		_optionsMenu.NewDialogue("RESET", "Do you really want to revert back to previous general settings?", delegate
		{
			Options.Load();
			SetControlsSelections();
			_optionsMenu.ResetDirtySettings();

		}, null);
	}

	public void HudInformation_Changed()
	{
		_hudInformationPopupListUILabel.text = _hudInformationPopupList.value;

		// The mapping relies on each member's Description being distinct, so the text set by
		// SetControlsSelections round-trips to the same member.
		Quality_HUDInformation hudInformation = TypeUtilities.GetEnumValueFromDescriptionAttribute<Quality_HUDInformation>(_hudInformationPopupList.value);

		// Comparing first keeps a reselection of the current value from marking settings dirty.
		if (Options.GeneralSettings.HudInformation != hudInformation)
		{
			Options.GeneralSettings.HudInformation = hudInformation;
			_optionsMenu.SetDirtySettings();
		}
	}

	public void Temperature_Changed()
	{
		_temperaturePopupListUILabel.text = _temperaturePopupList.value;

		Temperature temperature = TypeUtilities.GetEnumValueFromDescriptionAttribute<Temperature>(_temperaturePopupList.value);

		if (Options.GeneralSettings.Temperature != temperature)
		{
			Options.GeneralSettings.Temperature = temperature;
			_optionsMenu.SetDirtySettings();
		}
	}

	public void ShowCrosshair_Changed()
	{
		// Same rule as the popups: only a real change of the toggle marks settings dirty.
		if (Options.GeneralSettings.ShowCrosshair != _showCrosshairUIToggle.value)
		{
			Options.GeneralSettings.ShowCrosshair = _showCrosshairUIToggle.value;
			_optionsMenu.SetDirtySettings();
		}
	}

	public void Language_Changed()
	{

	}

	public void Highlighting_Changed()
	{
		if (Options.GeneralSettings.ShowHighlighting != _showHighlightingUIToggle.value)
		{
			Options.GeneralSettings.ShowHighlighting = _showHighlightingUIToggle.value;
			_optionsMenu.SetDirtySettings();
		}
	}
}
