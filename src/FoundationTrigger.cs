using System.Collections.Generic;
using Smooth.Slinq;
using UnityEngine;

public class FoundationTrigger : MonoBehaviour
{
	private ConstructionObject_FOUNDATION _foundation;
	
	[SerializeField] private bool _isRoofLevel;
	[SerializeField] private bool _isFloorLevel;
    [SerializeField]
    private bool _occupied;
	
	private Transform _parent;
	private Collider _collider;
	private List<ConstructionObject> _collidingFoundations = new List<ConstructionObject>();

	#region Properties
	
	public ConstructionObject_FOUNDATION Foundation
	{
		get { return _foundation; }
	}

	/// <summary>
	///     List of foundations that are colliding with this trigger.
	/// </summary>
	public List<ConstructionObject> CollidingFoundations
	{
		get { return _collidingFoundations; }
	}

	public bool IsRoofLevel
	{
		get { return _isRoofLevel; }
		set { _isRoofLevel = value; }
	}
	
	public bool IsFloorLevel {
		get { return _isFloorLevel; }
		set { _isFloorLevel = value; }
	}
    
	/// <summary>
	///     If there is another foundation in this trigger.
	/// </summary>
	public bool Occupied
	{
		get { return _occupied; }

		set { _occupied = value; }
	}

	public Transform Parent
	{
		get {
			// Cached on first read; Awake relies on this getter, so the parent must exist by then.
			if (!_parent) {
				_parent = GetComponent<Transform>().parent;
			}
			return _parent;
		}
	}

	/// <summary>
	///     This Trigger's collider.
	///     Requires a Collider component attached to same GameObject.
	/// </summary>
	public Collider Collider
	{
		get { return _collider; }
	}

	#endregion

	protected virtual void Awake()
	{
		_collider = GetComponent<Collider>();
		// Parent is the transform's direct parent, so the foundation component must sit one level
		// up; if it is absent, Foundation stays null.
		_foundation = Parent.GetComponent<ConstructionObject_FOUNDATION>();
	}

	/// <summary>
	///     Triggered when rigidbody enters this object's collider.
	/// </summary>
	/// <param name="collided">rigidbody that has entered</param>
	protected virtual void OnTriggerEnter(Collider collided)
	{
		// Entries are recorded even while occupied, so the list holds every foundation currently
		// inside the trigger.
		if (!enabled || !_collider.enabled) return;

		var foundation = collided.GetComponent<ConstructionObject>();
		if (!foundation)return;

		if ( foundation.Type == InteractiveObjectType.BUILDING_FOUNDATION ||
		     foundation.Type == InteractiveObjectType.BUILDING_FOUNDATION_ROOF ||
		     foundation.Type == InteractiveObjectType.BUILDING_FOUNDATION_LADDER)
		{
			// Guards against a second enter from the same foundation (e.g. a compound collider),
			// which would add a duplicate and need two exits to clear.
			if (((IList<ConstructionObject>)_collidingFoundations).Slinq().DoesntContain(foundation))
			{
				_collidingFoundations.Add(foundation);
				_occupied = true;
			}
		}
	}

	/// <summary>
	///     Triggered when rigidbody exits this collider.
	/// </summary>
	/// <param name="collided">rigidbody that has exited</param>
	protected virtual void OnTriggerExit(Collider collided)
	{
		// Unlike enter, exit is still processed while occupied, so the trigger can become free
		// again.
		if (!enabled || !_collider.enabled) return;

		var foundation = collided.GetComponent<ConstructionObject>();
		if (!foundation)return;
		
		if ( foundation.Type == InteractiveObjectType.BUILDING_FOUNDATION ||
		     foundation.Type == InteractiveObjectType.BUILDING_FOUNDATION_ROOF ||
		     foundation.Type == InteractiveObjectType.BUILDING_FOUNDATION_LADDER)
			Remove(foundation);
	}

	public void Remove(ConstructionObject foundation)
	{
		// Unknown foundations are ignored, so calling Remove twice or for a foundation never
		// recorded leaves Occupied unchanged.
		if (((IList<ConstructionObject>)_collidingFoundations).Slinq().DoesntContain(foundation)) return;

		_collidingFoundations.Remove(foundation);

		//NOTE: To seal up large rafts, a floor needs to be placed in the middle (not just edges),
		// as such, we cannot report 'Occupied' until the last foundation is removed
		if (_isRoofLevel) { _occupied = false; }
		else if ( _collidingFoundations.Count == 0) {_occupied = false;}
	}
}
