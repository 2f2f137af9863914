using System.Collections;
using UnityEngine;

/// <summary>
/// To be used with the Paddle InteractiveObject
/// </summary>
public class InteractiveObject_PADDLE : InteractiveObject
{
	private Transform _raft;		// The raft transform on which the player is currently standing
	[SerializeField]
	private float _paddleForce = 20;	// Scaler on how much the raft is pushed when paddling

	private MouseLook _mouseLook;

	protected override void Start()
	{
		_mouseLook = CameraMovement.Instance.MouseLook;

		base.Start();
	}

	protected override Coroutine PreUse()
	{
		// The paddle does nothing when the view is pitched up (rotationY below -1.5, as a negative
		// pitch looks up) or the player is steering the boat. In that case only the animation plays
		// and the base use step is skipped.
		if (_mouseLook.rotationY < -1.5 || playerMovement.boatControl)
		{
			var animClip = AnimationManager.Instance.GetAnimation(Type, InteractiveObjectType.BASE);
			if (!animClip)
			{
				Debug.LogError("Paddle: No animation clip.");
				return null;
			}

			return StartCoroutine(WaitAnimationLength(animClip.length));
		}


		return base.PreUse();
	}

	private IEnumerator WaitAnimationLength(float length)
	{
		yield return new WaitForSeconds(length);
	}

	protected override void UseEvent()
	{
		base.UseEvent();

		// The raft is the platform the player is standing on at the moment of use; with no
		// platform the stroke pushes nothing.
		if (playerMovement.activePlatform)
		{
			_raft = playerMovement.activePlatform;
		}
		else
		{
			_raft = null;
		}

		PushRaft();
	}

	/// <summary>
	/// Push the raft
	/// </summary>
	public void PushRaft()
	{
		// Check to see if the raft is valid
		if (_raft == null)
		{
			return;
		}

		// The player's facing gives the push direction.
		var paddleDirection = playerMovement.transform.forward;

		// Push the raft.
		_raft.rigidbody.AddForceAtPosition(paddleDirection * _paddleForce * 1, _raft.transform.position, ForceMode.Impulse);

		// Account for rotation
		var forwardVelocity = Vector3.Dot(_raft.rigidbody.velocity, paddleDirection);
		// Torque grows with the raft's speed along the stroke direction, so faster paddling turns
		// the raft more.
		_raft.rigidbody.AddTorque(transform.up * forwardVelocity * 1);
	}

}
