/*
 * Wall piece placed between two supports. Awake sets the required count to 2 for its child
 * building trigger, which computes the midpoint and facing. Placing rejects the wall when the view
 * ray misses the ignore-raycast layer or hits a construction object within 1.1 times reach.
 * Otherwise it lifts the wall 1.22 above the midpoint and faces it along the computed direction.
 */
using System.Linq;
using Prinelix.Serialization.Json;
using Smooth.Slinq;
using UnityEngine;

public class ConstructionObject_WALL : ConstructionObject
{
    private Transform _foundation;
    private BuildingTrigger_WALL _buildingTrigger;

    private float _offset = 1.22f;

    public Transform Foundation { set { _foundation = value; } }

    protected override void Awake()
    {
        base.Awake();

        _buildingTrigger = GetComponentInChildren<BuildingTrigger_WALL>();
        if (!_buildingTrigger)
        {
            Debug.LogError("ConstructionObject_WALL::Awake(): Error finding [BuildingTrigger] component in Children.");
        }

        TriggersRequired = 2;
    }

    public override void Placing()
    {
        base.Placing();

        // You must be viewing the support, rather than facing away from it.
        if (!Physics.Raycast(new Ray(Cameras.MainTransform.position + (Cameras.MainTransform.forward * 0.3f), Cameras.MainTransform.forward), playerCrafting.InteractingDistance, 1 << Layers.IGNORE_RAYCAST))
        {
            CanPlace = false;
            // Clearing the child's list on a miss drops both supports. Ones still overlapping are
            // not re-added until a new trigger contact starts.
            _buildingTrigger.Supports.Clear();
        }

        // You mustn't have construciton objects too close to the support when placing it. Otherwise you could place a foundation into another foundation.
        if (Physics.Raycast(new Ray(Cameras.MainTransform.position + (Cameras.MainTransform.forward * 0.3f), Cameras.MainTransform.forward), playerCrafting.InteractingDistance * 1.1f, 1 << Layers.CONSTRUCTION_OBJECTS))
        {
            CanPlace = false;
        }

        if (CanPlace)
        {
            rigidbody.MovePosition(PlacingPosition + new Vector3(0, _offset, 0));

            // A zero vector means no facing has been computed yet, so the assignment is skipped.
            if (PlacingRotationEuler != Vector3.zero)
            {
                transform.forward = PlacingRotationEuler;
            }
        }

        playerCrafting.SetHighlightColor(CanPlace ? playerCrafting.BuildingHighlightColor : Color.red);
    }
    public override void Place()
    {
        // Disabling the child trigger stops its FixedUpdate and makes its enter and exit handlers
        // return early, which freezes the support list.
        _buildingTrigger.enabled = false;
    }
    public override void EnablePhysics()
    {
        base.EnablePhysics();

        if (rigidbody)
        {
            rigidbody.isKinematic = true;
            rigidbody.useGravity = false;
        }
    }

    public override void Load(JObject data)
    {
        base.Load(data);

        // Disabled after loading as well, so a loaded wall does not keep recomputing its pose from
        // nearby supports.
        _buildingTrigger.enabled = false;
    }
}
