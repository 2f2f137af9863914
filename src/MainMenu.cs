/*
 * Runs the title screen and the in-game pause menu, with Game.State choosing which control group
 * shows. In MAIN_MENU the title controls appear; outside MAIN_MENU and INTRO, Show swaps in the
 * pause controls, blocks player input, freezes the camera and sets Time.timeScale to 0, and Hide
 * undoes this. _isOpen makes Show and Hide act only when the open state changes. Starting or
 * loading a game sets Game.State, fades out for three seconds and then calls LoadLevel, which
 * passes callbacks to SaveManager.Load, one of which hides the menu. Confirmations are dialogue
 * prefabs that NewDialogue adds under the dialogue panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;

public class MainMenu : Singleton<MainMenu>
{
	[SerializeField] private GameObject _mainMenuGameObject = null;
	[SerializeField] private GameObject _backgroundCameraGameObject = null;
	[SerializeField] private GameObject _loadingGameObject = null;
	[SerializeField] private GameObject _menuPanelGameObject = null;
	[SerializeField] private GameObject _dialoguePanelGameObject = null;
	[SerializeField] private GameObject _toolTipPanelGameObject = null;
	[SerializeField] private GameObject _dialoguePrefab = null;
	[SerializeField] private GameObject _worldSeedDialoguePrefab = null;
	[SerializeField] private GameObject _logoPanelGameObject = null;

	/// <summary>
	/// While false, Show returns at once; it is set from outside through CanOpen.
	/// </summary>
	private bool _canOpen = true;

	[SerializeField] private UILabel _startGameButtonUILabel = null;
	[SerializeField] private UILabel _loadGameButtonUILabel = null;
	[SerializeField] private UILabel _optionsButtonUILabel = null;
	[SerializeField] private UILabel _quitButtonUILabel = null;
	[SerializeField] private UILabel _alphaVersionUILabel = null;
	[SerializeField] private UILabel _loadingUILabel = null;
	[SerializeField] private UILabel _skipIntroUILabel = null;
	[SerializeField] private UILabel _worldSeedUILabel = null;

	[SerializeField] private GameObject _mainMenuControlsGroup = null;
	[SerializeField] private GameObject _pauseMenuControlsGroup = null;
	[SerializeField] private UIButton _startGameMenuButtonUIButton = null;
	[SerializeField] private UIButton _saveGameInGameUIButton = null;
	[SerializeField] private UIButton _loadGameInGameButtonUIButton = null;
	[SerializeField] private UIButton _loadGameMenuButtonUIButton = null;
	[SerializeField] private UIButton _optionsMenuButtonUIButton = null;
	[SerializeField] private UIButton _quitMenuButtonUIButton = null;
	[SerializeField] private UIButton _resumeGamePauseButtonUIButton = null;
	[SerializeField] private UIButton _optionsPauseButtonUIButton = null;
	[SerializeField] private UIButton _quitPauseButtonUIButton = null;
	[SerializeField] private UIButton _quitToDesktopPauseButtonUIButton = null;
	[SerializeField] private GameObject _menuAudio = null;

	private float _originalTimeScale;
	/// <summary>
	/// True while the menu panels are open; Options_Click clears it without calling Hide when
	/// handing over to OptionsMenu.
	/// </summary>
	private bool _isOpen;

	public bool CanOpen
	{
		set { _canOpen = value; }
		get { return _canOpen; }
	}

	void Awake ()
	{
		// MAIN_MENU is set before Show can run, so the first Show picks the title controls and the
		// pause key is ignored.
		Game.State = GameState.MAIN_MENU;
		SaveManager.Reset();

		ValidateSaveFile();
		ClearControlEvents();
		SetControlEvents();
		// Waiting for the end of the first frame lets the scene's other objects run Awake and
		// Start before OptionsMenu is hidden and the menu shown.
		StartCoroutine(CloseMenuPanels());
	}

	void Start()
	{
		Screen.lockCursor = false;
		Screen.showCursor = true;

		Fader.Instance.FadeIn(2);
	}

	private void ValidateSaveFile()
	{
		// Without a valid save the title's load button is disabled and its label dimmed to the
		// same grey EnableButton uses for disabled buttons.
		if (!SaveManager.ValidateSaveFile())
		{
			_loadGameMenuButtonUIButton.enabled = false;
			_loadGameButtonUILabel.color = new Color32(30, 30, 30, 255);
		}
	}

	private IEnumerator CloseMenuPanels()
	{
		yield return new WaitForEndOfFrame();
		
		OptionsMenu.Instance.Hide();

		NGUITools.SetActive(_loadingGameObject, false);

		Show();
	}

	public void Show()
	{
		// Returning on INTRO means the pause menu cannot open during the intro, not even through
		// the pause key.
		if (!_canOpen || Game.State == GameState.INTRO)
		{
			return;
		}

		if (!_isOpen)
		{
			_isOpen = true;

			NGUITools.SetActive(_mainMenuGameObject, true);
			NGUITools.SetActive(_backgroundCameraGameObject, true);
			NGUITools.SetActive(_menuPanelGameObject, true);
			NGUITools.SetActive(_toolTipPanelGameObject, true);
			NGUITools.SetActive(_dialoguePanelGameObject, true);

			if (Game.State != GameState.MAIN_MENU)
			{
				NGUITools.SetActive(_mainMenuControlsGroup, false);
				NGUITools.SetActive(_pauseMenuControlsGroup, true);

				_worldSeedUILabel.text = TerrainGeneration.WORLD_SEED.ToString();

				// Show has already returned on INTRO, so this is true whenever this branch runs.
				bool saveGameEnabled = Game.State != GameState.INTRO;
				EnableButton(_saveGameInGameUIButton, saveGameEnabled);

				bool loadGameEnabled = false;
				EnableButton(_loadGameInGameButtonUIButton, loadGameEnabled);

				// Freeze/Block incoming input
				PlayerInventory.Instance.IsBusy = true;
				PlayerCrafting.Instance.IsBusy = true;
				if (PlayerMovement.Instance.IsBusy == false)
				{
					PlayerMovement.Instance.IsBusy++;
				}
				CameraMovement.Freeze(true);
				// Slow down the in-game time
				Time.timeScale = 0;
			}
			else
			{
				NGUITools.SetActive(_mainMenuControlsGroup, true);
				NGUITools.SetActive(_pauseMenuControlsGroup, false);
			}
		}
	}

	public void Hide()
	{
		if (_isOpen)
		{
			_isOpen = false;

			// Passing true also finds inactive dialogues, so any confirmation left open is
			// destroyed and will not reappear on the next Show.
			DialogueWindow[] dialogues = _dialoguePanelGameObject.GetComponentsInChildren<DialogueWindow>(true);
			foreach (DialogueWindow dialogue in dialogues)
			{
				NGUITools.Destroy(dialogue.gameObject);
			}

			NGUITools.SetActive(_mainMenuGameObject, false);
			NGUITools.SetActive(_backgroundCameraGameObject, false);
			NGUITools.SetActive(_menuPanelGameObject, false);
			NGUITools.SetActive(_toolTipPanelGameObject, false);
			NGUITools.SetActive(_dialoguePanelGameObject, false);

			// Outside the title this undoes the pause menu's freeze. The Hide that ends a level load
			// runs it too, which locks the cursor for play.
			if (Game.State != GameState.MAIN_MENU)
			{
				// Unfreeze/Allow incoming input
				PlayerInventory.Instance.IsBusy = false;
				PlayerMovement.Instance.IsBusy--;
				CameraMovement.Freeze(false);
				// During INTRO crafting stays blocked while movement, inventory and camera are
				// released.
				if (Game.State != GameState.INTRO)
				{
					PlayerCrafting.Instance.IsBusy = false;
				}
				// Set back continue the in-game time flow
				Time.timeScale = 1;
				Ocean.Instance.ReinitializeWaves();
			}
		}
	}

	private void ClearControlEvents()
	{
		_startGameMenuButtonUIButton.onClick.Clear();
		_saveGameInGameUIButton.onClick.Clear();
		_loadGameInGameButtonUIButton.onClick.Clear();
		_loadGameMenuButtonUIButton.onClick.Clear();
		_optionsMenuButtonUIButton.onClick.Clear();
		_quitMenuButtonUIButton.onClick.Clear();
		_resumeGamePauseButtonUIButton.onClick.Clear();
		_optionsPauseButtonUIButton.onClick.Clear();
		_quitPauseButtonUIButton.onClick.Clear();
		_quitToDesktopPauseButtonUIButton.onClick.Clear();
	}

	private void SetControlEvents()
	{
		_startGameMenuButtonUIButton.onClick.Add(new EventDelegate(StartGame_Click));
		_saveGameInGameUIButton.onClick.Add(new EventDelegate(SaveGame_Click));
		_loadGameInGameButtonUIButton.onClick.Add(new EventDelegate(LoadGameInGame_Click));
		_loadGameMenuButtonUIButton.onClick.Add(new EventDelegate(LoadGame_Click));
		_optionsMenuButtonUIButton.onClick.Add(new EventDelegate(Options_Click));
		_quitMenuButtonUIButton.onClick.Add(new EventDelegate(Quit_Click));
		_resumeGamePauseButtonUIButton.onClick.Add(new EventDelegate(Resume_Click));
		_optionsPauseButtonUIButton.onClick.Add(new EventDelegate(Options_Click));
		_quitPauseButtonUIButton.onClick.Add(new EventDelegate(QuitInGame_Click));
		_quitToDesktopPauseButtonUIButton.onClick.Add(new EventDelegate(QuitToDesktopInGame_Click));
	}

	void Update()
	{
		// On the title screen the pause key is ignored; otherwise it toggles the menu.
		if (CInput.GetKeyDown("PauseMenu") && Game.State != GameState.MAIN_MENU)
		{
			if (_isOpen)
			{
				Hide();
			}
			else
			{
				Show();
			}
		}
	}

	public void StartGame_Click()
	{
		// A confirmation is asked only when a save file exists, since a new game may overwrite it;
		// both paths end in InitializeGame.
		if (File.Exists(FilePath.SAVE_FILE))
		{
			NewDialogue("NEW GAME", "Do you want to start a new game?\nThis could overwrite your existing saved game...", InitializeGame, null);
		}
		else
		{
			InitializeGame();
		}
	}

	public void SaveGame_Click()
	{
		// Save requests are ignored while SaveManager is still loading.
		if (SaveManager.IsLoading == true)
		{
			return;
		}

		if (File.Exists(FilePath.SAVE_FILE))
		{
			// Both paths pass the same delegate to SaveManager.Save, which hides the menu and
			// posts a "Game saved." notification.
			NewDialogue("SAVE", "Do you want to save over your existing saved game?", delegate
			{
				SaveManager.Save(delegate
				{
					Hide();
					NotificationSystem.Instance.NewNotification("Game saved.", 2);
				});
			}, null);
		}
		else
		{
			SaveManager.Save(delegate
			{
				Hide();
				NotificationSystem.Instance.NewNotification("Game saved.", 2);
			});
		}
	}

	public void LoadGame_Click()
	{
		LoadGame();
	}

	public void LoadGameInGame_Click()
	{
		NewDialogue("LOAD", "Do you want to load your latest saved game?", null, null);
	}

	public void Options_Click()
	{
		// _isOpen is cleared without calling Hide, so any pause freeze on input and time stays in
		// place while OptionsMenu is shown.
		_isOpen = false;
		
		NGUITools.SetActive(_mainMenuGameObject, false);

		OptionsMenu.Instance.Show();
	}

	public void Quit_Click()
	{
		Application.Quit();
	}

	public void Resume_Click()
	{
		Hide();
	}

	public void QuitInGame_Click()
	{
		NewDialogue("QUIT", "Do you really want to quit?", QuitPauseGame, null);
	}

	public void QuitToDesktopInGame_Click()
	{
		NewDialogue("QUIT TO DESKTOP", "Do you really want quit to the desktop?", Application.Quit, null);
	}

	private void InitializeGame()
	{
		// A new game first shows the world-seed dialogue; StartGame is attached only to its Yes
		// button, and nothing follows if the prefab lacks a WorldSeedDialogueWindow.
		GameObject go = NGUITools.AddChild(_dialoguePanelGameObject, _worldSeedDialoguePrefab);
		WorldSeedDialogueWindow dialogue = go.GetComponent<WorldSeedDialogueWindow>();
		
		if (dialogue)
		{
			dialogue.YesButton.onClick.Add(new EventDelegate(StartGame));
		}
	}

	private void StartGame()
	{
        // INTRO is set before the fade so Show refuses to open during the transition and load.
        Game.State = GameState.INTRO;

		NGUITools.SetActive(_mainMenuControlsGroup, false);

		FadeOut(delegate
		{
			// New games load level 1, while LoadGame uses level 2.
			LoadLevel(1);
		});
	}

	private void LoadGame()
	{
		Game.State = GameState.LOAD_GAME;

		NGUITools.SetActive(_mainMenuControlsGroup, false);

		FadeOut(delegate
		{
			LoadLevel(2);
		});
	}

	private void LoadGame_InGame()
	{
		DontDestroy[] dontDestroys = GameObject.FindObjectsOfType<DontDestroy>();

		foreach (DontDestroy dontDestroy in dontDestroys)
		{
			Destroy(dontDestroy.gameObject);
		}

		Game.State = GameState.LOAD_GAME;
		
		NGUITools.SetActive(_mainMenuControlsGroup, false);

		FadeOut(delegate
		{
			LoadLevel(2);
		});
	}

	public void LoadLevel(int level)
	{
		BravaNia.Destroy(_menuAudio);

		// SaveManager.Load gets three delegates: one receiving an int progress that updates the
		// loading label, one swapping the logo panel for the loading screen, and one hiding the
		// menu and the loading screen.
		SaveManager.Load(level, delegate (int progress)
		{
			LoadingScreen(progress);
		},
		delegate
		{
			NGUITools.SetActive(_logoPanelGameObject, false);
			NGUITools.SetActive(_loadingGameObject, true);
		},
		delegate
		{
			Hide();
			NGUITools.SetActive(_loadingGameObject, false);
		});
	}

	private void QuitPauseGame()
	{
		// Pausing left timeScale at 0, and WaitForSeconds in FadeOut_Sequence counts scaled time,
		// so without this reset the fade callback would never run.
		Time.timeScale = 1;
		Game.State = GameState.MAIN_MENU;

		NGUITools.SetActive(_pauseMenuControlsGroup, false);

		FadeOut(delegate
		{
			// Objects with a DontDestroy component are destroyed before level 0 is loaded so none
			// of them remain in the reloaded title scene.
			DontDestroy[] dontDestroys = GameObject.FindObjectsOfType<DontDestroy>();

			foreach (DontDestroy dontDestroy in dontDestroys)
			{
				Destroy(dontDestroy.gameObject);
			}

			Application.LoadLevel(0);
		});
	}

	private void FadeOut(Action OnComplete)
	{
		StartCoroutine(FadeOut_Sequence(OnComplete));
	}

	/// <summary>
	/// Starts Fader's three-second fade and runs OnComplete after three seconds of scaled time; a
	/// null callback is skipped.
	/// </summary>
	private IEnumerator FadeOut_Sequence(Action OnComplete)
	{
		Fader.Instance.FadeOut(3);

		yield return new WaitForSeconds(3);

		if (OnComplete != null)
		{
			OnComplete();
		}
	}

	private void FadeIn(Action OnComplete)
	{
		StartCoroutine(FadeIn_Sequence(OnComplete));
	}

	private IEnumerator FadeIn_Sequence(Action OnComplete)
	{
		Fader.Instance.FadeIn(3);

		yield return new WaitForSeconds(3);

		if (OnComplete != null)
		{
			OnComplete();
		}
	}

	private void LoadingScreen(int progress)
	{
		_loadingUILabel.text = "LOADING...";
	}

	public void ShowSkipIntroLabel(bool show)
	{
		_skipIntroUILabel.enabled = show;
	}

	private void EnableButton(UIButton button, bool enabled)
    {
        // State and colour are set before UpdateColor(true), which applies the new colour at once;
        // grey 50 marks an enabled button and grey 30 a disabled one.
        button.state = enabled == true ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled;
        button.defaultColor = enabled == true ? new Color32(50, 50, 50, 255) : new Color32(30, 30, 30, 255);
        button.UpdateColor(true);
        button.enabled = enabled;
    }

	public void NewDialogue(string title, string message, Action OnYesClick, Action OnNoClick)
	{
		// Each call adds a new dialogue under the dialogue panel; a null action leaves that button
		// without a handler added here.
		GameObject go = NGUITools.AddChild(_dialoguePanelGameObject, _dialoguePrefab);
		DialogueWindow dialogue = go.GetComponent<DialogueWindow>();

		if (dialogue)
		{
			dialogue.SetTitle(title);
			dialogue.SetMessage(message);

			if (OnYesClick != null)
			{
				dialogue.YesButton.onClick.Add(new EventDelegate(delegate { OnYesClick(); }));
			}

			if (OnNoClick != null)
			{
				dialogue.NoButton.onClick.Add(new EventDelegate(delegate { OnNoClick(); }));
			}
		}
	}
}
