/*
 * Steps piece that reuses the foundation's placing sequence, with the water, slope and positioning
 * steps emptied and placement rejected by default. Only its snapping test can allow placement.
 * That test aims at a free foundation trigger, turns the steps in 90-degree increments relative to
 * that foundation, and accepts when a foundation lies within 0.5 of a point one unit behind them.
 */
using Prinelix.Serialization.Json;
using UnityEngine;

public class ConstructionObject_STEPS : ConstructionObject_FOUNDATION
{
    [SerializeField]
    private Collider _compoundCollider;

    protected override void ResetPlacing()
    {
        CanPlace = false;
    }
    protected override void WaterTest()
    {
    }
    protected override void FoundationSnappingTest()
    {
        IsMultistory = false;

        // Sensitivity is 4 unless a trigger is hit and accepted for snapping, in which case it
        // becomes 45.
        Sensitivity = 4;

        RaycastHit hit;
        if (!Physics.Raycast(new Ray(Cameras.MainTransform.position + (Cameras.MainTransform.forward * 0.3f), Cameras.MainTransform.forward), out hit, playerCrafting.InteractingDistance, 1 << Layers.CONSTRUCTION_TRIGGER)) { return; }

        var trigger = hit.collider.GetComponent<FoundationTrigger>();
        if (!trigger || trigger.Occupied) { return; }

        // Floor-level triggers of a multistory foundation reject the steps.
        if (trigger.IsFloorLevel && trigger.Foundation.IsMultistory)
        {
            CanPlace = false;
        }
        else
        {
            Sensitivity = 45;
            // Briefly parented to the foundation so the yaw is relative to it. The custom yaw is
            // rounded to the nearest 90 (130 becomes 90, 140 becomes 180), then the original
            // parent is restored.
            transform.parent = trigger.Foundation.transform;
            var rotation = transform.localEulerAngles;
            rotation.x = 0;
            rotation.z = 0;
            rotation.y = Mathf.Round(CustomRotation.eulerAngles.y / 90) * 90;
            rigidbody.MovePosition(trigger.transform.position);
            transform.localRotation = Quaternion.Euler(rotation);
            transform.parent = TransformParent;

            Collider[] colliders = Physics.OverlapSphere(transform.position - transform.forward, 0.5f, 1 << Layers.CONSTRUCTION_OBJECTS);
            for (int i = 0; i < colliders.Length; i++)
            {
                var foundation = colliders[i].GetComponent<ConstructionObject_FOUNDATION>();
                if (foundation)
                {
                    CanPlace = true;
                    break;
                }
            }
        }

        // A roof-level trigger flags the steps as multistory whether or not they were accepted.
        if (trigger.IsRoofLevel)
        {
            IsMultistory = true;
        }
    }
    protected override void SlopeTest()
    {
    }
    protected override void Position()
    {
    }

    public override void EnablePhysics()
    {
        base.EnablePhysics();

        // Applies the layer to every child as well, so placed steps are found by overlap checks on
        // the construction-objects layer.
        gameObject.SetLayerRecursively(Layers.CONSTRUCTION_OBJECTS);
    }
    public override void DisablePhysics()
    {
        base.DisablePhysics();

        _compoundCollider.enabled = true;
        gameObject.SetLayerRecursively(Layers.IGNORE_TERRAIN);
    }
}
