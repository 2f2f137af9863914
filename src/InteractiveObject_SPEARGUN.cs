/*
 * Spear gun that fires one arrow at a time. Both use paths call ShootArrow, which hides the
 * loaded-arrow mesh, spawns an arrow at the main camera moving 50 units per second forward and
 * disables further use; ResetArrow, called from Start and by the arrow when collected, reloads it.
 */
using UnityEngine;

public class InteractiveObject_SPEARGUN : InteractiveObject 
{
	[SerializeField] private GameObject _spearArrowPrefab;

    private InteractiveObject_SPEARGUNARROW _spearArrow;
    
    [SerializeField]
	private MeshRenderer visualArrowRenderer;
    
	protected override void Start ()
	{
		base.Start ();
		ResetArrow();
	}
	
	//Same thing happens applies for both instances
	protected override void UseEvent()
	{
		ShootArrow();
		base.UseEvent();
	}
	
	protected override void UseOnObjectEvent( InteractiveObject io)
	{
		ShootArrow();
		base.UseOnObjectEvent(io);
	}

	private void ShootArrow()
	{
		// Disables the arrow that is attached to the spear gun, this is just a visual
		visualArrowRenderer.enabled = false;

		// Create bubbles if underwater
		if( playerMovement.inWater && !playerMovement.isFloating )
			ParticleManager.CreateParticle( Singleton<ParticleManager>.Instance.bubbleBurst, transform.position + transform.forward * 0.5f );

		// The arrow keeps a back-reference to this gun so it can draw its line from the muzzle and
		// call ResetArrow.
		GameObject spearArrowGameObject = (GameObject)Instantiate( _spearArrowPrefab, Cameras.MainTransform.position, Quaternion.LookRotation(Cameras.MainTransform.forward) );
		_spearArrow                     = spearArrowGameObject.GetComponent<InteractiveObject_SPEARGUNARROW>();
		_spearArrow.spearGun            = this;

		_spearArrow.rigidbody.velocity 	= _spearArrow.transform.forward * 50;
		_spearArrow.LaunchProjectile();

		// Disable
		CanUse = false;
		CanUseOnObjects = false;
	}

	public void ResetArrow()
    {
        _spearArrow                     = null;
        visualArrowRenderer.enabled     = true;
        CanUse = true;
		CanUseOnObjects = true;
    }
}
