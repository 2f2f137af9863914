using UnityEngine;
using System.Collections;


/// <summary>
/// The bed allows the player to sleep.
/// </summary>
public class ConstructionObject_BED : ConstructionObject
{
	#region [private variables]

	// =================================================================================================================
	/// <summary>
	/// Whether the player is currently sleeping in this bed.
	/// </summary>
	private bool _isSleeping;
	
	#endregion
	
	// =================================================================================================================
	/// <summary>
	/// Interact this instance.
	/// </summary>
	/// <returns>void</returns>
	protected override void Interact()
	{		
		// Beds at or below -0.5 height refuse use.
		if ( transform.position.y <= -0.5f )
		{
			Singleton<NotificationSystem>.Instance.NewNotification( "Underwater? You must be tired...", 5 );
			return;
		}

		// Night is strictly after 18 or before 6; exactly 6 or 18 counts as day. A second
		// interaction while sleeping is also refused.
		if ( !_isSleeping && ( Singleton<Atmosphere>.Instance.TimeOfDay > 18 || Singleton<Atmosphere>.Instance.TimeOfDay < 6 ) )
		{
			StartCoroutine( Sleep() );
			// Base interaction runs after the sleep coroutine has started.
			base.Interact();
		}
		else
			Singleton<NotificationSystem>.Instance.NewNotification( "You can only sleep at night...", 5 );

	}
	
	
	// =================================================================================================================
	/// <summary>
	/// Player Sleeps!
	/// </summary>
	private IEnumerator Sleep()
	{
		// The main menu may not exist, so it is only locked when present.
		if ( Singleton<MainMenu>.Instance != null )
		{
			// prevent the players ability to open the main menu when sleeping
			Singleton<MainMenu>.Instance.CanOpen = false;
		}
		
		// update isSleeping status
		_isSleeping = true;

		// prevent movement
		playerMovement.IsBusy++;
		
		// fade out screen
		Singleton<Fader>.Instance.FadeOut( 3.0f );
		
		// wait for the screen to be completely black
		yield return new WaitForSeconds( 3.5f );
		
		// reset the time of day
		Singleton<Atmosphere>.Instance.TimeOfDay = 6;
		
		// increment the day
		Singleton<Atmosphere>.Instance.IncrementDay();
		
		// let the player sleep and recover from illness
		playerStats.Sleep( 6 );
		// The screen is fully black here, so the clock change and day increment are hidden from
		// the player.
		playerStats.RemoveStatusEffect( PlayerStatistics.StatusEffect.ILLNESS );
		
		// after a pause fade back in
		yield return new WaitForSeconds( 2f );
		// IsBusy is a counter, so the decrement below pairs with the increment made before fading
		// out.
		Singleton<Fader>.Instance.FadeIn( 3.0f );
		
		// wait for the screen to be completely faded in
		yield return new WaitForSeconds( 3.5f );
		
		// update isSleeping status
		_isSleeping = false;

		// allow player to move again
		playerMovement.IsBusy--;
		
		if ( Singleton<MainMenu>.Instance != null )
		{
			// allow the player to open the main menu again
			Singleton<MainMenu>.Instance.CanOpen = true;
		}
	}
	
	
	// =================================================================================================================
	/// <summary>
	/// Overriden to add specific loading logic.
	/// </summary>
	/// <param name="data">Data.</param>
	/// <returns>void</returns>
	public override void Load( Prinelix.Serialization.Json.JObject data )
	{
		// Loading re-enables gravity so a restored bed settles physically.
		base.Load( data );
		
		// update the rigidbodies gravity state
		rigidbody.useGravity = true;
	}
}
