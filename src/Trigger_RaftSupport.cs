using UnityEngine;
using Prinelix.Building;

public class Trigger_RaftSupport : MonoBehaviour
{
    /// <summary>
    /// Sets the support's snap position and placement permission while it overlaps this point.
    /// </summary>
    private void OnTriggerEnter(Collider collided)
    {
	    // Check if object entering this trigger is, in fact, construction!
	    // (A support being placed has its own colliders off, so it is found from a collider of its children.)

	    CO_RaftSupport crs = collided.GetComponentInParent<CO_RaftSupport>();
	    if (!crs)
		    return;

	    // Snap construction to raft positions/rotations

	    crs.PlacingPosition = transform.position;
	    crs.CanPlace        = true;
	    crs.Trigger         = this;
    }

    private void OnTriggerExit(Collider collided)
    {
	    // Check if object leaving trigger is construction, and therefore no longer possible

	    CO_RaftSupport crs = collided.GetComponentInParent<CO_RaftSupport>();
	    if (!crs)
		    return;

	    // Leaving any support point clears placement, even if the support still overlaps another
	    // point.
	    crs.CanPlace = false;
	    crs.Trigger  = null;
    }

    public Prinelix.Building.CO_NewRaft Raft;
}
