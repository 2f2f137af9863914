/*
 * Provides the shared state and behaviour of interactive world objects on top of StrandedObject.
 * Awake caches components and player singletons, builds plain and highlighted copies of every
 * renderer's materials, and rebuilds the interaction mask so it can be indexed by object type.
 * Interact and use requests run as coroutines that check the mask and the water state, play arm
 * animations, and then call overridable event methods; these play combo audio and can damage
 * another object. Damage wears down health and durability and ends in Destroy, which either splits
 * the object into scattered pieces or removes it through the player inventory. Save and Load write
 * and read the same keys for components, batching, cooking or burning, and the capability flags.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Smooth.Slinq;
using Prinelix.Serialization.Json;

// *** WARNING: do not add functionality to this
// unless it is something you want to apply to
// all children of this class. This also means 
// *ALL* interactive objects, including ones 
// that may not be visible right now ***
public class InteractiveObject : StrandedObject
{
	// Serialized members
	[SerializeField] private HoldingPosition _holdingPosition;
	/// <summary>
	/// Read-only to other classes; nothing in this class assigns it after serialization.
	/// </summary>
	[SerializeField] private InteractiveObjectClassification _classification;
	[SerializeField] private string _description;
    [SerializeField] private bool _canPickup;
    [SerializeField] private bool _canDrag;
	[SerializeField] private bool _canUse;
	[SerializeField] private bool _canUseUnderwater;
    [SerializeField] private bool _canUseOnObjects;
	[SerializeField] private bool _canDamage;
	[SerializeField] private bool _isInteractive;
	/// <summary>
	/// When false, an item whose durability runs out is kept as an unusable "empty" variant instead
	/// of being destroyed.
	/// </summary>
	[SerializeField] private bool _destroyOnEmpty = true;
	/// <summary>
	/// Built once in Awake from the descriptor and DisplayName, so a later change to DisplayName is
	/// not reflected here.
	/// </summary>
	private string _emptyDisplayName;
	[SerializeField] private string _emptyDisplayNameDescriptor = "Empty";
    
	// Other members
	private bool _isPickedUp;
	private bool _isDragging;
    private bool _isStabbed;
    private bool _isMovingPlatform;
    private bool _isInWater;
   
	/// <summary>
	/// An invincible object never loses durability when it damages something, although it still
	/// deals damage.
	/// </summary>
	[SerializeField] private bool _invincible;
	/// <summary>
	/// Counts successful hits on damageable objects; DamageObject subtracts one per hit, not the
	/// damage amount.
	/// </summary>
	[SerializeField] private float _durabilityPoints;
	/// <summary>
	/// Snapshot of the serialized durability taken in Awake, before any Load overwrites the current
	/// value.
	/// </summary>
	private float _originalDurabilityPoints;
	/// <summary>
	/// Gates non-loopable use animations so they play only once per Hold call; PreUse sets it and
	/// Hold clears it.
	/// </summary>
	private bool _usedOnce;
	[SerializeField] private float _damage;

	// Serialized members
	[SerializeField] private float _waterDrag = 5f;
	private float _originalDrag;
	private float _originalAngularDrag;
	/// <summary>
	/// Tracks the drag the object should have in or out of water, even while the rigidbody's own
	/// drag is left alone because the object is the crafting hit object.
	/// </summary>
	private float _currentDrag;
	private float _currentAngularDrag;

	[SerializeField] private bool _swimAnimation;
	[SerializeField] private bool _swimItemMask;

	/// <summary>
	/// Loopable animations replay on every use; non-loopable ones play once and later uses only
	/// wait for the clip length.
	/// </summary>
	[SerializeField] private bool _loopableAnimation = true;
	[SerializeField] private float _useAnimationSpeed = 1f;
	[SerializeField] private float _interactAnimationSpeed = 1f;
	/// <summary>
	/// Delay passed to the arm animation before the use event callback fires.
	/// </summary>
	[SerializeField] private float _animationCallbackDelay = 0.3f;
	[SerializeField] private bool _unmuffled;

	[SerializeField] private AudioClip _attachSound;

	/// <summary>
	/// True while renderers share pooled material copies; BreakMaterialBatching clears it, and Save
	/// and Load persist it.
	/// </summary>
	private bool _batched = true;

	// Private playerManager members
	private PlayerCrafting _playerCrafting;
	private AudioManager _audioManager;
	private PlayerStatistics _playerStats;
	private PlayerMovement _playerMovement;
	private PlayerInventory _playerInventory;

	// Private transform members
	private GameObject _gameObject;
	private Transform _transform;
	private Transform _transformParent;

	// Private rendering members
	private Rigidbody _rigidbody;
	private List<Collider> _colliders;
	private Collider[] _allColliders;
	private Renderer[] _renderers;
	/// <summary>
	/// Parallel to _renderers: entry i holds one copy per shared material of renderer i.
	/// HighlightMaterial and ResetMaterial rely on this index match.
	/// </summary>
	private Material[][] _originalMaterials;
	private Material[][] _highlightedMaterials;
	/// <summary>
	/// Shader keyword sets assigned to the material copies to switch the highlight variant on or
	/// off.
	/// </summary>
	public static readonly string[] highlightOn = { "HIGHLIGHT_ON" };
	public static readonly string[] highlightOff = { "HIGHLIGHT_OFF" };

	// Other component members
	private Burning _burning;
	private Cooking _cooking;
	private LODGroup _lodGroup;
	private Buoyancy _buoyancy;

	/// <summary>
	/// Created on first access when the serialized value is missing, so callers never receive null.
	/// </summary>
	public HoldingPosition holdingPosition
	{
		get 
		{ 
			if (_holdingPosition == null)
				_holdingPosition = new HoldingPosition();
			return _holdingPosition;
		}
		set { _holdingPosition = value; }
	}

	public InteractiveObjectClassification Classification
	{
		get { return _classification; }
	}

	public string Description 
	{ 
		get { return _description; }
		set { _description = value; }
	}

	public bool CanPickup 
	{ 
		get { return _canPickup; }
		set { _canPickup = value; }
	}

	public bool CanDrag 
	{ 
		get { return _canDrag; }
		set { _canDrag = value; }
	}

	public bool CanUse 
	{ 
		get { return _canUse; }
		set { _canUse = value; }
	}

	public bool CanUseUnderwater 
	{ 
		get { return _canUseUnderwater; }
		set { _canUseUnderwater = value; }
	}

    public bool CanUseOnObjects
    {
        get { return _canUseOnObjects; }
        set { _canUseOnObjects = value; }
    }

	public bool CanDamage
	{
		get { return _canDamage; }
		set { _canDamage = value; }
	}

	public bool IsInteractive
	{
		get { return _isInteractive; }
		set { _isInteractive = value; }
	}

	public bool DestroyOnEmpty 
	{ 
		get { return _destroyOnEmpty; }
		set { _destroyOnEmpty = value; }
	}

	public string EmptyDisplayName 
	{ 
		get { return _emptyDisplayName; }
		set { _emptyDisplayName = value; }
	}

	public string EmptyDisplayNameDescriptor 
	{ 
		get { return _emptyDisplayNameDescriptor; }
		set { _emptyDisplayNameDescriptor = value; }
	}

	public bool IsPickedUp 
	{ 
		get { return _isPickedUp; }
		set { _isPickedUp = value; }
	}

	public bool IsDragging 
	{ 
		get { return _isDragging; }
		set { _isDragging = value; }
	}

    public bool IsStabbed
    {
        get { return _isStabbed; }
        set { _isStabbed = value; }
    }

    public bool IsMovingPlatform
    {
        get { return _isMovingPlatform; }
        set { _isMovingPlatform = value; }
    }

	public bool IsInWater 
	{ 
		get { return _isInWater; }
	}

    public bool Invincible
    {
        get { return _invincible; }
    }

    public float DurabilityPoints
    {
        get { return _durabilityPoints; }
        set { _durabilityPoints = value; }
    }

    public float OriginalDurabilityPoints
    {
        get { return _originalDurabilityPoints; }
    }

    public bool UsedOnce
    {
        get { return _usedOnce; }
        set { _usedOnce = value; }
    }

	public float damage
	{
		get { return _damage; }
		set { _damage = value; }
	}

	public float OriginalDrag 
	{ 
		get { return _originalDrag; }
		set { _originalDrag = value; }
	}

	public float OriginalAngularDrag 
	{ 
		get { return _originalAngularDrag; }
		set { _originalAngularDrag = value; }
	}

	public float CurrentDrag 
	{ 
		get { return _currentDrag; }
		set { _currentDrag = value; }
	}

	public float CurrentAngularDrag 
	{ 
		get { return _currentAngularDrag; }
		set { _currentAngularDrag = value; }
	}

	public bool SwimAnimation 
	{ 
		get { return _swimAnimation; }
		set { _swimAnimation = value; }
	}

	public bool SwimItemMask 
	{ 
		get { return _swimItemMask; }
		set { _swimItemMask = value; }
	}

	public bool LoopableAnimation 
	{
		get { return _loopableAnimation; }
	}

	public float UseAnimationSpeed 
	{ 
		get { return _useAnimationSpeed; }
		set { _useAnimationSpeed = value; }
	}

	public float InteractAnimationSpeed 
	{ 
		get { return _interactAnimationSpeed; }
		set { _interactAnimationSpeed = value; }
	}

	public float AnimationCallbackDelay 
	{ 
		get { return _animationCallbackDelay; }
	}

	public bool Unmuffled
	{
		get { return _unmuffled; }
		set { _unmuffled = value; }
	}
		
	public AudioClip AttachSound 
	{ 
		get { return _attachSound; }
		set { _attachSound = value; }
	}
		
	public PlayerCrafting playerCrafting 
	{
		get { return _playerCrafting; }
		set { _playerCrafting = value; }
	}

	public AudioManager audioManager 
	{
		get { return _audioManager; }
		set { _audioManager = value; }
	}

	public PlayerStatistics playerStats
	{
		get { return _playerStats; }
		set { _playerStats = value; }
	}

	public PlayerMovement playerMovement 
	{
		get { return _playerMovement; }
		set { _playerMovement = value; }
	}

	/// <summary>
	/// Hides an inherited member of the same name with the inventory singleton cached in Awake.
	/// </summary>
	public new PlayerInventory playerInventory
	{
		get { return _playerInventory; }
		set { _playerInventory = value; }
	}

	/// <summary>
	/// Cached wrappers that hide the inherited component accessors so repeated access does not look
	/// the component up again; Awake fills the caches.
	/// </summary>
	public new GameObject gameObject
	{ 
		get 
		{ 
			if(_gameObject == null)
				_gameObject = base.gameObject;
			return _gameObject; 
		}
	}
	
	public new Transform transform
	{ 
		get 
		{ 
			if(_transform == null)
				_transform = GetComponent<Transform>();
			return _transform; 
		}
	}

	public Transform TransformParent 
	{ 
		get { return _transformParent; }
		set { _transformParent = value; }
	}

	/// <summary>
	/// Subclasses may replace the cached rigidbody through the protected setter.
	/// </summary>
	public new Rigidbody rigidbody 
	{ 
		get 
		{ 
			if(_rigidbody == null)
				_rigidbody = GetComponent<Rigidbody>();
			return _rigidbody; 
		}
		protected set { _rigidbody = value; }
	}

	/// <summary>
	/// Only colliders on this object's own transform; child colliders are only in AllColliders.
	/// </summary>
	public List<Collider> colliders 
	{
		get { return _colliders; }
		set { _colliders = value; }
	}

	public Collider[] AllColliders
	{ get { return _allColliders; } }

	public Renderer[] renderers 
	{
		get { return _renderers; }
		set { _renderers = value; }
	}

	public Material[][] originalMaterials 
	{ 
		get { return _originalMaterials; }
		set { _originalMaterials = value; }
	}

	public Material[][] highlightedMaterials 
	{ 
		get { return _highlightedMaterials; }
		set { _highlightedMaterials = value; }
	}

	public Burning Burning 
	{ 
		get { return _burning; }
		set { _burning = value; }
	}

	public Cooking Cooking 
	{ 
		get { return _cooking; }
		set { _cooking = value; }
	}

	/// <summary>
	/// Sets up caches in an order the later steps depend on: renderers must exist before
	/// BatchMaterials, and a Rigidbody must be present because its drag is read right away. The
	/// player singletons are cached here for use by interaction, water and physics methods.
	/// </summary>
	protected virtual void Awake()
	{
		_gameObject = base.gameObject;
		_transform = GetComponent<Transform>();
		_rigidbody = GetComponent<Rigidbody>();
		_renderers = GetComponentsInChildren<Renderer>(true);

		_originalDrag = _rigidbody.drag;
		_originalAngularDrag = _rigidbody.angularDrag;
		_currentDrag = _originalDrag;
		_currentAngularDrag = _originalAngularDrag;

		// Health and durability are recorded as originals before any saved state is loaded over
		// them.
		OriginalHealthPoints = HealthPoints;
		_originalDurabilityPoints = _durabilityPoints;
		// For example, the default descriptor gives "Empty" followed by a space and the display
		// name.
		_emptyDisplayName = _emptyDisplayNameDescriptor + " " + DisplayName;

		_lodGroup = GetComponent<LODGroup>();
		_buoyancy = GetComponent<Buoyancy>();

		// Replaces each renderer's shared materials with pooled unhighlighted copies, so Deselect
		// in Start has arrays to switch between.
		BatchMaterials(false);

		_colliders = new List<Collider>();
		_colliders.AddRange(_transform.GetComponents<Collider>());
		_allColliders = _transform.GetComponentsInChildren<Collider>(true);

        _audioManager = Singleton<AudioManager>.Instance;
        _playerMovement = Singleton<PlayerMovement>.Instance;
        _playerInventory = Singleton<PlayerInventory>.Instance;
		_playerCrafting = Singleton<PlayerCrafting>.Instance;
        _playerStats = Singleton<PlayerStatistics>.Instance;

		// Must run before any Interact or Use request, because those index the mask by object
		// type.
		CheckInteractionMask();
	}

	/// <summary>
	/// Parenting runs before Deselect, so a fresh or loaded object starts under its container with
	/// plain materials.
	/// </summary>
	protected virtual void Start()
	{
		Parent();
		Deselect();
	}

	public virtual void Select()
	{
		HighlightMaterial(true);
	}

	public virtual void Deselect()
	{
		HighlightMaterial(false);
	}

	/// <summary>
	/// Called when the object is equipped or put away. Holding sets the arm idle clip for this type
	/// when one exists, and in both cases the use-once flag is reset so the next non-loopable use
	/// plays its animation again.
	/// </summary>
	public virtual void Hold(bool holding)
	{
		if(holding)
		{
            AnimationClip animClip = Singleton<AnimationManager>.Instance.GetIdleAnimation(Type);
            if (animClip)
            {
                Singleton<ArmsAnimation>.Instance.SetItemAnimation(animClip, _swimAnimation, _swimItemMask);
            }
		}
		
        if (_lodGroup)
        {
            // LOD level 0 keeps the held item at full detail; -1 gives control back to the LOD
            // group's automatic selection.
            _lodGroup.ForceLOD(holding ? 0 : -1);
        }

		_usedOnce = false;
	}

	/// <summary>
	/// Only an object without a parent is reparented. It uses the stored TransformParent when set;
	/// otherwise the game state decides, with menu and intro leaving it at the scene root and new
	/// or loaded games placing it under the terrain's dumped container. Other states leave the
	/// stored parent unchanged.
	/// </summary>
	public virtual void Parent()
	{
		if(!_transform.parent)
		{
			if(!_transformParent)
			{
				switch(Game.State)
				{
				case GameState.MAIN_MENU:
				case GameState.INTRO:
					_transformParent = null;
					break;
				case GameState.NEW_GAME:
				case GameState.LOAD_GAME:
					_transformParent = Singleton<TerrainGeneration>.Instance.DumpedContainerTransform;
					break;
				}
			}
			_transform.parent = _transformParent;
		}
	}

	/// <summary>
	/// Starts the interaction as a coroutine. With a target object it runs the mask-checked object
	/// interaction; without one it runs the plain interaction. Both paths clear the inventory's
	/// busy flag when done.
	/// </summary>
	public void Interact_(InteractiveObject io = null)
	{
		IEnumerator coroutine;
		if(io)
		{
			coroutine = InteractWithObject_Sequence(io);
		}
		else
		{
			coroutine = Interact_Sequence();
		}

		StartCoroutine(coroutine);
	}

	/// <summary>
	/// Default interaction only plays this type's combo sound; subclasses override it for real
	/// behaviour.
	/// </summary>
	protected virtual void Interact()
	{
		Singleton<AudioManager>.Instance.PlayComboAudio(Type, true);	
	}

	/// <summary>
	/// Plays the pair sound for this type and the target type, then runs the plain interaction as
	/// well.
	/// </summary>
	protected virtual void InteractWithObject(InteractiveObject io)
	{
		Singleton<AudioManager>.Instance.PlayComboAudio(Type, io.Type, true);
		Interact();
	}

	private IEnumerator Interact_Sequence()
	{
		Interact();
		_playerInventory.IsBusy = false;
		yield break;
	}

	private IEnumerator InteractWithObject_Sequence(InteractiveObject io)
	{
		// The mask is indexed by the target's enum value, which matches list position because
		// CheckInteractionMask rebuilds the list in enum order. A masked target still clears the
		// busy flag so the inventory is not left locked.
		if(!InteractionMask[(int)io.Type].Value)
		{
			_playerInventory.IsBusy = false;
			yield break;
		}

		InteractWithObject(io);
		_playerInventory.IsBusy = false;
		yield break;
	}

	/// <summary>
	/// Returns the started coroutine so a caller can yield on it and wait until the use animation
	/// or wait has finished.
	/// </summary>
	public Coroutine Use(InteractiveObject io = null)
	{
		IEnumerator coroutine;
		if(io)
		{
			coroutine = UseOnObject_Sequence(io);
		}
		else
		{
			coroutine = Use_Sequence();
		}

		return StartCoroutine(coroutine);
	}

	protected virtual void UseEvent()
	{
		// A use without a target pairs this type with BASE for the sound lookup.
		Singleton<AudioManager>.Instance.PlayComboAudio(Type, InteractiveObjectType.BASE, true);	
	}

	/// <summary>
	/// A use on an object plays the pair sound and, for damaging items, applies damage to the
	/// target through DamageObject.
	/// </summary>
	protected virtual void UseOnObjectEvent(InteractiveObject io)
	{
		Singleton<AudioManager>.Instance.PlayComboAudio(Type, io.Type, true);

		if (_canDamage)
		{
			DamageObject(io);
		}
	}

	private IEnumerator Use_Sequence()
	{
		// Use is refused when the player is in water and not floating, i.e. submerged, unless the
		// item allows underwater use.
		if(!_canUseUnderwater && !_playerMovement.isFloating && _playerMovement.inWater)
			yield break;
		
		yield return PreUse();
	}

	private IEnumerator UseOnObject_Sequence(InteractiveObject io)
	{
		// A target masked out for this type ends the use at once, before the water check.
		if(!InteractionMask[(int)io.Type].Value)
		{
			yield break;
		}

		if(!_canUseUnderwater && !_playerMovement.isFloating && _playerMovement.inWater)
			yield break;

		yield return PreUseOnObject(io);
	}

	/// <summary>
	/// Looks up the animation for this type paired with BASE. With no clip it returns null, so a
	/// caller yielding on it waits a single frame and UseEvent never fires. Loopable clips play
	/// with the event callback every time; non-loopable clips do so only on the first use after
	/// Hold, and later uses only wait the clip's length.
	/// </summary>
	protected virtual Coroutine PreUse()
	{
		AnimationClip animClip = Singleton<AnimationManager>.Instance.GetAnimation(Type, InteractiveObjectType.BASE);
        if (animClip)
        {
            if (_loopableAnimation)
            {
                return StartCoroutine(Singleton<ArmsAnimation>.Instance.PlayUseAnimation(animClip, _useAnimationSpeed, _animationCallbackDelay, UseEvent));
            }

            if (!_usedOnce)
            {
                _usedOnce = true;
                return StartCoroutine(Singleton<ArmsAnimation>.Instance.PlayUseAnimation(animClip, _useAnimationSpeed, _animationCallbackDelay, UseEvent));
            }
            else
            {
                return StartCoroutine(WaitForAnimationLength(animClip.length));
            }
            
        }
        return null;
	}

	/// <summary>
	/// Same flow as PreUse, but the clip is looked up for this type paired with the target's type,
	/// and the callback passes the target on to UseOnObjectEvent.
	/// </summary>
	protected virtual Coroutine PreUseOnObject(InteractiveObject io)
	{
        AnimationClip animClip = Singleton<AnimationManager>.Instance.GetAnimation(Type, io.Type);
        if (animClip)
        {
            if (_loopableAnimation)
            {
                return StartCoroutine(Singleton<ArmsAnimation>.Instance.PlayUseAnimation(animClip, _useAnimationSpeed, _animationCallbackDelay, () => UseOnObjectEvent(io)));
            }

            if (!_usedOnce)
            {
                _usedOnce = true;
                return StartCoroutine(Singleton<ArmsAnimation>.Instance.PlayUseAnimation(animClip, _useAnimationSpeed, _animationCallbackDelay, () => UseOnObjectEvent(io)));
            }
            else
            {
                return StartCoroutine(WaitForAnimationLength(animClip.length));
            }
        }
        return null;
	}

	protected IEnumerator WaitForAnimationLength(float length)
	{
		yield return new WaitForSeconds(length);
	}

    /// <summary>
    /// HealthPoints comes from the base class; at zero or below the object goes through Destroy, so
    /// it may split instead of vanishing.
    /// </summary>
    public virtual void Damage(float damage)
    {
        HealthPoints -= damage;
        if (HealthPoints <= 0f)
            Destroy();
    }

	/// <summary>
	/// Only a damageable target takes damage and plays its damage sound. Each hit then costs this
	/// item one durability point unless it is invincible. For example, with durability 3 the third
	/// hit brings it to 0; the item is then destroyed, or if DestroyOnEmpty is false it is kept and
	/// renamed to its empty name, with both use flags turned off.
	/// </summary>
	public virtual void DamageObject(InteractiveObject io)
	{
  		if(io.IsDamageable)
  		{
  			audioManager.PlaySound(io.DamageSound, 1f, !_unmuffled);
  			
			io.Damage(_damage);

            if (!_invincible)
            {
                _durabilityPoints--;
                if (_durabilityPoints <= 0)
                {
                    if (!_destroyOnEmpty)
                    {
                        // Clamped to exactly zero so a kept empty item never shows negative
                        // durability.
                        _durabilityPoints = 0;
                        DisplayName = _emptyDisplayName;
                        _canUse = false;
                        _canUseOnObjects = false;
                    }
                    else
                    {
                        this.Destroy();
                    }
                }
            }
  		}
	}

    /// <summary>
    /// A splittable object splits first. Split clears _canSplit and calls Destroy again, which then
    /// removes and destroys the object through the inventory.
    /// </summary>
    public virtual void Destroy()
    {
        if (_canSplit)
        {
            Split();
        }
        else
        {
            playerInventory.RemoveAndDestroyObject(this);
        }
    }

	/// <summary>
	/// Does nothing when highlighting is turned off in the options, so the materials stay as they
	/// are. Otherwise renderer i switches to its highlighted or original set from the arrays built
	/// by the batching methods.
	/// </summary>
	public virtual void HighlightMaterial(bool val)
	{
		if(!Options.GeneralSettings.ShowHighlighting)
			return;

		for(int i = 0; i < _renderers.Length; ++i)
		{
			_renderers[i].sharedMaterials = val ? _highlightedMaterials[i] : _originalMaterials[i];
		}
	}

	/// <summary>
	/// Gives every renderer a single-element array holding the same material, replacing all of its
	/// submesh materials; ResetMaterial restores the originals.
	/// </summary>
	public virtual void SetMaterial(Material mat)
	{
		Material[] materials = { mat };
		for(int i = 0; i < _renderers.Length; ++i)
		{
			_renderers[i].sharedMaterials = materials;
		}
	}

	public virtual void ResetMaterial()
	{
		for(int i = 0; i < _renderers.Length; ++i)
		{
			_renderers[i].sharedMaterials = _originalMaterials[i];
		}
	}

	/// <summary>
	/// Toggles visibility only; colliders and physics are untouched.
	/// </summary>
	public virtual void SetRenderer(bool val)
	{
		for(int i = 0; i < _renderers.Length; ++i)
		{
			_renderers[i].enabled = val;
		}
	}

	/// <summary>
	/// For each shared material it makes one copy with the highlight keyword off and one with it on
	/// (named with a _HIGHLIGHTED suffix). Each copy is passed by ref to the material manager's
	/// pool, so the stored slot may end up holding a pooled material. The renderer is then switched
	/// to the plain set.
	/// </summary>
	private void BatchMaterials(bool manual = false)
	{
        _originalMaterials = new Material[_renderers.Length][];
        _highlightedMaterials = new Material[_renderers.Length][];
		for(int i = 0; i < _renderers.Length; ++i)
		{
			_originalMaterials[i] = new Material[_renderers[i].sharedMaterials.Length];
            _highlightedMaterials[i] = new Material[_renderers[i].sharedMaterials.Length];

			for(int j = 0; j < _renderers[i].sharedMaterials.Length; ++j)
			{
				_originalMaterials[i][j] = new Material(_renderers[i].sharedMaterials[j]);
                _originalMaterials[i][j].shaderKeywords = highlightOff;
                Singleton<MaterialManager>.Instance.PoolMaterial(ref _originalMaterials[i][j]);

				_highlightedMaterials[i][j] = new Material(_renderers[i].sharedMaterials[j]);
                _highlightedMaterials[i][j].shaderKeywords = highlightOn;
                _highlightedMaterials[i][j].name += "_HIGHLIGHTED";
                Singleton<MaterialManager>.Instance.PoolMaterial(ref _highlightedMaterials[i][j]);
            }

            _renderers[i].sharedMaterials = _originalMaterials[i];
		}
	}

	/// <summary>
	/// Like BatchMaterials but built from Renderer.materials, which in Unity gives this renderer
	/// its own material instances. The copies are not pooled, and assigning them through materials
	/// keeps them unique to this object. Clears _batched so Save records the unshared state.
	/// </summary>
	protected void BreakMaterialBatching()
	{
        _originalMaterials = new Material[_renderers.Length][];
        _highlightedMaterials = new Material[_renderers.Length][];
        for(int i = 0; i < _renderers.Length; ++i)
        {
            _originalMaterials[i] = new Material[_renderers[i].materials.Length];
            _highlightedMaterials[i] = new Material[_renderers[i].materials.Length];
            for (int j = 0; j < _renderers[i].materials.Length; ++j)
            {
                _originalMaterials[i][j] = new Material(_renderers[i].materials[j]);
                _originalMaterials[i][j].shaderKeywords = highlightOff;
                _highlightedMaterials[i][j] = new Material(_renderers[i].materials[j]);
                _highlightedMaterials[i][j].shaderKeywords = highlightOn;
            }
            _renderers[i].materials = _originalMaterials[i];
        }
        _batched = false;
    }

	/// <summary>
	/// Puts the object back on the interactive layer, enables its own colliders as solid, and lets
	/// the rigidbody simulate. Child colliders are not touched.
	/// </summary>
	public virtual void EnablePhysics()
	{
        _gameObject.layer = Layers.INTERACTIVE_OBJECTS;
		for(int i = 0; i < _colliders.Count; ++i)
		{
			_colliders[i].enabled = true;
			_colliders[i].isTrigger = false;
		}
        
        if(rigidbody)
		{
			rigidbody.isKinematic = false;
		}
	}

	/// <summary>
	/// Moves the object to the ignore-raycast layer, disables its own colliders and marks them as
	/// triggers, and freezes the rigidbody as kinematic, e.g. while it is held.
	/// </summary>
	public virtual void DisablePhysics()
	{
        _gameObject.layer = Layers.IGNORE_RAYCAST;
		for(int i = 0; i < _colliders.Count; ++i)
		{
			_colliders[i].enabled = false;
			_colliders[i].isTrigger = true;
		}

		if(rigidbody)
		{
			rigidbody.isKinematic = true;
		}
	}

	/// <summary>
	/// Covers every collider, including inactive children, against the player's collider;
	/// EnableCollisionsWithPlayer reverses it.
	/// </summary>
	public virtual void DisableCollisionsWithPlayer()
	{
		for(int i = 0; i < _allColliders.Length; ++i)
		{
			Physics.IgnoreCollision(_allColliders[i], _playerMovement.collider, true);
		}
	}

	public virtual void EnableCollisionsWithPlayer()
	{
		for(int i = 0; i < _allColliders.Length; ++i)
		{
			Physics.IgnoreCollision(_allColliders[i], _playerMovement.collider, false);
		}
	}

	/// <summary>
	/// Objects flagged as moving platforms ignore water changes entirely. Buoyancy follows the
	/// in-water state. The rigidbody's drag is changed only when the object is not the crafting
	/// system's hit object, while CurrentDrag always records the drag it should have.
	/// </summary>
	public virtual void InWater(bool inWater)
	{
        if (_isMovingPlatform)
            return;

		if (inWater)
		{
			_isInWater = true;

			if(_buoyancy)
				_buoyancy.enabled = true;

            if (Singleton<PlayerCrafting>.Instance.HitObject != this && _rigidbody)
            {
                _rigidbody.drag = _originalDrag + _waterDrag;

                // A small splash is spawned at the ocean surface under the object only when it
                // enters faster than 0.5 units per second.
                if (_rigidbody.velocity.magnitude > 0.5f)
                {
                    ParticleManager.CreateParticle(Singleton<ParticleManager>.Instance.waterSplash_Small, new Vector3(_transform.position.x, Singleton<Ocean>.Instance.WaterHeight, _transform.position.z), Vector3.zero);
                }
            }

            _currentDrag = _originalDrag + _waterDrag;
        }
		else
		{
			_isInWater = false;

			if(_buoyancy)
				_buoyancy.enabled = false;

			if (Singleton<PlayerCrafting>.Instance.HitObject != this && _rigidbody)
                _rigidbody.drag = _originalDrag;

            _currentDrag = _originalDrag;
		}
	}

	#region ISavable
	/// <summary>
	/// Extends the base save with component data under fixed keys. The transform and rigidbody use
	/// their type names as keys, and each collider uses "[index]TypeName", e.g. "[0]BoxCollider".
	/// Load looks the keys up the same way, so the collider count and order must match at load
	/// time.
	/// </summary>
	public override JObject Save()
	{
		JObject io = base.Save();

		JObject goData = _gameObject.SerializeGameObject();
		io.AddField("GameObject", goData);

		JObject tData = _transform.Serialize();
		io.AddField(_transform.GetType().Name, tData);

        JObject rbData = _rigidbody.Serialize();
        io.AddField(_rigidbody.GetType().Name, rbData);

		JObject collidersData = new JObject();
		for(int i = 0; i < _colliders.Count; ++i)
		{
			JObject collidersIndexData = _colliders[i].Serialize();
			collidersData.AddField("[" + i + "]" + _colliders[i].GetType().Name, collidersIndexData);
		}
		io.AddField("Colliders", collidersData);

		io.AddField("batched", _batched.Serialize());

		// Cooking takes precedence: an object with both components saves only its cooking state,
		// and Load mirrors this choice.
		if(_cooking)
		{
			JObject cookingData = _cooking.Save();
			io.AddField("Cooking", cookingData);
		}
		else if(_burning)
		{
			JObject burningData = _burning.Save();
			io.AddField("Burning", burningData);
		}

		io.AddField("durabilityPoints", _durabilityPoints.Serialize());
		io.AddField("isInteractive", _isInteractive.Serialize());
		io.AddField("canUse", _canUse.Serialize());
        io.AddField("canUseOnObjects", _canUseOnObjects.Serialize());
		io.AddField("canDamage", _canDamage.Serialize());
        io.AddField("canStab", _canStab.Serialize());
        io.AddField("isStabbed", _isStabbed.Serialize());

		return io;
	}

	/// <summary>
	/// Restores the data written by Save onto the already initialised components. It must run after
	/// Awake, because it uses the cached colliders, rigidbody and transform and the material
	/// arrays.
	/// </summary>
	public override void Load(JObject data)
	{
		base.Load(data);

		JObject goData = data.GetField("GameObject");
		goData.DeserializeGameObject(_gameObject);

		// Building foundations skip the collider restore; the other objects expect one entry for
		// each current collider.
		if (Type != InteractiveObjectType.BUILDING_FOUNDATION)
		{
			JObject collidersData = data.GetField("Colliders");
			for (int i = 0; i < _colliders.Count; ++i)
			{
				JObject collidersIndexData = collidersData.GetField("[" + i + "]" + _colliders[i].GetType().Name);
				collidersIndexData.DeserializeInto(_colliders[i]);
			}
		}

		JObject rbData = data.GetField (_rigidbody.GetType().Name);
		// Rigidbody data is optional; when the field is missing the rigidbody keeps its current
		// settings.
		if (rbData) 
		{
			rbData.DeserializeInto (_rigidbody);
		}

		JObject tData = data.GetField(_transform.GetType().Name);
		tData.DeserializeInto(_transform);

        bool batched = data.GetField("batched").GetValue<bool>();
        // Stores the saved flag in _batched and branches on it: a batched object gets fresh pooled
        // copies, otherwise it gets its own unpooled material instances.
        if (_batched = batched)
        {
            BatchMaterials(true);
        }
        else
        {
            BreakMaterialBatching();
        }

		if(_cooking)
		{
			JObject cookingData = data.GetField("Cooking");
			_cooking.Load(cookingData);
		}
		else if(_burning)
		{
			JObject burningData = data.GetField("Burning");
			_burning.Load(burningData);
		}

		// Loaded durability overwrites the Awake value, while OriginalDurabilityPoints keeps the
		// serialized starting value.
		float durabilityPoints = data.GetField("durabilityPoints").GetValue<float>();
		_durabilityPoints = durabilityPoints;

		bool isInteractive = data.GetField("isInteractive").GetValue<bool>();
		_isInteractive = isInteractive;

		bool canUse = data.GetField("canUse").GetValue<bool>();
		_canUse = canUse;

		bool canUseOnObjects = data.GetField("canUseOnObjects").GetValue<bool>();
		_canUseOnObjects = canUseOnObjects;

		bool canDamage = data.GetField("canDamage").GetValue<bool>();
		_canDamage = canDamage;

		bool canStab = data.GetField("canStab").GetValue<bool>();
		_canStab = canStab;

		bool isStabbed = data.GetField("isStabbed").GetValue<bool>();
		_isStabbed = isStabbed;
	}
	#endregion

	#region Attachable
	[SerializeField] private bool _canAttach;
    /// <summary>
    /// Saved and loaded along with the ISavable data above.
    /// </summary>
    [SerializeField] private bool _canStab;
	[SerializeField] private Transform _attachingAnchor;

    public bool CanAttach
    {
        get { return _canAttach; }
        set { _canAttach = value; }
    }

    public bool CanStab
    {
        get { return _canStab; }
        set { _canStab = value; }
    }

	public Transform AttachingAnchor
	{
		get { return _attachingAnchor; }
		set { _attachingAnchor = value; }
	}
	#endregion
	
	#region Validation

	[SerializeField]
	private List<InteractionMaskField> _interactionMask = new List<InteractionMaskField>();

	[Serializable]
	public class InteractionMaskField
	{
		[SerializeField]
		private string _typeId;
		[SerializeField]
		private bool _value;

		public string TypeId 
		{ 
			get { return _typeId; }
			set { _typeId = value; }
		}
		public bool Value 
		{ 
			get { return _value; }
			set { _value = value; }
		}
	}

	/// <summary>
	/// One entry per InteractiveObjectType after CheckInteractionMask; Value false blocks
	/// interaction and use with objects of that type.
	/// </summary>
	public List<InteractionMaskField> InteractionMask
	{
		get { return _interactionMask; }
		set { _interactionMask = value; }
	}

	/// <summary>
	/// An empty mask is filled with every enum name set to true. Otherwise a new list is built in
	/// enum order that keeps the stored value for names it finds, uses the first match when a name
	/// appears more than once, defaults new names to true, and drops entries whose names no longer
	/// exist. Enum.GetNames returns names in value order, so list position equals the enum value
	/// when those values run from zero without gaps.
	/// </summary>
	private void CheckInteractionMask()
	{
		if (_interactionMask.Count == 0)
		{
			string[] interactiveTypes = Enum.GetNames(typeof(InteractiveObjectType));
			for (int i = 0; i < interactiveTypes.Length; ++i)
			{
				InteractionMaskField imf = new InteractionMaskField();
				imf.TypeId = interactiveTypes[i].ToString();
				imf.Value = true;

				_interactionMask.Add(imf);
			}
		}
		else
		{
			string[] enums = Enum.GetNames(typeof(InteractiveObjectType));
			List<InteractionMaskField> imfs = new List<InteractionMaskField>();
			for (int i = 0; i < enums.Length; ++i)
			{
				InteractionMaskField imf = _interactionMask.Slinq().FirstOrDefault(type => type.TypeId == enums[i].ToString());
				InteractionMaskField imf2 = new InteractionMaskField();
				imf2.TypeId = enums[i].ToString();
				imf2.Value = imf != null ? imf.Value : true;

				imfs.Add(imf2);
			}

			_interactionMask = imfs;
		}
	}
	#endregion

	#region HoldingPosition
	[Serializable]
	public sealed class HoldingPosition
	{
		[SerializeField]
		private Vector3 _position;

		[SerializeField]
		private Quaternion _rotation;

		public Vector3 LocalPosition
		{
			get { return _position; }
			set { _position = value; }
		}

		public Quaternion LocalRotation
		{
			get { return _rotation; }
			set { _rotation = value; }
		}
	}
	#endregion

	#region Modifyable
	[SerializeField] private bool _canModify;
	[SerializeField] private GameObject _modifiedPrefab;

	public bool CanModify
	{
		get { return _canModify; }
		set { _canModify = value; }
	}

	public GameObject ModifiedPrefab
	{
		get { return _modifiedPrefab; }
	}

	/// <summary>
	/// Spawns the modified prefab in this object's place and destroys this one. _canSplit is
	/// cleared first so Destroy removes the object through the inventory instead of splitting it.
	/// </summary>
	public void Modify()
	{
		if(_modifiedPrefab)
		{
			_canSplit = false;

			Instantiate(_modifiedPrefab, _transform.position, _transform.rotation);
			Destroy();
		}
		else
		{
			Debug.LogError("InteractiveObject::Modify(): [" + DisplayName + "] modified prefab is missing.");
		}
	}
	#endregion

	#region Splittable
	[SerializeField] private bool _canSplit;
	[SerializeField] private float _splittingImpactForce;
	[SerializeField] private SplittingPrefab[] _splittingPrefabs;
	[SerializeField] private AudioClip _splitSound;
	/// <summary>
	/// Pieces placed farther than this from the centre get no impulse in Split.
	/// </summary>
	private float _explosionRadius = 1f;

	public bool CanSplit 
	{ 
		get { return _canSplit; }
		set { _canSplit = value; }
	}

	public float SplittingImpactForce
	{
		get { return _splittingImpactForce; }
		set { _splittingImpactForce = value; }
	}

	public SplittingPrefab[] SplittingPrefabs
	{
		get { return _splittingPrefabs; }
		set { _splittingPrefabs = value; }
	}

	public AudioClip SplitSound
	{
		get { return _splitSound; }
	}

	/// <summary>
	/// A threshold of zero turns impact splitting off. Otherwise the impact speed must exceed it,
	/// and its square root becomes the burst force, e.g. a speed of 16 gives a force of 4.
	/// </summary>
	void OnCollisionEnter(Collision collision)
	{
		if(_splittingImpactForce == 0f || !_canSplit)
		{
			return;
		}

		float impactSpeed = collision.relativeVelocity.magnitude;
		
		if(impactSpeed > _splittingImpactForce)
		{
			Split(Mathf.Sqrt(impactSpeed));
		}
	}

	/// <summary>
	/// Returns at once when no prefab list is set. Otherwise it places all pieces evenly on a
	/// circle around the object and pushes them out and up with an impulse, then calls Destroy,
	/// which removes the object because _canSplit is already false.
	/// </summary>
	public void Split(float force = 0f)
	{
		if(_splittingPrefabs == null)
		{
			return;
		}

		_canSplit = false; // we only want to split once

		if(_splitSound)
		{
			Singleton<AudioManager>.Instance.PlaySound(_splitSound, 1f, true);
		}

		// Total piece count across all entries; it sets both the angle step and the ring radius.
		int numPrefabs = 0;
		for(int i = 0; i < _splittingPrefabs.Length; ++i)
		{
			numPrefabs += _splittingPrefabs[i].Quantity;
		}

		int n = 0;
		for(int i = 0; i < _splittingPrefabs.Length; ++i)
		{
			for(int j = 0; j < _splittingPrefabs[i].Quantity; ++j)
			{
				// With 4 pieces the angles are 0, 90, 180 and 270 degrees and the radius is 0.4.
				// The y offset is zero, so each piece spawns level with the object.
				float angle = 360f / numPrefabs * n++;
				float distance = numPrefabs * 0.1f;
				Vector3 pos = Vector3.zero;
				pos.x = transform.position.x + (distance * Mathf.Sin(angle * Mathf.Deg2Rad));
				pos.z = transform.position.z + (distance * Mathf.Cos(angle * Mathf.Deg2Rad));
				pos.y = transform.position.y;
				GameObject go = Instantiate(_splittingPrefabs[i].Prefab, pos, Quaternion.identity) as GameObject;

				Rigidbody rb = go.GetComponent<Rigidbody>();
				if(rb)
				{
					Vector3 positionDifference = (go.transform.position - transform.position);
					Vector3 direction = (Vector3.up + positionDifference).normalized;
					float distanceToTarget = positionDifference.magnitude;

					// The impulse falls off linearly with distance. With 4 pieces, distance 0.4
					// gives a factor of 0.6, e.g. 1.8 for the default force of 3. With 10 or more
					// pieces the radius reaches 1, so no piece gets an impulse.
					if(distanceToTarget < _explosionRadius)
					{
						// Direct calls to Split pass no force, so pieces use a default strength of
						// 3.
						float force2 = Mathf.Approximately(force, 0f) ? 3f : force;
						rb.AddForce(direction * force2 * (1f - distanceToTarget / _explosionRadius), ForceMode.Impulse);
					}
				}
			}
		}

		Destroy();
	}

	/// <summary>
	/// One entry of the split result: how many copies of a prefab to spawn. A quantity of zero adds
	/// no pieces.
	/// </summary>
	[Serializable]
	public class SplittingPrefab
	{
		[SerializeField]
		private int _quantity;
		[SerializeField]
		private GameObject _prefab;

		public int Quantity
		{
			get { return _quantity; }
			set { _quantity = value; }
		}

		public GameObject Prefab
		{
			get { return _prefab; }
			set { _prefab = value; }
		}
	}
	#endregion
}
