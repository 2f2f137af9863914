using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Prinelix.Reflection;
using Prinelix.Utilities;

public class GraphicsMenu : Singleton<GraphicsMenu>, IMenuPanel
{
	#region Member Fields

	// Reference labels
	[SerializeField] GameObject _graphicsMenuGameObject;
	[SerializeField] UIButton _graphicsButton;
	
	// Reference toggles
	[SerializeField] UIToggle _fullScreenUIToggle;
	[SerializeField] UIToggle _bloomUIToggle;
	[SerializeField] UIToggle _lensEffectsUIToggle;
	[SerializeField] UIToggle _refractionsUIToggle;
	[SerializeField] UIToggle _causticsUIToggle;

	// Reference popuplist widgets
	[SerializeField] UIPopupList _presetPopupList;
	[SerializeField] UIPopupList _resolutionPopupList;
	[SerializeField] UIPopupList _fixedFrameRatePopupList;
	[SerializeField] UIPopupList _verticalSyncPopupList;
	[SerializeField] UIPopupList _drawDistancePopupList;
	[SerializeField] UIPopupList _textureQualityPopupList;
	[SerializeField] UIPopupList _shadowQualityPopupList;
	[SerializeField] UIPopupList _antialiasingPopupList;
	[SerializeField] UIPopupList _ambientOcclusionPopupList;
	[SerializeField] UIPopupList _motionBlurPopupList;
	[SerializeField] UIPopupList _reflectionsPopupList;

	// Reference slider widgets
	[SerializeField] UISlider _fieldOfViewUISlider;

	// Reference G.O. for enabling/disabling
	[SerializeField] GameObject _fixedFrameRatePopupListGameObject;
	[SerializeField] GameObject _verticalSyncPopupListGameObject;
	
	// Reference UIButton for enabling/disabling
	[SerializeField] UIButton _fixedFrameRatePopupListUIButton;
	[SerializeField] UIButton _verticalSyncPopupListUIButton;
	
	// Reference UILabels for enabling/disabling
	[SerializeField] UILabel _presetPopupListUILabel;
	[SerializeField] UILabel _resolutionPopupListUILabel;
	[SerializeField] UILabel _fixedFrameRatePopupListUILabel;
	[SerializeField] UILabel _verticalSyncPopupListUILabel;
	[SerializeField] UILabel _fieldOfViewSliderUILabel;
	[SerializeField] UILabel _drawDistancePopupListUILabel;
	[SerializeField] UILabel _textureQualityPopupListUILabel;
	[SerializeField] UILabel _shadowQualityPopupListUILabel;
	[SerializeField] UILabel _antialiasingPopupListUILabel;
	[SerializeField] UILabel _ambientOcclusionPopupListUILabel;
	[SerializeField] UILabel _motionBlurPopupListUILabel;
	[SerializeField] UILabel _reflectionsPopupListUILabel;
	
	// normal variables
	OptionsMenu _optionsMenu;
	Resolution _tempResolution;
	bool _1080pSupported = true;
	bool _canChangePreset;
	#endregion // Member Fields

	#region Monobehaviors

	void Awake()
	{
		_optionsMenu = OptionsMenu.Instance;
		if(_optionsMenu == null)
		{
			Debug.Log("GraphicsMenu::Start(): Could not find an instance of OptionsMenu component.");
		}

		// Order matters here. Handlers are cleared, the lists are filled and the saved values are
		// shown before any handler is attached, so filling the controls cannot mark settings dirty
		// or force the preset to CUSTOM.
		ClearControlEvents();
		PopulateControls();
		SetControlsSelections();
		SetControlEvents();
		// Clears anything flagged while the controls were being set up, so the panel opens clean.
		_optionsMenu.ResetDirtySettings();
	}

	#endregion // Monobehaviors

	#region Interface Methods

	public void Show()
	{
		// set graphics button selected
		_graphicsButton.defaultColor = new Color32(215, 215, 215, 255);

		NGUITools.SetActive(_graphicsMenuGameObject, true);
		_optionsMenu.SetApplyEvent(new EventDelegate.Callback(GraphicsMenuApply_Click));
		_optionsMenu.SetResetEvent(new EventDelegate.Callback(GraphicsMenuReset_Click));

		// we need to prevent special cases from changing the preset
		_canChangePreset = false;

		Options.Load();
		SetControlsSelections();

		// From here on, any change the user makes to a single option switches the preset to
		// CUSTOM.
		_canChangePreset = true;
	}
	
	public void Hide()
	{
		// set graphics button unselected
		_graphicsButton.defaultColor = new Color32(50, 50, 50, 255);

		NGUITools.SetActive(_graphicsMenuGameObject, false);
	}

	public void Apply()
	{
		GraphicsMenuApply_Click();
	}
	#endregion // Interface Methods

	#region Methods

	void ClearControlEvents()
	{
		_presetPopupList.onChange.Clear();
		_resolutionPopupList.onChange.Clear();
		_fixedFrameRatePopupList.onChange.Clear();
		_verticalSyncPopupList.onChange.Clear();
		_fullScreenUIToggle.onChange.Clear();
		_fieldOfViewUISlider.onChange.Clear();
		_drawDistancePopupList.onChange.Clear();
		_textureQualityPopupList.onChange.Clear();
		_shadowQualityPopupList.onChange.Clear();
		_antialiasingPopupList.onChange.Clear();
		_ambientOcclusionPopupList.onChange.Clear();
		_motionBlurPopupList.onChange.Clear();
		_bloomUIToggle.onChange.Clear();
		_lensEffectsUIToggle.onChange.Clear();
		_reflectionsPopupList.onChange.Clear();
		_refractionsUIToggle.onChange.Clear();
		_causticsUIToggle.onChange.Clear();
	}

	void SetControlEvents()
	{
		// setup specific control events
		_presetPopupList.onChange.Add(new EventDelegate(Preset_Changed));
		_presetPopupList.onChange.Add(new EventDelegate(_presetPopupListUILabel.SetCurrentSelection));
		_resolutionPopupList.onChange.Add(new EventDelegate(Resolution_Changed));
		_resolutionPopupList.onChange.Add(new EventDelegate(_resolutionPopupListUILabel.SetCurrentSelection));
		_fixedFrameRatePopupList.onChange.Add(new EventDelegate(FixedFrameRate_Changed));
		_fixedFrameRatePopupList.onChange.Add(new EventDelegate(_fixedFrameRatePopupListUILabel.SetCurrentSelection));
		_verticalSyncPopupList.onChange.Add(new EventDelegate(VerticalSync_Changed));
		_verticalSyncPopupList.onChange.Add(new EventDelegate(_verticalSyncPopupListUILabel.SetCurrentSelection));
		_fullScreenUIToggle.onChange.Add(new EventDelegate(FullScreen_Changed));
		_fieldOfViewUISlider.onChange.Add(new EventDelegate(FieldOfView_Changed));
		_drawDistancePopupList.onChange.Add(new EventDelegate(DrawDistance_Changed));
		_drawDistancePopupList.onChange.Add(new EventDelegate(_drawDistancePopupListUILabel.SetCurrentSelection));
		_textureQualityPopupList.onChange.Add(new EventDelegate(TextureQuality_Changed));
		_textureQualityPopupList.onChange.Add(new EventDelegate(_textureQualityPopupListUILabel.SetCurrentSelection));
		_shadowQualityPopupList.onChange.Add(new EventDelegate(ShadowQuality_Changed));
		_shadowQualityPopupList.onChange.Add(new EventDelegate(_shadowQualityPopupListUILabel.SetCurrentSelection));
		_antialiasingPopupList.onChange.Add(new EventDelegate(Antialiasing_Changed));
		_antialiasingPopupList.onChange.Add(new EventDelegate(_antialiasingPopupListUILabel.SetCurrentSelection));
		_ambientOcclusionPopupList.onChange.Add(new EventDelegate(AmbientOcclusion_Changed));
		_ambientOcclusionPopupList.onChange.Add(new EventDelegate(_ambientOcclusionPopupListUILabel.SetCurrentSelection));
		_motionBlurPopupList.onChange.Add(new EventDelegate(MotionBlur_Changed));
		_motionBlurPopupList.onChange.Add(new EventDelegate(_motionBlurPopupListUILabel.SetCurrentSelection));
		_bloomUIToggle.onChange.Add(new EventDelegate(Bloom_Changed));
		_lensEffectsUIToggle.onChange.Add(new EventDelegate(LensEffects_Changed));
		_reflectionsPopupList.onChange.Add(new EventDelegate(Reflections_Changed));
		_reflectionsPopupList.onChange.Add(new EventDelegate(_reflectionsPopupListUILabel.SetCurrentSelection));
		_refractionsUIToggle.onChange.Add(new EventDelegate(Refractions_Changed));
		_causticsUIToggle.onChange.Add(new EventDelegate(Caustics_Changed));

	}

	void SetControlsSelections()
	{
		// default valid selections
		_presetPopupList.value = TypeUtilities.GetDescriptionAttribute(Options.GraphicsSettings.Preset);
		_fixedFrameRatePopupList.value = TypeUtilities.GetDescriptionAttribute(Options.GraphicsSettings.FixedFrameRate);
		_verticalSyncPopupList.value = TypeUtilities.GetDescriptionAttribute(Options.GraphicsSettings.VerticalSync);
		_fullScreenUIToggle.value = Screen.fullScreen;
		_fieldOfViewUISlider.value = Options.GraphicsSettings.FieldOfView;
		_drawDistancePopupList.value = TypeUtilities.GetDescriptionAttribute(Options.GraphicsSettings.DrawDistance);
		_textureQualityPopupList.value = TypeUtilities.GetDescriptionAttribute(Options.GraphicsSettings.TextureQuality);
		_shadowQualityPopupList.value = TypeUtilities.GetDescriptionAttribute(Options.GraphicsSettings.ShadowQuality);
		_antialiasingPopupList.value = TypeUtilities.GetDescriptionAttribute(Options.GraphicsSettings.Antialiasing);
		_ambientOcclusionPopupList.value = TypeUtilities.GetDescriptionAttribute(Options.GraphicsSettings.AmbientOcclusion);
		_motionBlurPopupList.value = TypeUtilities.GetDescriptionAttribute(Options.GraphicsSettings.MotionBlur);
		_bloomUIToggle.value = Options.GraphicsSettings.Bloom;
		_lensEffectsUIToggle.value = Options.GraphicsSettings.LensEffects;
		_reflectionsPopupList.value = TypeUtilities.GetDescriptionAttribute(Options.GraphicsSettings.Reflections);
		_refractionsUIToggle.value = Options.GraphicsSettings.Refractions;
		_causticsUIToggle.value = Options.GraphicsSettings.Caustics;
		LoadResolution();
	}

	void PopulateControls()
	{
		// we want to fill our lists with options
		IEnumerable<string> presetStrings = TypeUtilities.GetDescriptionAttributes(typeof(Quality_Preset));
		_presetPopupList.items = new List<string>();
		_presetPopupList.items.AddRange(presetStrings);
		// The last description of Quality_Preset is left out, so that value can never be picked
		// from the list. It is still written to the label by SetPresetToCustom.
		_presetPopupList.items.RemoveAt(_presetPopupList.items.Count - 1);

		// resolution
		List<Resolution> resolutionsList = new List<Resolution>();
		resolutionsList.AddRange(Screen.resolutions);
		
		// Note: Some display devices won't natively support 1920x1080, so let's just make sure there is a 1920x1080 option.
		//
		// check for a 1080p resolution
		if(!resolutionsList.Any(res => res.width == 1920 && res.height == 1080))
		{
			// add the 1080p resolution
			resolutionsList.Add(new Resolution()
			{
				width = 1920,
				height = 1080,
			});
			// since this machine is older, we aren't going to support the 1920x1080, so do not allow it to go full screen
			_1080pSupported = false;
		}

		_resolutionPopupList.items.Clear();
		// Entries are sorted by width, then by height. For example, 1280x1024, 1280x720 and
		// 1024x768 appear as 1024 x 768, 1280 x 720, 1280 x 1024. The "W x H" format must match
		// what TryParseResolution splits on.
		resolutionsList.OrderBy(res => res.width)
			.ThenBy(res => res.height)
			.ToList()
			.ForEach(res => 
				{
					_resolutionPopupList.items.Add(String.Format("{0} x {1}", res.width, res.height));
				});
		
		// fixed frame rates
		IEnumerable<string> framerateStrings = TypeUtilities.GetDescriptionAttributes(typeof(Quality_FixedFrameRate));
		// Each list holds the enum's description strings. Apply and SetControlsSelections map
		// values back and forth through those same descriptions, so a list item that matches no
		// description cannot be converted back.
		_fixedFrameRatePopupList.items = new List<string>();
		_fixedFrameRatePopupList.items.AddRange(framerateStrings);
		
		// vertical syncs
		IEnumerable<string> verticalsyncStrings = TypeUtilities.GetDescriptionAttributes(typeof(Quality_VerticalSync));
		_verticalSyncPopupList.items = new List<string>();
		_verticalSyncPopupList.items.AddRange(verticalsyncStrings);

		// draw distance
		IEnumerable<string> drawDistanceStrings = TypeUtilities.GetDescriptionAttributes(typeof(Quality_DrawDistance));
		_drawDistancePopupList.items = new List<string>();
		_drawDistancePopupList.items.AddRange(drawDistanceStrings);
		
		// texture qualities
		IEnumerable<string> textureQualityStrings = TypeUtilities.GetDescriptionAttributes(typeof(Quality_LOW_ULTRA));
		_textureQualityPopupList.items = new List<string>();
		_textureQualityPopupList.items.AddRange(textureQualityStrings);
		
		// shadow qualities
		IEnumerable<string> shadowQualityStrings = TypeUtilities.GetDescriptionAttributes(typeof(Quality_OFF_ULTRA));
		_shadowQualityPopupList.items = new List<string>();
		_shadowQualityPopupList.items.AddRange(shadowQualityStrings);
		
		// shader qualities
		IEnumerable<string> shaderQualityStrings = TypeUtilities.GetDescriptionAttributes(typeof(Quality_LOW_ULTRA));
		
		// Antialiasing qualities
		IEnumerable<string> antialiasingStrings = TypeUtilities.GetDescriptionAttributes(typeof(Quality_Antialiasing));
		_antialiasingPopupList.items = new List<string>();
		_antialiasingPopupList.items.AddRange(antialiasingStrings);
		
		// ambient occlusion qualities
		IEnumerable<string> ambientOcclusionStrings = TypeUtilities.GetDescriptionAttributes(typeof(Quality_OFF_ULTRA));
		_ambientOcclusionPopupList.items = new List<string>();
		_ambientOcclusionPopupList.items.AddRange(ambientOcclusionStrings);
		
		// motion blur qualities
		IEnumerable<string> motionBlurStrings = TypeUtilities.GetDescriptionAttributes(typeof(Quality_OFF_ULTRA));
		_motionBlurPopupList.items = new List<string>();
		_motionBlurPopupList.items.AddRange(motionBlurStrings);
		
		// reflections qualities
		IEnumerable<string> reflectionsStrings = TypeUtilities.GetDescriptionAttributes(typeof(Quality_OFF_ULTRA));
		_reflectionsPopupList.items = new List<string>();
		_reflectionsPopupList.items.AddRange(reflectionsStrings);
	}

	void LoadResolution()
	{
		string resolutionValue = Options.GraphicsSettings.Resolution;

		Debug.Log(Options.GraphicsSettings.Resolution);

		// if no resolution settings are saved, use the current screen settings
		if(String.IsNullOrEmpty (resolutionValue))
		{
			Options.GraphicsSettings.Resolution = String.Concat(Screen.currentResolution.width, " x ", Screen.currentResolution.height);
			Options.GraphicsSettings.FullScreen = Screen.fullScreen;
			Debug.Log ("OptionsMenu::LoadResolution(): Resolution was empty. Resolution settings have been reverted to current screen settings.");
		}
		else
		{
			// parse the resolution value
			int width;
			int height;
			
			// make sure there are valid resolution settings that are parsable
			if(TryParseResolution(resolutionValue, out width, out height))
			{
				// format our strings and set the resolution label
				Options.GraphicsSettings.Resolution = string.Concat (width, " x ", height);
				Debug.Log("OptionsMenu::LoadResolution(): Resolution set to [" + width + " x " + height + "][" + Options.GraphicsSettings.FullScreen + "].");
			}
		}
		// set the resolution widget to the loaded value
		_resolutionPopupList.value = Options.GraphicsSettings.Resolution;
	}

	/// <summary>
	/// Applies the size picked into _tempResolution together with the saved full-screen flag, then
	/// stores it in the same "W x H" form the resolution list uses.
	/// </summary>
	public void SetResolution()
	{
		// set the resolution settings
		Screen.SetResolution(_tempResolution.width, _tempResolution.height, Options.GraphicsSettings.FullScreen);
		
		// format our strings and set the resolution label
		Options.GraphicsSettings.Resolution = string.Concat(_tempResolution.width, " x ", _tempResolution.height);
		Debug.Log("OptionsMenu::Apply(): Resolution set to [" + _tempResolution.width + " x " + _tempResolution.height + "][" + Options.GraphicsSettings.FullScreen + "].");

	}

	/// <summary>
	/// Copies every widget back into the options model and then saves it. The preset is read from
	/// the label's text, not from the popup value, because SetPresetToCustom writes CUSTOM only to
	/// the label.
	/// </summary>
	void GraphicsMenuApply_Click()
	{
		// set the fields
		Options.GraphicsSettings.Preset = TypeUtilities.GetEnumValueFromDescriptionAttribute<Quality_Preset>(_presetPopupListUILabel.text);
		Options.GraphicsSettings.FixedFrameRate = TypeUtilities.GetEnumValueFromDescriptionAttribute<Quality_FixedFrameRate>(_fixedFrameRatePopupList.value);
		Options.GraphicsSettings.VerticalSync = TypeUtilities.GetEnumValueFromDescriptionAttribute<Quality_VerticalSync>(_verticalSyncPopupList.value);
		Options.GraphicsSettings.FullScreen = _fullScreenUIToggle.value;
		Options.GraphicsSettings.FieldOfView = _fieldOfViewUISlider.value;
		Options.GraphicsSettings.DrawDistance = TypeUtilities.GetEnumValueFromDescriptionAttribute<Quality_DrawDistance>(_drawDistancePopupList.value);
		Options.GraphicsSettings.TextureQuality = TypeUtilities.GetEnumValueFromDescriptionAttribute<Quality_LOW_ULTRA>(_textureQualityPopupList.value);
		Options.GraphicsSettings.ShadowQuality = TypeUtilities.GetEnumValueFromDescriptionAttribute<Quality_OFF_ULTRA>(_shadowQualityPopupList.value);
		Options.GraphicsSettings.Antialiasing = TypeUtilities.GetEnumValueFromDescriptionAttribute<Quality_Antialiasing>(_antialiasingPopupList.value);
		Options.GraphicsSettings.AmbientOcclusion = TypeUtilities.GetEnumValueFromDescriptionAttribute<Quality_OFF_ULTRA>(_ambientOcclusionPopupList.value);
		Options.GraphicsSettings.MotionBlur = TypeUtilities.GetEnumValueFromDescriptionAttribute<Quality_OFF_ULTRA>(_motionBlurPopupList.value);
		Options.GraphicsSettings.Bloom = _bloomUIToggle.value;
		Options.GraphicsSettings.LensEffects = _lensEffectsUIToggle.value;
		Options.GraphicsSettings.Reflections = TypeUtilities.GetEnumValueFromDescriptionAttribute<Quality_OFF_ULTRA>(_reflectionsPopupList.value);
		Options.GraphicsSettings.Refractions = _refractionsUIToggle.value;
		Options.GraphicsSettings.Caustics = _causticsUIToggle.value;
		SetResolution();
		
		// save new parameters

		_optionsMenu.Save();
	}
	
	// reverts to the saved settings when confirmed in the options menu dialogue
	void GraphicsMenuReset_Click()
	{
		// The reload runs only if the dialogue is confirmed. No cancel action is passed, so
		// cancelling leaves the controls and the dirty state as they are.
		_optionsMenu.NewDialogue("RESET", "Do you really want to revert back to previous graphics settings?", new Action(() =>
		{
			// The controls are set from the reloaded model before the dirty flag is cleared, so
			// the restored values end up marked as clean.
			Options.Load();
			_canChangePreset = false;
			SetControlsSelections();
			_canChangePreset = true;
			_optionsMenu.ResetDirtySettings();
		}), null);
	}

	/// <summary>
	/// Replaces the whole graphics model with the chosen preset's values and then refreshes every
	/// widget to show them.
	/// </summary>
	void Preset_Changed()
	{
		// lets just make sure we are allowed to change the preset
		if(!_canChangePreset)
		{
			return;
		}

		Quality_Preset selectedPreset = TypeUtilities.GetEnumValueFromDescriptionAttribute<Quality_Preset>(_presetPopupList.value);
		
		// if we've selected a new value we need to register that the settings are dirty
		if(Options.GraphicsSettings.Preset != selectedPreset)
		{
			_optionsMenu.SetDirtySettings();
		}

		// fill-in our model with preset setting values
		// and update our widgets
		switch(selectedPreset)
		{
			// apply laptop graphics settings
		case Quality_Preset.LAPTOP:
			Options.GraphicsSettings = GraphicsPreset.LAPTOP;
			break;
			// apply low graphics settings
		case Quality_Preset.LOW:
			Options.GraphicsSettings = GraphicsPreset.LOW;
			break;	
			// apply high graphics settings
		case Quality_Preset.HIGH:
			Options.GraphicsSettings = GraphicsPreset.HIGH;
			break;
			
			// apply ultra graphics settings
		case Quality_Preset.ULTRA:
			Options.GraphicsSettings = GraphicsPreset.ULTRA;
			break;
			
		// CUSTOM keeps the current model unchanged, because the individual options already hold
		// the user's values.
		case Quality_Preset.CUSTOM:
			// Do Nothing, preset should be stored in options model already
			break;
			
			// default graphics values are the MEDIUM
		default:
			Options.GraphicsSettings = GraphicsPreset.MEDIUM;
			break;
		}

		// Setting the widgets fires their change handlers. _canChangePreset is cleared while they
		// run, so those handlers skip SetPresetToCustom.
		_canChangePreset = false;
		SetControlsSelections();
		_canChangePreset = true;
	}

	void Resolution_Changed()
	{
		int width;
		int height;

		// make sure there are valid resolution settings that are parsable
		if(TryParseResolution(_resolutionPopupList.value, out width, out height))
		{
			// make sure the resolution settings are different 
			if(_tempResolution.width != width || _tempResolution.height != height)
			{
				// store the values as our new resolution value
				_tempResolution = new Resolution()
				{
					width = width,
					height = height,
				};
			
				_optionsMenu.SetDirtySettings();
				
				// log out
				Debug.Log(string.Format("OptionsMenu::ValidateResolution(): Temporarily stored resolution of [{0}x{1}][{2}].", width, height, Options.GraphicsSettings.FullScreen));
			}
		}
		else
		{
			_resolutionPopupList.value = Options.GraphicsSettings.Resolution;
			Debug.Log("OptionsMenu::ValidateResolution(): Could not parse resolution. Resolution settings have been reverted to saved settings.");
		}

		// since this machine is older, we aren't going to support the 1920x1080, so do not allow it to go full screen
		if(!_1080pSupported && _tempResolution.width == 1920 && _tempResolution.height == 1080)
		{
			_fullScreenUIToggle.value = false;
		}

	}

	/// <summary>
	/// A fixed frame rate and vertical sync cannot both be set. The vertical sync list can only be
	/// changed while the frame rate is OFF, and VerticalSync_Changed applies the reverse rule.
	/// </summary>
	void FixedFrameRate_Changed()
	{
		if (_fixedFrameRatePopupList.value == TypeUtilities.GetDescriptionAttribute(Quality_FixedFrameRate.OFF))
		{
			// make vertical sync look enabled
			_verticalSyncPopupListUILabel.color = Color.white;
			
			// enable interaction of vertical sync ui buttons and popup list
			_verticalSyncPopupList.enabled = true;
			_verticalSyncPopupListUIButton.enabled = true;
		}
		else
		{
			// make vertical sync look disabled
			_verticalSyncPopupListUILabel.color = new Color32(64, 64, 64, 255);
			
			// disable interaction of vertical sync ui buttons and popup list
			_verticalSyncPopupList.enabled = false;
			_verticalSyncPopupListUIButton.enabled = false;
		}

		SetPresetToCustom();
	}

	void VerticalSync_Changed()
	{
		if(_verticalSyncPopupList.value == TypeUtilities.GetDescriptionAttribute(Quality_VerticalSync.OFF))
		{
			// make fixed frame rate look enabled
			_fixedFrameRatePopupListUILabel.color = Color.white;
			
			// enable interaction of fixed frame ui buttons and popup list
			_fixedFrameRatePopupList.enabled = true;
			_fixedFrameRatePopupListUIButton.enabled = true;
		}
		else
		{
			// make fixed frame rate look disabled
			_fixedFrameRatePopupListUILabel.color = new Color32(64, 64, 64, 255);
			
			// disable interaction of fixed frame ui buttons and popup list
			_fixedFrameRatePopupList.enabled = false;
			_fixedFrameRatePopupListUIButton.enabled = false;
		}

		SetPresetToCustom();
	}

	/// <summary>
	/// Full screen is applied right away instead of waiting for Apply. It is refused when the
	/// chosen size is the added 1080p entry on a display that did not report it.
	/// </summary>
	void FullScreen_Changed()
	{
		// since this machine is older, we aren't going to support the 1920x1080, so do not allow it to go full screen
		if(_fullScreenUIToggle.value && !_1080pSupported && _tempResolution.width == 1920 && _tempResolution.height == 1080)
		{
			// Setting the value here fires this handler again. On that second run the toggle is
			// already false, so the check passes and the call ends without looping.
			_fullScreenUIToggle.value = false;
		}
		Screen.fullScreen = _fullScreenUIToggle.value;
	}

	/// <summary>
	/// The slider runs from 0 to 1 and maps to a field of view of 60 to 90. For example, 0.5 gives
	/// 60 + 15 = 75. The cast cuts off the fraction, so 0.99 gives 89. Only the label is updated
	/// here; the raw slider value is what Apply stores.
	/// </summary>
	void FieldOfView_Changed()
	{
		// mesh it with a new FOV value
		// 60 - 90 designates the label value
		int value = 60 + (int) (_fieldOfViewUISlider.value * 30f);

		// update and correct the label value
		_fieldOfViewSliderUILabel.text = String.Format("({0})", value);

		// A field of view change marks the settings dirty but leaves the preset unchanged, because
		// the presets do not cover it.
		_optionsMenu.SetDirtySettings();
	}

	void DrawDistance_Changed()
	{
		SetPresetToCustom();
	}

	void TextureQuality_Changed()
	{
		SetPresetToCustom();
	}

	void ShadowQuality_Changed()
	{
		SetPresetToCustom();
	}

	void ShaderQuality_Changed()
	{
		SetPresetToCustom();
	}

	void Antialiasing_Changed()
	{
		SetPresetToCustom();
	}

	void AmbientOcclusion_Changed()
	{
		SetPresetToCustom();
	}

	void MotionBlur_Changed()
	{
		SetPresetToCustom();
	}

	void DepthOfField_Changed()
	{
		SetPresetToCustom();
	}

	void Bloom_Changed()
	{
		SetPresetToCustom();
	}

	void LensEffects_Changed()
	{
		SetPresetToCustom();
	}

	void Reflections_Changed()
	{
		SetPresetToCustom();
	}

	void Refractions_Changed()
	{
		SetPresetToCustom();
	}

	void Caustics_Changed()
	{
		SetPresetToCustom();
	}

	/// <summary>
	/// Any single option change makes the active preset CUSTOM. This is skipped while the panel is
	/// loading saved values.
	/// </summary>
	void SetPresetToCustom()
	{
		if(!_canChangePreset)
		{
			return;
		}

		_optionsMenu.SetDirtySettings();
		Options.GraphicsSettings.Preset = Quality_Preset.CUSTOM;
		// Only the label is updated and the popup value is left alone, so Preset_Changed does not
		// fire and reapply a preset over the user's change.
		_presetPopupListUILabel.text = TypeUtilities.GetDescriptionAttribute(Options.GraphicsSettings.Preset);
	}

	/// <summary>
	/// Splits on the letter x. For example, "1920 x 1080" gives "1920 " and " 1080", which are
	/// trimmed and parsed. Extra parts after the second are ignored.
	/// </summary>
	bool TryParseResolution(string resolution, out int width, out int height)
	{
		// parse out resolution settings
		string[] resolutionParams = resolution.Split('x');

		// With no x in the string there are fewer than two parts, so both outputs are zero and
		// parsing fails.
		if(resolutionParams.Length < 2)
		{
			width = 0;
			height = 0;
			return false;
		}
		
		// parse for string values
		bool valid = Int32.TryParse(resolutionParams[0].Trim(), out width);
		// The result is true only if both numbers parse. A failed parse leaves that output at
		// zero, and width may still be set even when height fails.
		valid &= Int32.TryParse(resolutionParams[1].Trim(), out height);
		
		return valid;
	}
	#endregion // Methods
}
