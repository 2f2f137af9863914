/*
 * Fired spear-gun arrow. Each physics step draws a line from the gun muzzle to the arrow and, for
 * five seconds of life, raycasts ahead for hits; a hit slows it, skewers stabbable food, latches
 * onto a piscus or damages the target. Interacting collects any skewered item, reloads the gun and
 * destroys the arrow.
 */
using UnityEngine;

public class InteractiveObject_SPEARGUNARROW : InteractiveObject 
{
	private LineRenderer _line;
	
	public InteractiveObject_SPEARGUN spearGun;
	public InteractiveObject _child;
	
    [SerializeField]
    private LayerMask _layerMask;

	private float prevDrag;
	public float life = 5;

	protected override void Start ()
	{
		_line = GetComponent<LineRenderer>();
		base.Start();
	}

	protected override void Interact()
	{
		// Reset visuals
		_line.SetPosition(0, Vector3.zero);
		_line.SetPosition(1, Vector3.zero);
		
        PickupChild();
        
		spearGun.ResetArrow();
		BravaNia.Destroy(this.gameObject);
	}
	
	public void PickupChild()
    {
        if (_child)
        {
            // Make sure the player can't pick up the arrow anymore
            base.Interact();
            
            _child.EnablePhysics();
            _child.CanPickup = true;
			playerInventory.PickupObject(_child);
            _child = null;

            IsInteractive = false;
        }
	}

	public void LaunchProjectile()
	{
		life = 5;		
	}
	
	private void FixedUpdate()
	{
		if(_line != null)
		{
			_line.SetPosition(0, spearGun.transform.position + spearGun.transform.forward * 0.5f);
			_line.SetPosition(1, transform.position);
		}
		
		if(life > 0)
		{
			life -= Time.deltaTime;

			CheckCollision();
		}
	}
	
	private void CheckCollision()
	{
		Ray ray 		 = new Ray(transform.position, rigidbody.velocity);
		RaycastHit hit 	 = new RaycastHit();

		// The ray covers one physics step of travel, e.g. 50 units per second times a 0.02 step is
		// 1 unit, so hits are found before the arrow passes through them.
		if(Physics.Raycast(ray, out hit, rigidbody.velocity.magnitude * Time.fixedDeltaTime, _layerMask))
		{
			rigidbody.velocity = rigidbody.velocity * 0.3f;

            InteractiveObject io = hit.collider.gameObject.GetComponent<InteractiveObject>();
			if(io)
				SpearObject(io);

			prevDrag = rigidbody.drag;
			if(rigidbody.transform.position.y < Singleton<Ocean>.Instance.WaterHeight)
				rigidbody.drag = 20;

			life = 0; //Set to 0 so that I won't need to calculate again
		}

		// The arrow is stopped once it is more than 15 units from the gun, whether or not it hit
		// anything.
		if( (rigidbody.position - spearGun.transform.position ).magnitude > 15 )
			rigidbody.velocity = Vector3.zero;
	}

	public void SpearObject(InteractiveObject io)
	{
		InteractiveObject_FOOD food = io as InteractiveObject_FOOD;
        if (food && food.CanStab)
        {
       		_child								= food;
       		
			food.DisablePhysics();
			// Food is moved to the anchor's world position before parenting, keeping its own
			// rotation.
			food.transform.position             = AttachingAnchor.position;
			food.transform.parent               = AttachingAnchor;
			
			//Remove player ability to interact with it
			food.CanPickup = false;
			
			food.Kill();
			CanUse = false;
        }
        else
        {
			InteractiveObject_PISCUS piscus = io as InteractiveObject_PISCUS;
			if(piscus)
			{	
				// A piscus is tethered: its rigidbody becomes the player's pull target, the
				// arrow's box collider turns into a trigger and a FixedJoint binds the arrow to it
				// before damage is dealt.
				playerMovement.pullRigidbody = io.rigidbody;

				GetComponent<BoxCollider>().isTrigger = true;

				FixedJoint j = gameObject.AddComponent<FixedJoint>();
				j.connectedBody = io.rigidbody;
				
				piscus.Damage(damage);
			}
			else
            	io.Damage(damage);
        }
	}

	public override void HighlightMaterial(bool val)
	{		
		base.HighlightMaterial(val);
		
		if (_child != null)
			_child.HighlightMaterial(val);
	}
}
