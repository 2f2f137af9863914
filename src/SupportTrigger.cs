using UnityEngine;
using System.Reflection;

using Extensions = Prinelix.Serialization.Json.ExtensionMethods; 
using Prinelix.Serialization.Json;


/// <summary>
/// Used on Foundations, responds to trigger events consisting of 'Construction Support' trigger activity.
/// </summary>
public class SupportTrigger : MonoBehaviour
{	
	/// <summary>
	/// Static and shared by every support trigger.
	/// </summary>
	public static bool debugMode = true;

	#region [private variables]
	
	// =================================================================================================================
	/// <summary>
	/// Used to access the foundation this SupportTrigger has been attached to.
	/// </summary>	
	private ConstructionObject_FOUNDATION _foundation;
	
	
	// =================================================================================================================
	/// <summary>
	/// Determines if the construction support trigger is busy with a construction support.
	/// </summary>	
	/// <value>Wether the current instance is occupied.</value>
	private bool _occupied;
	
	
	// =================================================================================================================
	/// <summary>
	/// A reference to this SupportTriggers GameObject.
	/// </summary>	
	private GameObject _gameObject;
	
	
	// =================================================================================================================
	/// <summary>
	/// Stores a reference to this SupportTriggers foundation parent
	/// </summary>	
	private Transform _parent;
	
	
	// =================================================================================================================
	/// <summary>
	/// Used to access this SupportTriggers collider component. 
	/// </summary>	
	private Collider _collider;

	#endregion
	
	#region [Properties]

	// =================================================================================================================
	/// <summary>
	/// Gets the foundation assigned to this SupportTrigger.
	/// </summary>
	public ConstructionObject_FOUNDATION Foundation
	{
		get
		{
			return _foundation;
		}
	}

	
	// =================================================================================================================
	/// <summary>
	/// Gets or sets the occupied property.
	/// </summary>
	public bool Occupied
	{
		get
		{
			return _occupied;
		}
		set
		{
			_occupied = value;
		}
	}
	
	
	// =================================================================================================================
	/// <summary>
	/// Gets the reference to this SupportTrigger game object.
	/// </summary>	
	public new GameObject gameObject
	{
		get
		{
			// Caches the base gameObject to avoid repeated engine lookups; hides the inherited
			// member.
			if ( _gameObject == null )
				_gameObject = base.gameObject;

			return _gameObject;
		}
	}


	// =================================================================================================================
	/// <summary>
	/// Gets the <see cref="Transform"/> that this SupportTrigger has been parented, in this case, the foundations 
	/// <see cref="Transform"/>.
	/// </summary>	
	public Transform Parent
	{
		get
		{
			// The parent is looked up once and cached; re-parenting the trigger later is not
			// picked up.
			if ( _parent == null )
				_parent = transform.parent;

			return _parent;
		}
	}


	// =================================================================================================================
	/// <summary>
	/// Gets the Collider component of this SupportTrigger.
	/// </summary>	
	/// <value>The collider.</value>
	public Collider Collider
	{
		get
		{
			if ( _collider == null )
				_collider = GetComponent<Collider>();

			return _collider;
		}
	}

	#endregion
	

	// =================================================================================================================
	/// <summary>
	/// Start this instance.
	/// </summary>
	/// <returns>void</returns>
	private void Start()
	{
		// The foundation is taken from the parent at Start, so this trigger must sit directly
		// under a foundation.
		_foundation = Parent.GetComponent<ConstructionObject_FOUNDATION>();
	}
	
	
	// =================================================================================================================
	/// <summary>
	/// If the object is a ConstructionSupport object, the hitpoints of the construction foundation is increased, and
	/// occupied is set to true.
	/// </summary>
	/// <returns>void</returns>
	private void OnTriggerEnter( Collider collided )
	{
		// One support per trigger: an occupied trigger ignores further supports so Supports is
		// counted once per slot.
		if ( Occupied || collided.gameObject.layer != Layers.CONSTRUCTION_OBJECTS )
			return;
		
		ConstructionObject_SUPPORT obj = collided.GetComponent<ConstructionObject_SUPPORT>();
		if ( obj == null )
			return;
		
		_foundation.Supports++;
		Occupied = true;
		// Moving to the ignore-raycast layer marks the slot as filled; Remove restores the
		// support-trigger layer.
		gameObject.layer = Layers.IGNORE_RAYCAST;
	}
	
	
	// =================================================================================================================
	/// <summary>
	/// If the object is a ConstructionSupport object, the hitpoints of the construction foundation is decreased, and
	/// occupied is set to false.
	/// </summary>
	/// <returns>void</returns>
	private void OnTriggerExit( Collider collided )
	{
		// Exit only counts when this trigger is occupied, keeping Supports from going below what
		// Enter added.
		if ( !Occupied || collided.gameObject.layer != Layers.CONSTRUCTION_OBJECTS )
			return;
		
		ConstructionObject_SUPPORT obj = collided.GetComponent<ConstructionObject_SUPPORT>();
		if ( obj == null )
			return;

		Remove();
	}
	
	
	// =================================================================================================================
	/// <summary>
	/// Removes the support.
	/// </summary>
	public void Remove()
	{
		// Supports is decremented unconditionally, so callers must only call this on an occupied
		// trigger.
		_foundation.Supports--;
		Occupied = false;
		gameObject.layer = Layers.CONSTRUCTION_TRIGGER_SUPPORT;
	}
	
	
	// =================================================================================================================
	/// <summary>
	/// Saves the object.
	/// </summary>
	/// <returns>JObject</returns>
	public JObject Save()
	{
		JObject jsonObject = new JObject();
		
		jsonObject.AddField( "GameObject", JSerializerExtensions.SerializeGameObject( gameObject ) );
		// The collider is keyed by its concrete type name, so Load must find a collider of the
		// same type.
		jsonObject.AddField( Collider.GetType().Name, JSerializer.Serialize( Collider ) );
		
		if ( _foundation != null )
			jsonObject.AddField( "foundation", JSerializer.Serialize( _foundation.ReferenceId ) );
		
		return jsonObject;
	}
	
	
	// =================================================================================================================
	/// <summary>
	/// Loads the object.
	/// </summary>
	/// <param name="data">Data.</param>
	public void Load( JObject data )
	{
		JObject gameObjectData = data.GetField( "GameObject" );
		JSerializerExtensions.DeserializeGameObject( gameObjectData, gameObject );
		
		JObject colliderData = data.GetField( Collider.GetType().Name );
		JSerializer.DeserializeInto( colliderData, Collider );
		
		JObject foundationData = data.GetField( "foundation" );
		if ( foundationData )
		{
			string fd = foundationData.GetValue<string>();
			// The foundation may not be loaded yet, so the lookup is deferred until all objects
			// exist.
			SaveManager.DeferredReferenceSetting.Add( () => 
			{
				// find the ConstructionObject_FOUNDATION object by reference id
				ConstructionObject_FOUNDATION cof = SavingUtilities.FindObjectByReferenceIdOfType<ConstructionObject_FOUNDATION>( fd );
				if ( cof != null )
				{
					_foundation = cof;
				}
				else
				{
					Debug.LogError( "SupportTrigger::Load:: Error finding foundation." );
				}
			});	
		}
	}
}
