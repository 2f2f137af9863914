/*
 * Runs the input page of the options screen: it copies Options.InputSettings into toggles, sliders
 * and key labels, and copies them back when the player applies. Show registers this page's apply
 * and reset handlers with the shared OptionsMenu, reloads Options and refreshes the controls.
 * Clicking a binding button disables it, shows a prompt, and after the end of the frame sets
 * _listen. OnGUI then polls every GUI event until a key, mouse or joystick input is found, writes
 * its name into the label and marks the settings dirty. The label text is the binding itself:
 * Apply stores those strings as the KEYS_ values.
 */
using System.Collections;
using UnityEngine;

public class InputMenu : Singleton<InputMenu>, IMenuPanel
{
    [SerializeField] private GameObject _inputMenuGameObject;
    [SerializeField] private UIButton _inputButton;
    [SerializeField] private UIScrollView _scrollView;
	[SerializeField] private UIToggle _crouchToggleUIToggle;
	[SerializeField] private UISlider _mouseSmoothnessUISlider;
	[SerializeField] private UILabel _mouseSmoothnessUILabel;
	[SerializeField] private UISlider _mouseSensitivityUISlider;
	[SerializeField] private UILabel _mouseSensitivityUILabel;
	[SerializeField] private UIToggle _mouseInvertYUIToggle;
	[SerializeField] private UIButton _lookLeftUIButton;
	[SerializeField] private UIButton _lookRightUIButton;
	[SerializeField] private UIButton _lookUpUIButton;
	[SerializeField] private UIButton _lookDownUIButton;
	[SerializeField] private UIButton _moveForwardUIButton;
	[SerializeField] private UIButton _moveLeftUIButton;
	[SerializeField] private UIButton _moveBackwardUIButton;
	[SerializeField] private UIButton _moveRightUIButton;
	[SerializeField] private UIButton _jumpUIButton;
	[SerializeField] private UIButton _sprintUIButton;
	[SerializeField] private UIButton _crouchUIButton;
	[SerializeField] private UIButton _pickupUIButton;
	[SerializeField] private UIButton _dropUIButton;
	[SerializeField] private UIButton _useUIButton;
	[SerializeField] private UIButton _dragUIButton;
	[SerializeField] private UIButton _rotateUIButton;
	[SerializeField] private UIButton _pauseUIButton;
	[SerializeField] private UIButton _inventoryUIButton;
	[SerializeField] private UIButton _watchUIButton;
	[SerializeField] private UIButton _torchUIButton;
	[SerializeField] private UILabel _lookLeftUILabel;
	[SerializeField] private UILabel _lookRightUILabel;
	[SerializeField] private UILabel _lookUpUILabel;
	[SerializeField] private UILabel _lookDownUILabel;
	[SerializeField] private UILabel _moveForwardButtonUILabel;
	[SerializeField] private UILabel _moveLeftButtonUILabel;
	[SerializeField] private UILabel _moveBackwardButtonUILabel;
	[SerializeField] private UILabel _moveRightButtonUILabel;
	[SerializeField] private UILabel _jumpButtonUILabel;
	[SerializeField] private UILabel _sprintButtonUILabel;
	[SerializeField] private UILabel _crouchButtonUILabel;
	[SerializeField] private UILabel _pickupButtonUILabel;
	[SerializeField] private UILabel _dropButtonUILabel;
	[SerializeField] private UILabel _useButtonUILabel;
	[SerializeField] private UILabel _dragButtonUILabel;
	[SerializeField] private UILabel _rotateButtonUILabel;
	[SerializeField] private UILabel _pauseButtonUILabel;
	[SerializeField] private UILabel _inventoryButtonUILabel;
	[SerializeField] private UILabel _watchButtonUILabel;
	[SerializeField] private UILabel _torchButtonUILabel;
    [SerializeField] private UIButton _defaultUIButton;

    private OptionsMenu _optionsMenu;

	// Key assigning related
	private bool _listen;
	/// <summary>
	/// Capture state shared by InvokeKeyChange and PollInput: _listen is true while waiting for the
	/// new binding, _currentButton is the disabled button, _currentLabel is the label being
	/// rewritten, and _currentLabelText is its old text, restored if Escape cancels.
	/// </summary>
	private UIButton _currentButton;
	private UILabel _currentLabel;
	private string _currentLabelText;
 
    /// <summary>
    /// Handlers are cleared first, controls then take their stored values, and only then are
    /// handlers attached. Because of that order, the values set here never reach the change
    /// handlers, so opening the menu does not mark settings dirty.
    /// </summary>
    private void Awake()
    {
        // Get main menu component
        _optionsMenu = Singleton<OptionsMenu>.Instance;
        
        // Only logs and carries on; every later call on _optionsMenu assumes it was found.
        if (!_optionsMenu)
            Debug.Log("InputMenu::Start(): Could not find an instance of OptionsMenu component.");

        // Empties each control's delegate list, including any entries set in the inspector, so
        // after SetControlEvents each control has only the handlers added in code.
        ClearControlEvents();
        SetControlsSelections();
        SetControlEvents();
    }

    // Interface implementation
    public void Show()
    {
        // Lightens the tab button so this page reads as selected; Hide sets it back to the dark
        // grey.
        _inputButton.defaultColor = new Color32(215, 215, 215, 255);
        NGUITools.SetActive(_inputMenuGameObject, true);
        NGUITools.SetActive(_defaultUIButton.gameObject, true);
        // OptionsMenu's shared Apply and Reset actions now run this page's handlers until another
        // page replaces them.
        _optionsMenu.SetApplyEvent(InputMenuApply_Click);
        _optionsMenu.SetResetEvent(InputMenuReset_Click);
        // Reloading from storage throws away any edits the player never applied, so the controls
        // show the saved bindings.
        Options.Load();
        SetControlsSelections();
        _scrollView.ResetPosition();
    }

    public void Hide()
    {
        _inputButton.defaultColor = new Color32(50, 50, 50, 255);
        NGUITools.SetActive(_defaultUIButton.gameObject, false);
        NGUITools.SetActive(_inputMenuGameObject, false);
    }

    /// <summary>
    /// Public entry for applying this page from outside; it does the same work as the Apply button.
    /// </summary>
    public void Apply()
    {
        InputMenuApply_Click();
    }

    private void ClearControlEvents()
	{
		//crouch toggle
		this._crouchToggleUIToggle.onChange.Clear();
		//Mouse First person Y axis invert
		this._mouseInvertYUIToggle.onChange.Clear();
		//Mouse Smoothness float slider value
		this._mouseSmoothnessUISlider.onChange.Clear();
		//Mouse Sensitivity float slider value
		this._mouseSensitivityUISlider.onChange.Clear();
		//Look Left button
		this._lookLeftUIButton.onClick.Clear();
		//Look Right button
		this._lookRightUIButton.onClick.Clear();
		//Look Up button
		this._lookUpUIButton.onClick.Clear();
		//Look Down button
		this._lookDownUIButton.onClick.Clear();
		//Forward button
		this._moveForwardUIButton.onClick.Clear();
		//Backward button
		this._moveBackwardUIButton.onClick.Clear();
		//Left button
		this._moveLeftUIButton.onClick.Clear();
		//Right button
		this._moveRightUIButton.onClick.Clear();
		//Jump button
		this._jumpUIButton.onClick.Clear();
		//Sprint button
		this._sprintUIButton.onClick.Clear();
		//Crouch button
		this._crouchUIButton.onClick.Clear();
		//Pickup button
		this._pickupUIButton.onClick.Clear();
		//Drop button
		this._dropUIButton.onClick.Clear();
		//Use button
		this._useUIButton.onClick.Clear();
		//Drag button
		this._dragUIButton.onClick.Clear();
		//Rotate button
		this._rotateUIButton.onClick.Clear();
		//Pause button
		this._pauseUIButton.onClick.Clear();
		//Inventory button
		this._inventoryUIButton.onClick.Clear();
		//Watch button
		this._watchUIButton.onClick.Clear();
		//Torch button
		this._torchUIButton.onClick.Clear();
		//Default button
		this._defaultUIButton.onClick.Clear();
	}
	
	/// <summary>
	/// Attaches one change handler to each toggle and slider and two delegates to each binding
	/// button: the *_Click method that starts key capture, and the matching label's
	/// SetCurrentSelection. The Default button gets only the confirmation dialog.
	/// </summary>
	private void SetControlEvents()
	{
		//crouch toggle
		this._crouchToggleUIToggle.onChange.Add(new EventDelegate(this.CrouchToggle_Change));
		//Mouse First person Y axis invert
		this._mouseInvertYUIToggle.onChange.Add(new EventDelegate(this.MouseInvertY_Change));
		//Mouse Smoothness float slider value
		this._mouseSmoothnessUISlider.onChange.Add(new EventDelegate(this.MouseSmoothness_Change));
		//Mouse Sensitivity float slider value
		this._mouseSensitivityUISlider.onChange.Add(new EventDelegate(this.MouseSensitivity_Change));
		//Look Left button
		this._lookLeftUIButton.onClick.Add(new EventDelegate(this.LookLeft_Click));
		this._lookLeftUIButton.onClick.Add(new EventDelegate(this._lookLeftUILabel.SetCurrentSelection));
		//Look Right button
		this._lookRightUIButton.onClick.Add(new EventDelegate(this.LookRight_Click));
		this._lookRightUIButton.onClick.Add(new EventDelegate(this._lookRightUILabel.SetCurrentSelection));
		//Look Down button
		this._lookDownUIButton.onClick.Add(new EventDelegate(this.LookDown_Click));
		this._lookDownUIButton.onClick.Add(new EventDelegate(this._lookDownUILabel.SetCurrentSelection));
		//Look Up button
		this._lookUpUIButton.onClick.Add(new EventDelegate(this.LookUp_Click));
		this._lookUpUIButton.onClick.Add(new EventDelegate(this._lookUpUILabel.SetCurrentSelection));
		//Forward button
		this._moveForwardUIButton.onClick.Add(new EventDelegate(this.MoveForward_Click));
		this._moveForwardUIButton.onClick.Add(new EventDelegate(this._moveForwardButtonUILabel.SetCurrentSelection));
		//Backward button
		this._moveBackwardUIButton.onClick.Add(new EventDelegate(this.MoveBackward_Click));
		this._moveBackwardUIButton.onClick.Add(new EventDelegate(this._moveBackwardButtonUILabel.SetCurrentSelection));
		//Left button
		this._moveLeftUIButton.onClick.Add(new EventDelegate(this.MoveLeft_Click));
		this._moveLeftUIButton.onClick.Add(new EventDelegate(this._moveLeftButtonUILabel.SetCurrentSelection));
		//Right button
		this._moveRightUIButton.onClick.Add(new EventDelegate(this.MoveRight_Click));
		this._moveRightUIButton.onClick.Add(new EventDelegate(this._moveRightButtonUILabel.SetCurrentSelection));
		//Jump button
		this._jumpUIButton.onClick.Add(new EventDelegate(this.Jump_Click));
		this._jumpUIButton.onClick.Add(new EventDelegate(this._jumpButtonUILabel.SetCurrentSelection));
		//Sprint button
		this._sprintUIButton.onClick.Add(new EventDelegate(this.Sprint_Click));
		this._sprintUIButton.onClick.Add(new EventDelegate(this._sprintButtonUILabel.SetCurrentSelection));
		//Crouch button
		this._crouchUIButton.onClick.Add(new EventDelegate(this.Crouch_Click));
		this._crouchUIButton.onClick.Add(new EventDelegate(this._crouchButtonUILabel.SetCurrentSelection));
		//Pickup button
		this._pickupUIButton.onClick.Add(new EventDelegate(this.Pickup_Click));
		this._pickupUIButton.onClick.Add(new EventDelegate(this._pickupButtonUILabel.SetCurrentSelection));
		//Drop button
		this._dropUIButton.onClick.Add(new EventDelegate(this.Drop_Click));
		this._dropUIButton.onClick.Add(new EventDelegate(this._dropButtonUILabel.SetCurrentSelection));
		//Use button
		this._useUIButton.onClick.Add(new EventDelegate(this.Use_Click));
		this._useUIButton.onClick.Add(new EventDelegate(this._useButtonUILabel.SetCurrentSelection));
		//Drag button
		this._dragUIButton.onClick.Add(new EventDelegate(this.Drag_Click));
		this._dragUIButton.onClick.Add(new EventDelegate(this._dragButtonUILabel.SetCurrentSelection));
        //Rotate button
        this._rotateUIButton.onClick.Add(new EventDelegate(this.Rotate_Click));
        this._rotateUIButton.onClick.Add(new EventDelegate(this._rotateButtonUILabel.SetCurrentSelection));
		//Pause button
		this._pauseUIButton.onClick.Add(new EventDelegate(this.Pause_Click));
		this._pauseUIButton.onClick.Add(new EventDelegate(this._pauseButtonUILabel.SetCurrentSelection));
		//Inventory button
		this._inventoryUIButton.onClick.Add(new EventDelegate(this.Inventory_Click));
		this._inventoryUIButton.onClick.Add(new EventDelegate(this._inventoryButtonUILabel.SetCurrentSelection));
		//Watch button
		this._watchUIButton.onClick.Add(new EventDelegate(this.Watch_Click));
		this._watchUIButton.onClick.Add(new EventDelegate(this._watchButtonUILabel.SetCurrentSelection));
		//Torch button
		this._torchUIButton.onClick.Add(new EventDelegate(this.Torch_Click));
		this._torchUIButton.onClick.Add(new EventDelegate(this._torchButtonUILabel.SetCurrentSelection));
		//Default button
		this._defaultUIButton.onClick.Add(new EventDelegate(this.InputMenuDefault_Click));
	}

	/// <summary>
	/// Pushes the current Options.InputSettings values into the controls. Bindings are shown as
	/// their stored strings, such as "Mouse0" or "Joy1 Axis 3+", exactly as PollInput produces
	/// them.
	/// </summary>
	private void SetControlsSelections()
	{
		_crouchToggleUIToggle.value = Options.InputSettings.CrouchToggle;
		_mouseInvertYUIToggle.value = Options.InputSettings.InvertY;
		_mouseSmoothnessUISlider.value = Options.InputSettings.MouseSmoothness;
		_mouseSensitivityUISlider.value = Options.InputSettings.MouseSensitivity;
		
		_lookLeftUILabel.text = Options.InputSettings.KEYS_LOOK_LEFT;
		_lookRightUILabel.text = Options.InputSettings.KEYS_LOOK_RIGHT;
		_lookUpUILabel.text = Options.InputSettings.KEYS_LOOK_UP;
		_lookDownUILabel.text = Options.InputSettings.KEYS_LOOK_DOWN;
		_moveForwardButtonUILabel.text = Options.InputSettings.KEYS_FORWARD;
		_moveBackwardButtonUILabel.text = Options.InputSettings.KEYS_BACKWARD;
		_moveLeftButtonUILabel.text = Options.InputSettings.KEYS_LEFT;
		_moveRightButtonUILabel.text = Options.InputSettings.KEYS_RIGHT;
		_jumpButtonUILabel.text = Options.InputSettings.KEYS_JUMP;
		_sprintButtonUILabel.text = Options.InputSettings.KEYS_SPRINT;
		_crouchButtonUILabel.text = Options.InputSettings.KEYS_CROUCH;
		_pickupButtonUILabel.text = Options.InputSettings.KEYS_PICKUP;
		_dropButtonUILabel.text = Options.InputSettings.KEYS_DROP;
		_useButtonUILabel.text = Options.InputSettings.KEYS_USE;
		_dragButtonUILabel.text = Options.InputSettings.KEYS_DRAG;
		_rotateButtonUILabel.text = Options.InputSettings.KEYS_ROTATE;
		_pauseButtonUILabel.text = Options.InputSettings.KEYS_PAUSE_MENU;
		_inventoryButtonUILabel.text = Options.InputSettings.KEYS_INVENTORY;
		_watchButtonUILabel.text = Options.InputSettings.KEYS_WATCH;
		_torchButtonUILabel.text = Options.InputSettings.KEYS_TORCH;
	}

    //Input Settings
	private void InputMenuApply_Click()
	{
		// Copies every control back into Options.InputSettings and then saves through OptionsMenu.
		// Bindings are taken from the label text, so whatever PollInput last wrote into a label
		// becomes the stored key name.
		Options.InputSettings.CrouchToggle = _crouchToggleUIToggle.value;
		Options.InputSettings.MouseSmoothness = _mouseSmoothnessUISlider.value;
		Options.InputSettings.MouseSensitivity = _mouseSensitivityUISlider.value;
		Options.InputSettings.InvertY = _mouseInvertYUIToggle.value;

		Options.InputSettings.KEYS_LOOK_LEFT = _lookLeftUILabel.text;
		Options.InputSettings.KEYS_LOOK_RIGHT = _lookRightUILabel.text;
		Options.InputSettings.KEYS_LOOK_UP = _lookUpUILabel.text;
		Options.InputSettings.KEYS_LOOK_DOWN = _lookDownUILabel.text;
		Options.InputSettings.KEYS_FORWARD = _moveForwardButtonUILabel.text;
		Options.InputSettings.KEYS_BACKWARD = _moveBackwardButtonUILabel.text;
		Options.InputSettings.KEYS_LEFT = _moveLeftButtonUILabel.text;
		Options.InputSettings.KEYS_RIGHT = _moveRightButtonUILabel.text;
		Options.InputSettings.KEYS_JUMP = _jumpButtonUILabel.text;
		Options.InputSettings.KEYS_SPRINT = _sprintButtonUILabel.text;
		Options.InputSettings.KEYS_CROUCH = _crouchButtonUILabel.text;
		Options.InputSettings.KEYS_PICKUP = _pickupButtonUILabel.text;
		Options.InputSettings.KEYS_DROP = _dropButtonUILabel.text;
		Options.InputSettings.KEYS_USE = _useButtonUILabel.text;
		Options.InputSettings.KEYS_DRAG = _dragButtonUILabel.text;
		Options.InputSettings.KEYS_ROTATE = _rotateButtonUILabel.text;
		Options.InputSettings.KEYS_PAUSE_MENU = _pauseButtonUILabel.text;
		Options.InputSettings.KEYS_INVENTORY = _inventoryButtonUILabel.text;
		Options.InputSettings.KEYS_WATCH = _watchButtonUILabel.text;
		Options.InputSettings.KEYS_TORCH = _torchButtonUILabel.text;
		
		_optionsMenu.Save();
	}
	
	private void InputMenuReset_Click()
	{
        // Asks for confirmation first. On confirm it reloads Options from storage, refreshes the
        // controls and clears the dirty flag, so the page matches the last saved state.
        _optionsMenu.NewDialogue("RESET",
                                "Do you really want to revert to previous input settings?",
                                () => {
									Options.Load();
									SetControlsSelections();
									_optionsMenu.ResetDirtySettings();
                                },
                                null);
	}
	
	private void InputMenuDefault_Click()
	{
        // On confirm it replaces the input settings with a new InputSettings, saves at once
        // without waiting for Apply, then loads again so the controls show what was actually
        // stored before the dirty flag is cleared.
        _optionsMenu.NewDialogue("DEFAULT",
                                "Do you really want to revert to default input settings?",
                                () => {
									Options.InputSettings = new InputSettings();
									Options.Save();
									Options.Load();
									SetControlsSelections();
									_optionsMenu.ResetDirtySettings();
								},
                                null);
	}

	//Menu input control events
	private void CrouchToggle_Change()
	{
		// The toggle value is read only in InputMenuApply_Click; here the change just marks the
		// settings as unsaved.
		_optionsMenu.SetDirtySettings();
	}

	private void MouseInvertY_Change()
	{
		_optionsMenu.SetDirtySettings();
	}

	private void MouseSensitivity_Change()
	{
        float value = _mouseSensitivityUISlider.value;
		// Shows the slider value in brackets using the standard "F" format, whose decimal count
		// depends on the culture; for example, 0.5 shows as "(0.50)" where the culture uses two
		// digits.
		_mouseSensitivityUILabel.text = string.Format("({0:F})", value);
		_optionsMenu.SetDirtySettings();
	}

	private void MouseSmoothness_Change()
	{
        float value = _mouseSmoothnessUISlider.value;
		_mouseSmoothnessUILabel.text = string.Format("({0:F})", value);
		_optionsMenu.SetDirtySettings();
	}

	/// <summary>
	/// Starts capturing a new binding for button. While a capture is already listening, further
	/// clicks are ignored. The button is disabled and greyed, its child label's text is saved for
	/// an Escape cancel, and the label shows a prompt until PollInput finishes.
	/// </summary>
	private void InvokeKeyChange(UIButton button)
	{
		if (_listen == true)
			return;
		
		_currentButton = button;
		
		_currentButton.isEnabled = false;
        _currentButton.SetState(UIButtonColor.State.Disabled, true);
		
		_currentLabel = button.GetComponentInChildren<UILabel>();
		_currentLabelText = _currentLabel.text;
		_currentLabel.text = "Press a key ...";

		// Listening begins only after this frame has ended, so the mouse release that clicked the
		// button is not read by PollInput in this same frame as the new binding "Mouse0".
		StartCoroutine(Wait());		
	}
	
	/// <summary>
	/// Turns on listening after the current frame has fully finished, including its OnGUI calls.
	/// </summary>
	private IEnumerator Wait()
	{
		yield return new WaitForEndOfFrame();

		_listen = true;
	}
	
	//Invoke key change
	private void LookLeft_Click()
	{
		// Each *_Click handler below only passes its own button to InvokeKeyChange; which action
		// is rebound follows from which label the button's capture writes into.
		InvokeKeyChange(_lookLeftUIButton);
	}

	private void LookRight_Click()
	{
		InvokeKeyChange(_lookRightUIButton);
	}

	private void LookUp_Click()
	{
		InvokeKeyChange(_lookUpUIButton);
	}
	
	private void LookDown_Click()
	{
		InvokeKeyChange(_lookDownUIButton);
	}

	private void MoveForward_Click()
	{
		InvokeKeyChange(_moveForwardUIButton);
	}

	private void MoveBackward_Click()
	{
		InvokeKeyChange(_moveBackwardUIButton);
	}

	private void MoveLeft_Click()
	{
		InvokeKeyChange(_moveLeftUIButton);
	}

	private void MoveRight_Click()
	{
		InvokeKeyChange(_moveRightUIButton);
	}

	private void Jump_Click()
	{
		InvokeKeyChange(_jumpUIButton);
	}

	private void Sprint_Click()
	{
		InvokeKeyChange(_sprintUIButton);
	}

	private void Crouch_Click()
	{
		InvokeKeyChange(_crouchUIButton);
	}

	private void Pickup_Click()
	{
		InvokeKeyChange(_pickupUIButton);
	}

	private void Drop_Click()
	{
		InvokeKeyChange(_dropUIButton);
	}

	private void Use_Click()
	{
		InvokeKeyChange(_useUIButton);
	}

	private void Drag_Click()
	{
		InvokeKeyChange(_dragUIButton);
	}

    private void Rotate_Click()
    {
        InvokeKeyChange(_rotateUIButton);
    }

	private void Pause_Click()
	{
		InvokeKeyChange(_pauseUIButton);
	}

	private void Inventory_Click()
	{
		InvokeKeyChange(_inventoryUIButton);
	}

	private void Watch_Click()
	{
		InvokeKeyChange(_watchUIButton);
	}

	private void Torch_Click()
	{
		InvokeKeyChange(_torchUIButton);
	}

	/// <summary>
	/// OnGUI can run several times per frame, once for each GUI event, so PollInput sees every key
	/// event as Event.current.
	/// </summary>
	private void OnGUI()
	{
		PollInput();
	}

	//User key input polled here
	private void PollInput()
	{
		//We don't need to poll if we are not listening for key change
		if (_listen == false)
			return;

		// Checks run in a fixed priority: keyboard key-down, then mouse button release, the
		// "Shift" axis, mouse movement, joystick KeyCodes and finally joystick axes. Each later
		// group runs only if nothing earlier set pressed.
		var keyEvent = Event.current;
		var pressed = false;
		var key = string.Empty;

		//Check for keyboard first
		if (keyEvent.type == EventType.KeyDown)
		{
			// Escape cancels the capture instead of becoming a binding: the button is enabled
			// again, the old text comes back and nothing is marked dirty.
			if (keyEvent.keyCode == KeyCode.Escape)
			{
				_currentButton.isEnabled = true;
				_currentLabel.text = _currentLabelText;
				_listen = false;

				return;
			}

			// The key name is the KeyCode enum name, such as "Space", which is the form Apply
			// stores.
			key = keyEvent.keyCode.ToString();
			pressed = true;
		}
		//Check for mouse buttons
		else if (Input.GetMouseButtonUp(0))
		{
			key = "Mouse0";
			pressed = true;
		}
		else if (Input.GetMouseButtonUp(1))
		{
			key = "Mouse1";
			pressed = true;
		}
		else if (Input.GetMouseButtonUp(2))
		{
			key = "Mouse2";
			pressed = true;
		}
		else if (Input.GetAxisRaw("Shift") == -1)
		{
			key = "LeftShift";
			pressed = true;
		}
		else if (Input.GetAxisRaw("Shift") == 1)
		{
			key = "RightShift";
			pressed = true;
		}

		// Axis readings must pass ±0.5 to count, so small drift or slight movement does not become
		// a binding.
		float inputThreshhold = 0.5f;

		//Check for axis (The ugly part)
		if (pressed == false)
		{
			if (Input.GetAxis("Mouse Horizontal") < -inputThreshhold && Event.current.keyCode != KeyCode.Escape)
			{
				key = "Mouse Left";
				pressed = true;
			}
			else if (Input.GetAxis("Mouse Horizontal") > inputThreshhold && Event.current.keyCode != KeyCode.Escape)
			{
				key = "Mouse Right";
				pressed = true;
			}

			// This vertical check runs after the horizontal one and overwrites its result. For
			// example, a horizontal reading of -0.8 together with a vertical reading of 0.7 binds
			// "Mouse Up", not "Mouse Left".
			if (Input.GetAxis("Mouse Vertical") > inputThreshhold && Event.current.keyCode != KeyCode.Escape)
			{
				key = "Mouse Up";
				pressed = true;
			}
			else if (Input.GetAxis("Mouse Vertical") < -inputThreshhold && Event.current.keyCode != KeyCode.Escape)
			{
				key = "Mouse Down";
				pressed = true;
			}
		}

		if (pressed == false)
		{
			//Check for joystick buttons
			for (var i = 350; i < 409; i++)
			{
				if (Input.GetKey((KeyCode) i) && Event.current.keyCode != KeyCode.Escape)
				{
					key = ((KeyCode) i).ToString();
					pressed = true;

					break;
				}
			}
		}
		
		if (pressed == false)
		{
			//For first 10 joystick axis
			for (var i = 1; i < 11; i++)
			{
				var input = "Joy1 Axis " + i;
				var inputRaw = CInput.GetCalibratedAxisInput(input);

				if (Mathf.Abs(inputRaw) > inputThreshhold && Event.current.keyCode != KeyCode.Escape)
				{
					if (inputRaw > inputThreshhold)
					{
						var axisKey = input + "+";
						key = axisKey;
						pressed = true;
					}
					else if (inputRaw < -inputThreshhold)
					{
						var axisKey = input + "-";
						key = axisKey;
						pressed = true;
					}

					break;
				}
			}
		}

		//Check if we yielded something
		if (pressed == true)
		{
			// Ends the capture: the button works again, the label holds the new binding for Apply
			// to store, and listening stops so later input is ignored.
			_currentButton.isEnabled = true;
			_currentLabel.text = key;
			_listen = false;

			//Let options know the settings changed
			_optionsMenu.SetDirtySettings();
		}
	}
}
