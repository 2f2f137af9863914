using UnityEngine;


/// <summary>
/// Bobber component that is attached to each fishing rod. The Bobber detects when a fish gets hooked and when it is 
/// floating in water through its Buoyancy script that is attached to it.
/// </summary>
[RequireComponent ( typeof ( Buoyancy ) )]
public class InteractiveObject_BOBBER : InteractiveObject
{
	#region [private variables]

	// =================================================================================================================
	/// <summary>
	/// Fishing rod that holds the Bobber.
	/// </summary>
	private InteractiveObject_FISHINGROD _fishingRod;
	
	#endregion
	
	#region [Properties]

	// =================================================================================================================
	/// <summary>
	/// Gets or sets the fishing rod that holds the Bobber
	/// </summary>
	public InteractiveObject_FISHINGROD FishingRod
	{
		get 
		{ 
			return _fishingRod; 
		}
		set
		{
			_fishingRod = value;
		}
	}
	
	#endregion

	// =================================================================================================================
	/// <summary>
	/// Activates the Bobber to get it ready for fishing.
	/// </summary>
	public void StartFishing()
	{
		gameObject.SetActive ( true );
	}
	
	
	// =================================================================================================================
	/// <summary>
	/// Makes the Bobber inactive.
	/// </summary>
	public void StopFishing()
	{
		// The rod is told the bobber left the water before it is hidden, so it is never left
		// believing the bobber floats.
		InWater ( false );
		gameObject.SetActive ( false );
	}
	
	
	// =================================================================================================================
	/// <summary>
	/// Override function to communicate to Fishing script whether Bobber is in water so that it can attach underwater 
	/// throw sequence when fishing with it.
	/// </summary>
	/// <param name="inWater">Whether Bobber is in water or not.</param>
	/// <returns>void</returns>
	public override void InWater( bool inWater )
	{
		// Requires a fishing rod to be assigned before the bobber touches water, or this throws.
		base.InWater( inWater );
		
		// let the fishing rod know whether the bobber is in water
		_fishingRod.BobberInWater = inWater;
	}
}
