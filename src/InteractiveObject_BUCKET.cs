using System;
using UnityEngine;


/// <summary>
/// Extends the <see cref="InteractiveObject"/> class to provide functionality for fetching and storing water in a 
/// bucket.
/// <para>
/// <remarks>
/// If the water is boiled, the water can be used as a food item in which the player consumes a single serving on use.
/// </remarks>
/// </para>
/// </summary>
public class InteractiveObject_BUCKET : InteractiveObject_FOOD
{
	#region [variables]	
	
	// =================================================================================================================
	/// <summary>
	/// The maximum amount of water the bucket can hold.
	/// </summary>	
	private const float MAX_WATER = 100f;


	// =================================================================================================================
	/// <summary>
	/// The atmosphere storm used to read the current weather event.
	/// </summary>
	private AtmosphereStorm _atmoStorm;

	// =================================================================================================================
	/// <summary>
	/// The reference to the 'Fill Point Bucket' Transform component.
	/// </summary>
	[SerializeField]
	private Transform _fillPoint;
	
	
	// =================================================================================================================
	/// <summary>
	/// The reference to the 'Water Bucket' Transform component.
	/// </summary>
	[SerializeField]
	private Transform _waterPlane;
	
	
	// =================================================================================================================
	/// <summary>
	/// The reference to the 'Fill Particles' ParticleSystem component.
	/// </summary>
	[SerializeField]
	private ParticleSystem _waterParticles;


	// =================================================================================================================
	/// <summary>
	/// The _water per serving.
	/// </summary>
	private float _waterPerServing;
	
	
	// =================================================================================================================
	/// <summary>
	/// The _current water amount.
	/// </summary>
	private float _currentWaterAmount;

	#endregion
	

	// =================================================================================================================
	/// <summary>
	/// Awake this instance.
	/// </summary>
	/// <returns>void</returns>
	protected override void Awake()
	{
		base.Awake();
				
		// Servings here is the inspector value from base Awake; with 4 servings each is 25 water.
		// Zero servings would make this infinite.
		_waterPerServing = MAX_WATER / Servings;
		_atmoStorm = Singleton<AtmosphereStorm>.Instance;
	}
	

	// =================================================================================================================
	/// <summary>
	/// Update this instance.
	/// </summary>
	/// <returns>void</returns>
	private void Update()
	{
		// clamp the amount of water, cannot be more or less than the max and minimum values
		_currentWaterAmount = Mathf.Clamp( _currentWaterAmount, 0, MAX_WATER );
		
		// update the name of the bucket
		if ( _currentWaterAmount > 10 )
			DisplayName = ( !Cooking.Cooked ) ? "Bucket Sea Water" : "Bucket Fresh Water";
		else
			DisplayName = "Bucket";
		
		// calculate the water percentage based on the max water length
		float waterPercentage = ( _currentWaterAmount / MAX_WATER );
		
		// a quarter of the scale is added on top of the end of the bucket
		float bucketPlaneScale = ( 1 - ( 0.25f - ( 0.25f * waterPercentage ) ) );
		
		// update the local position and local scale of the water plane resting within the bucket rim
		_waterPlane.localPosition = new Vector3( 0, -( 0.24f * ( 1 - waterPercentage ) ), 0 );
		// At 0% water the plane sits 0.24 below and scales to 0.75; at 100% it sits at the rim
		// with scale 1.
		_waterPlane.localScale = new Vector3( bucketPlaneScale, bucketPlaneScale, bucketPlaneScale );	
		
		// if the fill point of the bucket is below the water height
		if ( _fillPoint.position.y < Singleton<Ocean>.Instance.WaterHeight )
		{
			// make the bucket water as not cooked
			Cooking.CookingPoints = Cooking.OriginalCookingPoints;
			// Any submersion makes the water raw again, resetting cooking progress.
			Cooking.Cooked = false;
			Cooking.HasToBeCooked = true;
			
			// increase the current water amount
			if ( _currentWaterAmount < MAX_WATER )
				_currentWaterAmount += 50f * Time.deltaTime;
			
			// disable any filling particles
			if ( _waterParticles.enableEmission )
				_waterParticles.enableEmission = false;	
		}
		else
		{
			// calculate whether the bucket is upside down (upturned) by measuring the angle between 
			// the buckets up vector against the world up vector multiplied by the dot operator.
			float angle = Vector3.Dot( transform.up, Vector3.up );			
			
			// if the bucket has been knocked over
			if ( angle < 0.3f )
			{
				// pour out water
				if ( _currentWaterAmount > 10 )
				{
					// activate any pouring particles
					if ( !_waterParticles.enableEmission )
						_waterParticles.enableEmission = true;
					
					// decrease the current water amount
					if ( _currentWaterAmount > 0 )
						_currentWaterAmount -= 25f * Time.deltaTime;
				}
				else
				{
					// disable any pouring particles
					if ( _waterParticles.enableEmission )
						_waterParticles.enableEmission = false;
				}					
			}
			// otherwise we assume the bucket is upright and measure the weather event
			else
			{
				// if it is sunny
				if ( _atmoStorm.CurrentWeatherEvent == _atmoStorm.WeatherEvents[0] )
				{
					// if the water has evaporated, make it cooked and unboilable
					if ( _currentWaterAmount < 5 && !Cooking.Cooked )
					{
						// Under 5 water the bucket counts as empty, so rain or sun fills it with
						// drinkable water that needs no boiling.
						Cooking.Cooked = true;
						Cooking.HasToBeCooked = false;
					}
					
					// increase the current water amount
					if ( _currentWaterAmount < MAX_WATER )
						_currentWaterAmount += 3 * Time.deltaTime;
				}
				// else if it is raining
				else if ( _atmoStorm.CurrentWeatherEvent == _atmoStorm.WeatherEvents[1] )
				{
					// if the water has evaporated, make it cooked and unboilable
					if ( _currentWaterAmount < 5 && !Cooking.Cooked )
					{
						Cooking.Cooked = true;
						Cooking.HasToBeCooked = false;
					}
					
					// increase the current water amount
					if ( _currentWaterAmount < MAX_WATER )
						_currentWaterAmount += 1f * Time.deltaTime;
				}
				
				// disable any filling particles
				if ( _waterParticles.enableEmission )
					_waterParticles.enableEmission = false;	
			}
		}
		
		// calculate the servings based on the water amount
		Servings = Mathf.RoundToInt( _currentWaterAmount / _waterPerServing );
	}
	
	
	// =================================================================================================================
	/// <summary>
	/// If the selected object is a water bottle and the cooking is complete, the water bottle receives a serving's 
	/// cooking value in water.
	/// </summary>
	/// <param name="io">The <see cref="InteractiveObject"/></param>
	protected override void InteractWithObject( InteractiveObject io )
	{
		// Fills a water bottle one serving at a time, only with boiled water, and never past the
		// bottle's original servings.
		if ( io.Type == InteractiveObjectType.FOOD_WATER_BOTTLE && 
		     this.Servings > 0 && this.Cooking.Cooked )
		{
			InteractiveObject_FOOD food = io as InteractiveObject_FOOD;
			if ( food.Servings < food.OriginalServings )
			{
				food.Servings++;
				// Servings is recomputed from the water amount each frame, so only the water is
				// reduced here.
				_currentWaterAmount -= _waterPerServing;
			}
		}
	}
	
	
	// =================================================================================================================
	/// <summary>
	/// Drinking directly from a container adds hydration to the player; like a bucket or a cup.
	/// </summary>
	protected override void UseEvent()
	{
		// if this food can provide servings
		if ( Servings > 0 )
		{
			// vomit chance, if the beverage has been cooked no risk of vomitting
			float vomitChance = ( Cooking != null ) ? Cooking.GetCookingProgress() : 0;
			
			// consume the beverage and provide hydration to the player 
			playerStats.Eat( 0, Mathf.Max( 0, HydrationPerServe ), vomitChance );
			
			// remove the water from the bucket
			_currentWaterAmount -= _waterPerServing;
		}
	}

	#region [Save / Load]

	// =================================================================================================================
	/// <summary>
	/// Gets the save json.
	/// </summary>
	/// <returns>The save json.</returns>
	public override Prinelix.Serialization.Json.JObject Save()
	{
		Prinelix.Serialization.Json.JObject jsonObject = base.Save();
		jsonObject.AddField( "waterAmount", Prinelix.Serialization.Json.JSerializer.Serialize( _currentWaterAmount ) );
		
		return jsonObject;
	}
	
	
	// =================================================================================================================
	/// <summary>
	/// Loads the save json.
	/// </summary>
	/// <param name="data">Data.</param>
	public override void Load( Prinelix.Serialization.Json.JObject data )
	{
		base.Load( data );
	
		// Read without a presence check; Update then derives servings from this amount.
		float waterAmount = data.GetField( "waterAmount" ).GetValue<float>();
		_currentWaterAmount = waterAmount;
	}

	#endregion

}
