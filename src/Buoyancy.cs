using UnityEngine;

/// <summary>
/// Pushes the object's rigidbody up while it is below the ocean's water height. The push grows
/// with depth up to one unit under the surface, so a body settles where it balances gravity
/// (about half a unit down with the default value). InteractiveObject enables it in water and
/// disables it out of water.
/// </summary>
public class Buoyancy : MonoBehaviour
{
	[SerializeField] private float _upwardAcceleration = 20f;
	private Rigidbody _rigidbody;

	void Awake()
	{
		_rigidbody = GetComponent<Rigidbody>();
	}

	void FixedUpdate()
	{
		float depth = Singleton<Ocean>.Instance.WaterHeight - transform.position.y;
		if (depth > 0f)
			_rigidbody.AddForce(Vector3.up * _upwardAcceleration * Mathf.Min(depth, 1f), ForceMode.Acceleration);
	}
}
