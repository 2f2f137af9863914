using System.Collections.Generic;
using UnityEngine;

/*
	A simple trigger that lives on each foundation grid within a raft.
*/
public class FoundationTrigger_RAFT : MonoBehaviour
{
	private ConstructionObject_RAFT _myRaft;
	private Collider _collider;
	private bool _occupied;

	private List<ConstructionObject_RAFT> _myCollidingRafts = new List<ConstructionObject_RAFT>();

	#region Properties

	public new Collider collider
	{
		get { return _collider; }
		protected set { _collider = value; }
	}

	/// <summary>
	///     If there is another foundation in this trigger.
	/// </summary>
	public bool Occupied
	{
		get { return _occupied; }
		set { _occupied = value; }
	}

	#endregion

	protected virtual void Awake()
	{
		_collider = GetComponent<Collider>();
	}

	protected virtual void Start()
	{
		if (transform.parent) {
			_myRaft = transform.parent.GetComponent<ConstructionObject_RAFT>();
		}

		if (Singleton<PlayerCrafting>.Instance) {
			Singleton<PlayerCrafting>.Instance.ConstructionPlacingEvent += FoundationPlaced;
		}
		else {
			Debug.LogError("FoundationTrigger::Start:: Error finding PlayerCrafting instance. Cannot subscribe to ConstructionPlacingEvent. Disabling.");
			// Disabled triggers skip every enter and exit, so this trigger never tracks rafts.
			enabled = false;
			return;
		}

	}

	protected virtual void OnDestroy() 
	{
		if (Singleton<PlayerCrafting>.Instance) {
			Singleton<PlayerCrafting>.Instance.ConstructionPlacingEvent  -= FoundationPlaced;
		}
	}

	protected virtual void FoundationPlaced ()
	{//this means once a foundation has been placed, it's basically "on", so allow collisions with all other objects/rafts
		// A trigger that caught a raft foundation keeps its collider off; a free one is switched
		// back on after every placement.
		_collider.enabled = !_occupied;
	}

	/// <summary>
	///     Triggered when rigidbody enters this object's collider.
	/// </summary>
	/// <param name="collided">rigidbody that has entered</param>
	protected virtual void OnTriggerEnter(Collider collided)
	{
		// Because enter turns the collider off, this check stops later rafts from being recorded
		// until the list empties.
		if (!enabled || !_collider.enabled) return;

		var foundation = collided.GetComponent<ConstructionObject_RAFT>();
		if (!foundation)return;
		if (foundation.Type != InteractiveObjectType.BUILDING_FOUNDATION)return;
		
		// Duplicate guard: a raft already recorded is not added again, so one exit is enough to
		// remove it.
		if (((IList<ConstructionObject_RAFT>)_myCollidingRafts).DoesntContain(foundation))
		{
			_myCollidingRafts.Add(foundation);
			_occupied = true;
			_collider.enabled = false;
		}
			
	}

	/// <summary>
	///     Triggered when rigidbody exits this collider.
	/// </summary>
	/// <param name="collided">rigidbody that has exited</param>
	protected virtual void OnTriggerExit(Collider collided)
	{
		// While the collider is off after an enter, exits are skipped here, so the list can only
		// shrink once something else re-enables the collider.
		if (!enabled || !_collider.enabled ) return;

		var foundation = collided.GetComponent<ConstructionObject_RAFT>();
		if (!foundation)return;
		if (foundation.Type != InteractiveObjectType.BUILDING_FOUNDATION)return;
		_myCollidingRafts.Remove(foundation);

		// Free only when every recorded raft has left; with two overlapping rafts, the first exit
		// keeps it occupied.
		if (_myCollidingRafts.Count == 0) {
				Occupied = false;
				collider.enabled = true;
		}
	}
}
