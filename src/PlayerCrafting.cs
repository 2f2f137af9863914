/*
 * Drives the player's look-at, drag, crafting and building interactions from one raycast per frame
 * through the screen centre. Update finds the InteractiveObject being looked at and selects it. It
 * then checks which loaded combinations the gathered construction collection can satisfy, and
 * starts the ContextTimer, Drag or pickup paths from input. ContextTimer either opens the
 * construction popup with the matching combinations or falls back to a plain use, and Construct
 * carries out a chosen combination. Construct hides the consumed materials as backups, then
 * modifies a structure, spawns a finished item, or spawns a placeable object that
 * PlaceConstructionObject moves until it is placed or cancelled. Start must run first: it creates
 * the placing material and loads both combination lists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System.IO;

using Prinelix.Serialization.Json;

using Smooth.Pools;

using Smooth.Collections;

using Smooth.Slinq;
using Smooth.Slinq.Context;
using Smooth.Slinq.Collections;

/// <summary>
/// Shared as a Singleton; the looked-at object, the dragged object and the construction collection
/// are exposed read-only through the properties below.
/// </summary>
public class PlayerCrafting : Singleton<PlayerCrafting>
{
	#region Delegates, Enumerations & Constants
	/// <summary>
	/// Parameterless, so listeners read State or other properties themselves when an event fires.
	/// </summary>
	public delegate void ConstructionEventHandler();

	public enum CraftingState
	{
		Crafting,
		
		Building,
	}

	/// <summary>
	/// Lifts the joint target 0.2 units above the raycast point so a dragged object hangs just
	/// above the surface it is dragged over.
	/// </summary>
	private const float DRAGGING_OFFSET_Y = 0.2f;
	#endregion
	
	#region Events
	public event ConstructionEventHandler ActivateBuildingEvent;
	public event ConstructionEventHandler ActivateCraftingEvent;
	/// <summary>
	/// Raised from PlaceConstructionObject once a placeable construction is put down, and by any
	/// caller of TriggerConstructionPlacingEvent.
	/// </summary>
	public event ConstructionEventHandler ConstructionPlacingEvent;
	#endregion
	
	#region Private Variables
	[SerializeField]
	private CraftingState _state = CraftingState.Crafting;
	
	[SerializeField]
	private LayerMask _draggingLayermask;
	
	[SerializeField]
	private LayerMask _interactingLayerMask;
	
	/// <summary>
	/// Created at runtime in InitializeShaders and destroyed in OnDestroy; SetHighlightColor and
	/// ResetHighlightColor dereference it, so they need Start to have run.
	/// </summary>
	private Material _placingObjectMaterial = null;
	
	[SerializeField]
	private Color _craftingHighlightColor;
	
	[SerializeField]
	private Color _buildingHighlightColor;
	
	[SerializeField]
	private float _highlightRimPower = 1.0f;
	
	/// <summary>
	/// Mirrors the colour last pushed to the placing material and the global rim colour.
	/// </summary>
	private Color _highlightColor;
	
	[SerializeField]
	private SpringJoint _draggingJoint = null;
	
	/// <summary>
	/// Overwritten in Start with the joint's own Rigidbody; Drag moves this body and the spring
	/// joint pulls the connected object after it.
	/// </summary>
	[SerializeField]
	private Rigidbody _draggingJointRigidbody = null;
	
	[SerializeField]
	private float _interactingDistance = 3.0f;
	
	[SerializeField]
	private AudioClip _buildConfirmationSound = null;
	
	[SerializeField]
	private float _buildConfirmationSoundVolume = 1.0f;
	
	[SerializeField]
	private AudioClip _buildCancellationSound = null;
	
	[SerializeField]
	private float _buildCancellationSoundVolume = 1.0f;
	
	[SerializeField]
	private ParticleSystem _buildConfirmationParticles = null;
	
	/// <summary>
	/// Filled by Start from the crafting JSON file; CheckConstructingCombos uses this list while
	/// State is Crafting.
	/// </summary>
	private List<ConstructionCombination> _craftingCombinations = new List<ConstructionCombination>();
	
	/// <summary>
	/// Filled by Start from the building JSON file; CheckConstructingCombos uses this list while
	/// State is Building.
	/// </summary>
	private List<ConstructionCombination> _buildingCombinations = new List<ConstructionCombination>();
	
	/// <summary>
	/// Materials consumed by the last Construct. They are hidden rather than destroyed until a
	/// placement is confirmed, so CancelConstruction can bring them back.
	/// </summary>
	private List<InteractiveObject> _backupCraftedItemItems = new List<InteractiveObject>(20);
	
	/// <summary>
	/// Objects gathered as ingredients. The collection is emptied on a State change, when the
	/// previously hit object is not one of them, and 1.5 seconds after the ray stops hitting
	/// anything.
	/// </summary>
	private List<InteractiveObject> _constructingCollection = new List<InteractiveObject>(20);
	
	private InteractiveObject _hitObject = null;
	
	private InteractiveObject _draggingObject = null;
	
	private Dictionary<InteractiveObjectType, string> _interactiveTypeDescriptionsLookup = new Dictionary<InteractiveObjectType, string>();
	
	private bool _isPlacing = false;
	
	/// <summary>
	/// Counts time since the ray last hit something; only advances while _timing is true.
	/// </summary>
	private float _timer = 0.0f;
	
	private bool _timing = false;
	
	/// <summary>
	/// Result of the last CheckConstructingCombos, sorted by ascending material count; ContextTimer
	/// hands it to the construction popup.
	/// </summary>
	private List<ConstructionCombination> _constructableCombinations = new List<ConstructionCombination>(10);
	
	/// <summary>
	/// The placeable object spawned by Construct. PlaceConstructionObject drives it until it is
	/// placed, or until CancelConstruction destroys it.
	/// </summary>
	private ConstructionObject _constructingObject = null;
	#endregion
	
	#region Public Properties
	/// <summary>
	/// The setter returns early on an unchanged value, so the events, the highlight colour change
	/// and the collection clear run only on a real switch.
	/// </summary>
	public CraftingState State
	{
		get
		{
			return _state;
		}
		set
		{
			if (_state.Equals(value))
				return;
			
			_state = value;
			
			if (_state == CraftingState.Crafting)
			{
				OnActivateCraftingEvent();
			}
			else if (_state == CraftingState.Building)
			{
				OnActivateBuildingEvent();
			}
		}
	}
	
	public LayerMask DraggingLayermask { get { return _draggingLayermask; } set { _draggingLayermask = value; } }
	
	public Material PlacingObjectMaterial { get { return _placingObjectMaterial; } }
	
	public Color CraftingHighlightColor { get { return _craftingHighlightColor; } set { _craftingHighlightColor = value; } }
	
	public Color BuildingHighlightColor { get { return _buildingHighlightColor; } set { _buildingHighlightColor = value; } }
	
	public float InteractingDistance { get { return _interactingDistance; } set { _interactingDistance = value; } }
	
	public List<InteractiveObject> ConstructingCollection { get { return _constructingCollection; } }
	
	public InteractiveObject HitObject { get { return _hitObject; } }
	
	public InteractiveObject DraggingObject { get { return _draggingObject; } }
	
	public Dictionary<InteractiveObjectType, string> InteractiveTypeDescriptionsLookup { get { return _interactiveTypeDescriptionsLookup; } }
	
	public bool IsDragging { get { return _isDragging; } }
	
	public bool IsLooking { get { return _isLooking; } }
	
	public bool IsBusy { get { return _isBusy; } set { _isBusy = value; } }
	#endregion
	
	#region Event Method Handlers
	/// <summary>
	/// Copies the delegate to a local before the null check so the call uses the same invocation
	/// list that was tested.
	/// </summary>
	protected virtual void OnActivateBuildingEvent()
	{
		ConstructionEventHandler handler = ActivateBuildingEvent;
		
		if (null != handler)
		{
			handler();
		}
		
		SetHighlightColor(_buildingHighlightColor);
		
		// Clears ingredients gathered under the other mode, because CheckConstructingCombos
		// matches against the list chosen by State.
		ClearCollection();
	}
	
	protected virtual void OnActivateCraftingEvent()
	{
		ConstructionEventHandler handler = ActivateCraftingEvent;
		
		if (null != handler)
		{
			handler();
		}
		
		SetHighlightColor(_craftingHighlightColor);
		
		ClearCollection();
	}
	
	protected virtual void OnConstructionPlacingEvent()
	{
		ConstructionEventHandler handler = ConstructionPlacingEvent;
		
		if (null != handler)
		{
			handler();
		}
	}
	
	public void TriggerConstructionPlacingEvent()
	{
		OnConstructionPlacingEvent();
	}
	#endregion
	
	#region Mutator Methods
	/// <summary>
	/// Pushes the colour in linear space both to the placing material and to the global rim colour
	/// used by highlighted objects.
	/// </summary>
	public void SetHighlightColor(Color color)
	{
		_highlightColor = color;
		
		_placingObjectMaterial.SetColor("_HighlightColor", _highlightColor.linear);
		
		Shader.SetGlobalColor("_HighlightRimColor", _highlightColor.linear);
	}

	/// <summary>
	/// Derives the colour from State instead of taking it as an argument; used after a construction
	/// is finished or cancelled to undo any temporary colour.
	/// </summary>
	public void ResetHighlightColor()
	{
		_highlightColor = State == CraftingState.Crafting ? _craftingHighlightColor : _buildingHighlightColor;
		
		_placingObjectMaterial.SetColor("_HighlightColor", _highlightColor.linear);
		
		Shader.SetGlobalColor("_HighlightRimColor", _highlightColor.linear);
	}
	#endregion

	#region MonoBehaviour	

	/// <summary>
	/// Returns at once while _isBusy is set, which is while Drag runs or a construction is being
	/// placed, so those coroutines own the input.
	/// </summary>
	private void Update()
	{
		if (_isBusy) return;
		
		// Create a ray from the camera through the crosshair.
		Ray ray = Cameras.Main.ScreenPointToRay(_cursorPos);
		
		RaycastHit hit;
		
		// Reach is padded by 0.1, so the default distance of 3.0 casts 3.1 units.
		if (Physics.Raycast(
			ray,
			out hit,
			_interactingDistance + 0.1f,
			_interactingLayerMask))
		{
			_timing = false;
			_isLooking = true;
			
			// _hitObject still holds last frame's target here. If it is not an ingredient, the
			// collection is dropped; it is deselected so that only the current target ends up
			// highlighted.
			if (_hitObject)
			{
				if (_constructingCollection.DoesntContain(_hitObject))
				{
					ClearCollection();
				}
				
				_hitObject.Deselect();
			}
			
			// A hit without a rigidbody returns early, leaving _hitObject on the previous, now
			// deselected object.
			if (!hit.rigidbody)
				return;
			
			_hitObject =
				hit.rigidbody.GetComponent<InteractiveObject>();
			
			// Ragdoll limbs carry a RagdollChild instead of an InteractiveObject, so the hit is
			// redirected to the owning object.
			if (!_hitObject)
			{
				RagdollChild ragdollChild = hit.rigidbody.GetComponent<RagdollChild>();
				
				if (ragdollChild)
				{
					_hitObject = ragdollChild.InteractiveObject;
				}
			}
			
			// If have found no InteractiveObject, or it is the same as the object the player is holding, get out,
			if (!_hitObject || _hitObject == _playerInventory.HoldingObject)
				return;
			
			_hitObject.Select();
			
			// The match is recomputed every frame the player looks at an object, so the crosshair
			// and popup reflect the current collection.
			bool hasCombos = CheckConstructingCombos();
			
			// Crosshair priority: an interactive object always shows the interacting crosshair,
			// even when combinations match.
			PlayerUI.Crosshair crosshair = PlayerUI.Crosshair.DEFAULT;
			
			if (_hitObject.IsInteractive)
			{
				crosshair = PlayerUI.Crosshair.INTERACTING;
			}
			else if (hasCombos)
			{
				crosshair = PlayerUI.Crosshair.CONTEXT_MENU;
			}
			
			_playerUI.ShowInteractingCrosshair(crosshair);
			
			_playerUI.SetUILabel(_hitObject.DisplayName);
			
			// UseItem on a non-interactive object with matches starts ContextTimer, which tells a
			// tap from a hold.
			if (!_hitObject.IsInteractive &&
				CInput.GetKeyDown("UseItem") &&
				!_playerInventory.IsBusy &&
				hasCombos)
			{
				StopCoroutine("ContextTimer");
				StartCoroutine(ContextTimer());
			}
			
			if (CInput.GetKeyDown("Pickup") && _hitObject.CanPickup)
			{
				_playerInventory.PickupObject(_hitObject);
				_playerUI.ClearLabels(true);
			}
			
			// The joint is moved to the exact hit point with a zero anchor, so the pull starts
			// where the ray struck. The hit distance becomes the fixed reach for the whole drag.
			if (CInput.GetKeyDown("DragObject") && _hitObject.CanDrag)
			{
				_playerUI.ResetFade();
				
				_draggingJoint.connectedBody = hit.rigidbody;
				_draggingJoint.transform.position = hit.point;
				_draggingJoint.anchor = Vector3.zero;
				
				_draggingObject = _hitObject;
				
				StartCoroutine(Drag(hit.distance));
			}
		}
		else
		{
			// Runs once on the first frame the ray misses, starting the 1.5 second countdown and
			// clearing the UI labels.
			if (_isLooking)
			{
				_isLooking = false;
				
				_timer = 0.0f;
				_timing = true;
				
				_playerUI.ClearLabels(true);
			}
			
			if (_hitObject)
			{
				_hitObject.Deselect();
				_hitObject = null;
			}
		}
		
		// With a frame time of 0.02, the timer passes 1.5 after about 75 frames without a hit, and
		// then the collection is cleared.
		if (_timing)
		{
			_timer += Time.deltaTime;
			
			if (_timer > 1.5f)
			{
				_timer = 0.0f;
				
				_timing = false;
				
				ClearCollection();
			}
		}
	}
	
	#endregion
	#region Coroutines
	/// <summary>
	/// Holding UseItem for 0.25 seconds opens the construction popup with the current matches and
	/// mode. Releasing earlier falls back to InteractOrUse. The inventory is kept busy while
	/// waiting so it does not act on the same press.
	/// </summary>
	private IEnumerator ContextTimer()
	{
		float timer = 0.0f;
		
		bool openContext = false;
		
		while (!CInput.GetKeyUp("UseItem") && !openContext)
		{
			_playerInventory.IsBusy = true;
			
			timer += Time.deltaTime;
			
			if (timer >= 0.25f)
			{
				openContext = true;
			}
			
			yield return null;
		}
		
		_playerInventory.IsBusy = false;
		
		if (openContext)
		{
			Singleton<ConstructionPopupMenu>.Instance.SetOptionsList(_constructableCombinations);
			Singleton<ConstructionPopupMenu>.Instance.SetMode(State);
			Singleton<ConstructionPopupMenu>.Instance.Show();
		}
		else
		{
			_playerInventory.InteractOrUse();
		}
		
		_playerUI.ResetInteractingCrosshair(false);
	}
	
	/// <summary>
	/// Removes the highlight from every ingredient before emptying the list, so no object stays
	/// highlighted after leaving the collection.
	/// </summary>
	private void ClearCollection()
	{
		for (int i = 0; i < _constructingCollection.Count; ++i)
		{
			_constructingCollection[i].HighlightMaterial(false);
		}
		
		_constructingCollection.Clear();
	}

	private bool _isDragging = false;

	/// <summary>
	/// Stores the body's interpolation and collision mode to restore later. It then raises drag and
	/// angular drag to 8 for damped motion and disables collisions with the player. The loop ends
	/// when DragObject is released, the object can no longer be dragged, or UseItem throws it.
	/// </summary>
	private IEnumerator Drag(float distance)
	{	
		_isBusy = true;
		_isDragging = true;
		
		bool throwObject = false;
		
		_draggingObject.IsDragging = true;
		
		RigidbodyInterpolation interpolation = _draggingObject.rigidbody.interpolation;
		CollisionDetectionMode collisionDetection = _draggingObject.rigidbody.collisionDetectionMode;
		
		_draggingObject.rigidbody.drag = 8.0f;
		_draggingObject.rigidbody.angularDrag = 8.0f;
		_draggingObject.rigidbody.isKinematic = false;
		_draggingObject.rigidbody.interpolation = RigidbodyInterpolation.Extrapolate;
		_draggingObject.rigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
		
		_draggingObject.DisableCollisionsWithPlayer();
		
		// The loop also exits if the dragged object is destroyed; then the restore block is
		// skipped, but the busy flags and menu lock are still reset below.
		while (_draggingObject && _isDragging)
		{
			_playerInventory.IsBusy = true;
			
			if (Singleton<MainMenu>.Instance)
			{
				Singleton<MainMenu>.Instance.CanOpen = false;
			}
			
			if (!_draggingObject)
			{
				yield return null;
			}
			
			Ray dragRay = Cameras.Main.ScreenPointToRay(_cursorPos);
			
			RaycastHit dragHit;
			
			// The target is the first dragging-layer surface within the reach, or the point at the
			// full reach if nothing is hit. Either way it is raised by DRAGGING_OFFSET_Y.
			if (Physics.Raycast(
				dragRay,
				out dragHit,
				distance,
				_draggingLayermask))
			{
				_draggingJointRigidbody.MovePosition(dragHit.point + new Vector3(0.0f, DRAGGING_OFFSET_Y, 0.0f));
			}
			else
			{
				_draggingJointRigidbody.MovePosition(dragRay.GetPoint(distance) + new Vector3(0.0f, DRAGGING_OFFSET_Y, 0.0f));
			}
			
			if (CInput.GetKeyUp("DragObject") || !_draggingObject.CanDrag)
			{
				_isDragging = false;
			}
			
			if (CInput.GetButtonDown("UseItem"))
			{
				throwObject = true;
				_isDragging = false;
			}
			
			yield return null;
		}
		
		if (_draggingObject)
		{
			_draggingObject.EnableCollisionsWithPlayer();
			
			_draggingObject.IsDragging = false;
			
			// Drag values come back from the object's CurrentDrag properties, while interpolation
			// and collision mode come from the values stored before the loop.
			_draggingObject.rigidbody.drag = _draggingObject.CurrentDrag;
			_draggingObject.rigidbody.angularDrag = _draggingObject.CurrentAngularDrag;
			_draggingObject.rigidbody.interpolation = interpolation;
			_draggingObject.rigidbody.collisionDetectionMode = collisionDetection;
			
			_draggingJoint.connectedBody = null;
			
			if (throwObject)
			{
				// VelocityChange ignores mass, so every thrown object leaves at 6 units per second
				// along the player's facing.
				_draggingObject.rigidbody.AddForce(_transform.forward * 6.0f, ForceMode.VelocityChange);
			}
			
			_draggingObject = null;
		}
		
		_isBusy = false;
		_isDragging = false;
		_playerInventory.IsBusy = false;
		
		if (Singleton<MainMenu>.Instance)
		{
			Singleton<MainMenu>.Instance.CanOpen = true;
		}
	}
	
	/// <summary>
	/// Sets collision ignoring between each of the object's colliders and the player's collider;
	/// passing true ignores the pairs and false restores them.
	/// </summary>
	private void DisableCollisionsWithPlayerForObject(InteractiveObject io, bool disabled)
	{
		for (int i = 0; i < io.AllColliders.Length; ++i)
		{
			Physics.IgnoreCollision(io.AllColliders[i], _playerMovement.collider, disabled);
		}
	}

	private bool _isLooking = false;

	private bool _isBusy = false;
	
	/// <summary>
	/// While placing, UseItem confirms only if CanPlace is true, and DragObject always cancels.
	/// _isBusy is cleared on either exit so Update resumes the frame after.
	/// </summary>
	private IEnumerator PlaceConstructionObject()
	{		
		_isBusy = true;
		
		_isPlacing = true;
		
		bool cancelConstruction = false;
		
		_constructingObject.IsPlacing = true;
		
		_constructingObject.DisablePhysics();
		
		// Interpolation and collision mode are stored so they can be restored after the object is
		// placed.
		RigidbodyInterpolation interpolation = _constructingObject.rigidbody.interpolation;
		
		CollisionDetectionMode collisionDetection = _constructingObject.rigidbody.collisionDetectionMode;
		
		_constructingObject.rigidbody.interpolation = RigidbodyInterpolation.Extrapolate;
		_constructingObject.rigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
		
		_constructingObject.rigidbody.isKinematic = false;
		
		while (_isPlacing)
		{
			if (Singleton<MainMenu>.Instance)
			{
				Singleton<MainMenu>.Instance.CanOpen = false;
			}
			
			_playerInventory.IsBusy = true;
			
			if (CInput.GetButtonDown("UseItem"))
			{
				if (_constructingObject.CanPlace)
				{
					_isBusy = false;
					_isPlacing = false;
				}
			}
			else if (CInput.GetButtonDown("DragObject"))
			{
				_isBusy = false;
				_isPlacing = false;
				
				cancelConstruction = true;
			}
			
			yield return null;
		}
		
		// On cancel, CancelConstruction restores the hidden materials. On confirm, physics and
		// material are restored, the object is placed, and the backups are destroyed.
		if (_constructingObject)
		{
			if (cancelConstruction)
			{
				CancelConstruction();
			}
			else
			{
				_constructingObject.IsPlacing = false;
				_constructingObject.ResetMaterial();
				
				_constructingObject.EnablePhysics();
				
				_constructingObject.Place();
				
				_constructingObject.rigidbody.interpolation = interpolation;
				_constructingObject.rigidbody.collisionDetectionMode = collisionDetection;
				
				// Tell anyone who needs to know that the object has been placed!
				TriggerConstructionPlacingEvent();
				
				ResetHighlightColor();
				
				ConfirmConstruction(_constructingObject.transform.position);
				
				// In Building mode, each confirmed placement costs a held hammer one durability
				// point.
				if (State == CraftingState.Building &&				// If we are building
					_playerInventory.HoldingObject  && 				// If we are holding an object
					_playerInventory.HoldingObject is InteractiveObject_HAMMER)	// It is a hammer
				{
					--_playerInventory.HoldingObject.DurabilityPoints;	// Use durability
				}
				
				// Backups are destroyed only now, because until this point a cancel still needs
				// them.
				for (int i = 0; i < _backupCraftedItemItems.Count; ++i)
				{
					BravaNia.Destroy(_backupCraftedItemItems[i].gameObject);
				}
			}
		}
		
		_playerInventory.IsBusy = false;
		
		if (Singleton<MainMenu>.Instance)
		{
			Singleton<MainMenu>.Instance.CanOpen = true;
		}
	}
	#endregion

	#region Private Methods
	/// <summary>
	/// Destroys the placing object and brings the hidden materials back in a ring around where it
	/// stood. With 4 backups the angles are 0, 90, 180 and 270 degrees and the radius is 4 × 0.1 =
	/// 0.4. Item 1 lands 0.4 along x, and each item is raised 0.3.
	/// </summary>
	public void CancelConstruction()
	{
		BravaNia.Destroy(_constructingObject.gameObject);
		
		for (int i = 0; i < _backupCraftedItemItems.Count; ++i)
		{
			InteractiveObject backupObject = _backupCraftedItemItems[i];
			
			backupObject.gameObject.SetActive(true);
			
			backupObject.EnablePhysics();
			
			float numObjects = (float)_backupCraftedItemItems.Count;
			
			float stepSize = 360.0f / numObjects * i;
			
			float additionalSpacing = numObjects * 0.1f;
			
			Vector3 spawnPoint = _constructingObject.transform.position;
			
			spawnPoint.x += additionalSpacing * Mathf.Sin(stepSize * Mathf.Deg2Rad);
			spawnPoint.z += additionalSpacing * Mathf.Cos(stepSize * Mathf.Deg2Rad);
			
			spawnPoint.y += 0.3f;
			
			backupObject.rigidbody.position = spawnPoint;
		}
		
		ClearCollection();
		
		ResetHighlightColor();
		
		_audioManager.PlaySound(_buildCancellationSound, _buildCancellationSoundVolume, true);
	}
	
	/// <summary>
	/// Reused buffer of the collected ingredient types; cleared at the start of each
	/// CheckConstructingCombos.
	/// </summary>
	private List<InteractiveObjectType> _currentMaterials = new List<InteractiveObjectType>(100);
	
	/// <summary>
	/// Keeps the combinations whose required materials are all present in the collection, counting
	/// duplicates. Matches are stored sorted from fewest materials up. An empty collection returns
	/// false without touching the previous matches.
	/// </summary>
	private bool CheckConstructingCombos()
	{
		if (_constructingCollection.Count == 0)
		{
			return false;
		}
		
		_currentMaterials.Clear();
		_constructableCombinations.Clear();
		
		for (int i = 0; i < _constructingCollection.Count; ++i)
		{
			_currentMaterials.Add(_constructingCollection[i].Type);
		}
		
		List<ConstructionCombination> constructionCombos = State == CraftingState.Crafting ? _craftingCombinations : _buildingCombinations;
		
		constructionCombos.
			Slinq().
			Where((combination, currentMaterials) => {
			// Quick reject: a combination needing more items than were collected can never match.
			// For an extension this count includes the extended object.
			if (combination.Materials.Count > currentMaterials.Count)
			{
				return false;
			}
			
			/*
			 * `skipCount` ignores the first material, if the combination is an extension,
			 * because it is the object being extended; its presence is checked separately.
			 */
			int skipCount = combination.IsExtension ? 1 : 0;
			
			bool allMaterialsPresent = true;
			
			// Groups the required types so each distinct type is checked once against its count.
			// For example, Wood, Wood, Rope matches a collection of Wood, Rope, Wood, Stone, but
			// fails with only one Wood.
			combination.Materials.Slinq().
				Skip(skipCount).
				ToLookup(uniqueMaterial => uniqueMaterial).
				SlinqAndDispose().
				ForEach((uniqueMaterial, current) => {
					if (uniqueMaterial.values.Count() > current.Slinq().Where((material, unique) => { return material == unique; }, uniqueMaterial.key).Count())
					{
						allMaterialsPresent = false;
					}
					return;
				}
				, currentMaterials);
			
			// An extension also needs its first material, the object being extended, present at
			// least once.
			if (combination.IsExtension)
			{
				return allMaterialsPresent && currentMaterials.Slinq().Contains(combination.Materials[0]);
			}
			else
			{
				return allMaterialsPresent;
			}
		}, _currentMaterials).
			OrderBy((combination) => { return combination.Materials.Count; }).
			ForEach((combination, constructable) => {
				constructable.Add(combination);
				return;
			}, _constructableCombinations);
		
		return _constructableCombinations.Count > 0;
	}
	
	/// <summary>
	/// Construct the specified combination.
	/// </summary>
	/// <param name='combination'>
	/// A construction combination; what items you need to have and what you'll get when you combine them.
	/// </param> 
	public void Construct(ConstructionCombination combination)
	{
		// Taken before anything is hidden or destroyed; the new object is spawned at the
		// ingredients' centre.
		Vector3 averagePosition = GetAveragePosition();
		_backupCraftedItemItems.Clear();
		
		int skipValue = 0;
		
		if (combination.IsExtension || combination.IsModifier)
		{
			skipValue = 1;
		}
		
		// Picks one collection item per required material and never reuses an item. For Wood,
		// Wood, the second search skips the Wood already taken and finds the next one. A material
		// with no free item is skipped silently.
		for (int i = skipValue; i < combination.Materials.Count; ++i)
		{
			int indexFound =
				_constructingCollection.FindIndex(
				item => 	
					(item.Type == combination.Materials[i]  &&		// If the item is of the correct type
						!_backupCraftedItemItems.Slinq().Contains(item)));	// And not already added to _backupCraftedItemItems
			
			if (indexFound != -1)
			{
				_backupCraftedItemItems.Add(_constructingCollection[indexFound]);
			}
		}
		
		for (int i = 0; i < _backupCraftedItemItems.Count; ++i)
		{
			_backupCraftedItemItems[i].DisablePhysics();
			_backupCraftedItemItems[i].gameObject.SetActive(false);
		}
		// A modifier changes an existing structure of its first material type in place. Its other
		// materials are destroyed immediately, since no placement step can cancel it.
		if (combination.IsModifier)
		{	
			int indexFound =
			_constructingCollection.FindIndex(
				item => 	
				(item.Type == combination.Materials[0]));
			
			if (indexFound != -1)
			{
				ConstructionObject constructionObject =
					_constructingCollection[indexFound].GetComponent<ConstructionObject>();
				
				// Should nearly definitely be a construction object!
				if (constructionObject)
				{
					constructionObject.ModifyStructure();
					ConfirmConstruction(constructionObject.transform.position);
					
					ClearCollection();
					
					for (int i = 0; i < _backupCraftedItemItems.Count; ++i)
					{	// Destroy the other materials
						BravaNia.Destroy(_backupCraftedItemItems[i].gameObject);
					}
				}
			}
		}
		else	// IF NOT A MODIFIER
		{
			GameObject constructedObject = (GameObject)Instantiate(combination.Prefab, averagePosition, Quaternion.identity);
			
			// A placeable result goes through PlaceConstructionObject and keeps its backups until
			// placed. A non-placeable result consumes its materials at once.
			if (combination.IsPlaceable)
			{
				_constructingObject = constructedObject.GetComponent<ConstructionObject>();
				
				if (_constructingObject)
				{
					StartCoroutine(PlaceConstructionObject());
				}
			}
			else
			{
				for (int i = 0; i < _backupCraftedItemItems.Count; ++i)
				{
					BravaNia.Destroy(_backupCraftedItemItems[i].gameObject);
				}
				
				ConfirmConstruction(averagePosition);
			}
			
			ClearCollection();
			
			ResetHighlightColor();
		}
	}
	
	/// <summary>
	/// Plays the confirmation sound and, if a particle system is assigned, moves it to the given
	/// position before playing it.
	/// </summary>
	private void ConfirmConstruction(Vector3 position)
	{
		_audioManager.PlaySound(_buildConfirmationSound, _buildConfirmationSoundVolume, true);
		
		if (_buildConfirmationParticles)
		{
			_buildConfirmationParticles.GetComponent<Transform>().position = position;
			_buildConfirmationParticles.Play();
		}
	}
	
	/// <summary>
	/// Gets the average position of all the items in the current construction collection
	/// </summary>
	/// <returns>The average position.</returns>
	private Vector3 GetAveragePosition()
	{
		// An empty collection returns the zero vector; for objects at (0,0,0) and (2,0,4) the
		// result is (1,0,2).
		Vector3 averagePosition = Vector3.zero;
		
		if (_constructingCollection.Count > 0)
		{
			for (int i = 0; i < _constructingCollection.Count; ++i)
			{
				averagePosition += _constructingCollection[i].transform.position;
			}
			
			averagePosition /= (float)_constructingCollection.Count;
		}
		
		return averagePosition;
	}
	
	/// <summary>
	/// Cached singletons, looked up once in Start.
	/// </summary>
	private AudioManager _audioManager = null;
	private PlayerUI _playerUI = null;
	private PlayerMovement _playerMovement = null;
	private PlayerInventory _playerInventory = null;
	private Transform _transform = null;
	
	/// <summary>
	/// Set once in Start with integer division, so a 1920×1080 screen gives (960, 540). Every
	/// raycast goes through this point.
	/// </summary>
	private Vector3 _cursorPos;
	
	private void Start()
	{
		// Must come first: the State assignments below call SetHighlightColor, which needs the
		// placing material.
		InitializeShaders();
		InitializeInteractiveTypeDescriptionsLookup();
		
		_transform = GetComponent<Transform>();
		_draggingJointRigidbody = _draggingJoint.GetComponent<Rigidbody>();
		
		_cursorPos = new Vector3(Screen.width / 2, Screen.height / 2, 0.0f);
		
		_audioManager = Singleton<AudioManager>.Instance;
		_playerMovement = Singleton<PlayerMovement>.Instance;
		_playerInventory = Singleton<PlayerInventory>.Instance;
		_playerUI = Singleton<PlayerUI>.Instance;
		
		// Both files are read from under Application.dataPath.
		string buildCombinationPath = Application.dataPath + "/Data/Construction Combinations/Building/BuildingCombinations.json";
		string craftCombinationPath = Application.dataPath +   "/Data/Construction Combinations/Crafting/CraftingCombinations.json";
		
		LoadConstructionCombinationsFromFile(craftCombinationPath, out _craftingCombinations);
		LoadConstructionCombinationsFromFile(buildCombinationPath, out _buildingCombinations);
		// Assigning Building then Crafting ensures a real change to Crafting whatever the
		// serialized value. The crafting event, colour and collection clear always run at startup.
		State = PlayerCrafting.CraftingState.Building;
		State = PlayerCrafting.CraftingState.Crafting;
	}
	
	private void OnDestroy()
	{
		// The material was created at runtime, so it is destroyed here along with the component.
		BravaNia.DestroyImmediate(_placingObjectMaterial, false);
	}
	
	/// <summary>
	/// Initalizes the shaders.
	/// </summary>
	private void InitializeShaders()
	{
		// A missing shader is logged, and the material is still built from the lookup result.
		Shader placingObjectShader = Shader.Find("BravaNia/Skylight/Crafting/Special - Placing Object");

		if (!placingObjectShader)
		{
			Debug.LogError("PlayerCrafting::Start(): Error finding placing object shader.");
		}
		
		_placingObjectMaterial = new Material(placingObjectShader);

		_highlightColor = _craftingHighlightColor;
		
		// Sets the global rim colour and power that the highlight shaders read, starting from the
		// crafting colour.
		Shader.SetGlobalColor("_HighlightRimColor", _highlightColor.linear);
		Shader.SetGlobalFloat("_HighlightRimPower", _highlightRimPower);
	}
	
	private void InitializeInteractiveTypeDescriptionsLookup()
	{
		// Walks indices 0 to count−1 and casts each to the enum, so it covers the members whose
		// values are those indices. Only members with a DescriptionAttribute get an entry.
		for (int i = 0; i < System.Enum.GetNames(typeof(InteractiveObjectType)).Length; ++i)
		{
			var type = typeof(InteractiveObjectType);
			var memInfo = type.GetField(((InteractiveObjectType)i).ToString());
			var attributes = memInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);
			if (attributes.Length > 0)
			{
				_interactiveTypeDescriptionsLookup.Add((InteractiveObjectType)i, (attributes[0] as DescriptionAttribute).Description);
			}
		}
	}
	#endregion
	#region Data Loading
	/// <summary>
	/// Loads the construction combinations from file.
	/// </summary>
	/// <param name="path">The path to the construction combinations data file.</param>
	/// <param name="constructionCombinations">The loaded construction combinations.</param>
	private void LoadConstructionCombinationsFromFile(string path, out List<ConstructionCombination> constructionCombinations)
	{
		// A missing file yields an empty list, so that mode has no combinations rather than a null
		// list.
		if (!File.Exists(path))
		{
			Debug.LogError("PlayerCrafting::LoadConstructionCombinationsFromFile(): File does not exist.", this);
			
			constructionCombinations = new List<ConstructionCombination>();
			return;
		}
		
		JObject jObject = null;
		
		using (StreamReader reader = new StreamReader(path))
		{
			jObject = new JObject(reader.ReadToEnd());
		}
		
		if (null == jObject || jObject.Type == JObject.FieldType.NULL || null == jObject.Children)
		{
			Debug.LogError("PlayerCrafting::LoadConstructionCombinationsFromFile(): Error loading construction combinations from file. Data was null or empty.", this);
			
			constructionCombinations = new List<ConstructionCombination>();
			return;
		}
		
		List<ConstructionCombination> newConstructionCombinations = new List<ConstructionCombination>();
		
		foreach (JObject jChild in jObject.Children)
		{
			try
			{
				ConstructionCombination construction = new ConstructionCombination();
				construction.Load(jChild);				
				newConstructionCombinations.Add(construction);
			}
			catch (JSerializerException serializerException)
			{
				Debug.LogError("PlayerCrafting::LoadConstructionCombinationsFromFile(): Error loading crafting combinations file.\nPlayerCrafting has been disabled.\n\n" + serializerException.ToString(), this);
				
				enabled = false;
			}
		}
		
		constructionCombinations = newConstructionCombinations;
		
		// Ensure the prefabs exist at the specified asset names
		for (int i = 0; i < constructionCombinations.Count; ++i)
		{
			ConstructionCombination construction = constructionCombinations[i];
			
			// A non-modifier without a prefab name is removed. Stepping i back keeps the next
			// entry at the same index from being skipped.
			if (string.IsNullOrEmpty(construction.PrefabAssetName) && !construction.IsModifier)
			{
				Debug.LogError("PlayerCrafting::LoadConstructionCombinationsFromFile(): [" + construction.Name + "] construction combination's prefab asset path name, [" + construction.PrefabAssetName + "] could not be found in Resources.\n'" + construction.Name + "' has been removed from construction combinations.", this);
				constructionCombinations.Remove(construction);
				--i;
				continue;
			}
			else
			{
				// Modifiers may have no prefab, since they change an existing structure instead of
				// spawning one.
				if (string.IsNullOrEmpty(construction.PrefabAssetName))
				{
					continue;
				}
				
				// Resources.Load takes a path without the extension, so "Table.prefab" becomes
				// "Table".
				string prefabAssetName = construction.PrefabAssetName.Replace(".prefab", string.Empty);
				construction.Prefab = Resources.Load(prefabAssetName) as GameObject;

				// A prefab that cannot be loaded removes the combination the same way. Modifiers
				// are exempt.
				if (!construction.Prefab && !construction.IsModifier)
				{
					Debug.LogError("PlayerCrafting::LoadConstructionCombinationsFromFile(): [" + construction.Name + "] construction combination's prefab: [" + construction.PrefabAssetName + "] could not be found in Resources.\n'" + construction.Name + "' has been removed from construction combinations.", this);
					constructionCombinations.Remove(construction);
					--i;
					continue;
				}
			}
		}
	}
	#endregion
}
