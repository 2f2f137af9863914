/*
 * Toggles script activity by proximity. At start it disables every Behaviour under colliders that
 * overlap this object's sphere on the chosen layers. Trigger enter and exit then enable and
 * disable the Behaviours found under `collider`.
 */
using UnityEngine;

public class ScriptLOD : MonoBehaviour
{
	public LayerMask layerMask;
	
	void Start()
	{
		// Requires a SphereCollider on this object. Its radius sets the query range, without
		// accounting for the object's scale.
		Collider[] colliders = Physics.OverlapSphere(transform.position, GetComponent<SphereCollider>().radius, layerMask);
		foreach (var collider in colliders)
		{
			Behaviour[] scripts = collider.GetComponentsInChildren<Behaviour>();
			foreach (Behaviour script in scripts)
			{
				script.enabled = false;
			}
		}
	}
	
	void OnTriggerEnter(Collider collided)
	{
		Behaviour[] scripts = collider.GetComponentsInChildren<Behaviour>();
		foreach (Behaviour script in scripts)
		{
			script.enabled = true;
		}
	}
	
	void OnTriggerExit(Collider collided)
	{
		Behaviour[] scripts = collider.GetComponentsInChildren<Behaviour>();
		foreach (Behaviour script in scripts)
		{
			script.enabled = false;
		}
	}
}
