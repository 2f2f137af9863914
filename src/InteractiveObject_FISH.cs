/*
 * Fish food item that stays in the fish system until caught. Holding a live fish kills it; Kill
 * ends the Fish component, pings any PiscusBait, destroys the rigidbody and puts the animator into
 * its caught state, and EnablePhysics later restores a rigidbody. The caught flag is saved and
 * reapplied on load.
 */
using UnityEngine;
using Prinelix.Serialization.Json;

public class InteractiveObject_FISH : InteractiveObject_FOOD
{
	protected override void Awake ()
	{
        _fish = GetComponent<Fish>();
		base.Awake();
	}

    public override void Parent()
    {
        // While the Fish component is still present, the fish is parented under the FishSystem
        // object before the base parenting runs.
        if ((bool)_fish)
            TransformParent = Singleton<FishSystem>.Instance.GetComponent<Transform>();

        base.Parent();
    }

    public override void Hold(bool holding)
    {
        if ((bool)_fish)
			Kill ();

		// A held fish has its Animation stopped and its Animator handed to BravaNia.Destroy before
		// the base Hold runs.
		Animator anim = GetComponent<Animator>();
        if ((bool)anim)
        {
            UnityEngine.Animation animation = anim.GetComponent<UnityEngine.Animation>();
            if (animation)
                animation.Stop();

            BravaNia.Destroy(anim);
        }

		base.Hold(holding);
    }

	public override void Kill()
	{
		  _caught = true;

        if ((bool)_fish)
        {
            _fish.Kill();
            BravaNia.Destroy(_fish);
        }

	    if ((bool)gameObject.GetComponent<PiscusBait>())
			gameObject.GetComponent<PiscusBait>().AttractPiscusPing();

		BravaNia.Destroy(rigidbody);

		Animator anim = GetComponent<Animator>();
		anim.SetFloat( "Speed", 0.0f );
		anim.SetBool( "Caught", true );

		// Make sure he can ststill be picked up
		CanDrag = true;
		CanPickup = true;

        base.Kill();
    }

    public override void EnablePhysics()
    {
        if (!rigidbody)
        {
            Rigidbody r     = gameObject.AddComponent<Rigidbody>();
            r.collisionDetectionMode = CollisionDetectionMode.Continuous;
            rigidbody       = r;
        }

        base.EnablePhysics();
    }

	public override JObject Save()
	{
		JObject saveTo = base.Save();
		saveTo.AddField( "caught", JSerializer.Serialize( _caught ) );
		return saveTo;
	}
	
	public override void Load( JObject data )
	{
		base.Load( data );
		
		bool caught = data.GetField( "caught" ).GetValue<bool>();
		_caught = caught;
		
		if(_caught)
		{
            BravaNia.Destroy(_fish);
            CanDrag     = true;
            CanPickup   = true;
		}
	}

    private Fish _fish;
    private bool _caught;
}
