using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Floats a raft on its floaters: each collider in the list that is below the ocean's water height
/// pushes the raft's rigidbody up at the collider's centre, harder the deeper it is (up to one
/// unit), with the push shared between the colliders so a bigger raft floats at the same depth.
/// CO_NewRaft adds the collider of every floater snapped onto the raft.
/// </summary>
public class RaftBuoyancy : MonoBehaviour
{
	[SerializeField] private List<Collider> _colliders = new List<Collider>();
	[SerializeField] private float _upwardAcceleration = 20f;
	private Rigidbody _rigidbody;

	public void AddCollider(Collider collider)
	{
		_colliders.Add(collider);
	}

	void Awake()
	{
		_rigidbody = GetComponent<Rigidbody>();
	}

	void FixedUpdate()
	{
		float waterHeight = Singleton<Ocean>.Instance.WaterHeight;
		for (int i = 0; i < _colliders.Count; i++)
		{
			Vector3 centre = _colliders[i].bounds.center;
			float depth = waterHeight - centre.y;
			if (depth > 0f)
				_rigidbody.AddForceAtPosition(Vector3.up * _upwardAcceleration * Mathf.Min(depth, 1f) / _colliders.Count, centre, ForceMode.Acceleration);
		}
	}
}
