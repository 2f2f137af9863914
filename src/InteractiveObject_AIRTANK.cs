using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class InteractiveObject_AIRTANK : InteractiveObject
{
	[SerializeField] private AudioClip _emptyAudioClip;

	protected override void UseEvent ()
	{
		// Check if the tank is not empty
		if(DurabilityPoints > 0 && playerStats.breath < playerStats.maxBreath && playerMovement.inWater && !playerMovement.isFloating)
		{
			// Subtract durability count
			DurabilityPoints--;

			// Check if it's now empty
			if(DurabilityPoints <= 0)
			{
				// Clamped so the count never goes below zero.
				DurabilityPoints = 0;
				DisplayName = EmptyDisplayName;
			}

			// Fill up player's breath
			playerStats.breath = playerStats.maxBreath;

			// Create particles
			ParticleManager.CreateParticle( Singleton<ParticleManager>.Instance.bubbleBurst, this.transform.position );
			
			base.UseEvent ();
		}
		else
			audioManager.PlaySound( _emptyAudioClip );
	}
}
