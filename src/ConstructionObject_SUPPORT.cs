/*
 * Support post that snaps onto support triggers while placing and re-enables its own trigger
 * collider once placed. Awake finds the child named TriggerCollider, which is kept disabled while
 * placing. Placing aims at the support-trigger layer and copies the pose of a hit SupportSnapping
 * trigger. Destroy tells support triggers within 0.5 to drop a support.
 */
using Prinelix.Serialization.Json;
using UnityEngine;

public class ConstructionObject_SUPPORT : ConstructionObject
{
    private SupportTrigger _supportTrigger;
    private Collider _triggerCollider;

    protected override void Awake()
    {
        base.Awake();

        var triggerCollider = transform.FindChild("TriggerCollider");
        _triggerCollider = triggerCollider.GetComponent<Collider>();
    }
    protected override void Start()
    {
        base.Start();

        if (SaveManager.IsLoading) { return; }
        if (IsPlacing)
        {
            _triggerCollider.enabled = false;
        }
    }

    public override void Placing()
    {
        base.Placing();

        // Rejected unless this frame's ray hits a tagged trigger with a SupportTrigger. On a miss,
        // _supportTrigger keeps its last value, but a tagged hit without the component sets it to
        // null.
        CanPlace = false;

        RaycastHit hit;
        if (Physics.Raycast(new Ray(Cameras.MainTransform.position + (Cameras.MainTransform.forward * 0.3f), Cameras.MainTransform.forward), out hit, playerCrafting.InteractingDistance, 1 << Layers.CONSTRUCTION_TRIGGER_SUPPORT))
        {
            var transform = hit.collider.transform;
            if (transform.CompareTag("SupportSnapping"))
            {
                _supportTrigger = transform.GetComponent<SupportTrigger>();
                if (_supportTrigger)
                {
                    rigidbody.MovePosition(transform.position);
                    rigidbody.MoveRotation(transform.rotation);
                    CanPlace = true;
                }
            }
        }

        playerCrafting.SetHighlightColor(CanPlace ? playerCrafting.BuildingHighlightColor : Color.red);
    }
    public override void Place()
    {
        // Uses the trigger remembered from the last hit in Placing. Moving it to ignore-raycast
        // hides it from the support placing ray and puts it on the layer the wall's placing ray
        // checks.
        _supportTrigger.gameObject.layer = Layers.IGNORE_RAYCAST;
        _triggerCollider.enabled = true;

        // Refresh collider state
        rigidbody.MovePosition(transform.position);
    }
    public override void Destroy()
    {
        // Locate all support triggers affected by this support's destruction.
        Collider[] colliders = Physics.OverlapSphere(transform.position, 0.5f);
        for (int i = 0; i < colliders.Length; i++)
        {
            var trigger = colliders[i].GetComponent<SupportTrigger>();
            if (trigger)
            {
                // Have them subtract this support from their surrounding supports.
                trigger.Remove();
            }
        }

        base.Destroy();
    }
    /// <summary>
    /// Placed supports stay kinematic and without gravity; a rigidbody is still present for the
    /// support triggers.
    /// </summary>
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
}
