/*
 * Fades the calm ocean loop by the main camera's height. Its low-pass filter is on while the
 * Cameras event reports the view as underwater.
 */
using UnityEngine;

public class EnvironmentAudio : MonoBehaviour 
{
	#region Variables
	[SerializeField]
	private AudioSource 		_oceanCalm;
	
	private AudioLowPassFilter	_oceanLowPass;
	
	private Transform			_mainCamera;
	#endregion

	#region Mono
	void Start()
	{
		_mainCamera 			= Camera.main.transform;
		_oceanLowPass			= _oceanCalm.GetComponent<AudioLowPassFilter>();
		_oceanLowPass.lowpassResonaceQ 	= 2;
		_oceanLowPass.cutoffFrequency 	= 250;
	
		if ( Singleton<Cameras>.Instance )
		{
			Singleton<Cameras>.Instance.CameraEvent += ToggleAudio;
		}
	}
	
	
	void OnDestroy()
	{
		if ( Singleton<Cameras>.Instance )
		{
			Singleton<Cameras>.Instance.CameraEvent -= ToggleAudio;
		}
	}
	
	private void ToggleAudio( bool underwater )	
	{
		if ( underwater )
		{
			_oceanLowPass.enabled 		= true;
			_oceanCalm.volume 			= 0.2f;
		}
		else
		{
			_oceanLowPass.enabled 		= false;
		}
	}
	
	void Update()
	{
		float					mainHeight				= _mainCamera.position.y;
		if ( mainHeight < 0 )
		{
			// Below zero the volume falls to silence over 20 units, and above zero over 10. At y =
			// -10 it is 0.5, at y = 5 it is also 0.5, and at y = 10 it is 0.
			_oceanCalm.volume 			= Mathf.Clamp01( 1 - Mathf.Clamp01( -mainHeight * 0.05f ) );
		}
		else
		{
			_oceanCalm.volume 			= Mathf.Clamp01( 1 - Mathf.Clamp01( mainHeight * 0.1f ) );
		}
	}
	#endregion
}
