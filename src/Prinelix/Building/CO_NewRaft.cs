using System.Collections.Generic;
using Prinelix.Serialization.Json;
using UnityEngine;

namespace Prinelix.Building
{
    /// <summary>
    /// A single floater that can merge into an existing raft: when placed over another raft's
    /// trigger it reparents its raft transform and collider onto that raft and destroys its own
    /// object.
    /// </summary>
    public class CO_NewRaft : ConstructionObject
    {
        [SerializeField] private Transform            _raftTransform;
        [SerializeField] private Collider             _raftCollider;
        [SerializeField] private Trigger_Raft[]       _raftTriggers;
        [SerializeField] private RaftBuoyancy         _raftBuoyancy;
        private                  Condition            _colliding;
        private                  Trigger_Raft         _trigger;
        private                  bool                 _isSnapping;
        private                  List<Transform>      _raftTransforms = new List<Transform>();

        public Trigger_Raft[]     RaftTriggers   { get { return _raftTriggers; } }
        public RaftBuoyancy       RaftBuoyancy   { get { return _raftBuoyancy; } }
        public List<Transform>    RaftTransforms { get { return _raftTransforms; } }
        public Condition          Colliding      { get { return _colliding; } set { _colliding = value; } }

        protected override void Start()
        {
            // This call is important
            // During loading, we don't want the raft to do anything until it has been created completely.
            // Creating the raft also calls Start(), so we should immediately return
            base.Start();
            if (SaveManager.IsLoading)
                return;

            // If we are placing we want to temporarily adjust some things
            if (IsPlacing)
            {
                // First of all, we disable rigidbody and collision so we can move it.
                _raftCollider.isTrigger = true;
                // Then we enable triggers so we can snap another floater to it
                for (int i = 0; i < _raftTriggers.Length; i++)
                {
                    // Moved to the ignore-raycast layer while placing so this raft's own triggers
                    // are not hit by the snap raycast in Placing.
                    _raftTriggers[i].gameObject.layer = Layers.IGNORE_RAYCAST; // This is very important! The triggers are on the construction layers, and when they are active the player cannot build anything else, because they will constantly snap to the raft.
                    _raftTriggers[i].Collider.enabled = true;
                }
            }
        }

        public override void Placing()
        {
            base.Placing();

            // First we assume placing is always possible
            CanPlace = true;

            RaycastHit hit;
            // The ray starts 0.3 units ahead of the camera and only hits construction triggers, so
            // snapping depends on the triggers of rafts already placed.
            if (Physics.Raycast(new Ray(Cameras.MainTransform.position + Cameras.MainTransform.forward * 0.3f, Cameras.MainTransform.forward), out hit, playerCrafting.InteractingDistance, 1 << Layers.CONSTRUCTION_TRIGGER))
            {
                Trigger_Raft trigger = hit.collider.GetComponent<Trigger_Raft>();
                // A hit without a Trigger_Raft leaves the previous snap state unchanged; only a
                // complete miss clears it.
                if (trigger)
                {
                    _isSnapping      = true;
                    _trigger         = trigger;
                    PlacingPosition  = _trigger.transform.position;
                    PlacingRotationEuler = _trigger.transform.rotation.eulerAngles;
                }
            }
            else
            {
                _isSnapping = false;
                _trigger    = null;
            }

            // While snapping, the floater is forced onto the trigger's pose every frame; otherwise
            // base.Placing decides its position.
            if (CanPlace && _isSnapping)
            {
                rigidbody.MovePosition(PlacingPosition);
                transform.rotation = Quaternion.Euler(PlacingRotationEuler);
            }

            playerCrafting.SetHighlightColor(CanPlace ? playerCrafting.BuildingHighlightColor : Color.red);
        }

        public override void Place()
        {
            base.Place();

            // Disable trigger mode and reactivate collider
            _raftCollider.isTrigger = false;

            // Reset triggers
            for (int i = 0; i < _raftTriggers.Length; i++)
            {
                // Triggers go back to the construction trigger layer so later floaters can snap to
                // this one.
                _raftTriggers[i].gameObject.layer = Layers.CONSTRUCTION_TRIGGER;
                _raftTriggers[i].Collider.enabled = true;
            }

            // If we are snapped, move the raft and add this collider to the already existing raft.
            if (_isSnapping)
            {
                // Snapped floaters hand their collider and triggers over to the target raft, so
                // only one CO_NewRaft survives per joined raft.
                CO_NewRaft raft = _trigger.Raft;
                _raftTransform.parent = raft.transform;
                rigidbody.MovePosition(raft.transform.position);

                // Triggers now report the target raft, so floaters snapped to them later join that
                // raft, not this destroyed one.
                for (int i = 0; i < _raftTriggers.Length; i++)
                    _raftTriggers[i].Raft = raft;

                raft.RaftBuoyancy.AddCollider(_raftCollider);

                // Destroy this raft
                BravaNia.Destroy(gameObject);
            }
        }

        public override JObject Save()
        {
            JObject jObject = base.Save();

            return jObject;
        }

        public override void Load(JObject data)
        {
            base.Load(data);
        }
    }
}
