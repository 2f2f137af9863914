/*
 * Drives a first-person camera rig in LateUpdate. The rig's position eases toward the current
 * camera anchor, then a vertical head-bob offset and a random shake offset are added. The rotation
 * transform gets the anchor's angles plus a small roll. Awake caches components and the player
 * singletons, and reparents cameraGroup under either the animation parent or the rotation
 * transform. Other code steers the camera through the public calls: ShakeCamera and LookAtPosition
 * start timed effects that LateUpdate advances, and Freeze toggles the cursor and mouse look.
 */
using UnityEngine;

[RequireComponent(typeof(MouseLook))]
[RequireComponent(typeof(Animation))]
public class CameraMovement : Singleton<CameraMovement>
{
	/// <summary>
	/// LateUpdate keeps this in step with _lookAtBusy, so each increment it makes has exactly one
	/// matching decrement.
	/// </summary>
	public Condition IsBusy;
	/// <summary>
	/// Reparented in Awake and reset to zero local position and rotation, so it sits exactly on its
	/// new parent.
	/// </summary>
	public Transform cameraGroup;
	
	//Cameras
	[SerializeField]
	private Transform _cameraAnimationParent;
	[SerializeField]
	private Transform _playerCameraPosition;
	[SerializeField]
	private Transform _currentCameraPosition;
	[SerializeField]
	private Transform _cameraRotation;

    // References
    [SerializeField]
    private Rigidbody _playerRigidbody;
    CapsuleCollider _playerCapsule;
    PlayerMovement _playerMovement;
    PlayerStatistics _playerStatistics;

	

    //Transforms
    Transform _transform;
	
	//Mouse Look
	MouseLook _mouseLook;
	
	//Other Components
	Animation _animation;
	
	[SerializeField]
	private float _cameraHeightOffset;
	
	[SerializeField]
	private bool _enableCameraAnimations = true;
	[SerializeField]
	private bool _followPlayer = true;
    [SerializeField]
    private bool _enableHeadBobbing = true;
    [SerializeField]
    private bool _enableCameraTilt = true;
	
	float _cameraCapsuleYOffset = 0.9f;
	
	/// <summary>
	/// Used as the lerp factor Time.smoothDeltaTime * 75 toward the pitch/yaw/roll offsets. At 60
	/// fps that is about 1.25, which Vector3.Lerp clamps to 1, so the full offset is applied.
	/// </summary>
	float _rotationSmoothness = 75f;
	
	// Head bobbing
	float _bobbingSpeed = 40f;
	/// <summary>
	/// Peak vertical bob at a speed of 15 units per second; LateUpdate scales it by speed / 15.
	/// </summary>
	float _bobbingAmount = 0.08f;
		
	// Camera
	float CameraYaw, CameraPitch, CameraRoll;
	/// <summary>
	/// The shake runs while _shakeElapsed &lt; _duration; ShakeCamera restarts the elapsed time at
	/// 0.
	/// </summary>
	float _shakeElapsed;
	float _duration;
	float _cameraShakeMagnitude;
    float _bobbingOffset;
    float _timer;
    /// <summary>
    /// Starts at 0 and rises by 8 per second toward 256, so the camera follows the anchor loosely
    /// at first. After 1 s the rate is 8, and it reaches 256 after 32 s.
    /// </summary>
    float _lerpSpeed;
    Vector3 _tempLerpPos;
	
	Vector3 _lookAtPosition;
	float _lookAtPositionDuration;
	float _lookAtPositionSpeed;
	float _lookAtPositonTime;
	/// <summary>
	/// True while a look-at is counted in IsBusy.
	/// </summary>
	bool _lookAtBusy;
	
	/// <summary>
	/// With freeze true, shows and unlocks the cursor, disables MouseLook and sets
	/// ArmsAnimation.freezeMovement; false reverses each of these. Does nothing when no
	/// CameraMovement instance exists.
	/// </summary>
	public static void Freeze(bool freeze)
	{
		if (Singleton<CameraMovement>.Instance)
		{
			Screen.lockCursor = !freeze;
			Screen.showCursor = freeze;
			Singleton<CameraMovement>.Instance.MouseLook.enabled = !freeze;
			Singleton<ArmsAnimation>.Instance.freezeMovement = freeze;
		}		
	}

    public Transform PlayerCameraPosition
    {
        get { return _playerCameraPosition; }
    }
    public Transform CurrentCameraPosition
    {
        get { return _currentCameraPosition; }
        set { _currentCameraPosition = value; }
    }
	public MouseLook MouseLook
	{
		get{ return _mouseLook;}
	}

    public bool FollowPlayer
    {
        get { return _followPlayer; }
        set { _followPlayer = value; }
    }
	// Use this for initialization
	void Awake () 
	{
		_transform = GetComponent<Transform>();
		_animation = GetComponent<Animation>();
		_mouseLook = GetComponent<MouseLook>();

        _playerMovement = Singleton<PlayerMovement>.Instance;
        _playerStatistics = Singleton<PlayerStatistics>.Instance;
        _playerCapsule = _playerRigidbody.GetComponent<CapsuleCollider>();

		// With animations enabled, camera animation clips move the group; otherwise it hangs
		// directly under the rotation transform.
		cameraGroup.parent = _enableCameraAnimations ? _cameraAnimationParent : _cameraRotation;
		cameraGroup.localRotation = Quaternion.identity;
		cameraGroup.localPosition = Vector3.zero;

		// Turning off head bobbing here means LateUpdate never reaches the bob branch that reads
		// _playerMovement.
		if(!_playerStatistics || !_playerMovement)
		{
			_enableCameraAnimations = false;
			_enableHeadBobbing = false;

			Debug.LogError("CameraMovement::Awake:: Missing components from player.");
		}

	}
	
	// Use this for initialization
	void Start () 
	{
        // An anchor assigned in the inspector is kept; otherwise the camera starts on the player
        // anchor.
        if (!_currentCameraPosition)
        {
            _currentCameraPosition = _playerCameraPosition;
        }
	}
	
	//Play any of the Camera Animation clips
	public void PlayAnimationClip(string clipName, bool crossFade = false, float crossFadeTime = 0.3f)
	{
		// Returns silently when animations are disabled or the clip name is not present in the
		// Animation component.
		if(!_enableCameraAnimations)
			return;
		
		
		if(!_animation[clipName])
		{
			return;
		}
		
		
		if(crossFade)
			_animation.CrossFade(clipName, crossFadeTime);
		else
			_animation.Play(clipName);
	}
	
	void LateUpdate()
	{

        if (!_playerCapsule)
            return;

		float inputX = CInput.GetAxis("Horizontal");
		float inputY = CInput.GetAxis("Vertical");
        float vel = _playerRigidbody.velocity.magnitude;

		// Example: capsule height 2 and offset 0.5 put the anchor at local y 1.5. This runs before
		// the pause check, so the anchor still tracks the capsule while paused.
		_playerCameraPosition.localPosition = new Vector3(0, _playerCapsule.height / 2.0f + _cameraHeightOffset, 0);

        // While paused, position and rotation are left as they were on the last running frame.
        if (Time.timeScale <= 0 || Time.deltaTime <= 0)
            return;

        _lerpSpeed = Mathf.MoveTowards(_lerpSpeed, 16 * 16, Time.smoothDeltaTime * 8.0f);
        _tempLerpPos = Vector3.Lerp(_tempLerpPos, _currentCameraPosition.position, Time.smoothDeltaTime * _lerpSpeed);
        // These offsets are rebuilt every frame; CameraYaw is not assigned in this class and stays
        // 0.
        CameraRoll = 0;
        CameraPitch = 0;
        _bobbingOffset = 0;

        // Head bob applies only while following the player from the player anchor.
        if (_enableHeadBobbing && _currentCameraPosition == _playerCameraPosition && _followPlayer)
        {
            float mixFactor = 0;
            // Example: a speed of 7.5 gives a factor of 0.5, so the bob speed is 20 radians per
            // second and the amount is 0.04.
            float speedFactor = vel / 15.0f;

            if (!_playerMovement.inWater && _playerMovement.grounded)
            {
                float curBobbingSpeed = _bobbingSpeed * speedFactor;
                float curBobbingAmount = _bobbingAmount * speedFactor;

                // With no input the phase resets, so the next step starts from sin(0) = 0 without
                // a jump.
                if (Mathf.Approximately(Mathf.Abs(inputX), 0.0f) && Mathf.Approximately(Mathf.Abs(inputY), 0.0f))
                {
                    _timer = 0;
                }
                else
                {
                    // The sine is read before the phase advances. Wrapping at 2π keeps the timer
                    // small without changing the sine.
                    mixFactor = Mathf.Sin(_timer);
                    _timer = _timer + curBobbingSpeed * Time.deltaTime;
                    if (_timer > Mathf.PI * 2.0f)
                    {
                        _timer = _timer - (Mathf.PI * 2.0f);
                    }
                }

                // diff is the combined input clamped to 1; for example inputs 0.5 and 1 give 1, so
                // the offset is the sine times the full amount.
                if (!Mathf.Approximately(mixFactor, 0.0f) && vel > 1)
                {
                    float diff = Mathf.Clamp01(Mathf.Abs(inputX) + Mathf.Abs(inputY));
                    float sinValue = diff * (mixFactor * curBobbingAmount);

                    _bobbingOffset = sinValue;
                }
                else
                {
                    _bobbingOffset = 0;
                }
            }

            // Above 3 units per second the camera rolls by twice the bob offset.
            if ((vel > 3) && _enableHeadBobbing)
            {
                CameraRoll += _bobbingOffset * 2;
            }
        }

        Vector3 finalPosition = _tempLerpPos + new Vector3(0, _bobbingOffset, 0);

        // progress is elapsed / 20. The damper stays 1 until 15 s have elapsed, then falls to 0 at
        // 20 s. For example, 17.5 s gives 4 * 0.875 - 3 = 0.5, so the damper is 0.5.
        if (_shakeElapsed < _duration)
        {
            _shakeElapsed += Time.deltaTime;
            float progress = _shakeElapsed / 20f;
            float damper = (1.0f - Mathf.Clamp(4.0f * progress - 3.0f, 0.0f, 1.0f));

            // Each axis gets a fresh random value in [-1, 1], scaled by the magnitude.
            float alpha_x = Random.value * 2 - 1;
            float alpha_y = Random.value * 2 - 1;

            alpha_x *= _cameraShakeMagnitude * damper;
            alpha_y *= _cameraShakeMagnitude * damper;
            finalPosition += new Vector3(alpha_x, alpha_y, 0);
        }

        _transform.position = finalPosition;
        Vector3 rot = Vector3.Lerp(Vector3.zero, new Vector3(CameraPitch, CameraYaw, CameraRoll), Time.smoothDeltaTime * _rotationSmoothness);
        // When following the player, the anchor's yaw is dropped and the local yaw comes only from
        // rot.
        float cameraY = _currentCameraPosition.eulerAngles.y;
        if (_followPlayer)
        {
            cameraY = 0;
        }
        _cameraRotation.localEulerAngles = rot + new Vector3(_currentCameraPosition.eulerAngles.x, cameraY, _currentCameraPosition.eulerAngles.z);
	
		//Look At Position
		if(_lookAtPositonTime < _lookAtPositionDuration)
		{
			_lookAtPositonTime+=Time.deltaTime;
			float progress = _lookAtPositonTime / 20.0f;
			float damper = 1.0f - Mathf.Clamp(4.0f * progress - 3.0f, 0.0f, 1.0f);
			
			Quaternion finalRot = Quaternion.LookRotation(_lookAtPosition - transform.position);
			transform.rotation = Quaternion.Slerp(transform.rotation, finalRot, _lookAtPositionSpeed * Time.deltaTime);
			// The condition is raised once when a look-at begins and lowered once when it ends.
			if(!_lookAtBusy)
			{
				IsBusy++;
				_lookAtBusy = true;
			}
		}
		else if(_lookAtBusy)
		{
			IsBusy--;
			_lookAtBusy = false;
		}
	
	}
	
	/// <summary>
	/// A duration of -1 makes the look-at last until ResetLookAtPosition. Any call restarts the
	/// timer.
	/// </summary>
	public void LookAtPosition(Vector3 pos, float duration, float speed)
	{
		_lookAtPosition = pos;
		_lookAtPositonTime = 0;
		
		
		if(duration == -1)
			_lookAtPositionDuration = float.PositiveInfinity;
		else
			_lookAtPositionDuration = duration;

        _lookAtPositionSpeed = speed;
	}
	
	/// <summary>
	/// With the duration at 0, the next LateUpdate takes the else branch and decrements IsBusy if a
	/// look-at was counted.
	/// </summary>
	public void ResetLookAtPosition()
	{
		_lookAtPosition = Vector3.zero;
		_lookAtPositonTime = 0;
        _lookAtPositionDuration = 0;
        _lookAtPositionSpeed = 0;
	}
	
	/// <summary>
	/// A call during a running shake replaces its duration and magnitude.
	/// </summary>
	public void ShakeCamera(float duration, float magnitude)
	{
		_shakeElapsed = 0.0f;
		_duration = duration;
		_cameraShakeMagnitude = magnitude;	
	}
	
}
