/*
 * Raft piece that places itself on Start unless a save is loading. Placing switches each raft
 * foundation trigger onto the construction-trigger layer and enables its collider, so foundation
 * and roof placing rays can find it.
 */
using Smooth.Slinq;
using UnityEngine;

public class ConstructionObject_RAFT : ConstructionObject
{
    [SerializeField]
    private FoundationTrigger_RAFT[] _raftFoundationTriggers;

    public FoundationTrigger_RAFT[] RaftFoundationTriggers { get { return _raftFoundationTriggers; } }

    protected override void Start()
    {
        base.Start();

        if (SaveManager.IsLoading) { return; }
        Place();
    }

    public override void Place()
    {
        for (int i = 0; i < _raftFoundationTriggers.Length; i++)
        {
            _raftFoundationTriggers[i].gameObject.layer = Layers.CONSTRUCTION_TRIGGER;
            _raftFoundationTriggers[i].collider.enabled = true;
        }

        // Refresh collider state
        rigidbody.MovePosition(transform.position);
    }
}
