/*
 * Crab food item that can be caught. Kill marks it caught, ends the Crab component and hands it to
 * BravaNia.Destroy, reparents the body under the terrain's dumped container and makes it draggable
 * and pickable. The caught flag is saved and, on load, reapplies the same pickup state.
 */
using UnityEngine;
using Prinelix.Serialization;
using Prinelix.Serialization.Json;

public class InteractiveObject_CRAB : InteractiveObject_FOOD
{
    private Crab _crab;
    private bool _caught;
	
	protected override void Awake ()
	{
        _crab = GetComponent<Crab>();
		base.Awake();
	}

	protected override void Start ()
	{
        UnityEngine.Animation at = _crab.anim;
        at["Death"].wrapMode = WrapMode.Once;
        at.animation.Play("Death");
        
        base.Start();
	}
	
	public override void Kill()
	{
        _caught = true;

        if ((bool)_crab)
        {
            _crab.Kill();
            BravaNia.Destroy(_crab);
        }

		// Make sure he can ststill be picked up
		CanDrag = true;
		CanPickup = true;

	    TransformParent = Singleton<TerrainGeneration>.Instance.DumpedContainerTransform;
	    transform.parent = TransformParent;
	    Parent();

	    base.Kill();
	}

	/// <summary>
	/// Damage reaches the base only while _crab still tests true; Kill hands _crab to
	/// BravaNia.Destroy.
	/// </summary>
	public override void Damage(float damage)
	{
		// Ignore dmg if the crab is already caught
        if ((bool)_crab)
			base.Damage(damage);
	}
	
	public override void Destroy()
	{
		Kill();
	}

    public override void EnablePhysics()
    {
        // Spear stabbing destroys a crab's rigidbody, so a new one with continuous collision
        // detection is added before the base enables physics.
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
        saveTo.AddField("caught", JSerializer.Serialize(_caught));
        return saveTo;
    }

    public override void Load(JObject data)
    {
        base.Load(data);

        bool caught = data.GetField("caught").GetValue<bool>();
        _caught     = caught;
        
        if (_caught)
        {
            BravaNia.Destroy(_crab);
            CanDrag     = true;
            CanPickup   = true;
        }
    }
}
