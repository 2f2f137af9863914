using UnityEngine;

/// <summary>
/// Sits beside the Ocean and tells each interactive object when it crosses the water height, so its
/// InWater switches buoyancy and drag, starts a fish trap and lets a bobber's rod fish.
/// </summary>
[RequireComponent(typeof(Ocean))]
public class WaterDetector : MonoBehaviour
{
	[SerializeField] private float _checkInterval = 0.25f;

	private Ocean _ocean;

	void Start()
	{
		_ocean = GetComponent<Ocean>();
		InvokeRepeating("CheckObjects", 0f, _checkInterval);
	}

	private void CheckObjects()
	{
		foreach (InteractiveObject io in FindObjectsOfType<InteractiveObject>())
		{
			bool inWater = io.transform.position.y < _ocean.WaterHeight;

			if (inWater != io.IsInWater)
			{
				io.InWater(inWater);
			}
		}
	}
}
