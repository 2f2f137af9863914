/*
 * Counts trigger overlaps into the raft's Colliding condition, incrementing on enter and
 * decrementing on exit.
 */
using UnityEngine;
using Prinelix.Building;

public class RaftCollisions : MonoBehaviour
{
    private void OnTriggerEnter(Collider collided)
    {
        _raft.Colliding++;
    }

    private void OnTriggerExit(Collider collided)
    {
        _raft.Colliding--;
    }

    [SerializeField] private CO_NewRaft _raft;
}
