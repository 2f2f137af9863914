/*
 * Raft support that is placeable only after a Trigger_RaftSupport sets its CanPlace and Trigger.
 * Each Placing frame also needs a camera ray to hit the construction-objects layer within
 * interacting distance, then snaps to the trigger; Place parents the support to the trigger's
 * raft.
 */
using UnityEngine;
using Prinelix.Building;

public class CO_RaftSupport : ConstructionObject
{
    public override void Placing()
    {
        base.Placing();

        if (CanPlace && Trigger)
        {
            if (!Physics.Raycast(new Ray(Cameras.MainTransform.position, Cameras.MainTransform.forward), playerCrafting.InteractingDistance, 1 << Layers.CONSTRUCTION_OBJECTS))
            {
                CanPlace = false;
            }
            else
            {
                rigidbody.MovePosition(PlacingPosition);
                transform.rotation = Trigger.transform.rotation;
            }
        }

        playerCrafting.SetHighlightColor(CanPlace ? playerCrafting.BuildingHighlightColor : Color.red);
    }

    public override void Place()
    {
        base.Place();

        // Gets parent to floaters for support
        if (Trigger)
        {
            transform.parent = Trigger.Raft.transform;
        }
    }

    public Trigger_RaftSupport Trigger;
}
