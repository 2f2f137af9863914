/*
 * Roof piece that snaps only to a free roof-level foundation trigger whose foundation has four
 * supports, and remembers that foundation. Placing rejects the roof by default each frame and
 * moves the body to the trigger's pose only when such a trigger is hit. Save stores the
 * foundation's reference id, and Load resolves it later through the save manager's deferred list,
 * then sets fixed collider dimensions.
 */
using System.Linq;
using Prinelix.Serialization.Json;
using Smooth.Slinq;
using UnityEngine;

public class ConstructionObject_ROOF : ConstructionObject
{
    private ConstructionObject_FOUNDATION _foundation;

    public ConstructionObject_FOUNDATION Foundation { get { return _foundation; } }

    public override void Placing()
    {
        base.Placing();

        // Rejected by default, so looking away from a valid trigger turns the highlight red and
        // leaves the body unmoved.
        CanPlace = false;

        RaycastHit hit;
        if (Physics.Raycast(new Ray(Cameras.MainTransform.position + (Cameras.MainTransform.forward * 0.3f), Cameras.MainTransform.forward), out hit, playerCrafting.InteractingDistance, 1 << Layers.CONSTRUCTION_TRIGGER))
        {
            var transform = hit.collider.GetComponent<Transform>();
            var trigger = transform.GetComponent<FoundationTrigger>();
            // Uses the same condition the foundation uses to become an upper floor.
            if (trigger && !trigger.Occupied && trigger.IsRoofLevel && trigger.Foundation.Supports == 4)
            {
                PlacingPosition = transform.position;
                PlacingRotationEuler = transform.rotation.eulerAngles;
                // This field is never cleared, so it keeps the last matched foundation after the
                // view moves away.
                _foundation = trigger.Foundation;
                CanPlace = true;
            }
        }

        if (CanPlace)
        {
            rigidbody.MovePosition(PlacingPosition);
            rigidbody.MoveRotation(Quaternion.Euler(PlacingRotationEuler));
        }

        playerCrafting.SetHighlightColor(CanPlace ? playerCrafting.BuildingHighlightColor : Color.red);
    }
    public override void Place()
    {
        // Refresh collider state
        rigidbody.MovePosition(transform.position);
    }
    public override void Destroy()
    {
        // Locate all foundation triggers affected by this constructions destruction.
        Collider[] colliders = Physics.OverlapSphere(transform.position, 1);
        for (int i = 0; i < colliders.Length; i++)
        {
            var trigger = colliders[i].GetComponent<FoundationTrigger>();
            if (trigger)
            {
                // Have them subtract this construction from their surrounding constructions.
                trigger.Remove(this);
            }
        }

        base.Destroy();
    }
    public override void EnablePhysics()
    {
        base.EnablePhysics();

        // Apply a rigid body for support triggers. 
        if (rigidbody)
        {
            rigidbody.isKinematic = true;
            rigidbody.useGravity = false;
        }
    }

    public override JObject Save()
    {
        var jBase = base.Save();

        if (_foundation)
        {
            // Written only when a foundation was matched; Load treats a missing field as no
            // foundation.
            jBase.AddField("foundation", JSerializer.Serialize(_foundation.ReferenceId));
        }

        return jBase;
    }
    public override void Load(JObject data)
    {
        base.Load(data);

        var jFoundation = data.GetField("foundation");
        if (jFoundation)
        {
            var foundationData = jFoundation.GetValue<string>();

            // The lookup is queued on the save manager's deferred list rather than done now. If
            // the id is not found, the field stays unset and an error is logged.
            SaveManager.DeferredReferenceSetting.Add(() =>
            {
                var foundation = SavingUtilities.FindObjectByReferenceIdOfType<ConstructionObject_FOUNDATION>(foundationData);
                if (foundation)
                {
                    _foundation = foundation;
                }
                else
                {
                    Debug.LogError("ConstructionObject_ROOF::Load:: Error finding foundation.");
                }
            });
        }

        // The box collider's centre and size are set to fixed values after every load, overriding
        // any values it had before.
        var ourCollider = GetComponent<BoxCollider>();
        ourCollider.center = new Vector3(-0.03376389f, 0.1250067f, -0.0119431f);
        ourCollider.size = new Vector3(1.96f, 0.2549114f, 1.96f);
    }
}
