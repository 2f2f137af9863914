/*
 * While the player is in collision contact, makes this transform the player's active platform. If
 * an InteractiveObject is present, it also blocks dragging and switches the object's rigidbody to
 * extrapolation, restoring both saved values on exit. Awake marks that object as a moving
 * platform.
 */
using UnityEngine;

public class MovingPlatform : MonoBehaviour
{
    PlayerMovement _playerMovement;
    InteractiveObject _io;

    RigidbodyInterpolation _interpolation;
    bool _canDrag;

	// Use this for initialization
	void Awake()
	{
        _io = GetComponent<InteractiveObject>();
        if (_io)
        {
            _io.IsMovingPlatform = true;
        }
        else
        {
            Debug.LogWarning("MovingPlatform:: Could not find InteractiveObject component.");
        }
	}

	void Start ()
    {
        _playerMovement = Singleton<PlayerMovement>.Instance;
	}
	
	void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            _playerMovement.activePlatform = transform;
            if (_io)
            {
                // Both values are saved before being changed, so OnCollisionExit can put them
                // back.
                _canDrag = _io.CanDrag;
                _interpolation = _io.rigidbody.interpolation;

                _io.CanDrag = false;
                _io.rigidbody.interpolation = RigidbodyInterpolation.Extrapolate;
            }
        }
    }

    void OnCollisionExit(Collision collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            _playerMovement.activePlatform = null;
            if (_io)
            {
                _io.CanDrag = _canDrag;
                _io.rigidbody.interpolation = _interpolation;
            }
        }
    }
}
