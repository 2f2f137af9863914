using UnityEngine;


/// <summary>
/// Extends the <see cref="InteractiveObject"/> class to provide functionality for the compass.
/// </summary>
public class InteractiveObject_COMPASS : InteractiveObject
{		
	// =================================================================================================================
	/// <summary>
	/// Compass lid.
	/// </summary>
	[SerializeField]
	Transform _lid;
	
	
	// =================================================================================================================
	/// <summary>
	/// Compass needle.
	/// </summary>
	[SerializeField]
	Transform compassPointer;
	
	
	// =================================================================================================================
	/// <summary>
	/// The position offset when setting the waypoint
	/// </summary>
	Vector3 waypointPositionOffset;
	
	
	// =================================================================================================================
	/// <summary>
	/// The _waypoint.
	/// </summary>
	[SerializeField]
	private Transform _waypoint;
	
	
	// =================================================================================================================
	/// <summary>
	/// The speed at which the compass needle turns.
	/// </summary>
	float turnSpeed = 3;	
	
	// =================================================================================================================
	/// <summary>
	/// Normal equivilent of North.
	/// </summary>
	[SerializeField]
	Vector3 trueNorth = new Vector3( 1, 0, 0 );

	
	// =================================================================================================================
	/// <summary>
	/// FixedUpdate this instance.
	/// </summary>
	/// <returns>void</returns>
	void FixedUpdate()
	{
		// Eases the needle towards the fixed north direction, then keeps only yaw so it stays flat
		// in the case.
		compassPointer.rotation = Quaternion.Lerp( compassPointer.rotation, Quaternion.LookRotation( trueNorth.normalized ), Time.deltaTime * turnSpeed );
		compassPointer.localRotation = Quaternion.Euler( new Vector3( 0, compassPointer.localEulerAngles.y, 0 ) );
	}

	
	// =================================================================================================================
	/// <summary>
	/// Hold the InteractiveObject Compass.
	/// </summary>	
	public override void Hold( bool holding )
	{
		// display the waypoint
		DisplayWaypoint( holding );
		
		// invoke the base hold method for the parent classes equipping functionality
		base.Hold( holding );
		
		if ( holding && ( _lid != null ) )
		{
			// Cancels any running lid tween so repeated holds restart from closed.
			LeanTween.cancel( gameObject );

			_lid.localRotation = Quaternion.identity;
			// Tweens the lid from closed to -99 degrees around local X over half a second.
			LeanTween.value( gameObject, AnimateLid, 0, -99, 0.5f ).setEase( LeanTweenType.easeInOutQuad );
		}
	}
	
	// anim the local rot pos of the lid
	private void AnimateLid( float rotation )
	{
		_lid.localRotation = Quaternion.Euler( rotation * new Vector3( 1, 0, 0 ) );
	}

	
	// =================================================================================================================
	/// <summary>
	/// Displays the waypoint.
	/// </summary>
	/// <param name="display">If set to <c>true</c> display.</param>
	void DisplayWaypoint( bool display )
	{
		if ( _waypoint == null )
			return;
		
		if ( display )
		{
			_waypoint.gameObject.SetActive( true );
			// The offset is relative to the world origin, so the waypoint stays correct when the
			// origin shifts.
			_waypoint.position = waypointPositionOffset + Singleton<TerrainGeneration>.Instance.WorldOriginPoint;
		}
		else
		{
			_waypoint.gameObject.SetActive( false );
		}
	}
	
	
	// =================================================================================================================
	/// <summary>
	/// Stores the position of the player at the time of use, relative to the world origin, as the waypoint.
	/// </summary>
	/// <returns>void</returns>
	protected override void UseEvent()
	{
		// calk the spawn location offset from the current world origin then get the offset
		waypointPositionOffset = playerMovement.transform.position - Singleton<TerrainGeneration>.Instance.WorldOriginPoint;
		base.UseEvent();
	}
}
