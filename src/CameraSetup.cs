/*
 * Moves the camera rig to an inspector-set position and rotation on Start, then sets the shared
 * atmosphere's time of day.
 */
using UnityEngine;
using UnityEngine.UI;

public class CameraSetup : MonoBehaviour {

	[SerializeField] Vector3 cameraPos;
	[SerializeField] Vector3 cameraRot;
	[SerializeField] Transform _cameras;

	/// <summary>
	/// Passed to Atmosphere.Instance.TimeOfDay once on Start; defaults to 12.
	/// </summary>
	[SerializeField] float _atmoTime = 12;

	// Use this for initialization
	void Start () {
		_cameras.position = cameraPos;
		_cameras.eulerAngles = cameraRot;

		Atmosphere.Instance.TimeOfDay = _atmoTime;

	}
	
}
