/*
 * Snap point of a raft, holding the raft it belongs to and its collider; CO_NewRaft reassigns Raft
 * when pieces merge.
 */
using UnityEngine;

namespace Prinelix.Building
{
    public class Trigger_Raft : MonoBehaviour
    {
        public CO_NewRaft Raft       { get { return _raft;     } set { _raft     = value; } }
        public Collider   Collider   { get { return _collider; } }

        [SerializeField] private CO_NewRaft _raft;
        [SerializeField] private Collider   _collider;
    }
}
