/*
 * Base behaviour for objects that can be joined into crafted or built structures, adding
 * placement, trigger control and persistence to InteractiveObject. Awake locates the
 * ConstructionTrigger, Start subscribes to the player crafting events and tags the object for the
 * current crafting state, and each Update moves the object in front of the camera while IsPlacing
 * is set. Physics changes switch the trigger along with the rigidbody constraints. Save and Load
 * add the placing flag, two modified structures and the TriggerCollider child to the base data,
 * and Load then reapplies the trigger state that Start skips while loading.
 */
using UnityEngine;
using System.Collections.Generic;
using Prinelix.Serialization.Json;

/*	Class:			ConstructionObject
 *	Description:	Base class for all construction objects.
 *					Now includes placement functionality.
				
 *	Inherits:		InteractiveObject
 *	File:			ConstructionObject.cs
 */

public class ConstructionObject : InteractiveObject
{
    // Private
    [SerializeField]
    private ConstructionTrigger _constructionTrigger;
    
    /// <summary>
    /// When set, EnablePhysics puts the object on the interactive-objects layer instead of the
    /// construction-objects layer.
    /// </summary>
    [SerializeField]    
    private bool _overrideLayerChange;
    
    [SerializeField]
    private bool _isCraftable;
    
    [SerializeField]
    private bool _isBuildable;
    
    [SerializeField]
    private bool _isPlacing;
    
    /// <summary>
    /// While placing, a grounded object is dropped onto the terrain under the aim point and tilted
    /// to the terrain normal.
    /// </summary>
    [SerializeField]
    private bool _isGrounded;
    
    [SerializeField]
    private bool _canPlace;
    
    /// <summary>
    /// Optional stages shown by ModifyStructure, the first before the second; both are saved and
    /// loaded with the object.
    /// </summary>
    [SerializeField]
    private GameObject _modifiedStructure0;
    
    [SerializeField]
    private GameObject _modifiedStructure1;

    private int _triggersRequired;
    private Vector3 _placingPosition;
    private Vector3 _placingRotationEuler;
    private Material _placingMaterial;
    private Quaternion _customRotation;
    private List<InteractiveObjectType> _materials;

    /// <summary>
    /// Degrees of yaw per unit of the scroll-wheel axis; with 4, an axis value of 0.5 turns the
    /// object 2 degrees.
    /// </summary>
    private float _sensitivity = 4f;

    // Accessor/Mutator	
    public ConstructionTrigger constructionTrigger
    {
        get { return _constructionTrigger; }
        set { _constructionTrigger = value; }
    }
    
    public bool IsCraftable
    {
        get { return _isCraftable; }
        set { _isCraftable = value; }
    }
    
    public bool IsBuildable
    {
        get { return _isBuildable; }
        set { _isBuildable = value; }
    }
    
    public bool IsPlacing
    {
        get { return _isPlacing; }
        set { _isPlacing = value; }
    }
    
    public bool IsGrounded
    {
        get { return _isGrounded; }
        set { _isGrounded = value; }
    }
    
    public bool CanPlace
    {
        get { return _canPlace; }
        set { _canPlace = value; }
    }
    
    public GameObject ModifiedStructure0
    {
        get { return _modifiedStructure0; }
    }
    
    public GameObject ModifiedStructure1
    {
        get { return _modifiedStructure1; }
    }
    
    public int TriggersRequired
    {
        get { return _triggersRequired; }
        set { _triggersRequired = value; }
    }
    
    public Vector3 PlacingPosition
    {
        get { return _placingPosition; }
        set { _placingPosition = value; }
    }
    
    public Vector3 PlacingRotationEuler
    {
        get { return _placingRotationEuler; }
        set { _placingRotationEuler = value; }
    }
        
    protected Material PlacingMaterial
    {
        get { return _placingMaterial; }
        private set { _placingMaterial = value; }
    }
    
    protected Quaternion CustomRotation
    {
        get { return _customRotation; }
        set { _customRotation = value; }
    }
        

    protected float Sensitivity
    {
        get { return _sensitivity; }
        set { _sensitivity = value; }
    }


	protected override void Awake ()
	{
	    base.Awake();
	    
	    // The trigger is searched for on this object and its children only when none was assigned
	    // in the inspector, and a warning is logged if it is still missing.
	    if (!_constructionTrigger)
	    {
            _constructionTrigger = transform.GetComponentInChildren<ConstructionTrigger>();
            
            if (!_constructionTrigger)
                Debug.LogWarning("ConstructionObject::ConstructionTrigger.get(): [" + DisplayName + "] [ConstructionTrigger] component could not be found.");
        }            
	}
	
	protected override void Start ()
	{
		base.Start();
		
		if (_constructionTrigger)
        {
            playerCrafting.ActivateCraftingEvent += ActivateCraftingTrigger;
            playerCrafting.ActivateBuildingEvent += ActivateBuildingTrigger;
        }
		
		// While a save is loading, the tag and the placing material are not set here; Load calls
		// the matching trigger handler after restoring the data.
		if (SaveManager.IsLoading) return;		
		
		if (_constructionTrigger)
        {		
            // The object and its trigger get the same tag for the current crafting state, so
            // ConstructionTrigger's parent-tag check links it only with objects tagged for the
            // same mode.
            if (playerCrafting.State == PlayerCrafting.CraftingState.Building)            
            {
                tag = "Buildable";
                _constructionTrigger.TriggerTag = "Buildable";
            }
            else
            {
                tag = "Craftable";
                _constructionTrigger.TriggerTag = "Craftable";
            }
        }     
        
        _placingMaterial = playerCrafting.PlacingObjectMaterial;
        
        if (IsPlacing)
            SetMaterial(PlacingMaterial);
	}
	
	/// <summary>
	/// Runs on the building event: a buildable object gets its trigger enabled with the Buildable
	/// tag, and any other object has it disabled. The crafting handler below does the same with
	/// IsCraftable and Craftable.
	/// </summary>
	private void ActivateBuildingTrigger()
	{
        if (IsBuildable)
            EnableConstructionTrigger("Buildable");
        
        else DisableConstructionTrigger();
	}
	
	private void ActivateCraftingTrigger()
	{
        if (IsCraftable)
            EnableConstructionTrigger("Craftable");

        else DisableConstructionTrigger();
    }    
    
    void OnDestroy()
    {
        if (playerCrafting)
        {
            playerCrafting.ActivateBuildingEvent -= ActivateBuildingTrigger;
            playerCrafting.ActivateCraftingEvent -= ActivateCraftingTrigger;
        }
    }   
	
	public virtual void Update ()
	{
		if (SaveManager.IsLoading) return;
		
		if (IsPlacing)
			Placing();
	}	
		
    /// <summary>
    /// Selecting highlights the whole connected chain through the trigger instead of running the
    /// base selection.
    /// </summary>
    public override void Select ()
    {
        if (_constructionTrigger)
            _constructionTrigger.SetActive();
    }
    
    /// <summary>
    /// Base deselection runs only while the trigger touches no other trigger, so a connected piece
    /// stays selected; without a trigger it never runs.
    /// </summary>
    public override void Deselect ()
    {
        if (_constructionTrigger && _constructionTrigger.CollidingTriggers.Count == 0)
            base.Deselect();
    }
    
    // Methods
	public virtual void Placing ()
	{
        // Aims through the screen centre; integer division gives pixel 960,540 on a 1920x1080
        // screen.
        Vector3 middleScreen = new Vector3(Screen.width / 2, Screen.height / 2, 0f);
        Ray middleScreenRay = Cameras.Main.ScreenPointToRay(middleScreen);
        
        RaycastHit info;
        float distance = playerCrafting.InteractingDistance;
        Vector3 point = middleScreenRay.origin + (middleScreenRay.direction * distance);

        // Only terrain is tested. On a hit, the object goes along the camera's forward axis at the
        // hit distance, clamped between 1 and the interacting distance: with a limit of 5, terrain
        // 0.4 away gives 1 and terrain 3 away gives 3. Without a hit the object sits at the full
        // interacting distance.
        if (Physics.Raycast(middleScreenRay, out info, distance, 1 << Layers.TERRAIN))
        {
            float raycastDistance = Mathf.Clamp((Cameras.MainTransform.position - info.point).magnitude, 1f, distance);
            point = Cameras.MainTransform.position + (Cameras.MainTransform.forward * raycastDistance);
        }
        
        else point = Cameras.MainTransform.position + (Cameras.MainTransform.forward * distance);            
                
        if (IsGrounded)
        {    
            RaycastHit groundRaycast;
            // Casts down from one unit above the aim point, so terrain slightly above it is still
            // found, and rotates the body so its up axis follows the ground normal.
            Physics.Raycast(new Ray(point + Vector3.up, Vector3.down), out groundRaycast, Mathf.Infinity, 1 << Layers.TERRAIN);
            rigidbody.MoveRotation(Quaternion.FromToRotation(transform.up, groundRaycast.normal) * rigidbody.rotation);
            
            point = new Vector3(point.x, groundRaycast.point.y + 0.1f, point.z);
        }

        rigidbody.MovePosition(point);
	            
	    Vector3 eulerAngles = _customRotation.eulerAngles;                            
	    
        // Scrolling adds yaw, and the wrap keeps it within 0 to 360; for example, -4 becomes 356.
        eulerAngles.y += CInput.GetAxis("Mouse Scroll Wheel") * _sensitivity;
        
        if (eulerAngles.y < 0f)      eulerAngles.y += 360f;
        else if (eulerAngles.y > 360f) eulerAngles.y -= 360f;

        _customRotation = Quaternion.Euler(eulerAngles);

        // LookRotation of the reversed camera forward turns the object to face the camera, and
        // this is combined with the stored scroll yaw.
        Quaternion facingRotation = _customRotation * Quaternion.LookRotation(Cameras.MainTransform.forward * -1);

        Vector3 finalObjectEuler = facingRotation.eulerAngles;
        Vector3 placingRotationEuler = rigidbody.rotation.eulerAngles;
        placingRotationEuler.y = finalObjectEuler.y;
        rigidbody.MoveRotation(Quaternion.Euler(placingRotationEuler));
	}
	
	public virtual void Place ()
	{
	}
	
	/// <summary>
	/// Each call reveals the next stage: the first call activates structure 0, and a later call
	/// activates structure 1 if it exists. Nothing happens without structure 0.
	/// </summary>
	public virtual void ModifyStructure ()
	{
        if (_modifiedStructure0)
        {
            if (!_modifiedStructure0.activeSelf)
                _modifiedStructure0.SetActive(true);

            else if (_modifiedStructure1)
                _modifiedStructure1.SetActive(true);
        }
	}	
	
    /// <summary>
    /// Turning physics on enables the trigger, unfreezes rotation and position and switches the
    /// layer; DisablePhysics disables the trigger and freezes every axis.
    /// </summary>
    public override void EnablePhysics ()
    {
        base.EnablePhysics();

        EnableConstructionTrigger();

        if (rigidbody)
            rigidbody.constraints = RigidbodyConstraints.None;
        
        gameObject.layer = _overrideLayerChange ? Layers.INTERACTIVE_OBJECTS : Layers.CONSTRUCTION_OBJECTS;
    }   
    
    public override void DisablePhysics ()
    {
        base.DisablePhysics();

        DisableConstructionTrigger();        
        
        if (rigidbody)
            rigidbody.constraints = RigidbodyConstraints.FreezeAll;
    }    
    
    /// <summary>
    /// Enables both the trigger component and its collider, since ConstructionTrigger ignores
    /// contacts unless both are enabled.
    /// </summary>
    public virtual void EnableConstructionTrigger ()
    {
        if (_constructionTrigger)
        {
            _constructionTrigger.enabled = true;
            _constructionTrigger.collider.enabled = true;
        }
        
        if (rigidbody)
            rigidbody.MovePosition(transform.position);
    }
    
    /// <summary>
    /// Sets the same tag on the object and on its trigger before enabling it; with no trigger
    /// nothing changes, not even the object's tag.
    /// </summary>
    public void EnableConstructionTrigger (string tag)
    {
        if (_constructionTrigger)
        {
            this.tag = tag;
            _constructionTrigger.TriggerTag = tag;
            EnableConstructionTrigger();
        }
    }
    
    /// <summary>
    /// Disabling the trigger component runs its OnDisable, which unlinks it from its neighbours and
    /// from the constructing collection.
    /// </summary>
    public virtual void DisableConstructionTrigger ()
    {
        if (_constructionTrigger)
        {
            _constructionTrigger.enabled = false;
            _constructionTrigger.collider.enabled = false;        
        }
    }

    public void SetRigidBodyMass(float mass)
    {
        if(rigidbody)
        {
            rigidbody.mass = mass;
        }
    }

    public float GetRigidBodyMass()
    {
        return (rigidbody) ? rigidbody.mass : 0;
    }
   
	// Save/Load
	public override JObject Save ()
	{
		// Modified structures are written only if assigned. The TriggerCollider child is stored as
		// its GameObject data plus its collider's data, keyed by the collider's type name, for
		// example "BoxCollider".
		JObject data = base.Save();
		
		data.AddField("isPlacing", JSerializer.Serialize(_isPlacing));

        if (_modifiedStructure0)
        {            
            JObject modifiedData = JSerializerExtensions.SerializeGameObject(_modifiedStructure0);
            data.AddField("modifiedStructure0", modifiedData);
        }
        
        if (_modifiedStructure1)
        {            
            JObject modifiedData = JSerializerExtensions.SerializeGameObject(_modifiedStructure1);
            data.AddField("modifiedStructure1", modifiedData);
        }
        
        Transform triggerCollider = transform.FindChild("TriggerCollider");

        if (triggerCollider)
        {
            JObject triggerColliderData = new JObject();

            JObject gameObjectData = JSerializerExtensions.SerializeGameObject(triggerCollider.gameObject); 
            triggerColliderData.AddField("GameObject", gameObjectData);
            
            Collider collider = triggerCollider.gameObject.GetComponent<Collider>();
            JObject colliderData = (JObject) JSerializer.Serialize(collider);            
            triggerColliderData.AddField(collider.GetType().Name, colliderData);
            
            data.AddField("TriggerCollider", triggerColliderData);
        }
		
		return data;
	}
	
    /// <summary>
    /// Load reads the same keys: an assigned modified structure or a TriggerCollider child expects
    /// its saved entry, and the collider found now must have the same type name as the saved one.
    /// </summary>
    public override void Load (JObject data)
    {
        base.Load(data);
        
        bool isPlacing = data.GetField("isPlacing").GetValue<bool>();
        _isPlacing = isPlacing;
        
        if (_modifiedStructure0)
        {
            JObject modifiedData = data.GetField("modifiedStructure0");
            JSerializerExtensions.DeserializeGameObject(modifiedData, _modifiedStructure0);
        }
        
        if (_modifiedStructure1)
        {
            JObject modifiedData = data.GetField("modifiedStructure1");
            JSerializerExtensions.DeserializeGameObject(modifiedData, _modifiedStructure1);
        }
                        
        Transform triggerCollider = transform.FindChild("TriggerCollider");

        if (triggerCollider)
        {
            JObject triggerColliderData = data.GetField("TriggerCollider");
            
            JObject gameObjectData = triggerColliderData.GetField("GameObject"); 
            JSerializerExtensions.DeserializeGameObject(gameObjectData, triggerCollider.gameObject);
            
            Collider collider = triggerCollider.gameObject.GetComponent<Collider>();
            JObject colliderData = triggerColliderData.GetField(collider.GetType().Name);            
            JSerializer.DeserializeInto(colliderData, collider);
        }

        // Start skipped tagging during loading, so the handler for the current crafting state runs
        // here; in any other state the trigger stays as restored.
        if (playerCrafting.State == PlayerCrafting.CraftingState.Building)
            ActivateBuildingTrigger();
        
        else if (playerCrafting.State == PlayerCrafting.CraftingState.Crafting)
            ActivateCraftingTrigger();
    }
}
