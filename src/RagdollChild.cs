using UnityEngine;

/// <summary>
/// Purpose of this class is to tie in ragdolls to  <see cref="InteractiveObject"/>'s
/// </summary>

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(Collider))]
public class RagdollChild : MonoBehaviour
{
	[SerializeField]
	private InteractiveObject _interactiveObject;		// The reference object that is tied to a part of the ragdoll

	private Collider _collider;

	/// <summary>
	/// Gettor for the interactive object
	/// </summary>
	public InteractiveObject InteractiveObject
	{
		get
		{
			return _interactiveObject;
		}
	}

	/// <summary>
	/// Gettor for the collider
	/// </summary>
	public Collider Collider
	{
		// The collider is cached on first access; RequireComponent makes sure it is present.
		get
		{
			if (!_collider)
			{
				_collider = GetComponent<Collider>();
			}

			return _collider;
		}
	}
}
