using System;
using UnityEngine;


/// <summary>
/// An object with an animated door that can be locked and can hold loot.
/// </summary>
public class InteractiveObject_CONTAINER : InteractiveObject
{
	#region [Inspector Variables] 

	// =================================================================================================================
	/// <summary>
	/// The doors transform.
	/// </summary>
	[SerializeField]
	private Transform _door;
	
	
	// =================================================================================================================
	/// <summary>
	/// The axis the door rotates around.
	/// </summary>
	[SerializeField]
	private DoorHingeAxis _doorHingeAxis = DoorHingeAxis.Y;


	// =================================================================================================================
	/// <summary>
	/// The direction the door opens in.
	/// </summary>
	[SerializeField]
	private Direction _direction = Direction.Out;


	// =================================================================================================================
	/// <summary>
	/// The angle the door rotates through when opening.
	/// </summary>
	[SerializeField]
	private float _rangeOfMotion = 120f;


	// =================================================================================================================
	/// <summary>
	/// The duration of the opening animation.
	/// </summary>	
	[SerializeField]
	private float _openingDuration = 0.4f;
	
	
	// =================================================================================================================
	/// <summary>
	/// The duration of the closing animation.
	/// </summary>	
	[SerializeField]
	private float _closingDuration = 1f;
	
	
	// =================================================================================================================
	/// <summary>
	/// The name of the items spawner that hold the item drops.
	/// </summary>	
	[SerializeField]
	private LootContainer _objectSpawner;
	
	
	// =================================================================================================================
	/// <summary>
	/// The name of the trigger who handles the item drop on trigger enter.
	/// </summary>	
	[SerializeField]
	private ContainerTrigger _containerTrigger;
	
	
	// =================================================================================================================
	/// <summary>
	/// Determines whether this instance is a usable container. I.e Treasure chests, hobo bags etc...
	/// </summary>	
	[SerializeField]
	private bool _isContainer;

	
	// =================================================================================================================
	/// <summary>
	/// The _is locked.
	/// </summary>
	[SerializeField]
	private bool _isLocked;
	
	
	// =================================================================================================================
	/// <summary>
	/// The key name.
	/// </summary>	
	[SerializeField]
	private string _keyName;
	
	
	// =================================================================================================================
	/// <summary>
	/// The open sound.
	/// </summary>	
	[SerializeField]
	private AudioClip _openSound;
	
	
	// =================================================================================================================
	/// <summary>
	/// The _close sound.
	/// </summary>	
	[SerializeField]
	private AudioClip _closeSound;
	
	
	// =================================================================================================================
	/// <summary>
	/// The _locked sound.
	/// </summary>	
	[SerializeField]
	private AudioClip _lockedSound;
	
	
	// =================================================================================================================
	/// <summary>
	/// The _unlock sound.
	/// </summary>	
	[SerializeField]
	private AudioClip _unlockSound;
	
	// =================================================================================================================
	/// <summary>
	/// The _is opened.
	/// </summary>	
	[SerializeField]
	private bool _isOpened;

	#endregion

	#region [private variables]
	
	// =================================================================================================================
	/// <summary>
	/// The display name of the container before being opened.
	/// </summary>	
	private string _originalDisplayName;
	
	
	// =================================================================================================================
	/// <summary>
	/// The _first open.
	/// </summary>	
	private bool _firstOpen = true;
	
	
	// =================================================================================================================
	/// <summary>
	/// The animation direction.
	/// </summary>	
	private int _dir = 1;
	
	
	// =================================================================================================================
	/// <summary>
	/// The animation axis.
	/// </summary>	
	private Vector3 _axis = Vector3.zero;
	
	
	// =================================================================================================================
	/// <summary>
	/// The _is opening.
	/// </summary>	
	private bool _isOpening;
	

	// =================================================================================================================
	/// <summary>
	/// The animation type easing for the opening door.
	/// </summary>
	[SerializeField]
	private LeanTweenType _openingEaseType = LeanTweenType.easeInOutCubic;
	
	
	// =================================================================================================================
	/// <summary>
	/// The animation ease type for the closing door.
	/// </summary>	
	[SerializeField]
	private LeanTweenType _closingEaseType = LeanTweenType.easeOutBounce;

	#endregion


	#region [Properties]
	
	// =================================================================================================================
	/// <summary>
	/// Gets or sets the is locked state property.
	/// </summary>	
	public bool isLocked
	{
		get
		{
			return _isLocked;
		}
		set
		{
			_isLocked = value;
		}
	}
	
	
	// =================================================================================================================
	/// <summary>
	/// Gets the key name.
	/// </summary>
	public string keyName
	{
		get
		{
			return _keyName;
		}
	}
	
	
	// =================================================================================================================
	/// <summary>
	/// Gets the unlock sound property.
	/// </summary>
	public AudioClip unlockSound
	{
		get
		{
			return _unlockSound;
		}
	}
	

	// =================================================================================================================
	/// <summary>
	/// Gets the the original display name property/
	/// </summary>
	public string originalDisplayName
	{
		get
		{
			return _originalDisplayName;
		}
	}

	#endregion

	#region Unity MonoBehaviour methods

	// =================================================================================================================
	/// <summary>
	/// Start this instance.
	/// </summary>
	/// <returns>void</returns>
	protected override void Start()
	{
		base.Start();
		
		if ( _door == null )
		{
			// Falls back to a child named "ContainerDoor"; without a door the component disables
			// itself.
			_door = transform.FindChild( "ContainerDoor" );

			if ( _door == null )
			{	
				Debug.LogError( "InteractiveObject::Awake(): [" + DisplayName + "] [Door Transform] has not been assigned " + 
				               	"in the InteractiveObject inspector." );
				enabled = false;
				return;
			}
		}
		
		if ( _isContainer )
		{
			if ( _objectSpawner == null )
				_objectSpawner = GetComponent<LootContainer>();
			
			if ( _containerTrigger == null )
				_containerTrigger = _door.parent.GetComponentInChildren<ContainerTrigger>();
		}
		
		_originalDisplayName = DisplayName;
		// Opening inward flips the hinge axis sign, reversing the rotation.
		_dir = _direction == Direction.In ? -1 : 1;
		
		switch ( _doorHingeAxis )
		{
		case DoorHingeAxis.X:
			_axis = new Vector3( 1 * _dir, 0, 0 );
			break;
			
		case DoorHingeAxis.Y:
			_axis = new Vector3( 0, 1 * _dir, 0 );
			break;
			
		case DoorHingeAxis.Z:
			_axis = new Vector3( 0, 0, 1 * _dir );
			break;
		}
	}

	#endregion

	#region [private methods]

	// =================================================================================================================
	/// <summary>
	/// Plays the locked sound if locked; otherwise spawns the loot on the first opening and opens or closes the door.
	/// </summary>
	protected override void Interact()
	{
		// A locked container only plays the locked sound; unlocking is done elsewhere through
		// isLocked.
		if ( _isLocked )
		{
			audioManager.PlaySound( _lockedSound, 1f, true );
			return;
		}
		
		if ( _isContainer )
		{
			// Loot spawns only on the first opening; this flag is saved so reloads do not respawn
			// it.
			if ( _firstOpen )
			{
				if ( _objectSpawner != null )
				{
					for ( int i = 0; i < _objectSpawner.slots.Length; i++ )
					{					
						LootContainer.Slot slot = _objectSpawner.slots[i];
						
						GameObject obj = Singleton<LootContainerManager>.Instance.SpawnLoot( slot.slotType, 
																					  		 slot.slotPosition.position, i );
						
						// A slot may yield nothing; remaining slots are still filled.
						if ( obj == null )
							continue;
							
						// the reason for setting the slot position so explicitly like this is because
						// RequireComponent() forces the objects into an active state, messing up the intended
						// layout.
						obj.GetComponent<Transform>().position = slot.slotPosition.position;
						obj.GetComponent<Transform>().rotation = slot.slotPosition.rotation;
					}
				}
				
				_firstOpen = false;
			}
			
			if ( _containerTrigger != null )
				_containerTrigger.ContainItems( !_isOpened );
		}

		LidMovement();
	}

	
	// =================================================================================================================
	/// <summary>
	/// Lids the movement.
	/// </summary>
	/// <returns>void</returns>
	private void LidMovement()
	{
		// Interactions while the door is animating are ignored and do not queue.
		if ( !_isOpening ) // to prevent interacting with the object in mid animation
		{
			// No sound while loading, so restoring an opened container is silent.
			if ( !SaveManager.IsLoading )
			{
				audioManager.PlaySound( ( _isOpened ) ? _closeSound : _openSound, 1f, true );
			}

			// get the animation speed depending on the current state
			float duration = ( _isOpened ) ? _closingDuration : _openingDuration;
			LeanTweenType ease = ( _isOpened ) ? _closingEaseType : _openingEaseType;
			
			// update the open state
			_isOpening = true;
			
			// set the door transform layer
			_door.gameObject.layer = Layers.INTERACTIVE_OBJECTS;
			
			// animate the door forwards or backwards on its axis
			LeanTween.value( gameObject, RotateLid, 0, _rangeOfMotion, duration )
					 .setEase( ease )
					 .setOnComplete( SetDoorState );
		}
	}
	
	
	// =================================================================================================================
	/// <summary>
	/// Rotates the lid.
	/// </summary>
	/// <param name="rotation">Rotation.</param>
	private void RotateLid( float rotation )
	{
		// The tween always runs 0 to range; when closing it is mirrored, so 120 degrees runs back
		// to 0.
		if ( _isOpened ) // reverse rotation if object has already been opened
			_door.localRotation = Quaternion.Euler( ( _rangeOfMotion - rotation ) * _axis );
		else
			_door.localRotation = Quaternion.Euler( rotation * _axis );
	}
	
	
	// =================================================================================================================
	/// <summary>
	/// Sets the state of the door.
	/// </summary>
	/// <returns>void</returns>
	private void SetDoorState()
	{
		_isOpened = !_isOpened;
		_isOpening = false;
		
		// During the animation the door uses the interactive layer; afterwards it returns to the
		// container's layer.
		_door.gameObject.layer = gameObject.layer;
	}
	
	#endregion

	#region [Serialization]

	// =================================================================================================================
	/// <summary>
	/// Save this instance.
	/// </summary>
	/// <returns>JObject</returns>
	public override Prinelix.Serialization.Json.JObject Save()
	{
		Prinelix.Serialization.Json.JObject jsonObject = base.Save();
		jsonObject.AddField( "firstOpen", Prinelix.Serialization.Json.JSerializer.Serialize( _firstOpen ) );
		jsonObject.AddField( "opened", Prinelix.Serialization.Json.JSerializer.Serialize( _isOpened ) );
		
		return jsonObject;
	}


	// =================================================================================================================
	/// <summary>
	/// Load the specified data.
	/// </summary>
	/// <param name="data">Data.</param>
	public override void Load( Prinelix.Serialization.Json.JObject data )
	{
		base.Load( data );

		bool firstOpen = data.GetField( "firstOpen" ).GetValue<bool>();
		_firstOpen = firstOpen;
		
		bool opened = data.GetField( "opened" ).GetValue<bool>();
	
		// The saved door state is restored by replaying the animation only when it differs from
		// the current state, since _isOpened is not assigned from the save.
		if ( opened != _isOpened )
		{
			LidMovement();
		}
	}
	
	#endregion
	
	#region [Enum's]
	
	// =================================================================================================================
	/// <summary>
	/// Door hinge axis.
	/// </summary>
	public enum DoorHingeAxis
	{
		X,
		Y,
		Z
	}
	
	// =================================================================================================================
	/// <summary>
	/// Direction.
	/// </summary>
	public enum Direction
	{
		In,
		Out
	}
	#endregion
}
