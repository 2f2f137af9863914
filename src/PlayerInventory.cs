using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Prinelix;
using Prinelix.Logging;
using Prinelix.Serialization.Json;
using Smooth.Slinq;
using UnityEngine;

/// <summary>
/// PlayerInventory
/// </summary>
public class PlayerInventory : Singleton<PlayerInventory>, ISaveable
{
	/// <summary>
	/// Index-based loops assume at least this many slots were found under the items table.
	/// </summary>
	public const int INVENTORY_SLOTS = 8;
	/// <summary>
	/// FindSlot stops stacking into a slot once it holds this many objects.
	/// </summary>
	public const int SLOT_CAPACITY = 4;
	
	#region HotKey

	/// <summary>
	/// A number key bound to one slot. The list below maps Alpha1..Alpha8 to slot indices 0..7 by
	/// position.
	/// </summary>
	[System.Serializable]
	public class HotKey
	{
		[SerializeField]
		private KeyCode _keycode;

		private string _key;

		[SerializeField]
		private InteractiveObject _interactiveObject;

		public HotKey(KeyCode key)
		{
			_keycode = key;
			// Strips the "Alpha" prefix for display, e.g. Alpha3 gives "3".
			_key = _keycode.ToString().Replace("Alpha", string.Empty);
		}

		public KeyCode KeyCode
		{
			get { return _keycode; }
			set { _keycode = value; }
		}

		public string Key
		{
			get { return _key; }
		}

		public InteractiveObject InteractiveObject
		{
			get { return _interactiveObject; }
			set { _interactiveObject = value; }
		}

		/// <summary>
		/// Clears only the display key and the object; the KeyCode stays bound.
		/// </summary>
		public void Clear()
		{
			_key = string.Empty;
			_interactiveObject = null;
		}
	}

	/// <summary>
	/// Update scans this list in order, and a key's position is the slot index passed to
	/// SelectSlot.
	/// </summary>
	private List<HotKey> _hotkeys = new List<HotKey>
	{
		new HotKey(KeyCode.Alpha1),
		new HotKey(KeyCode.Alpha2),
		new HotKey(KeyCode.Alpha3),
		new HotKey(KeyCode.Alpha4),
		new HotKey(KeyCode.Alpha5),
		new HotKey(KeyCode.Alpha6),
		new HotKey(KeyCode.Alpha7),
		new HotKey(KeyCode.Alpha8)
	};

	#endregion

	private bool _isBusy;

	private bool _isOpen;

	/// <summary>
	/// The _inventory slots.
	/// </summary>
	[SerializeField]
	private List<InventorySlot> _inventorySlots = new List<InventorySlot>(INVENTORY_SLOTS);

	/// <summary>
	/// The holding placeholder.
	/// </summary>
	[SerializeField]
	private Transform _holdingPlaceholder;

	/// <summary>
	/// The inventory placeholder.
	/// </summary>
	[SerializeField]
	private Transform _inventoryPlaceholder;

	/// <summary>
	/// The holding object.
	/// </summary>
	private InteractiveObject _holdingObject;

	/// <summary>
	/// The inventory game object.
	/// </summary>
	[SerializeField]
	private GameObject _inventoryGameObject;

	/// <summary>
	/// The inventory ui panel.
	/// </summary>
	[SerializeField]
	private UIPanel _inventoryUIPanel;

	/// <summary>
	/// The inventory items ui table.
	/// </summary>
	[SerializeField]
	private UITable _inventoryItemsUITable;

	/// <summary>
	/// The scale tween.
	/// </summary>
	[SerializeField]
	private TweenScale _scaleUITweener;

	/// <summary>
	/// The open inventory sound.
	/// </summary>
	[SerializeField]
	private AudioClip _backpackSound;

	/// <summary>
	/// The _backpack sound volume.
	/// </summary>
	[SerializeField]
	private float _backpackSoundVolume;

	/// <summary>
	/// The pickup sound.
	/// </summary>
	[SerializeField]
	private AudioClip _pickupSound;

	/// <summary>
	/// The pickup volume.
	/// </summary>
	[SerializeField]
	private float _pickupSoundVolume;

	/// <summary>
	/// The _inventory full sound.
	/// </summary>
	[SerializeField]
	private AudioClip _inventoryFullSound;

	/// <summary>
	/// The _inventory full volume.
	/// </summary>
	[SerializeField]
	private float _inventoryFullSoundVolume;

	private int _selectedIndex;

	private PlayerCrafting _playerCrafting;

	private PlayerMovement _playerMovement;

	private PlayerUI _playerUI;

	private AudioSource _audio;

	private bool _usingObject;

	/// <summary>
	/// Set by Hide so the next Update spends one frame without reading input.
	/// </summary>
	private bool _suspendInputUntilNextFrame;

	#region Properties

	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="PlayerInventory"/> is busy.
	/// </summary>
	/// <value><c>true</c> if is busy; otherwise, <c>false</c>.</value>
	public bool IsBusy
	{
		get { return _isBusy; }
		set
		{
			_isBusy = value;
		}
	}

	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="PlayerInventory"/> is open.
	/// </summary>
	public bool IsOpen
	{
		get { return _isOpen; }
		set { _isOpen = value; }
	}

	/// <summary>
	/// Gets the inventory slots.
	/// </summary>
	public List<InventorySlot> InventorySlots
	{
		get { return _inventorySlots; }
	}

	/// <summary>
	/// Gets the holding placeholder.
	/// </summary>
	public Transform HoldingPlaceholder
	{
		get { return _holdingPlaceholder; }
	}

	/// <summary>
	/// Gets the inventory placeholder.
	/// </summary>
	/// <value>The inventory placeholder.</value>
	public Transform InventoryPlaceholder
	{
		get { return _inventoryPlaceholder; }
	}

	/// <summary>
	/// Gets the holding object.
	/// </summary>
	/// <value>The holding object.</value>
	public InteractiveObject HoldingObject
	{
		get { return _holdingObject; }
	}

	/// <summary>
	/// Gets the inventory UI panel.
	/// </summary>
	/// <value>The inventory UI panel.</value>
	public UIPanel InventoryUIPanel
	{
		get { return _inventoryUIPanel; }
	}

	/// <summary>
	/// Gets or sets the index of the selected.
	/// </summary>
	/// <value>The index of the selected.</value>
	public int SelectedIndex
	{
		get { return _selectedIndex; }
		set { _selectedIndex = value; }
	}

	#endregion

	private void Awake()
	{
		_audio = GetComponent<AudioSource>();

		_playerMovement = PlayerMovement.Instance;
		_playerCrafting = PlayerCrafting.Instance;
		_playerUI = PlayerUI.Instance;

		//Initialize slots
		InitializeSlots();
	}

	private void Start()
	{
		Hide();
	}

	/// <summary>
	/// Shows the inventory.
	/// </summary>
	public void Show()
	{
		if (PlayerCrafting.Instance.IsBusy || ConstructionPopupMenu.Instance.IsBusy)
			return;

		// Guarding on activeSelf keeps the PlayerMovement.IsBusy increment here paired with the
		// decrement in Hide.
		if (_inventoryGameObject.activeSelf == false)
		{
			_isOpen = true;
			_inventoryGameObject.SetActive(true);
			_isBusy = true;
			CameraMovement.Freeze(true);
			// IsBusy is a counter shared with other systems, so it is raised and lowered rather
			// than assigned.
			PlayerMovement.Instance.IsBusy++;
			_playerCrafting.enabled = false;
			Reset();

			//Audio
			_audio.PlayOneShot(_backpackSound, _backpackSoundVolume);
		}
	}

	/// <summary>
	/// Hides the inventory.
	/// </summary>
	public void Hide()
	{
		if (_inventoryGameObject.activeSelf)
		{
			_isOpen = false;
			InventoryTooltips.Close();
			_inventoryGameObject.SetActive(false);
			_isBusy = false;
			CameraMovement.Freeze(false);
			PlayerMovement.Instance.IsBusy--;
			_playerCrafting.enabled = true;
			ResetIsBusyNextFrame();
		}
	}

	/// <summary>
	/// Closes the player's inventory.
	/// </summary>
	public static void Close()
	{
		if (Instance)
			Instance.Hide();
	}

	/// <summary>
	/// Resets the inventory.
	/// </summary>
	private void Reset()
	{
		UpdateSlots();
		_inventoryItemsUITable.Reposition();

		// Replays the open animation only when the previous one reached full scale.
		if (_scaleUITweener.value == Vector3.one)
		{
			_scaleUITweener.enabled = true;
			_scaleUITweener.ResetToBeginning();
		}
	}

	public void ResetIsBusyNextFrame()
	{
		_suspendInputUntilNextFrame = true;
	}

	private void Update()
	{
		// Workaround to prevent noise being activated on the next frame of closing the inventory
		if (_suspendInputUntilNextFrame)
		{
			// The flag lasts one frame: _isBusy is cleared and input is skipped, so a key pressed
			// on the closing frame does not also trigger an action.
			_suspendInputUntilNextFrame = false;
			_isBusy = false;
			return;
		}

		if (_isBusy)
		{
			// Escape is handled only while busy; it does not open the inventory.
			if (CInput.GetKeyDown("Inventory") || Input.GetKeyDown(KeyCode.Escape))
			{
				Hide();
			}

			if (_usingObject)
			{
				// Releasing UseItem ends a use loop, except for the label maker, which keeps using
				// until ResetUsing.
				if (!CInput.GetKey("UseItem") && _holdingObject && _holdingObject.Type != InteractiveObjectType.TOOLS_LABEL_MAKER)
				{
					_usingObject = false;
				}

				// The held object was destroyed or dropped mid-use, so the use state is cleared
				// here.
				if (_holdingObject == false)
				{
					ResetUsing();
				}
			}
		}
		else
		{
			if (CInput.GetKeyDown("Inventory"))
			{
				Show();
			}
			else if (CInput.GetKeyDown("UseItem"))
			{
				InteractOrUse();
			}
			else if (CInput.GetKeyDown("DropItem") && Game.State != GameState.INTRO)
			{
				DropHoldingObject();
			}
			else
			{
				// The first pressed number key wins; later ones in the same frame are ignored.
				for (int i = 0; i < _hotkeys.Count; i++)
				{
					if (Input.GetKeyDown(_hotkeys[i].KeyCode))
					{
						SelectSlot(i);
						break;
					}
				}
			}
		}
	}

	public void InteractOrUse()
	{
		// Only an interactive target starts the hold timer; otherwise the press is a plain use.
		if ((_playerCrafting.HitObject != null) && _playerCrafting.HitObject.IsInteractive)
		{
			StopCoroutine("InteractTimer");

			//Interact timer
			StartCoroutine(InteractTimer());
		}
		else
		{
			//Use
			Use();
		}
	}

	/// <summary>
	/// Interacts the timer.
	/// </summary>
	/// <returns>The timer.</returns>
	IEnumerator InteractTimer()
	{
		// At this hold time the PlayerUI crosshair scale also reaches its 0.9 cap (0.3 + 2.4 *
		// 0.25).
		const float holdBeforeInteractionRequiredSeconds = 0.25f;
		
		float timer = 0f;
		var interact = false;

		// Loops until UseItem is released or the hold threshold is reached; releasing early falls
		// through to Use.
		while (CInput.GetKeyUp("UseItem") == false && interact == false)
		{
			// Set every frame so Update skips other input while the button is held.
			_isBusy = true;

			timer += Time.deltaTime;

			if (timer >= holdBeforeInteractionRequiredSeconds)
			{
				interact = true;
			}

			_playerUI.UpdateInteractingCrosshair(timer);

			yield return null;
		}

		//Interact
		if (interact)
		{
			Interact();
		}
		else
		{
			//Use
			Use();

			if (_usingObject == false)
				_isBusy = false;
		}

		// Runs after either branch, restoring the resting crosshair scale.
		_playerUI.ResetInteractingCrosshair();
	}

	/// <summary>
	/// Interact
	/// </summary>
	private void Interact()
	{
		// Checked again because the target may have changed during the hold.
		if ((_playerCrafting.HitObject != null) && _playerCrafting.HitObject.IsInteractive)
		{
			_isBusy = true;

			// The held object, possibly null, is passed so the target can react to what is in
			// hand.
			_playerCrafting.HitObject.Interact_(_holdingObject);
		}
		else
		{
			ResetUsing();
		}
	}

	/// <summary>
	/// Use the current object
	/// </summary>
	private void Use()
	{
		if (_playerCrafting.HitObject)
		{
			if (_holdingObject)
			{
				// Using on the target takes precedence over plain use when an object supports
				// both.
				if (_holdingObject.CanUseOnObjects)
				{
					StartCoroutine(UseOnObject(_holdingObject, _playerCrafting.HitObject));
				}
				else if (_holdingObject.CanUse)
				{
					StartCoroutine(UseObject(_holdingObject));
				}
				else
				{
					ResetUsing();
				}
			}
			else
			{
				ResetUsing();
			}
		}
		else if (_holdingObject != null)
		{
			if (_holdingObject.CanUse)
			{
				StartCoroutine(UseObject(_holdingObject));
			}
		}
	}

	/// <summary>
	/// Use a object.
	/// </summary>
	/// <param name="io">Interactive object.</param>
	IEnumerator UseObject(InteractiveObject io)
	{
		// Repeats io.Use until Update clears _usingObject on release, ResetUsing runs, or io is
		// destroyed.
		_isBusy = true;
		_usingObject = true;

		// Unity's bool conversion turns false once io is destroyed, which ends the loop.
		while (_usingObject && io)
		{
			_playerCrafting.IsBusy = true;

			yield return io.Use(null);
		}

		ResetUsing();
	}

	/// <summary>
	/// Use an object on another object.
	/// </summary>
	/// <param name="io">Interactive object.</param>
	/// <param name="io2">Interactive object 2.</param>
	IEnumerator UseOnObject(InteractiveObject io, InteractiveObject io2)
	{
		_isBusy = true;
		_usingObject = true;

		while (_usingObject && io)
		{
			_playerCrafting.IsBusy = true;

			yield return io.Use(io2);
		}

		ResetUsing();
	}

	/// <summary>
	/// Reset the using state.
	/// </summary>
	public void ResetUsing()
	{
		// Stops every coroutine on this component, including the hold timer and any use loop.
		StopAllCoroutines();

		_usingObject = false;
		_isBusy = false;
		_playerCrafting.IsBusy = false;

		ArmsAnimation.Instance.animationPlaying = false;

		if (_holdingObject)
		{
			_holdingObject.UsedOnce = false;
		}
	}

	/// <summary>
	/// Picks up an object.
	/// </summary>
	/// <returns><c>true</c> if pickup is successful, <c>false</c> otherwise.</returns>
	/// <param name="io">Interactive object.</param>
	public bool PickupObject(InteractiveObject io)
	{
		// Prefers a partly filled slot of the same type, then an empty one; -1 means the inventory
		// is full.
		int index = FindSlot(io.Type);

		if (index != -1)
		{
			InventorySlot slot = _inventorySlots[index];
			slot.InteractiveObjects.Add(io);

			//Deselect object
			io.Deselect();
			io.Hold(false);

			io.DisablePhysics();

			// Stored objects are kept inactive under the inventory placeholder until selected.
			if (io.gameObject.activeSelf)
				io.gameObject.SetActive(false);

			io.TransformParent = _inventoryPlaceholder;
			io.transform.parent = _inventoryPlaceholder;
			io.transform.localPosition = Vector3.zero;
			// Load applies the same rotation to restored objects.
			io.transform.localRotation = Quaternion.Euler(new Vector3(0, 180, 180));
			io.IsPickedUp = true;

			// Both the rigidbody drag and CurrentDrag go back to OriginalDrag; Load does the same.
			io.rigidbody.drag = io.OriginalDrag;
			io.CurrentDrag = io.OriginalDrag;

			_audio.PlayOneShot(_pickupSound, _pickupSoundVolume);

			// Only an empty hand switches to the new item; otherwise it just goes into its slot.
			if (_holdingObject == false)
			{
				_selectedIndex = index;
				SwitchObject();
			}

			return true;
		}
		
		_audio.PlayOneShot(_inventoryFullSound, _inventoryFullSoundVolume);

		return false;
	}

	/// <summary>
	/// Drop the object.
	/// </summary>
	/// <param name="io">Interactive object.</param>
	public void DropObject(InteractiveObject io)
	{
		if (io.gameObject.activeSelf == false)
			io.gameObject.SetActive(true);

		io.transform.parent = null;
		// Placed one unit ahead of the player and pushed forward with an impulse of 2.
		io.transform.position = _playerMovement.transform.position + _playerMovement.transform.forward;
		io.transform.localScale = Vector3.one;

		io.EnablePhysics();
		io.rigidbody.AddForce(_playerMovement.transform.forward * 2f, ForceMode.Impulse);

		io.IsPickedUp = false;

		// In any other state TransformParent keeps its previous value.
		switch (Game.State)
		{
			case GameState.MAIN_MENU:
			case GameState.INTRO:
				io.TransformParent = null;
				break;

			case GameState.NEW_GAME:
			case GameState.LOAD_GAME:
				io.TransformParent = TerrainGeneration.Instance.GetCurrentSavingNodeTransform();
				break;
		}

		io.Parent();
		io.Hold(false);
		// Removal comes last; if io was held, this also resets use and holds the next object of
		// the same slot.
		RemoveObject(io);
	}

	/// <summary>
	/// Drop the holding object.
	/// </summary>
	public void DropHoldingObject()
	{
		if (_holdingObject == false)
			return;

		// Cancels the move tween from SwitchObject so it does not keep driving the object after
		// release.
		LeanTween.cancel(_holdingObject.gameObject);

		// Detaches every child of the current parent, not only the held object.
		_holdingObject.transform.parent.DetachChildren();
		// Half a unit ahead, with a unit impulse, which is weaker than DropObject.
		_holdingObject.transform.position = _playerMovement.transform.position + (_playerMovement.transform.forward * 0.5f);
		_holdingObject.transform.localScale = Vector3.one;

		_holdingObject.EnablePhysics();
		_holdingObject.rigidbody.AddForce(_playerMovement.transform.forward, ForceMode.Impulse);

		_holdingObject.IsPickedUp = false;

		switch (Game.State)
		{
			case GameState.MAIN_MENU:
			case GameState.INTRO:
				_holdingObject.TransformParent = null;
				break;

			case GameState.NEW_GAME:
			case GameState.LOAD_GAME:
				_holdingObject.TransformParent = TerrainGeneration.Instance.GetCurrentSavingNodeTransform();
				break;
		}

		_holdingObject.Parent();
		_holdingObject.Hold(false);
		RemoveObject(_holdingObject);
	}

	/// <summary>
	/// Switch the object.
	/// </summary>
	private void SwitchObject()
	{
		// SelectSlot(int) accepts INVENTORY_SLOTS itself, which lands here and only closes the
		// inventory.
		if (_selectedIndex >= INVENTORY_SLOTS)
		{
			Hide();
			return;
		}

		//Unhold object a
		if (_holdingObject)
		{
			// The tween targets the placeholder's world position at this moment.
			LeanTween.move(_holdingObject.gameObject, _inventoryPlaceholder.position, 0.3f);
			_holdingObject.transform.parent.DetachChildren();
			_holdingObject.transform.parent = _inventoryPlaceholder;
			_holdingObject.Hold(false);

			if (_holdingObject.gameObject.activeSelf)
				_holdingObject.gameObject.SetActive(false);
		}

		//Get new object
		if (_inventorySlots[_selectedIndex].InteractiveObjects.Count > 0)
		{
			// Always the first object of the slot, so stacked objects come out in pickup order.
			_holdingObject = _inventorySlots[_selectedIndex].InteractiveObjects[0];
		}
		else
		{
			_holdingObject = null;
		}

		//Hold object b
		if (_holdingObject)
		{
			if (_holdingObject.gameObject.activeSelf == false)
				_holdingObject.gameObject.SetActive(true);

			_holdingObject.Hold(true);
			_holdingObject.transform.parent = _holdingPlaceholder;
			_holdingObject.transform.localRotation = _holdingObject.holdingPosition.LocalRotation;
			LeanTween.moveLocal(_holdingObject.gameObject, _holdingObject.holdingPosition.LocalPosition, 0.3f);
		}

		// Every selection closes the inventory, including an empty slot, which leaves the hand
		// empty.
		Hide();
	}

	/// <summary>
	/// Remove the specified interactive object.
	/// </summary>
	/// <param name="io">Interactive object.</param>
	private void RemoveObject(InteractiveObject io)
	{
		// An object sits in at most one slot, so the search stops at the first match.
		for (var i = 0; i < INVENTORY_SLOTS; i++)
		{
			if (_inventorySlots[i].InteractiveObjects.FindObject(io))
			{
				_inventorySlots[i].InteractiveObjects.Remove(io);
				break;
			}
		}

		// Nulling _holdingObject before SwitchObject keeps it from being moved back to the
		// inventory placeholder; the same slot's next object, if any, is held.
		if (_holdingObject == io)
		{
			_holdingObject = null;
			ResetUsing();
			SwitchObject();
		}
	}

	/// <summary>
	/// Safely remove the object.
	/// </summary>
	/// <param name="io">Interactive object.</param>
	public void RemoveAndDestroyObject(InteractiveObject io)
	{
		// Removing first leaves no slot or hand reference to the destroyed object.
		RemoveObject(io);
		BravaNia.Destroy(io.gameObject);
	}

	/// <summary>
	/// Initialize the slots.
	/// </summary>
	private void InitializeSlots()
	{
		// Includes inactive children because the table starts hidden. Slot order follows the
		// sorted names, so "Slot10" would sort before "Slot2".
		_inventorySlots = _inventoryItemsUITable.GetComponentsInChildren<InventorySlot>(true).Slinq().OrderBy(slot => slot.name).ToList();
	}

	/// <summary>
	/// Update the slots.
	/// </summary>
	public void UpdateSlots()
	{
		for (int i = 0; i < INVENTORY_SLOTS; i++)
		{
			// Swaps list references, not contents. One gap moves to the end in a single pass: [A,
			// -, B, C] becomes [A, B, -, C], then [A, B, C, -].
			if (_inventorySlots[i].InteractiveObjects.Count == 0 && (i + 1) < INVENTORY_SLOTS)
			{
				var holder = _inventorySlots[i].InteractiveObjects;
				_inventorySlots[i].InteractiveObjects = _inventorySlots[i + 1].InteractiveObjects;
				_inventorySlots[i + 1].InteractiveObjects = holder;
			}

			// Slot i is refreshed after any swap; slot i+1 is refreshed on the next iteration.
			_inventorySlots[i].UpdateSlot();
		}
	}

	/// <summary>
	/// Select and pick up the slot.
	/// </summary>
	/// <param name="index">Index.</param>
	public bool SelectSlot(int index)
	{
		// The range includes INVENTORY_SLOTS; SwitchObject treats that index as close-only.
		if (index >= 0 && index <= INVENTORY_SLOTS)
		{
			_selectedIndex = index;
			SwitchObject();
			return true;
		}

		return false;
	}

	/// <summary>
	/// Select and pick up the specified slot.
	/// </summary>
	/// <param name="slot">Slot.</param>
	public bool SelectSlot(InventorySlot slot)
	{
		int index = _inventorySlots.IndexOf(slot);
		
		if (index != -1)
		{
			_selectedIndex = index;
			SwitchObject();
			return true;
		}

		return false;
	}

	/// <summary>
	/// Select and pick up an object.
	/// </summary>
	/// <param name="io">Interactive object.</param>
	public bool SelectSlot(InteractiveObject io)
	{
		int index = _inventorySlots.FindIndex(slot => slot.InteractiveObjects.Slinq().Contains(io));

		if (index != -1)
		{
			_selectedIndex = index;
			SwitchObject();
			return true;
		}

		return false;
	}

	/// <summary>
	/// Finds the slot.
	/// </summary>
	/// <returns>The slot.</returns>
	/// <param name="type">Type.</param>
	public int FindSlot(InteractiveObjectType type)
	{
		//Find a slot with the same type
		for (int i = 0; i < _inventorySlots.Count; i++)
		{
			var slot = _inventorySlots[i];

			// The type is read from the first object, so a slot only stacks one type.
			if (slot.InteractiveObjects.Count > 0 && slot.InteractiveObjects.Count < SLOT_CAPACITY && slot.InteractiveObjects[0].Type == type)
				return i;
		}

		//Find an empty slot
		for (int i = 0; i < _inventorySlots.Count; i++)
		{
			var slot = _inventorySlots[i];

			if (slot.InteractiveObjects.Count == 0)
				return i;
		}

		//Inventory is full
		return -1;
	}

	/// <summary>
	/// Determines whether this instance has the specified object.
	/// </summary>
	/// <returns><c>true</c> if this instance has object the specified io; otherwise, <c>false</c>.</returns>
	/// <param name="io">Io.</param>
	public bool HasObject(InteractiveObject io)
	{
		for (int i = 0; i < _inventorySlots.Count; i++)
		{
			if (_inventorySlots[i].InteractiveObjects.Slinq().Contains(io))
				return true;
		}

		return false;
	}

	#region Serialization

	/// <summary>
	/// Save from this instance.
	/// </summary>
	public JObject Save()
	{
		JObject data = new JObject();

		JObject slots = new JObject();

		// objectIndex keeps counting across slots, so object keys are unique in the whole save.
		int slotIndex = 0, objectIndex = 0;

		foreach (InventorySlot slot in _inventorySlots)
		{
			// Empty slots are skipped, so saved slots are compacted, and Load refills them from
			// index 0.
			if (slot.InteractiveObjects.Count == 0)
				continue;

			JObject slotsSlot = new JObject();

			foreach (InteractiveObject io in slot.InteractiveObjects)
			{
				JObject interactiveObjectData = SavingUtilities.SavePrefabToJObject(io);

				if (interactiveObjectData)
				{
					// The "[n]" prefix keeps keys unique when several objects share a name, e.g.
					// "[0]" + name and "[1]" + name.
					slotsSlot.AddField("[" + objectIndex + "]" + io.name, interactiveObjectData);
					objectIndex++;
				}
				else
				{
					// A failed object is left out; the rest of the slot is still written.
					Debug.LogError("SaveManager::Save(): Error saving an instantiated object.\n\n" +
						"Name: " + io.name + "\n" +
						"Reference Id: " + io.ReferenceId, io.gameObject);
				}
			}

			slots.AddField("[" + slotIndex + "]" + "Slot", slotsSlot);
			slotIndex++;
		}

		if (_holdingObject)
		{
			// Only the ReferenceId is stored; Load matches it case-insensitively against restored
			// objects.
			data.AddField("holdingObject", JSerializer.Serialize(_holdingObject.ReferenceId));
		}

		data.AddField("Slots", slots);

		return data;
	}

	/// <summary>
	/// Load into this instance.
	/// </summary>
	public void Load(JObject data)
	{
		string holdingId = string.Empty;

		var holdingIdField = data.GetField("holdingObject");
		if (holdingIdField)
			holdingId = holdingIdField.GetValue<string>();

		var Slots = data.GetField("Slots");

		if (Slots != null && !Slots.IsNull())
		{
			// Saved slots go into consecutive indices from 0, not their original positions.
			int index = 0;

			foreach (JObject slot in Slots.Children)
			{
				if (slot == null || slot.IsNull())
					continue;

				foreach (JObject obj in slot.Children)
				{
					GameObject interactiveObject = SavingUtilities.LoadPrefabFromJData(obj);

					// Objects that fail to load are skipped and take no place in the slot.
					if (interactiveObject == false)
						continue;

					InteractiveObject io = interactiveObject.GetComponent<InteractiveObject>();
					io.Deselect();
					io.DisablePhysics();
					io.IsPickedUp = true;
					io.rigidbody.drag = io.OriginalDrag;
					io.CurrentDrag = io.OriginalDrag;

					if (string.IsNullOrEmpty(holdingId) == false && holdingId.Equals(io.ReferenceId, System.StringComparison.InvariantCultureIgnoreCase))
					{
						_holdingObject = io;
						_holdingObject = io;
						_holdingObject.TransformParent = _holdingPlaceholder;
						_holdingObject.transform.parent = _holdingPlaceholder;
						_holdingObject.transform.localPosition = Vector3.zero;
						_holdingObject.transform.localRotation = Quaternion.identity;
						_holdingObject.Hold(true);
						_selectedIndex = index;
					}
					else
					{
						io.TransformParent = _inventoryPlaceholder;
						io.transform.parent = _inventoryPlaceholder;
						io.transform.localPosition = Vector3.zero;
						io.transform.localRotation = Quaternion.Euler(new Vector3(0f, 180f, 180f));
						io.Hold(false);
					}

					// Added to the existing list; slots are not cleared first.
					_inventorySlots[index].InteractiveObjects.Add(io);
				}

				index++;
			}
		}

		// Runs the normal selection path, which holds the first object of _selectedIndex and
		// closes the inventory.
		SwitchObject();
	}

	#endregion
}
