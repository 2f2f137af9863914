using System;
using Prinelix.Serialization.Json;
using UnityEngine;

using Extensions =Prinelix.Serialization.Json.ExtensionMethods;


/// <summary>
/// Stranded object.
/// </summary>
public class StrandedObject : SaveablePrefab
{
	#region [Inspector Variables]

	// =================================================================================================================
	/// <summary>
	/// Gets or sets the _displayName of this InteractiveObject.
	/// </summary>
	[SerializeField]
	private string _displayName;
	
	
	// =================================================================================================================
	/// <summary>
	/// The type of this InteractiveObject
	/// </summary>	
	[SerializeField]
	private InteractiveObjectType _type;

	
	// =================================================================================================================
	/// <summary>
	/// The type id of this InteractiveObject.
	/// <para><remarks>Used when type is set to custom in the object inspector.</remarks></para>
	/// </summary>	
	[SerializeField]
	private string _typeId = InteractiveObjectType.INVALID.ToString();
	
	
	// =================================================================================================================
	/// <summary>
	/// Determines if this InteractiveObject can be damaged with an axe, pickaxe, hammer... etc.
	/// </summary>	
	[SerializeField]
	private bool _isDamageable;
	
	
	// =================================================================================================================
	/// <summary>
	/// The current health points of this InteractiveObject.
	/// </summary>	
	[SerializeField]
	private float _healthPoints;
	
	
	// =================================================================================================================
	/// <summary>
	/// The original health points of this InteractiveObject, used to reset the health to its original state.
	/// </summary>	
	[SerializeField]
	private float _originalHealthPoints;
	
	
	// =================================================================================================================
	/// <summary>
	/// The sound that plays when this InteractiveObject takes damage.
	/// </summary>	
	[SerializeField]
	private AudioClip _damageSound;

	#endregion

	#region [private variables]

	// =================================================================================================================
	/// <summary>
	/// Used at runtime to refresh the InteractiveObjectType based on a typeId value.
	/// </summary>	
	private bool _refreshType = true;
	
	#endregion
	
	#region [Properties]

	// =================================================================================================================
	/// <summary>
	/// Gets or sets the _displayName of this InteractiveObject.
	/// </summary>
	public string DisplayName
	{
		get 
		{
			// An empty display name falls back to the GameObject name and is cached, so it is
			// never empty afterwards.
			if ( string.IsNullOrEmpty( _displayName ) )
				_displayName = gameObject.name;
			
			return _displayName; 
		}
		set
		{
			_displayName = value;
		}
	}
	
	
	// =================================================================================================================
	/// <summary>
	/// Gets or sets the type of this InteractiveObject.
	/// <para><remarks>The type is parsed from the type id once, on first access.</remarks></para>
	/// </summary>
	public InteractiveObjectType Type
	{
		get
		{	
			// The type is parsed from the type id only on first read; changing TypeId later has no
			// effect on Type, and a value set through the setter is kept.
			if ( _refreshType )
			{
				// Parsing ignores case; an id that is not an enum name throws here on first
				// access.
				if ( !string.Equals( _typeId, InteractiveObjectType.INVALID.ToString(), StringComparison.OrdinalIgnoreCase ) )
					_type = (InteractiveObjectType)Enum.Parse( typeof( InteractiveObjectType ), _typeId, true );
				_refreshType = false;
			}
			return _type;
		}
		set
		{
			_type = value;
			_refreshType = false;
		}
	}
	
	
	// =================================================================================================================
	/// <summary>
	/// Gets or sets the type id of this InteractiveObject.
	/// <para><remarks>Used when type is set to custom in the object inspector.</remarks></para>
	/// </summary>
	public string TypeId
	{
		get
		{
			return _typeId; 
		}
		set
		{
			_typeId = value;
		}
	}
	
	
	// =================================================================================================================
	/// <summary>
	/// Gets or sets the damageable property.
	/// </summary>
	public bool IsDamageable
	{
		get 
		{ 
			return _isDamageable; 
		}
		set
		{
			_isDamageable = value;
		}
	}


	// =================================================================================================================
	/// <summary>
	/// Gets and sets the health points property.
	/// </summary>
	public float HealthPoints
	{
		get
		{
			return _healthPoints;
		}
		set
		{
			_healthPoints = value;
		}
	}


	// =================================================================================================================
	/// <summary>
	///  Gets and sets the original health points property.
	/// </summary>
	public float OriginalHealthPoints
	{
		get
		{
			return _originalHealthPoints;
		}
		set
		{
			_originalHealthPoints = value;
		}
	}
	
	
	// =================================================================================================================
	/// <summary>
	/// Gets and sets the damage sound property.
	/// </summary>
	public AudioClip DamageSound
	{
		get
		{
			return _damageSound;
		}
		set
		{
			_damageSound = value;
		}
	}

	#endregion

	#region [Methods]

	// =================================================================================================================
	/// <summary>
	/// Overriden to handle saving of this MonoBehaviour objects specific data.
	/// </summary>
	/// <returns>JObject</returns>
	public override JObject Save()
	{
		JObject jsonObject = base.Save();		
		
		// Display name is saved so runtime renames, such as the bucket's, survive a reload.
		jsonObject.AddField( "displayName", JSerializer.Serialize( _displayName ) );
		jsonObject.AddField( "healthPoints", JSerializer.Serialize( _healthPoints ) );
		
		return jsonObject;
	}
	
	
	// =================================================================================================================
	/// <summary>
	/// Overriden to handle loading of this MonoBehaviour objects specific data.
	/// </summary>
	/// <param name="data">Data.</param>
	/// <returns>void</returns>
	public override void Load( JObject data )
	{
		base.Load( data );

		// Both fields are read without a presence check, so saves must always contain them.
		string displayName = data.GetField( "displayName" ).GetValue<string>();
		_displayName = displayName;
		
		float hp = data.GetField( "healthPoints" ).GetValue<float>();
		_healthPoints = hp;
	}

	#endregion
}
