// Scene 0, the title: the objects the title scene would hold, built from the game's real classes with the
// references the scene file would set. The title's UI stays loaded under scenes 1 and 2 (LevelLoader loads
// them additively), where MainMenu doubles as the pause menu.
//
// Roots:
//   UI Root            MainMenu, OptionsMenu (always active: MainMenu also reads the pause key in game)
//     Camera           the UI camera (Camera, UICamera, AudioListener)
//     Logo             MainMenu._logoPanelGameObject (logo, Version label)
//     Menu             MainMenu._menuPanelGameObject
//       Main           MainMenu._mainMenuGameObject
//         Controls     title buttons: Start, Load, Options, Quit
//         Pause        pause buttons: Resume, Save, Load, Options, Quit, QuitToDesktop; WorldSeed label
//       Options        OptionsMenu._optionsMenuGameObject: tabs General/Graphics/Audio/Input, Back, Reset, Apply,
//                      Default, and the four panels General, Graphics, Audio, Input (each carries its menu component)
//     Dialogues        MainMenu/OptionsMenu._dialoguePanelGameObject: dialog windows are added here
//     Tooltip          MainMenu._toolTipPanelGameObject (UITooltip)
//     Loading          MainMenu._loadingGameObject
//     SkipIntro        MainMenu._skipIntroUILabel
//     Notification     NotificationSystem
//     Fader            Fader with its blackout sprite
//   Background Camera  MainMenu._backgroundCameraGameObject
//   Soundtrack         SoundtrackManager (MainMenu._menuAudio: destroyed when a level loads)
//   CInputSettings     CInputSettings
//   Console            DontDestroy, DeveloperConsoleNGUI, FPSCounter (kept across LoadLevel; the copy a reloaded
//                      title builds destroys itself, as DeveloperConsoleNGUI.Awake does)
// Prefabs: Dialogue (DialogueWindow) and WorldSeedDialogue (WorldSeedDialogueWindow).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	public static partial class Scenes
	{
		public static void Title()
		{
			// UI Root has no parent, so it is a scene root. Every title widget below hangs under
			// it, and at the end of Title the whole branch is handed to the MainMenuUI layer.
			var ui = TitleParts.Node("UI Root", null);
			ui.AddComponent<UIPanel>();
			// MainMenu wakes first: its Awake sets Game.State to MAIN_MENU, which the options panels read when they wake.
			var mainMenu = ui.AddComponent<MainMenu>();
			// OptionsMenu sits on the same object as MainMenu. Both stay on UI Root, which is
			// never deactivated here, so each keeps updating while its own panels are shown or
			// hidden.
			var optionsMenu = ui.AddComponent<OptionsMenu>();

			// The UI camera is a child of UI Root, so it gets the MainMenuUI layer call together
			// with the widgets it draws.
			var camera = TitleParts.Node("Camera", ui.transform);
			camera.AddComponent<Camera>();
			camera.AddComponent<UICamera>();
			camera.AddComponent<AudioListener>();

			// Background Camera is a separate root, not under UI Root. The layer call made through
			// ui.transform does not reach it. It is given to MainMenu as
			// _backgroundCameraGameObject.
			var backgroundCamera = TitleParts.Node("Background Camera", null);
			backgroundCamera.AddComponent<Camera>();

			// Logo
			var logo = TitleParts.Node("Logo", ui.transform);
			logo.AddComponent<UIPanel>();
			TitleParts.Node("Logo", logo.transform).AddComponent<UITexture>();
			// The Version label starts with the text ALPHA. Its UILabel is kept and handed to
			// MainMenu as _alphaVersionUILabel, so MainMenu can rewrite it.
			var version = TitleParts.Label("Version", logo.transform, "ALPHA");

			// Menu panel: title and pause controls
			var menu = TitleParts.Node("Menu", ui.transform);
			menu.AddComponent<UIPanel>();
			var main = TitleParts.Node("Main", menu.transform);
			var controls = TitleParts.Node("Controls", main.transform);
			// Only the labels of the four title buttons are kept in their own variables for
			// MainMenu. Every other button writes its label into the shared variable unused, and
			// each call overwrites the one before.
			UILabel startLabel, loadLabel, optionsLabel, quitLabel, unused;
			// Button returns the UIButton and passes the child Label out. The four title buttons
			// go to MainMenu both as buttons and as labels.
			var startButton = TitleParts.Button("Start", controls.transform, "START GAME", out startLabel);
			var loadButton = TitleParts.Button("Load", controls.transform, "LOAD GAME", out loadLabel);
			var optionsButton = TitleParts.Button("Options", controls.transform, "OPTIONS", out optionsLabel);
			var quitButton = TitleParts.Button("Quit", controls.transform, "QUIT", out quitLabel);

			// Pause is a sibling of Controls under Main. MainMenu receives both as
			// _mainMenuControlsGroup and _pauseMenuControlsGroup, and so one Main object serves
			// both the title and the in-game pause menu.
			var pause = TitleParts.Node("Pause", main.transform);
			var resumeButton = TitleParts.Button("Resume", pause.transform, "RESUME", out unused);
			var saveButton = TitleParts.Button("Save", pause.transform, "SAVE GAME", out unused);
			// This object has the same name, Load, as the title's load button, but it sits under
			// Pause, not Controls. MainMenu tells them apart by the references it holds, not by
			// name.
			var loadInGameButton = TitleParts.Button("Load", pause.transform, "LOAD GAME", out unused);
			var optionsPauseButton = TitleParts.Button("Options", pause.transform, "OPTIONS", out unused);
			var quitPauseButton = TitleParts.Button("Quit", pause.transform, "QUIT", out unused);
			var quitToDesktopButton = TitleParts.Button("QuitToDesktop", pause.transform, "QUIT TO DESKTOP", out unused);
			// The WorldSeed label starts empty. It becomes MainMenu's _worldSeedUILabel.
			var worldSeed = TitleParts.Label("WorldSeed", pause.transform, "");

			// Options menu and its panels
			var options = TitleParts.Node("Options", menu.transform);
			// Each tab button is passed twice: once to its panel builder, which stores it as that
			// menu's own button, and once to OptionsMenu as its tab field.
			var generalTab = TitleParts.Button("GeneralTab", options.transform, "GENERAL", out unused);
			var graphicsTab = TitleParts.Button("GraphicsTab", options.transform, "GRAPHICS", out unused);
			var audioTab = TitleParts.Button("AudioTab", options.transform, "AUDIO", out unused);
			var inputTab = TitleParts.Button("InputTab", options.transform, "INPUT", out unused);
			// Only Apply and Reset keep their labels, because OptionsMenu receives
			// _applyButtonUILabel and _resetButtonUILabel. The labels of Back, Default and the
			// tabs go into unused.
			UILabel applyLabel, resetLabel;
			var backButton = TitleParts.Button("Back", options.transform, "BACK", out unused);
			var resetButton = TitleParts.Button("Reset", options.transform, "RESET", out resetLabel);
			var applyButton = TitleParts.Button("Apply", options.transform, "APPLY", out applyLabel);
			// Default is built under Options with the other controls, but it is wired only into
			// InputMenu, as _defaultUIButton, through the Input builder.
			var defaultButton = TitleParts.Button("Default", options.transform, "DEFAULT", out unused);

			// Each builder makes a child panel of Options, named General, Graphics, Audio or
			// Input. It adds that panel's menu component and returns the component, which goes to
			// OptionsMenu.
			var general = TitleParts.General(options.transform, generalTab);
			var graphics = TitleParts.Graphics(options.transform, graphicsTab);
			var audio = TitleParts.Audio(options.transform, audioTab);
			var input = TitleParts.Input(options.transform, inputTab, defaultButton);

			// Dialogues, tooltip, loading, skip-intro label
			var dialogues = TitleParts.Node("Dialogues", ui.transform);
			// Dialogues is an empty panel. MainMenu and OptionsMenu both receive it as
			// _dialoguePanelGameObject, so windows opened from either menu share one parent.
			dialogues.AddComponent<UIPanel>();

			var tooltip = TitleParts.Node("Tooltip", ui.transform);
			tooltip.AddComponent<UIPanel>();
			// The tooltip's text label is created and then turned off, so no tooltip shows until
			// UITooltip turns it back on.
			var uiTooltip = tooltip.AddComponent<UITooltip>();
			uiTooltip.text = TitleParts.Label("Label", tooltip.transform, "");
			uiTooltip.text.enabled = false;

			var loading = TitleParts.Node("Loading", ui.transform);
			loading.AddComponent<UIPanel>();
			// The loading label is kept and given to MainMenu as _loadingUILabel, alongside the
			// Loading object itself.
			var loadingLabel = TitleParts.Label("Label", loading.transform, "LOADING...");

			// The skip-intro prompt starts disabled. MainMenu receives it as _skipIntroUILabel and
			// decides when it appears.
			var skipIntro = TitleParts.Label("SkipIntro", ui.transform, "PRESS Z TO SKIP INTRO");
			skipIntro.enabled = false;

			// Notifications
			var notification = TitleParts.Node("Notification", ui.transform);
			notification.AddComponent<UIPanel>();
			// NotificationSystem reaches its object, label, background, tweens and sounds only
			// through the fields set below. Its object is this same Notification node.
			var notificationSystem = notification.AddComponent<NotificationSystem>();
			var tweenScale = notification.AddComponent<TweenScale>();
			// Only x and y start at 0.8; z stays at 1. The tween's target scale is left at its
			// default. Both tweens start disabled, so nothing animates until NotificationSystem
			// plays them.
			tweenScale.from = new Vector3(0.8f, 0.8f, 1f);
			tweenScale.duration = 0.3f;
			tweenScale.enabled = false;
			var tweenAlpha = notification.AddComponent<TweenAlpha>();
			// The alpha tween starts at 0 and runs 0.3 seconds, the same length as the scale
			// tween, so the fade and the grow finish together.
			tweenAlpha.from = 0f;
			tweenAlpha.duration = 0.3f;
			tweenAlpha.enabled = false;
			var notificationBackground = TitleParts.Node("Background", notification.transform).AddComponent<UISprite>();
			var notificationLabel = TitleParts.Label("Label", notificationBackground.transform, "");
			Build.Set(notificationSystem, "_notificationGameObject", notification);
			Build.Set(notificationSystem, "_notificationLabel", notificationLabel);
			Build.Set(notificationSystem, "_notificationBackgroundUISprite", notificationBackground);
			Build.Set(notificationSystem, "_tweenScale", tweenScale);
			Build.Set(notificationSystem, "_tweenAlpha", tweenAlpha);
			Build.Set(notificationSystem, "_notificationShowSound", TitleParts.Clip("NotificationShow"));
			Build.Set(notificationSystem, "_notificationHideSound", TitleParts.Clip("NotificationHide"));

			// Fader
			var fader = TitleParts.Node("Fader", ui.transform);
			var blackout = fader.AddComponent<UISprite>();
			blackout.color = Color.black;
			// Fader is added and given its black sprite in one expression. No other reference to
			// the component is kept.
			Build.Set(fader.AddComponent<Fader>(), "_blackoutUISprite", blackout);

			// Soundtrack (the menu audio: MainMenu.LoadLevel destroys it before a level loads)
			var soundtrack = TitleParts.Node("Soundtrack", null);
			// The AudioSource sits on the same object as SoundtrackManager.
			soundtrack.AddComponent<AudioSource>();
			var soundtrackManager = soundtrack.AddComponent<SoundtrackManager>();
			var tracks = new List<SoundtrackManager.Track>();
			// One track is built for each of the four TrackType values listed. Each gets a clip
			// named after its enum value, for example MENU_AMBIENCE.
			foreach (SoundtrackManager.TrackType type in new[] { SoundtrackManager.TrackType.MENU_AMBIENCE, SoundtrackManager.TrackType.INTRO_AMBIENCE,
				SoundtrackManager.TrackType.INGAME_AMBIENCE, SoundtrackManager.TrackType.INGAME_DANGER })
				tracks.Add(new SoundtrackManager.Track { Type = type, Clip = TitleParts.Clip(type.ToString()) });
			// The list goes into _tracks_EDITOR by name through Build.Set, the same way every
			// private reference in this file is filled.
			Build.Set(soundtrackManager, "_tracks_EDITOR", tracks);

			// CInputSettings gets a root of its own, outside UI Root, so neither layer call in
			// this file touches it.
			TitleParts.Node("CInputSettings", null).AddComponent<CInputSettings>();

			// Prefabs
			var dialoguePrefab = TitleParts.DialoguePrefab();
			// The world-seed prefab goes to MainMenu only.
			var worldSeedDialoguePrefab = TitleParts.WorldSeedDialoguePrefab();

			// MainMenu's references
			Build.Set(mainMenu, "_mainMenuGameObject", main);
			Build.Set(mainMenu, "_backgroundCameraGameObject", backgroundCamera);
			Build.Set(mainMenu, "_loadingGameObject", loading);
			Build.Set(mainMenu, "_menuPanelGameObject", menu);
			Build.Set(mainMenu, "_dialoguePanelGameObject", dialogues);
			Build.Set(mainMenu, "_toolTipPanelGameObject", tooltip);
			Build.Set(mainMenu, "_dialoguePrefab", dialoguePrefab);
			Build.Set(mainMenu, "_worldSeedDialoguePrefab", worldSeedDialoguePrefab);
			Build.Set(mainMenu, "_logoPanelGameObject", logo);
			Build.Set(mainMenu, "_startGameButtonUILabel", startLabel);
			Build.Set(mainMenu, "_loadGameButtonUILabel", loadLabel);
			Build.Set(mainMenu, "_optionsButtonUILabel", optionsLabel);
			Build.Set(mainMenu, "_quitButtonUILabel", quitLabel);
			Build.Set(mainMenu, "_alphaVersionUILabel", version);
			Build.Set(mainMenu, "_loadingUILabel", loadingLabel);
			Build.Set(mainMenu, "_skipIntroUILabel", skipIntro);
			Build.Set(mainMenu, "_worldSeedUILabel", worldSeed);
			Build.Set(mainMenu, "_mainMenuControlsGroup", controls);
			Build.Set(mainMenu, "_pauseMenuControlsGroup", pause);
			Build.Set(mainMenu, "_startGameMenuButtonUIButton", startButton);
			Build.Set(mainMenu, "_saveGameInGameUIButton", saveButton);
			Build.Set(mainMenu, "_loadGameInGameButtonUIButton", loadInGameButton);
			Build.Set(mainMenu, "_loadGameMenuButtonUIButton", loadButton);
			Build.Set(mainMenu, "_optionsMenuButtonUIButton", optionsButton);
			Build.Set(mainMenu, "_quitMenuButtonUIButton", quitButton);
			Build.Set(mainMenu, "_resumeGamePauseButtonUIButton", resumeButton);
			Build.Set(mainMenu, "_optionsPauseButtonUIButton", optionsPauseButton);
			Build.Set(mainMenu, "_quitPauseButtonUIButton", quitPauseButton);
			Build.Set(mainMenu, "_quitToDesktopPauseButtonUIButton", quitToDesktopButton);
			// The Soundtrack root is given as _menuAudio. Per the header, MainMenu destroys that
			// object when a level loads, so it does not play under the scenes loaded additively.
			Build.Set(mainMenu, "_menuAudio", soundtrack);

			// OptionsMenu's references
			Build.Set(optionsMenu, "_optionsMenuGameObject", options);
			Build.Set(optionsMenu, "_generalMenu", general);
			Build.Set(optionsMenu, "_graphicsMenu", graphics);
			Build.Set(optionsMenu, "_audioMenu", audio);
			Build.Set(optionsMenu, "_inputMenu", input);
			Build.Set(optionsMenu, "_dialoguePanelGameObject", dialogues);
			Build.Set(optionsMenu, "_dialoguePrefab", dialoguePrefab);
			Build.Set(optionsMenu, "_backUIButton", backButton);
			Build.Set(optionsMenu, "_resetUIButton", resetButton);
			Build.Set(optionsMenu, "_applyUIButton", applyButton);
			Build.Set(optionsMenu, "_generalUIButton", generalTab);
			Build.Set(optionsMenu, "_graphicsUIButton", graphicsTab);
			Build.Set(optionsMenu, "_audioUIButton", audioTab);
			Build.Set(optionsMenu, "_inputUIButton", inputTab);
			Build.Set(optionsMenu, "_applyButtonUILabel", applyLabel);
			Build.Set(optionsMenu, "_resetButtonUILabel", resetLabel);

			// This runs last, once every child of UI Root exists, so the call sees the finished
			// hierarchy. The layer is looked up by name at run time.
			TitleParts.SetLayer(ui.transform, LayerMask.NameToLayer("MainMenuUI"));

			// The console is built after the title UI as its own root. It is left out of the
			// MainMenuUI call and given the UI layer instead.
			TitleParts.Console();
		}
	}

	// The pieces of the title scene: NGUI widgets as blank placeholders, the options panels, the dialog prefabs
	// and the developer console.
	public static class TitleParts
	{
		/// <summary>
		/// Title nodes come from Build.Go, while the player rig's PlayerKit uses Build.Node.
		/// </summary>
		public static GameObject Node(string name, Transform parent) { return Build.Go(name, parent); }

		/// <summary>
		/// The text is set once here. Callers that pass an empty string fill it in later, as
		/// Graphics and Input do for their slider labels.
		/// </summary>
		public static UILabel Label(string name, Transform parent, string text)
		{
			var label = Node(name, parent).AddComponent<UILabel>();
			label.text = text;
			return label;
		}

		// A button: a background sprite (the colour target) and a child Label.
		public static UIButton Button(string name, Transform parent, string text, out UILabel label)
		{
			// The sprite is added before the UIButton, so it is already on the object when the
			// button component is added. The child is always named Label.
			var go = Node(name, parent);
			go.AddComponent<UISprite>();
			var button = go.AddComponent<UIButton>();
			label = Label("Label", go.transform, text);
			return button;
		}

		/// <summary>
		/// The toggle gets a background sprite, a Checkmark child sprite and a Label child.
		/// UIToggle is added last, after its children exist, and only the toggle is returned.
		/// </summary>
		public static UIToggle Toggle(string name, Transform parent, string text)
		{
			var go = Node(name, parent);
			go.AddComponent<UISprite>();
			Node("Checkmark", go.transform).AddComponent<UISprite>();
			Label("Label", go.transform, text);
			return go.AddComponent<UIToggle>();
		}

		// A slider with a child Label that shows its value.
		public static UISlider Slider(string name, Transform parent, out UILabel label)
		{
			// Thumb is a child sprite. The value label starts empty until a caller writes an
			// initial value into it.
			var go = Node(name, parent);
			go.AddComponent<UISprite>();
			Node("Thumb", go.transform).AddComponent<UISprite>();
			label = Label("Label", go.transform, "");
			return go.AddComponent<UISlider>();
		}

		// A popup list: the list, a button and a child Label showing the selection (its items are filled by the menu).
		public static UIPopupList Popup(string name, Transform parent, out UILabel label, out UIButton button)
		{
			// The popup list and its button sit on the same object, so the UIButton passed out is
			// a component of the popup's own GameObject.
			var go = Node(name, parent);
			go.AddComponent<UISprite>();
			var popup = go.AddComponent<UIPopupList>();
			button = go.AddComponent<UIButton>();
			label = Label("Label", go.transform, "");
			return popup;
		}

		/// <summary>
		/// This overload builds the button too, but throws it away. It is used where the menu does
		/// not need the popup's UIButton.
		/// </summary>
		public static UIPopupList Popup(string name, Transform parent, out UILabel label)
		{
			UIButton button;
			return Popup(name, parent, out label, out button);
		}

		/// <summary>
		/// Each clip is one second of mono audio: 44100 samples at 44100 Hz, not streamed. It
		/// matches PlayerKit.Clip.
		/// </summary>
		public static AudioClip Clip(string name) { return AudioClip.Create(name, 44100, 1, 44100, false, false); }

		public static void SetLayer(Transform t, int layer) { Build.SetLayer(t, layer); }

		/// <summary>
		/// The General panel holds the HUD-information and temperature popups, with their labels,
		/// plus the crosshair and highlighting toggles.
		/// </summary>
		public static GeneralMenu General(Transform options, UIButton tab)
		{
			var panel = Node("General", options);
			var menu = panel.AddComponent<GeneralMenu>();
			UILabel hudLabel, temperatureLabel;
			var hud = Popup("HudInformation", panel.transform, out hudLabel);
			var temperature = Popup("Temperature", panel.transform, out temperatureLabel);
			Build.Set(menu, "_generalMenuGameObject", panel);
			Build.Set(menu, "_generalButton", tab);
			Build.Set(menu, "_showCrosshairUIToggle", Toggle("Crosshair", panel.transform, "SHOW CROSSHAIR"));
			Build.Set(menu, "_showHighlightingUIToggle", Toggle("Highlighting", panel.transform, "SHOW HIGHLIGHTING"));
			Build.Set(menu, "_hudInformationPopupList", hud);
			Build.Set(menu, "_temperaturePopupList", temperature);
			Build.Set(menu, "_hudInformationPopupListUILabel", hudLabel);
			Build.Set(menu, "_temperaturePopupListUILabel", temperatureLabel);
			return menu;
		}

		/// <summary>
		/// A single label variable, and a single button variable, is reused for every control. Each
		/// Popup or Slider call overwrites it, so the matching label field must be set right after
		/// the call that filled it, before the next control is built.
		/// </summary>
		public static GraphicsMenu Graphics(Transform options, UIButton tab)
		{
			var panel = Node("Graphics", options);
			var menu = panel.AddComponent<GraphicsMenu>();
			Transform p = panel.transform;
			Build.Set(menu, "_graphicsMenuGameObject", panel);
			Build.Set(menu, "_graphicsButton", tab);

			UILabel label;
			UIButton button;
			Build.Set(menu, "_presetPopupList", Popup("Preset", p, out label));
			Build.Set(menu, "_presetPopupListUILabel", label);
			Build.Set(menu, "_resolutionPopupList", Popup("Resolution", p, out label));
			Build.Set(menu, "_resolutionPopupListUILabel", label);
			Build.Set(menu, "_fullScreenUIToggle", Toggle("FullScreen", p, "FULL SCREEN"));
			// Fixed frame rate and vertical sync also pass out their button and GameObject.
			// GraphicsMenu receives four references for each of these popups, against two for the
			// others.
			var fixedFrameRate = Popup("FixedFrameRate", p, out label, out button);
			Build.Set(menu, "_fixedFrameRatePopupList", fixedFrameRate);
			Build.Set(menu, "_fixedFrameRatePopupListUILabel", label);
			Build.Set(menu, "_fixedFrameRatePopupListUIButton", button);
			Build.Set(menu, "_fixedFrameRatePopupListGameObject", fixedFrameRate.gameObject);
			var verticalSync = Popup("VerticalSync", p, out label, out button);
			Build.Set(menu, "_verticalSyncPopupList", verticalSync);
			Build.Set(menu, "_verticalSyncPopupListUILabel", label);
			Build.Set(menu, "_verticalSyncPopupListUIButton", button);
			Build.Set(menu, "_verticalSyncPopupListGameObject", verticalSync.gameObject);
			Build.Set(menu, "_fieldOfViewUISlider", Slider("FieldOfView", p, out label));
			// The field-of-view label starts as (75). The slider itself is left at its default
			// value.
			label.text = "(75)";
			Build.Set(menu, "_fieldOfViewSliderUILabel", label);
			Build.Set(menu, "_drawDistancePopupList", Popup("DrawDistance", p, out label));
			Build.Set(menu, "_drawDistancePopupListUILabel", label);
			Build.Set(menu, "_textureQualityPopupList", Popup("TextureQuality", p, out label));
			Build.Set(menu, "_textureQualityPopupListUILabel", label);
			Build.Set(menu, "_shadowQualityPopupList", Popup("ShadowQuality", p, out label));
			Build.Set(menu, "_shadowQualityPopupListUILabel", label);
			Build.Set(menu, "_antialiasingPopupList", Popup("Antialiasing", p, out label));
			Build.Set(menu, "_antialiasingPopupListUILabel", label);
			Build.Set(menu, "_ambientOcclusionPopupList", Popup("AmbientOcclusion", p, out label));
			Build.Set(menu, "_ambientOcclusionPopupListUILabel", label);
			Build.Set(menu, "_motionBlurPopupList", Popup("MotionBlur", p, out label));
			Build.Set(menu, "_motionBlurPopupListUILabel", label);
			Build.Set(menu, "_reflectionsPopupList", Popup("Reflections", p, out label));
			Build.Set(menu, "_reflectionsPopupListUILabel", label);
			Build.Set(menu, "_bloomUIToggle", Toggle("Bloom", p, "BLOOM"));
			Build.Set(menu, "_lensEffectsUIToggle", Toggle("LensEffects", p, "LENS EFFECTS"));
			Build.Set(menu, "_refractionsUIToggle", Toggle("Refractions", p, "REFRACTIONS"));
			Build.Set(menu, "_causticsUIToggle", Toggle("Caustics", p, "CAUSTICS"));
			return menu;
		}

		/// <summary>
		/// The Audio panel has only a master and a background slider. Both labels are written into
		/// one variable and neither goes to AudioMenu.
		/// </summary>
		public static AudioMenu Audio(Transform options, UIButton tab)
		{
			var panel = Node("Audio", options);
			var menu = panel.AddComponent<AudioMenu>();
			UILabel label;
			Build.Set(menu, "_audioMenuGameObject", panel);
			Build.Set(menu, "_audioButton", tab);
			Build.Set(menu, "_masterVolumeUISlider", Slider("MasterVolume", panel.transform, out label));
			Build.Set(menu, "_backgroundVolumeUISlider", Slider("BackgroundVolume", panel.transform, out label));
			return menu;
		}

		// The key of each rebind button (its child Label shows the binding): object name, InputMenu's button and label fields.
		static readonly string[][] _bindings =
		{
			new[] { "LookLeft", "_lookLeftUIButton", "_lookLeftUILabel" },
			new[] { "LookRight", "_lookRightUIButton", "_lookRightUILabel" },
			new[] { "LookUp", "_lookUpUIButton", "_lookUpUILabel" },
			new[] { "LookDown", "_lookDownUIButton", "_lookDownUILabel" },
			new[] { "Forward", "_moveForwardUIButton", "_moveForwardButtonUILabel" },
			new[] { "Backward", "_moveBackwardUIButton", "_moveBackwardButtonUILabel" },
			new[] { "Left", "_moveLeftUIButton", "_moveLeftButtonUILabel" },
			new[] { "Right", "_moveRightUIButton", "_moveRightButtonUILabel" },
			new[] { "Jump", "_jumpUIButton", "_jumpButtonUILabel" },
			new[] { "Sprint", "_sprintUIButton", "_sprintButtonUILabel" },
			new[] { "Crouch", "_crouchUIButton", "_crouchButtonUILabel" },
			new[] { "Pickup", "_pickupUIButton", "_pickupButtonUILabel" },
			new[] { "Drop", "_dropUIButton", "_dropButtonUILabel" },
			new[] { "Use", "_useUIButton", "_useButtonUILabel" },
			new[] { "Drag", "_dragUIButton", "_dragButtonUILabel" },
			new[] { "Rotate", "_rotateUIButton", "_rotateButtonUILabel" },
			new[] { "Pause", "_pauseUIButton", "_pauseButtonUILabel" },
			new[] { "Inventory", "_inventoryUIButton", "_inventoryButtonUILabel" },
			new[] { "Watch", "_watchUIButton", "_watchButtonUILabel" },
			new[] { "Torch", "_torchUIButton", "_torchButtonUILabel" },
		};

		/// <summary>
		/// Besides the two toggles and two sliders, this builds one rebind button for each of the
		/// 20 rows in _bindings, inside a scrolling Keys panel.
		/// </summary>
		public static InputMenu Input(Transform options, UIButton tab, UIButton defaultButton)
		{
			var panel = Node("Input", options);
			var menu = panel.AddComponent<InputMenu>();
			UILabel label;
			Build.Set(menu, "_inputMenuGameObject", panel);
			Build.Set(menu, "_inputButton", tab);
			Build.Set(menu, "_defaultUIButton", defaultButton);
			Build.Set(menu, "_crouchToggleUIToggle", Toggle("CrouchToggle", panel.transform, "CROUCH TOGGLE"));
			Build.Set(menu, "_mouseInvertYUIToggle", Toggle("InvertY", panel.transform, "INVERT Y"));
			Build.Set(menu, "_mouseSensitivityUISlider", Slider("MouseSensitivity", panel.transform, out label));
			// Both mouse labels start as (0.50), the same text, before InputMenu updates them.
			label.text = "(0.50)";
			Build.Set(menu, "_mouseSensitivityUILabel", label);
			Build.Set(menu, "_mouseSmoothnessUISlider", Slider("MouseSmoothness", panel.transform, out label));
			label.text = "(0.50)";
			Build.Set(menu, "_mouseSmoothnessUILabel", label);

			// Keys gets its own panel and a UIScrollView, which InputMenu receives as _scrollView,
			// so the rebind list can scroll inside the Input panel.
			var keys = Node("Keys", panel.transform);
			keys.AddComponent<UIPanel>();
			Build.Set(menu, "_scrollView", keys.AddComponent<UIScrollView>());
			foreach (var binding in _bindings)
			{
				// Each row gives the object name, then the InputMenu field for the button, then
				// the one for its label. For example, the Jump row makes a button named Jump and
				// sets _jumpUIButton and _jumpButtonUILabel. The label starts empty.
				Build.Set(menu, binding[1], Button(binding[0], keys.transform, "", out label));
				Build.Set(menu, binding[2], label);
			}
			return menu;
		}

		// The confirmation dialog: Title, Message, Yes and No.
		public static GameObject DialoguePrefab()
		{
			// The Yes and No labels go into unused. DialogueWindow receives only the title,
			// message and the two buttons.
			UILabel unused;
			var go = Node("Dialogue", null);
			go.AddComponent<UIPanel>();
			go.AddComponent<UISprite>();
			var window = go.AddComponent<DialogueWindow>();
			Build.Set(window, "_titleLabel", Label("Title", go.transform, ""));
			Build.Set(window, "_messageLabel", Label("Message", go.transform, ""));
			Build.Set(window, "_yesButton", Button("Yes", go.transform, "YES", out unused));
			Build.Set(window, "_noButton", Button("No", go.transform, "NO", out unused));
			// The layer is set before the object becomes a prefab, so copies made from it are
			// already on MainMenuUI.
			SetLayer(go.transform, LayerMask.NameToLayer("MainMenuUI"));
			return EngineHost.Prefab(go);
		}

		// The world-seed dialog: Title, Message, the seed Input, OK and Cancel.
		public static GameObject WorldSeedDialoguePrefab()
		{
			UILabel unused;
			var go = Node("WorldSeedDialogue", null);
			go.AddComponent<UIPanel>();
			go.AddComponent<UISprite>();
			var window = go.AddComponent<WorldSeedDialogueWindow>();
			Build.Set(window, "_titleLabel", Label("Title", go.transform, "WORLD SEED"));
			// Unlike the plain dialog, this one carries its title and message text from the start.
			Build.Set(window, "_messageLabel", Label("Message", go.transform, "Enter a world seed, or leave it empty for a random world."));
			var input = Node("Input", go.transform);
			input.AddComponent<UISprite>();
			Label("Label", input.transform, "");
			// The seed input is a sprite with an empty Label child. The UIInput is added after the
			// label exists and is given to the window as _UIInput.
			Build.Set(window, "_UIInput", input.AddComponent<UIInput>());
			// OK and Cancel fill the same _yesButton and _noButton fields that the plain dialog
			// uses for Yes and No.
			Build.Set(window, "_yesButton", Button("OK", go.transform, "OK", out unused));
			Build.Set(window, "_noButton", Button("Cancel", go.transform, "CANCEL", out unused));
			SetLayer(go.transform, LayerMask.NameToLayer("MainMenuUI"));
			return EngineHost.Prefab(go);
		}

		// The developer console: a root of its own kept across LoadLevel (DontDestroyOnLoad acts on roots), with the
		// console window (Output, Input, Suggestions) and the FPS counter label.
		public static GameObject Console()
		{
			// Console is a root, with a DontDestroy component, so the object carrying the console
			// survives LoadLevel.
			var root = Node("Console", null);
			root.AddComponent<DontDestroy>();
			root.AddComponent<UIPanel>();
			var console = root.AddComponent<DeveloperConsoleNGUI>();

			var window = Node("Window", root.transform);
			window.AddComponent<UISprite>();
			var output = Node("Output", window.transform);
			// The output list writes into a child Label, which is assigned straight to its public
			// textLabel field.
			var textList = output.AddComponent<UITextList>();
			textList.textLabel = Label("Label", output.transform, "");
			var input = Node("Input", window.transform);
			input.AddComponent<UISprite>();
			Label("Label", input.transform, "");
			var uiInput = input.AddComponent<UIInput>();

			var suggestionsGroup = Node("Suggestions", window.transform);
			// There are five suggestion rows, named Suggestion1 to Suggestion5: index i gets the
			// name i+1. Each row has a sprite and a Label, which is set as its _label.
			var suggestions = new DeveloperConsoleSuggestion[5];
			for (int i = 0; i < suggestions.Length; i++)
			{
				var go = Node("Suggestion" + (i + 1), suggestionsGroup.transform);
				go.AddComponent<UISprite>();
				suggestions[i] = go.AddComponent<DeveloperConsoleSuggestion>();
				Build.Set(suggestions[i], "_label", Label("Label", go.transform, ""));
			}

			Build.Set(console, "_consoleGameObject", window);
			Build.Set(console, "_outputTextList", textList);
			Build.Set(console, "_input", uiInput);
			// The whole array goes into _suggestions, so DeveloperConsoleNGUI gets all five rows
			// in name order.
			Build.Set(console, "_suggestions", suggestions);

			// The counter is off until the fps command turns it on.
			var fps = Node("FPS", root.transform);
			var fpsLabel = fps.AddComponent<UILabel>();
			// Both the label and the counter start disabled, so the FPS object draws nothing and
			// does not count until something enables it.
			fpsLabel.enabled = false;
			var fpsCounter = fps.AddComponent<FPSCounter>();
			Build.Set(fpsCounter, "_label", fpsLabel);
			fpsCounter.enabled = false;

			// The console goes on the UI layer, not MainMenuUI, unlike UI Root and the two dialog
			// prefabs.
			SetLayer(root.transform, LayerMask.NameToLayer("UI"));
			return root;
		}
	}
}
