/*
 * Drives the first-person arms rig by combining clip playback with procedural motion. Start sets
 * up wrap modes and limits some clips to chosen bones through mixing transforms. Each Update,
 * unless a one-shot clip is running, picks a looping clip to crossfade: the watch, swimming,
 * falling, T_Stance or the held item's idle clip. It then, unless movement is frozen, applies
 * bobbing, tilt, pitch and mouse sway to _armsRig. SetItemAnimation stores the idle clip and swim
 * flags that Update reads. The two coroutines raise animationPlaying while a one-shot clip runs,
 * which pauses Update's clip choice until they finish.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// ALL ANIMATION CONTROL
/// </summary>
[RequireComponent(typeof(Animation))]
public class ArmsAnimation : Singleton<ArmsAnimation>
{
	/// <summary>
	/// Skips only the procedural bobbing and sway in Update; clip selection above it still runs.
	/// </summary>
	[HideInInspector] public bool freezeMovement;

    [SerializeField] private Rigidbody playerTransform;

	private PlayerMovement _playerMovement;
    private PlayerStatistics _playerStats;
	private Animation _animation;

    //BOBBING
    private float TransformYaw = 0;
	private float TransformPitch = 0;
	private float TransformRoll = 0;
	
	/// <summary>
	/// Phase of the bobbing sine in radians, wrapped back into 0..2π while walking.
	/// </summary>
	private float timer = 0;
	/// <summary>
	/// Vertical bob last computed on the ground; it keeps that value while airborne or in water
	/// because only the grounded branch writes it.
	/// </summary>
	private float bobbingOffset = 0;
	private float bobbingSpeed = 40;
	private float bobbingAmount = 0.035f;

	/// <summary>
	/// State name of the held item's idle clip; empty or "T_Stance" means Update falls back to
	/// T_Stance.
	/// </summary>
	[HideInInspector] public string currentIdleClip;

	[HideInInspector] public bool itemSwimMask;
	[HideInInspector] public bool itemSwimAnimation = true;

	// RIG REFERENCE
	[SerializeField] private Transform _armsRig;
	[SerializeField] private Transform _leftArm;
	[SerializeField] private Transform _rightArm;
	[SerializeField] private Transform _camRig;

    /// <summary>
    /// Counts elapsed seconds up to about 2 and is set back to 0 when the watch is put away.
    /// </summary>
    private float _lastWatchCheck = 0;

    // CURRENT ANIMATION STATUS
    public bool animationPlaying = false;
	
	#region animation clip strings
	public static class ArmAnimations
	{
		public const string HAMMER_IDLE = "Hammer_Idle";
		public const string HAMMER_USE = "Hammer_Use";

		public const string AXE_IDLE = "Axe_Idle";
		public const string AXE_USE = "Axe_Use";

		public const string KNIFE_IDLE = "Axe_Idle";
		public const string KNIFE_USE = "Axe_Use";

		public const string WATCH_LOOK = "Watch";

		public const string SWIM_IDLE = "Swim_Idle";

		public const string SWIM_FORWARD = "Swim_Forward";
		public const string SWIM_BACKWARD = "Swim_Backward";

		public const string SWIM_LEFT = "Swim_Left";
		public const string SWIM_RIGHT = "Swim_Right";

		public const string LADDER = "Ladder";
		public const string TREE_CLIMB = "Tree_Climb";
	}
	#endregion
	
	private void Start()
	{
		transform.localPosition = new Vector3(0, -0.1414251f, 0);

		_animation = GetComponent<Animation>();
		_playerMovement = playerTransform.GetComponent<PlayerMovement>();
		_playerStats = playerTransform.GetComponent<PlayerStatistics>();

		// Loop is the general wrap mode; Pickup and Watch are overridden per state right after.
		_animation.wrapMode = WrapMode.Loop;
		
		_animation["Pickup"].wrapMode = WrapMode.Once;

		// ClampForever holds the last frame of the watch pose for as long as the key stays down.
		_animation["Watch"].wrapMode = WrapMode.ClampForever;
        // The watch clip only drives the left arm and camera rig, so it can blend over whatever
        // the rest of the arms are playing.
        _animation["Watch"].AddMixingTransform(_leftArm);
		_animation["Watch"].AddMixingTransform(_camRig);
		
		//Added the same clip twice because animation/additive was not working with how the script is setup
		_animation.AddClip( _animation["Swim_Straight"].clip, "Swim_Straight_Mask");
		_animation.AddClip( _animation["Swim_Straight_Drown"].clip, "Swim_Straight_Drown_Mask");

		// Mixing transforms belong to a state, so the copies under "_Mask" names can be limited to
		// some bones while the original states keep animating the whole rig.
		_animation["Swim_Straight_Mask"].AddMixingTransform(_leftArm);
		_animation["Swim_Straight_Drown_Mask"].AddMixingTransform(_camRig);
		_animation["Swim_Straight_Drown_Mask"].AddMixingTransform(_leftArm);
		_animation["Swim_Straight_Drown_Mask"].AddMixingTransform(_camRig);
	}

	private void Update()
	{
		float hor = CInput.GetAxis("Horizontal");
		float ver = CInput.GetAxis("Vertical");
		float mouseY = CInput.GetAxis("Mouse Y");
		float mouseX = CInput.GetAxis("Mouse X");
		
		float vel = playerTransform.velocity.magnitude;

		// Offsets are rebuilt from zero each frame so tilt and pitch don't accumulate.
		TransformRoll = 0;
		TransformYaw = 0;
		TransformPitch = 0;

        // WATCH
        if (_lastWatchCheck < 2)
        {
            _lastWatchCheck += Time.deltaTime;
        }
		
		// SEAMLESS WATCH
		if(!animationPlaying)
		{
            if (Game.State != GameState.INTRO)
            {
                if (CInput.GetKey("Watch") && !PlayerInventory.Instance.IsOpen)
                {
                    PlayerWatch.Instance.Show();

                    // Layer 1 places the watch above the layer-0 clips, so it overrides them on
                    // its masked bones while the key is held.
                    if (_animation["Watch"].layer != 1)
                    {
                        _animation["Watch"].layer = 1;
                    }

                    _animation.CrossFade("Watch", 0.3f);
                }
                else if (CInput.GetKeyUp("Watch"))
                {
                    PlayerWatch.Instance.Hide();

                    if (_animation["Watch"].layer != 0)
                    {
                        _lastWatchCheck = 0;
                        // Dropping back to layer 0 lets the next base clip crossfade over the
                        // watch pose.
                        _animation["Watch"].layer = 0;
                    }
                }
            }

			// Swimming needs an item that allows it, water, speed above 0.2 and forward input of
			// at least 0.05. Speed 1.5 gives 0.6, clamped up to 0.7; speed 2.5 or more plays at
			// full speed.
			if(itemSwimAnimation && _playerMovement.inWater && vel > 0.2f && ver >= 0.05f)
			{
				float animationSpeedMultiplier = Mathf.Clamp(
							(1f * (vel / 2.5f)), 
							0.7f, 1f
						);     
				
                string clipName = string.Empty;

				// At a drowning intensity of 75 or more, the struggling clip replaces the normal
				// stroke.
				if(_playerStats.drowningIntensity < 75f) 
				{                
					clipName = itemSwimMask ? "Swim_Straight_Mask" : "Swim_Straight";
				} 
				else 
				{
					clipName = itemSwimMask ? "Swim_Straight_Drown_Mask" : "Swim_Straight_Drown";
				}

				_animation[clipName].speed = animationSpeedMultiplier;
				_animation.CrossFade(clipName, 1.5f);
            }
            else if (_playerMovement.falling)
            {
                // Falling only changes the clip while an object is held; otherwise the current
                // clip keeps playing.
                if(PlayerInventory.Instance.HoldingObject)
                {
				    _animation.CrossFade(itemSwimMask ? "Swim_Straight_Drown_Mask" : "Swim_Straight_Drown", 1);
                }
            }
			else if(currentIdleClip == "T_Stance" || currentIdleClip == string.Empty)
			{
				_animation.CrossFade("T_Stance");
				// When nothing is held, the block below sets itemSwimMask back to false in the
				// same frame.
				itemSwimMask = true;
				itemSwimAnimation = true;
			}
            else if(!PlayerInventory.Instance.HoldingObject)
			{
				_animation.CrossFade("T_Stance");
				currentIdleClip = "T_Stance";
			}
			else 
			{
				_animation.CrossFade(currentIdleClip);
			}

			// With empty hands the swim flags return to their defaults whichever branch ran above.
			if(!PlayerInventory.Instance.HoldingObject)
			{
				itemSwimMask = false;
				itemSwimAnimation = true;
			}
		}
		
		if(freezeMovement)
		{
			// The rig keeps its last pose because nothing below runs.
			return;
		}

		// If the player is moving active bobbing and etc
		float bobbingSin = 0.0f;
		// Speed scales the bob. At speed 5, factor is 0.5, so the phase advances 20 rad/s and the
		// amplitude is 0.0175.
		float factor = vel / 10;

		if(!_playerMovement.inWater && _playerMovement.grounded)
		{
			float realBobbingSpeed = bobbingSpeed * factor;
			float realBobbingAmount = bobbingAmount * factor;

			if(Mathf.Abs(hor) == 0 && Mathf.Abs(ver) == 0) 
			{
				// Without movement input the phase restarts, so the next step begins at sin(0) =
				// 0.
				timer = 0.0f;
			}
			else
			{
				// The sine is sampled before the timer advances, so the first moving frame yields
				// 0 and no offset.
				bobbingSin = Mathf.Sin(timer);
				timer += realBobbingSpeed * Time.deltaTime;

				if (timer > Mathf.PI * 2)
				{
					timer = timer - (Mathf.PI * 2);
				}
			}

			float s = 0f;

			if(bobbingSin != 0 && vel > 1) 
			{
				s = bobbingSin * realBobbingAmount;
				float inputMagnitude = Mathf.Abs(hor) + Mathf.Abs(ver);
				// Diagonal input of 1 + 1 is clamped to 1, so it bobs no harder than straight
				// movement.
				inputMagnitude = Mathf.Clamp(inputMagnitude, 0.0f, 1.0f);
				s = inputMagnitude * s;

				bobbingOffset = s;
			}
			else 
			{
				bobbingOffset = 0<<0;
			}
		}

        // HORIZONTAL TILT	
		TransformRoll += -hor * 4;

		// VERTICAL PITCH
		TransformPitch += Mathf.Clamp(-ver * vel, -6, 6);

        // ARM SWAY
		const float swayIntensity = 0.05f;
        const float swayMaxSpeed = 0.1f;

		float swayX = -mouseX * swayIntensity;
		float swayY = -mouseY * swayIntensity;

		// Fast mouse moves are capped. Mouse X of 4 gives -0.2 and is clamped to -0.1.
		swayX = Mathf.Clamp(swayX, -swayMaxSpeed, swayMaxSpeed);
		swayY = Mathf.Clamp(swayY, -swayMaxSpeed, swayMaxSpeed);

		const float rotationOffset = 3;

		float swayRotationX = mouseX * rotationOffset;
		float swayRotationY = mouseY * rotationOffset;

		if(_playerMovement.sprinting && !_playerMovement.inWater)
		{
			// Sprinting on land replaces the pitch with a fixed 25 degrees, discarding the
			// forward-input tilt.
			TransformPitch = 25;
		}

		// The bob reaches the rig at 0.3 times its computed size, added to the vertical sway.
		Vector3 targetPos = new Vector3(swayX, (bobbingOffset * 6 * 0.05f) + swayY, 0);
		// Lerping by deltaTime*3 eases the rig toward the target instead of snapping, and smooths
		// the bob and sway.
		_armsRig.localPosition = Vector3.Lerp(_armsRig.localPosition, targetPos, Time.deltaTime * 3);

		// ARM ROTATION
		Quaternion user_rotation = Quaternion.Euler(TransformPitch + swayRotationY, TransformYaw, TransformRoll + swayRotationX);

		// When moving while floating in water, the arm pitch follows the inverted camera pitch
		// plus 20 degrees, so the arms track where the player looks.
		if(vel > 0.2f && _playerMovement.inWater && _playerMovement.isFloating)
		{
			user_rotation = Quaternion.Euler(
				-CameraMovement.Instance.GetComponent<MouseLook>().rotationY + 20 + TransformPitch + swayRotationY, 
				TransformYaw, TransformRoll + swayRotationX);
		}

		_armsRig.localRotation = Quaternion.Slerp(_armsRig.localRotation, user_rotation, Time.deltaTime * 2);
	}

	public void SetItemAnimation(AnimationClip idleAnimation, bool swimAnimation, bool swimMaskAnimation)
	{
		// A missing or destroyed clip clears the idle clip, so Update falls back to T_Stance with
		// default swim flags.
		if(!idleAnimation)
		{
			currentIdleClip = string.Empty;
			itemSwimAnimation = true;
			itemSwimMask = false;
			return;
		}
		
		// The clip's name is used as the state key, so the Animation component must already hold a
		// state with that name.
		currentIdleClip = idleAnimation.name;
		itemSwimAnimation = swimAnimation;
		itemSwimMask = swimMaskAnimation;
	}
	
	public IEnumerator PlayUseAnimation(AnimationClip clip, float animationSpeed, float delay, System.Action Callback = null)
	{
		animationPlaying = true;

        _animation[clip.name].normalizedTime = 0;
		_animation[clip.name].wrapMode = WrapMode.ClampForever;
		_animation[clip.name].speed = animationSpeed;
		
		// The fade time works out to 0.2 / speed, so speed 2 gives a 0.1 s fade.
		_animation.CrossFade(clip.name, (animationSpeed * (0.2f / (animationSpeed * animationSpeed))));

		// Times are in real seconds after speed scaling. A 1 s clip at speed 2 lasts 0.5 s; with a
		// delay of 0.4, Callback fires at 0.2 s and the coroutine ends 0.3 s later.
		float animLength = _animation[clip.name].length / animationSpeed;
		float useDelay = animLength * delay;
		float leftOver = animLength - useDelay;

		yield return new WaitForSeconds(useDelay);
		
		if(Callback != null)
		{
			Callback();
		}

		// A delay above 1 makes leftOver negative, and then it ends right after Callback.
		if(leftOver > 0)
		{
            yield return new WaitForSeconds(leftOver);
		}

		// ClampForever held the last frame until now; Update then crossfades back to a looping
		// clip.
		animationPlaying = false;
	}
	
	public IEnumerator PlayEventAnimation(string animationClip, float WaitTime = 0, float AnimationSpeed = 1)
	{
		animationPlaying = true;
		
		_animation[animationClip].speed = AnimationSpeed;
		_animation[animationClip].normalizedTime = 0;
		_animation[animationClip].wrapMode = WrapMode.ClampForever;

		_animation.CrossFade(animationClip, 0.1f);
		
		// Zero means wait for the whole clip. A 2 s clip at speed 0.5 waits 4 s.
		if(WaitTime == 0)
		{
			WaitTime = _animation[animationClip].length / AnimationSpeed;
		}
		
		yield return new WaitForSeconds(WaitTime);
		
		animationPlaying = false;
	}
}
