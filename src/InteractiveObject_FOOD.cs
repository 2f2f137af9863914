using System;
using Prinelix.Serialization.Json;
using UnityEngine;
using Extensions =Prinelix.Serialization.Json.ExtensionMethods;


/// <summary>
/// Extends the abstract InteractiveObject class to be used for generating food.
/// </summary>
public class InteractiveObject_FOOD : InteractiveObject
{
	#region [Inspector Variables]

	// =================================================================================================================
	/// <summary>
	/// The amount of calories this food provides when eaten.
	/// </summary>	
	[SerializeField]
	private int              _calories;
	
	
	// =================================================================================================================
	/// <summary>
	/// The amount of hydration this food provides when eaten.
	/// </summary>	
	[SerializeField]
	private int            _hydration;
	
	
	// =================================================================================================================
	/// <summary>
	/// The amount of servings this food provides upon consumption.
	/// </summary>	
	[SerializeField]
	private int             _servings;

	
	// =================================================================================================================
	/// <summary>
	/// The original amount of servings this food had.
	/// </summary>	
	private int     _originalServings;
	
	
	// =================================================================================================================
	/// <summary>
	/// If true, the food item will be removed from the player's inventory when the amount of servings hits 0.
	/// </summary>	
	[SerializeField]
	private bool _destroyOnEmptyServings = true;
	
	
	// =================================================================================================================
	/// <summary>
	/// The sound that plays when picking this food off the tree.
	/// </summary>	
	[SerializeField]
	private AudioClip        _pickSound;
	
	
	// =================================================================================================================
	/// <summary>
	/// If the seed is poisonous, the player has a certain chance of vomiting when eating.
	/// </summary>	
	[SerializeField]
	private float          _vomitChance;
	
	
	// =================================================================================================================
	/// <summary>
	/// Whether or not the seed is poisonous. 
	/// </summary>	
	[SerializeField]
	private bool         _isPoisonous;

	
	// =================================================================================================================
	/// <summary>
	/// The tree that contains this fruit.
	/// </summary>	
	private InteractiveObject_TREE     _tree;
	
	#endregion
	
	#region [private variables]

	// =================================================================================================================
	/// <summary>
	/// The amount of calories per serving.
	/// </summary>	
	[SerializeField]
	private int _caloriesPerServe;
	
	
	// =================================================================================================================
	/// <summary>
	/// The amount of hydration this food provides per serving.
	/// </summary>	
	[SerializeField]
	private int _hydrationPerServe;
	
	#endregion
	
	#region [Properties]

	// =================================================================================================================
	/// <summary>
	/// Gets and sets the calories property.
	/// </summary>
	public int Calories
	{
		get
		{
			return _calories;
		}
		set
		{
			_calories = value;
		}
	}


	// =================================================================================================================
	/// <summary>
	/// Gets and sets the hydration property.
	/// </summary>
	public int Hydration
	{
		get
		{
			return _hydration;
		}
		set
		{
			_hydration = value;
		}
	}


	// =================================================================================================================
	/// <summary>
	/// Gets and sets the Servings property.
	/// </summary>
	public int Servings
	{
		get
		{
			return _servings;
		}
		set
		{
			_servings = value;
		}
	}


	// =================================================================================================================
	/// <summary>
	/// Gets the original amount of servings this food had.
	/// </summary>
	public int OriginalServings
	{
		get
		{
			return _originalServings;
		}
	}


	// =================================================================================================================
	/// <summary>
	/// Gets and sets whether the food item will destroy on empty servings.
	/// </summary>
	public bool DestroyOnEmptyServings
	{
		get
		{
			return _destroyOnEmptyServings;
		}
		set
		{
			_destroyOnEmptyServings = value;
		}
	}
	
	
	// =================================================================================================================
	/// <summary>
	/// Gets and sets the pick sound property.
	/// </summary>
	public AudioClip PickSound
	{
		get
		{
			return _pickSound;
		}
		set
		{
			_pickSound = value;
		}
	}
	
	
	// =================================================================================================================
	/// <summary>
	/// Gets and sets the vomit chance percentage property.
	/// </summary>
	public float VomitChance
	{
		get
		{
			return _vomitChance;
		}
		set
		{
			_vomitChance = value;
		}
	}


	// =================================================================================================================
	/// <summary>
	/// Gets and sets the is poisonous property.
	/// </summary>
	public bool IsPoisonous
	{
		get
		{
			return _isPoisonous;
		}
		set
		{
			_isPoisonous = value;
		}
	}


	// =================================================================================================================
	/// <summary>
	/// Gets and sets the tree property.
	/// </summary>
	public InteractiveObject_TREE Tree
	{
		get
		{
			return _tree;
		}
		set
		{
			_tree = value;
		}
	}
	

	// =================================================================================================================
	/// <summary>
	/// Gets the hydration per serving for this food item.
	/// </summary>
	public int HydrationPerServe
	{
		get
		{
			return _hydrationPerServe;
		}
	}

	#endregion

	// =================================================================================================================
	/// <summary>
	/// Awake this instance.
	/// </summary>
	/// <returns>void</returns>
	protected override void Awake()
	{
		// Base setup runs first so the servings count read below is the inspector value, not a
		// loaded one; per-serve values are fixed here and never recomputed.
		base.Awake();
		
		// Integer division truncates: 100 calories over 3 servings gives 33 per serving, so 1
		// calorie is never handed out. With zero servings or zero calories the per-serve value
		// stays at its serialized value.
		if ( _calories > 0 && _servings > 0 )
			_caloriesPerServe = _calories / _servings;
		
		if ( _hydration > 0 && _servings > 0 )
			_hydrationPerServe = _hydration / _servings;
		
		// Captured before any load overwrites the servings, so it always reflects the prefab's
		// count and caps refills from a bucket.
		_originalServings = _servings;
	}
	

	// =================================================================================================================
	/// <summary>
	/// You can detach/remove seeds from trees.
	/// </summary>
	/// <returns>void</returns>
	protected override void Interact()
	{
		// Only fruit still hanging on a tree reacts to interaction; once detached, interacting
		// does nothing here.
		if ( _tree != null )
		{
			_tree.Fruits.Remove( this );
			// Detaching also clears the tree reference and turns physics back on so the fruit
			// falls.
			Attach( null );
			audioManager.PlaySound( _pickSound, 1f, true );
		}
	}
	
	
	// =================================================================================================================
	/// <summary>
	/// If the food has no servings left, wait for the length of the base animation of this type.
	/// </summary>
	/// <returns>Coroutine</returns>
	protected override Coroutine PreUse()
	{
		// An empty item skips the base pre-use and just waits out the base animation length, so
		// the use still takes the usual time.
		if ( _servings > 0 )
			return base.PreUse();
		
		var vomitData = Singleton<AnimationManager>.Instance.GetAnimation( Type, InteractiveObjectType.BASE );
		return StartCoroutine( WaitForAnimationLength( vomitData.length ) );
	}
	
	
	// =================================================================================================================
	/// <summary>
	/// The consumption of this food reduces the Servings by one.
	/// </summary>
	protected override void UseEvent()
	{
		if ( _servings > 0 )
		{
			// A cooking component replaces the inspector vomit chance with the cooking progress
			// value.
			var vomitChance = (Cooking != null) ? Cooking.GetCookingProgress() : _vomitChance;
			if ( _isPoisonous )
			{
				// Poison overrides any cooking result: the vomit chance is forced to 100 whatever
				// the food's state.
				vomitChance = 100;

				playerStats.ApplyStatusEffect( PlayerStatistics.StatusEffect.POISON );
			}
			
			// eat the food and add the calories/hydration to the player 
			playerStats.Eat( Mathf.Max( 0, _caloriesPerServe ), 
			                 Mathf.Max( 0, _hydrationPerServe ), 
			                 vomitChance );

			// call the base RunUseEvent method
			base.UseEvent();
			
			// remove 1 serving from the food item
			_servings--;
			// Reaching exactly zero is the only trigger; an item with destroy turned off stays in
			// the inventory at zero servings and UseEvent then does nothing.
			if ( _servings == 0 && _destroyOnEmptyServings )
			{
				playerInventory.RemoveAndDestroyObject( this );
			}
		}
	}
	
	
	// =================================================================================================================
	/// <summary>
	/// Kill this instance.
	/// </summary>
	public virtual void Kill()
	{		
		BreakMaterialBatching();
	}


	// =================================================================================================================
	/// <summary>
	/// Attach the specified seed to the tree.
	/// </summary>
	/// <param name="tree">Tree.</param>
	/// <returns>void</returns>
	public void Attach( InteractiveObject_TREE tree )
	{
		// A non-null tree makes the fruit hang: kinematic, interactive only for picking, and not
		// draggable or pickable.
		if ( tree != null )
		{
			// set the tree
			_tree = tree;
			
			// update attribute values
			IsInteractive = true;			
			CanDrag = false;
			CanPickup = false;
			rigidbody.isKinematic = true;
		}
		else
		{			
			// set the tree
			_tree = null;
			
			// update attribute values
			IsDamageable = true;
			// Being detached makes it a normal loose item again, damageable and pickable; Parent()
			// is called before physics is re-enabled.
			IsInteractive = false;
			CanDrag = true;
			CanPickup = true;
			Parent();		
			rigidbody.isKinematic = false;
		}		
	}
	
	
	// =================================================================================================================
	/// <summary>
	/// Seed have a toughness to them to only knock themselves from the tree when damaged.
	/// </summary>
	/// <param name="damage">Damage.</param>	
	public override void Damage( float damage )
	{
		// While on a tree, any damage only knocks the fruit off and takes no health.
		if ( _tree != null )
		{
			_tree.Fruits.Remove( this );
			Attach( null );
			audioManager.PlaySound( _pickSound, 1f, true );
		}
		else
			base.Damage( damage );
	}
	
	
	// =================================================================================================================
	/// <summary>
	/// Overriden to handle saving of this MonoBehaviour objects specific data.
	/// </summary>
	/// <returns>JObject</returns>
	public override JObject Save()
	{
		JObject jsonObject = base.Save();
		
		jsonObject.AddField( "servings", JSerializer.Serialize( _servings ) );
		
		// The tree is stored by reference id, so a loose item saves no tree field and loads as
		// loose.
		if ( _tree != null )
			jsonObject.AddField( "tree", JSerializer.Serialize( _tree.ReferenceId ) );
		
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

		JObject servings = data.GetField( "servings" );
		// Older saves without a servings field keep the servings from Awake.
		if ( servings )
		{
			_servings = servings.GetValue<int>();
		}
		
		JObject tree = data.GetField( "tree" );
		if ( tree )
		{
			string treeData = tree.GetValue<string>();
			
			// find the tree based on reference id
			InteractiveObject_TREE droppedFrom = SavingUtilities.FindObjectByReferenceIdOfType<InteractiveObject_TREE>( treeData );
			if ( droppedFrom != null )
			{
				// assign this seed as having been dropped from a tree
				_tree = droppedFrom;
				// The fruit is re-registered on the tree before Attach sets its hanging state,
				// mirroring the removal order used when picking.
				_tree.AddFruit( this );
				Attach( _tree );
			}
			else
			{
				Debug.LogError( "InteractiveObject_FOOD::Load:: Error finding tree." );
			}
		}
	}
}
