/*
 * Sets this transform as the player's active ladder while the player touches it, through either a
 * trigger or a collision. While the player is on it, dragging of the optional InteractiveObject is
 * blocked, and the saved CanDrag value is restored on exit. Start records the initial CanDrag and
 * disables the component when no Player-tagged object exists.
 */
using UnityEngine;

public class Ladders : MonoBehaviour
{
    PlayerMovement _playerMovement;
    [SerializeField]
    InteractiveObject _io;
    /// <summary>
    /// The value restored on exit. It is taken in Start and refreshed on a collision enter only if
    /// the player was not already on this ladder.
    /// </summary>
    bool _previousCanDrag;

    void Start()
    {
        if (_io)
        {
            _previousCanDrag = _io.CanDrag;
        }

        if (GameObject.FindWithTag("Player"))
        {
            _playerMovement = Singleton<PlayerMovement>.Instance;
        }
        else
        {
            Debug.LogWarning("Player Missing");
            enabled = false;
        }
    }

    void OnTriggerEnter( Collider other )
    {
        if (other.gameObject.CompareTag("Player"))
        {
            // The trigger path does not refresh the saved value, so exit restores the value from
            // Start or from the last collision enter.
            _playerMovement.activeLadder = transform;
            if (_io)
            {
                _io.CanDrag = false;
            }
        }
    }

    void OnTriggerExit( Collider other )
    {
        if (other.gameObject.CompareTag("Player"))
        {
            _playerMovement.activeLadder = null;
            if (_io)
            {
                _io.CanDrag = _previousCanDrag;
            }
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            bool alreadyOnLadder = _playerMovement.activeLadder == transform;
            _playerMovement.activeLadder = transform;
            if (_io)
            {
                // If the trigger has already set CanDrag to false, the earlier saved value is kept.
                if (!alreadyOnLadder)
                {
                    _previousCanDrag = _io.CanDrag;
                }
                _io.CanDrag = false;
            }
        }
    }

    void OnCollisionExit(Collision collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            _playerMovement.activeLadder = null;
            if (_io)
            {
                _io.CanDrag = _previousCanDrag;
            }
        }
    }
}
