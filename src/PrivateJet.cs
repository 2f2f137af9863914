/*
 * Scripts the opening plane sequence as a chain of coroutines. Start holds the player at the seat
 * and starts WakeUp, which hands control back and starts the turbulence loop. Update starts
 * LoosingAltitude once the tutorial flags crafting complete and the player sits down again; that
 * chains into CrashImpactWater and LandedInWater, after which Update waits for the player to reach
 * the raft and runs EndScene. _crashed and _endSequence switch Update between phases, and
 * LoadNewGame resets global state before loading the next level, whether reached by finishing or
 * by skipping.
 */
using UnityEngine;
using System.Collections;

public class PrivateJet : MonoBehaviour
{
	// General Logic
	[SerializeField]
	private GameObject _sceneContainer;
	private PlayerMovement _playerMovement;
	private CameraMovement _cameraMovement;
	private MouseLook _mouseLook;
	private GameObject _camAnimation;
	private GameObject _player;
	/// <summary>
	/// Saved in Start and restored in LoadNewGame, since the pixel light count is a global quality
	/// setting.
	/// </summary>
	private int _originalPixelLights;
	private float _originalMotionScale;

	// Jet Prefabs
	[SerializeField]
	private GameObject _jetCrashed;
	[SerializeField]
	private GameObject _jetNonCrashed;

	// Positions
	[SerializeField]
	private Transform _sittingPos;
	[SerializeField]
	private Transform _playerControllerPos;

	// Jet Sub-Prefabs
	[SerializeField]
	private GameObject _jetComplete;
	[SerializeField]
	private GameObject _jetDamaged;

	// Audio
	[SerializeField]
	private AudioClip _wakeAudio;
	[SerializeField]
	private AudioClip _crashAudio;
	[SerializeField]
	private AudioClip _beltWarning;
	[SerializeField]
	private AudioClip _explosionGaspClip;
	[SerializeField]
	private AudioClip _underwaterScreamClip;
	[SerializeField]
	private AudioClip _breathlessClip;

	// Crash Vars
	[SerializeField]
	private GameObject _explosion;
	[SerializeField]
	private Transform _explosionPos;
	[SerializeField]
	private GameObject _monitor;
	[SerializeField]
	private GameObject _dimLight;
	[SerializeField]
	private GameObject _backLights;
	[SerializeField]
	private Light _backLight;
	[SerializeField]
	private Light _backSpotLight;
	[SerializeField]
	private Transform _playerCrashPosition;
	/// <summary>
	/// Set when the descent begins and cleared when the player reaches the raft, so LoosingAltitude
	/// and EndScene each start once.
	/// </summary>
	private bool _endSequence;
	[SerializeField]
	private GameObject _waterImpact;
	[SerializeField]
	private AudioSource _randomTurbulence;

	[SerializeField]
	private GameObject _raft;
	[SerializeField]
	private GameObject _crashedMonitor;

	[SerializeField]
	private AudioSource _jetEngine;
	/// <summary>
	/// Switches Update from the in-flight branch to the in-water branch; set by LandedInWater.
	/// </summary>
	private bool _crashed;

	[SerializeField]
	private Transform _underwaterProps;

	/// <summary>
	/// Lets Update fade the back lights up after WakeUp switches them on at zero intensity.
	/// </summary>
	private bool _backLightsOn;
	/// <summary>
	/// While set before the crash, Update pulls the seat anchor forward past the player's spot.
	/// </summary>
	private bool _eventFlyPlayerForward;

	// Crashed Explosions
	[SerializeField]
	private GameObject explosion;
	/// <summary>
	/// Must hold at least one entry, as LandedCrashExplosions picks a random index over its length.
	/// </summary>
	[SerializeField]
	private GameObject[] explosionPositions;

	[SerializeField]
	private Light flameLight;

	[SerializeField]
	private Transform _finalExplosionPos;

	[SerializeField]
	private GameObject _turbine;

	[SerializeField]
	private GameObject _inventoryFlareGun;

	// Skip Cutscene
	private bool _canSkipIntro;

	
	
	private void Start()
	{
		_camAnimation = Singleton<CameraMovement>.Instance.gameObject;
		_player = GameObject.FindGameObjectWithTag("Player");
		_player.transform.position = _playerControllerPos.position;
		// Decrements the player's busy counter; WakeUp later resets it and LoosingAltitude and
		// EndScene increment it.
		_player.GetComponent<PlayerMovement>().IsBusy--;
		_playerMovement = _player.GetComponent<PlayerMovement>();
		_cameraMovement = _camAnimation.GetComponent<CameraMovement>();
		_mouseLook = _camAnimation.GetComponent<MouseLook>();
		_raft.SetActive(false);

		// Skipping is offered only after EndScene has stored 1 under this key on an earlier run.
		if (PlayerPrefs.HasKey("Completed_Tutorial") && PlayerPrefs.GetInt("Completed_Tutorial") == 1)
		{
			_canSkipIntro = true;
			Singleton<MainMenu>.Instance.ShowSkipIntroLabel(true);
		}
		else
		{
			_canSkipIntro = false;
			Singleton<MainMenu>.Instance.ShowSkipIntroLabel(false);
		}

		_playerMovement.walkSpeed = 1f;
		_playerMovement.walkBackwardSpeed = 0.5f;
		_playerMovement.runSpeed = 1f;
		_playerMovement.swimSpeed = 1f;
		_playerMovement.swimSprintSpeed = 1f;
		_playerMovement.diveSpeed = 1f;
		_playerMovement.diveSprintSpeed = 1f;
		_playerMovement.canJump = false;
		_playerMovement.heightLimit = false;
		_playerMovement.slideWhenOverSlopeLimit = false;
		
		Singleton<PlayerStatistics>.Instance.Invincible = true;

		_cameraMovement.FollowPlayer = false;
		// The camera is pinned to the seat anchor until WakeUp returns it to the player.
		_cameraMovement.CurrentCameraPosition = _sittingPos;
		
		// Disable UI
		Singleton<PlayerCrafting>.Instance.IsBusy = true;
		// The menu stays closed until LoadNewGame reopens it.
		Singleton<MainMenu>.Instance.CanOpen = false;

		// Set Permanent Mouse Clip
		Screen.showCursor = false;
		Screen.lockCursor = true;

		// Lighting
		Singleton<Atmosphere>.Instance.TimeOfDay = 23f;
		Singleton<Atmosphere>.Instance.EnableCycle = false;

		_originalPixelLights = QualitySettings.pixelLightCount;
		// Raised to 10 so many cabin lights can render per pixel; the old count was kept above for
		// LoadNewGame.
		QualitySettings.pixelLightCount = 10;

		if (Sunshine.Instance)
		{
			Sunshine.Instance.OvercastTexture = null;
		}

		// Audio
		_jetEngine.pitch = 0.75f;

		// Begin Plane Sequence
		StartCoroutine(WakeUp());
	}
	
	
	private void Update()
	{
		// Z skips at any phase; LoadNewGame restores gravity and the light count whatever the
		// crash sequence had changed.
		if (Input.GetKeyDown(KeyCode.Z) && _canSkipIntro)
		{
			LoadNewGame();
		}

		if (!_crashed)
		{
			// Starts the descent once: the tutorial has flagged crafting complete and the player
			// is back within 1.5 units of the seat.
			if (!_endSequence && Singleton<PrivateJetTutorial>.Instance.craftTutorialComplete)
			{
				if (Vector3.Distance(_sittingPos.position, _player.transform.position) < 1.5f)
				{
					_endSequence = true;
					StartCoroutine(LoosingAltitude());
				}
			}
			
			if (_backLightsOn)
			{
				// Each light rises by deltaTime per frame, about one unit per second, so 0.3 is
				// reached in roughly 0.3 s; the last step may pass the cap slightly.
				if (_backLight.intensity < 0.3f)
				{
					_backLight.intensity += Time.deltaTime;
				}
				if (_backSpotLight.intensity < 0.4f)
				{
					_backSpotLight.intensity += Time.deltaTime;
				}
			}

			if (_eventFlyPlayerForward)
			{
				// Moves the seat anchor the camera is set to toward a point one unit ahead of the
				// player spot; a factor of 6 times deltaTime closes about a tenth of the gap per
				// frame at 60 fps.
				_sittingPos.position = Vector3.Lerp(_sittingPos.position, _playerControllerPos.position + _playerControllerPos.forward, Time.deltaTime * 6f);
			}
		}
		else
		{
			// Underwater Props
			foreach (Transform prop in _underwaterProps)
			{
				// Tumbles every child of _underwaterProps at 16 and 8 degrees per second around
				// world X and Y.
				prop.Rotate(new Vector3(16f * Time.deltaTime, 8f * Time.deltaTime, 0f), Space.World);
			}

			// At the raft and out of the water, EndScene runs once, because _endSequence, still
			// set from the descent, is cleared here.
			if (Vector3.Distance(_player.transform.position, _raft.transform.position) < 1f && !_playerMovement.inWater && !_playerMovement.isFloating)
			{
				if (_endSequence)
				{
					_playerMovement.GetComponent<AudioSource>().PlayOneShot(_breathlessClip, 1.5f);
					_endSequence = false;
					StartCoroutine(EndScene());
				}
			}
			else
			{
				// Any frame away from the raft sets this, which makes the tutorial show its life
				// raft prompt.
				Singleton<PrivateJetTutorial>.Instance.findLifeRaft = true;
			}
		}

		if (_playerMovement.inWater)
		{
			// Muffles the engine only while submerged; the filter is left in its last state once
			// the player leaves the water.
			_jetEngine.GetComponent<AudioLowPassFilter>().enabled = (!_playerMovement.isFloating);
		}
	}





	/// <summary>
	/// Timeline from Start: view locked for 2 s, then a wake shake and sound, the belt warning at 7
	/// s, back lights at 7.5 s fading in through Update, and at 9 s the camera and controls return
	/// to the player.
	/// </summary>
	private IEnumerator WakeUp()
	{
		_mouseLook.clampView = true;

		_mouseLook.enabled = false;

		yield return new WaitForSeconds(2f);

		_mouseLook.enabled = true;

		_cameraMovement.ShakeCamera(0.5f, 0.05f);
		GetComponent<AudioSource>().PlayOneShot(_wakeAudio);

		yield return new WaitForSeconds(5f);

		GetComponent<AudioSource>().PlayOneShot(_beltWarning);

		yield return new WaitForSeconds(0.5f);
		_backLights.SetActive(true);
		// Starting at zero lets Update's fade raise them.
		_backLight.intensity = 0f;
		_backSpotLight.intensity = 0f;
		_backLightsOn = true;
		_dimLight.SetActive(false);
		
		yield return new WaitForSeconds(1.5f);

		_cameraMovement.FollowPlayer = true;
		_cameraMovement.CurrentCameraPosition = _cameraMovement.PlayerCameraPosition;
		_playerMovement.IsBusy.Reset();
		_mouseLook.clampView = false;

		// Started by name so LoosingAltitude can stop it by name.
		StartCoroutine("RandomTurbulence");
	}
	
	




	/// <summary>
	/// Runs about 27 s: rumble at 3 s, shake at 4 s, crash sound at 6 s, explosion at 6.5 s, then
	/// tilting and sliding until CrashImpactWater starts.
	/// </summary>
	private IEnumerator LoosingAltitude()
	{
		_player.transform.position = _playerControllerPos.position;
		// A kinematic body ignores the tilted gravity set below; LandedInWater turns physics back
		// on.
		_player.GetComponent<Rigidbody>().isKinematic = true;
		
		// Stopping by name only affects coroutines started by name, as RandomTurbulence is.
		StopCoroutine("RandomTurbulence");
		// Raises the busy counter again for the crash; LandedInWater resets it.
		_playerMovement.IsBusy++;
		
		_cameraMovement.FollowPlayer = false;
		_cameraMovement.CurrentCameraPosition = _sittingPos;

		_mouseLook.clampView = true;

		yield return new WaitForSeconds(3f);

		_randomTurbulence.Play();

		yield return new WaitForSeconds(1f);

		_cameraMovement.ShakeCamera(2.4f, 0.1f);

		yield return new WaitForSeconds(2f);
		
		GetComponent<AudioSource>().PlayOneShot(_crashAudio);

		yield return new WaitForSeconds(0.5f);

		GameObject explosionObj = Instantiate(_explosion, _explosionPos.position, Quaternion.identity) as GameObject;
		// Parented under the scene container, so it goes with the container LoadNewGame passes to
		// BravaNia.Destroy.
		explosionObj.transform.parent = _sceneContainer.transform;

		StartCoroutine(Singleton<ArmsAnimation>.Instance.PlayEventAnimation("Death_Shark_Nip", 0f, 1f));

		// Narrows the view by 25 over 0.2 s; the call after the 0.2 s wait widens it by 25 again,
		// so 60 goes to 35 and back to 60.
		CameraSpeedEffect(-25f, 0.2f);
		_cameraMovement.ShakeCamera(0.2f, 1f);

		_playerMovement.GetComponent<AudioSource>().PlayOneShot(_explosionGaspClip, 2.5f);
				
		yield return new WaitForSeconds(0.2f);
		CameraSpeedEffect(25f, 0.35f);
		
		_jetDamaged.SetActive(true);
		_jetComplete.SetActive(false);

		// Tilted gravity makes loose rigidbodies slide through the cabin; later phases overwrite
		// it, and LandedInWater and LoadNewGame set it back to -9.81 on Y.
		Physics.gravity = new Vector3(-3f, 3f, 10f);

		// Pitches and rolls the seat anchor; CameraTiltEffect later tweens the roll from this 5 up
		// to 45.
		_sittingPos.localEulerAngles = new Vector3(-12f, 0f, 5f);
		_cameraMovement.ShakeCamera(19f, 0.07f);

		yield return new WaitForSeconds(0.7f);

		// Started by name so LandedInWater can stop the flicker.
		StartCoroutine("ToggleLighting");

		yield return new WaitForSeconds(9f);
		CameraTiltEffect(45f, 9f);

		Physics.gravity = new Vector3(-9f, 9f, 1f);

		yield return new WaitForSeconds(9.5f);

		StartCoroutine(Singleton<ArmsAnimation>.Instance.PlayEventAnimation("Shark_PreAttack", 0f, 0.5f));

		yield return new WaitForSeconds(1f);

		StartCoroutine(CrashImpactWater());
	}

	/// <summary>
	/// Tweens every camera's field of view from the main camera's current value to that value plus
	/// fov over duration seconds, so successive calls add up.
	/// </summary>
	private void CameraSpeedEffect(float fov, float duration)
	{
		LeanTween.value(gameObject, UpdateCameraSpeedEffect, Cameras.Main.fieldOfView, Cameras.Main.fieldOfView + fov, duration);
	}

	private void UpdateCameraSpeedEffect(float fov)
	{
		foreach (Camera cam in Cameras.AllCameras)
		{
			cam.fieldOfView = fov;
		}
	}

	/// <summary>
	/// Tweens only the seat's roll, from its current Z angle to maxTilt, while the update callback
	/// keeps pitch at -12 and yaw at 0.
	/// </summary>
	private void CameraTiltEffect(float maxTilt, float duration)
	{
		LeanTween.value(gameObject, UpdateCameraTiltEffect, _sittingPos.localEulerAngles.z, maxTilt, duration);
	}

	private void UpdateCameraTiltEffect(float maxTilt)
	{
		_sittingPos.localEulerAngles = new Vector3(-12f, 0f, maxTilt);
	}

	/// <summary>
	/// Flickers the back lights and monitor together from one random row of Perlin noise sampled
	/// along time times 3. The loop never exits by itself; LandedInWater stops it by name.
	/// </summary>
	private IEnumerator ToggleLighting()
	{
		float random = Random.Range(0f, int.MaxValue);

		while (true)
		{
			float noise = Mathf.PerlinNoise(random, Time.time * 3f);
		
			// Lerp clamps the noise into 0 to 1; above 0.5 both objects are on.
			float onoff = Mathf.Lerp(0f, 1f, noise);

			_backLights.SetActive(onoff > 0.5f);
			_monitor.SetActive(onoff > 0.5f);

			yield return null;
		}
	}

	/// <summary>
	/// Takes about 3.8 s: impact effects, the camera turned toward a point 5 units left of and 5
	/// ahead of the seat, a fade to black done by 0.8 s, then LandedInWater.
	/// </summary>
	private IEnumerator CrashImpactWater()
	{
		StartCoroutine(Singleton<ArmsAnimation>.Instance.PlayEventAnimation("Death_Shark_Nip", 0f, 1.5f));
		Singleton<PlayerStatistics>.Instance.ApplyDamage(0f, string.Empty);

		_waterImpact.SetActive(true);

		// From here Update pulls the seat anchor forward, throwing the view ahead.
		_eventFlyPlayerForward = true;

		_cameraMovement.LookAtPosition(_sittingPos.transform.position + -_sittingPos.transform.right * 5f + _sittingPos.transform.forward * 5f, 2f, 6f);

		Physics.gravity = new Vector3(3f, 0f, -12f);
		_cameraMovement.ShakeCamera(1f, 0.15f);

		yield return new WaitForSeconds(0.5f);

		Singleton<Fader>.Instance.FadeOut(0.3f);
		yield return new WaitForSeconds(0.3f);

		yield return new WaitForSeconds(3f);

		StartCoroutine(LandedInWater());
	}

	/// <summary>
	/// After an opening bump at 3 s with a shake a second later, counts frame time and repeats at
	/// 10 to 39 s intervals, as the integer Random.Range excludes 40. The 1 s wait inside a bump is
	/// not added toward the next interval.
	/// </summary>
	private IEnumerator RandomTurbulence()
	{
		float turbulenceTime = 0f;

		float nextTurbulence = Random.Range(10, 40);

		yield return new WaitForSeconds(3f);
		_randomTurbulence.Play();
		yield return new WaitForSeconds(1f);
		_cameraMovement.ShakeCamera(3.5f, 0.007f);

		while (true)
		{
			turbulenceTime += Time.deltaTime;

			if (turbulenceTime >= nextTurbulence)
			{
				turbulenceTime = 0f;
				nextTurbulence = Random.Range(10, 40);
				_randomTurbulence.Play();
				yield return new WaitForSeconds(1f);
				_cameraMovement.ShakeCamera(3.5f, 0.007f);
			}

			yield return null;
		}
	}
	
	/// <summary>
	/// Sets _crashed so Update uses its water branch, moves the player to the crash spot with
	/// physics and normal gravity back on, swaps the jet models, shows the raft and fades in over 2
	/// s. After starting the explosion loop it flickers the crashed monitor with Perlin noise on
	/// time times 2 and never finishes by itself.
	/// </summary>
	private IEnumerator LandedInWater()
	{
		_crashed = true;
		_mouseLook.enabled = false;

		// Teleport to Water
		_camAnimation.transform.eulerAngles = Vector3.zero;

		_cameraMovement.FollowPlayer = true;
		_cameraMovement.CurrentCameraPosition = _cameraMovement.PlayerCameraPosition;

		_mouseLook.clampView = false;
		_mouseLook.enabled = true;

		_player.transform.position = _playerCrashPosition.position;
		
		_player.gameObject.GetComponent<Rigidbody>().isKinematic = false;
		
		Physics.gravity = new Vector3(0f, -9.81f, 0f);

		_jetNonCrashed.SetActive(false);
		_jetCrashed.SetActive(true);
		_raft.SetActive(true);

		// The flicker loop was started by name, so stopping it by name ends it.
		StopCoroutine("ToggleLighting");
		StartCoroutine(Singleton<ArmsAnimation>.Instance.PlayEventAnimation("Death_Drown", 0f, 0.35f));

		Singleton<Fader>.Instance.FadeIn(2f);

		yield return new WaitForSeconds(1.5f);

		_playerMovement.GetComponent<AudioSource>().PlayOneShot(_underwaterScreamClip, 3f);

		// Clears the busy counter raised in LoosingAltitude, returning control.
		_playerMovement.IsBusy.Reset();

		_cameraMovement.ShakeCamera(1f, 0.05f);

		StartCoroutine(LandedCrashExplosions());

		float random = Random.Range(0f, int.MaxValue);

		while (true)
		{
			float noise = Mathf.PerlinNoise(random, Time.time * 2f);

			float onoff = Mathf.Lerp(0f, 1f, noise);

			_crashedMonitor.SetActive(onoff > 0.5f);

			yield return null;
		}
	}

	/// <summary>
	/// Every 5 to 14 s, since the integer range excludes 15, spawns an explosion at a random entry
	/// of explosionPositions under the scene container and shakes the camera.
	/// </summary>
	private IEnumerator LandedCrashExplosions()
	{
		while (true)
		{
			yield return new WaitForSeconds(Random.Range(5, 15));

			GameObject explosionObj = Instantiate(explosion, explosionPositions[Random.Range(0, explosionPositions.Length)].transform.position, Quaternion.identity) as GameObject;
			explosionObj.transform.parent = _sceneContainer.transform;
			_cameraMovement.ShakeCamera(1.5f, 0.015f);
		}
	}

	
	private IEnumerator EndScene()
	{
		_playerMovement.IsBusy++;
		_mouseLook.enabled = false;

		_cameraMovement.LookAtPosition(_finalExplosionPos.position, 10f, 0.5f);

		// Waits the clip length minus 2.5 s as an absolute value: a 4 s clip waits 1.5 s, and a 1
		// s clip also waits 1.5 s instead of a negative time.
		yield return new WaitForSeconds(Mathf.Abs(_breathlessClip.length - 2.5f));

		_cameraMovement.ShakeCamera(1f, 0.5f);
		
		GameObject explosionObj = Instantiate(explosion, _finalExplosionPos.position, Quaternion.identity) as GameObject;
		explosionObj.transform.parent = _sceneContainer.transform;
		StartCoroutine(Singleton<ArmsAnimation>.Instance.PlayEventAnimation("Death_Shark_Nip", 0f, 1f));

		// Widens the view by 25 with no reversing call, so it stays wide until the level loads.
		CameraSpeedEffect(25f, 0.2f);
		
		yield return new WaitForSeconds(0.3f);
		
		Singleton<PlayerStatistics>.Instance.ApplyDamage(0f, string.Empty);
		
		_cameraMovement.LookAtPosition(_finalExplosionPos.position + _finalExplosionPos.forward * 50f, 10f, 10f);

		Singleton<Fader>.Instance.FadeOut(1.5f);

		yield return new WaitForSeconds(1.5f);

		_playerMovement.GetComponent<AudioSource>().Stop();

		// Lowers the global listener volume by 0.25 per second, so from 1 it takes about 4 s to
		// reach silence.
		while (AudioListener.volume > 0f)
		{
			AudioListener.volume -= 0.25f * Time.deltaTime;
			yield return null;
		}

		yield return new WaitForSeconds(1f);

		// Unlocks the Z skip on later runs; Start reads this key.
		PlayerPrefs.SetInt("Completed_Tutorial", 1);

		LoadNewGame();
	}

	/// <summary>
	/// Shared by the Z skip and EndScene, so it restores the global state any phase may have
	/// changed: gravity, pixel light count and menu access. It then destroys the scene container
	/// and loads level 2 with the game state set to a new game.
	/// </summary>
	private void LoadNewGame()
	{
		Singleton<MainMenu>.Instance.ShowSkipIntroLabel(false);
		Physics.gravity = new Vector3(0f, -9.81f, 0f);
		QualitySettings.pixelLightCount = _originalPixelLights;
		Singleton<MainMenu>.Instance.CanOpen = true;

		BravaNia.Destroy(_sceneContainer);

		Game.State = GameState.NEW_GAME;
		Singleton<MainMenu>.Instance.LoadLevel(2);
	}
}
