/*
 * Drives a camera's Animation component and head bob from the player's movement state. Awake finds
 * PlayerMovement and PlayerStatistics on the assigned CharacterController and turns both features
 * off if either is missing; Start sets the clip wrap modes and layers. Each Update picks one clip
 * to cross-fade to from the water, ground and falling flags, the drowning level, the mouse axes
 * and the controller speed. On ground and out of water, it then moves the camera's local height
 * along a sine wave around the height recorded in Awake. PlayAnimationClip lets other code play a
 * named clip while animations are enabled.
 */
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class CameraAnimations : Singleton<CameraAnimations>
{
	public CharacterController _controller;
	private PlayerMovement _playerMovement;
	private PlayerStatistics _playerStats;
	public MouseLook Mouselook;

	public bool enableHeadBobbing = true;
	public bool enableCameraAnimations = true;

	private float timer = 0.0f;
	private float midpoint = 1.0f;
	private float bobbingSpeed = 15f;
	private float bobbingAmount = 0.05f;

	private float defualtSpeed = 15f;
	private float defualtAmount = 0.05f;

	// Use this for initialization
	void Awake()
	{
		_playerMovement = _controller.GetComponent<PlayerMovement>();
		_playerStats = _controller.GetComponent<PlayerStatistics>();
		// The starting local height is the rest position that the bob oscillates around and
		// returns to.
		midpoint = transform.localPosition.y;
		
		if(_playerStats == null || _playerMovement == null) {
			Debug.LogError("CameraAnimations::Awake:: Missing components from player");
			enableCameraAnimations = false;
			enableHeadBobbing = false;
		}
	}
	
	void Start()
	{
		animation.wrapMode = WrapMode.Loop;
		animation["Jump"].wrapMode = WrapMode.Once;
		animation["Land"].wrapMode = WrapMode.Once;
		animation["Land_High"].wrapMode = WrapMode.Once;
		animation["Drowning"].wrapMode = WrapMode.Once;
		// The one-shot jump and land clips sit on layer 1, so they play over the looping layer-0
		// clips that Update keeps cross-fading.
		animation["Jump"].layer = 1;
		animation["Land"].layer = 1;
		animation["Land_High"].layer = 1;
	}
	
	public void PlayAnimationClip(string clipName, bool crossFade, float crossFadeTime) {
		if(!enableCameraAnimations) {
			return;
		}
		// An unknown clip name is ignored rather than passed to Play or CrossFade.
		if(animation[clipName] == null) {
			return;
		}
		if(crossFade)
			animation.CrossFade(clipName, crossFadeTime);
		else
			animation.Play(clipName);
	}


	// Update is called once per frame
	void Update()
	{
		float vert = Input.GetAxis("Mouse X");
		float horz = Input.GetAxis("Mouse Y");
		float speed = _controller.velocity.magnitude;
		
		
		if(enableCameraAnimations) {
			if(_playerMovement.inWater) {
				// If under water
				if(_playerMovement.isFloating) {
					// If player is floating
					if(vert > 0 && speed > 0.5f) {
						animation.CrossFade("Strafe_Left");
					}
					else if(vert < 0 && speed > 0.5f) {
						animation.CrossFade("Strafe_Right");
					}
					else if(speed > 0.5f && horz != 0) {
						animation.CrossFade("Underwater_Swim");
					}
					else {
						animation.CrossFade("Idle");
					}
				}
				else{
					if(vert > 0 && speed > 0.5f) {
						animation.CrossFade("Strafe_Left");
					}
					else if(vert < 0 && speed > 0.5f) {
						animation.CrossFade("Strafe_Right");
					}
					// Unlike the other branches, this runs after the strafe choice, so a second
					// cross-fade is always issued in the same frame.
					if(_playerStats.drowningIntensity > 100)
						animation.CrossFade("Underwater_Drown2");
					else if(_playerStats.drowningIntensity > 80)
						animation.CrossFade("Underwater_Drown");
					else if(horz != 0 && speed > 0.5f) {
						animation.CrossFade("Underwater_Swim");
					}
					else {
						animation.CrossFade("Idle");
					}
				}
			}
			else{
				if(_playerMovement.grounded) {
					if(vert > 0 && speed > 0.5f) {
						animation.CrossFade("Strafe_Left");
					}
					else if(vert < 0 && speed > 0.5f) {
						animation.CrossFade("Strafe_Right");
					}
					else {
						animation.CrossFade("Idle");
					}
				}
				else
				if(_playerMovement.falling) {
					animation.CrossFade("Underwater_Drown");
				}
				else {
					animation.CrossFade("Idle");
				}
			}
		}
		else {
			animation.CrossFade("Idle");
		}
		
		float wave = 0.0f;
		
		if(!_playerMovement.inWater && _playerMovement.grounded && enableHeadBobbing) {
			// Both values scale with controller speed: bobbingSpeed reduces to speed*2.5 and
			// bobbingAmount to speed/125, so at speed 5 the wave advances 12.5 radians a second
			// with an amplitude of 0.04.
			bobbingSpeed = defualtSpeed*((speed/defualtSpeed)*2.5f);
			bobbingAmount = defualtAmount*((speed/defualtAmount)/125f);
			// With no input on either mouse axis, the phase resets, so the wave starts again from
			// zero.
			if (Mathf.Abs(vert) == 0 && Mathf.Abs(horz) == 0) {
				timer = 0.0f;
			}
			else {
				wave = Mathf.Sin(timer);
				timer = timer + bobbingSpeed*Time.deltaTime;
				// Wrapping the phase at 2π keeps the timer small without changing the sine.
				if(timer > Mathf.PI * 2) {
					timer = timer - (Mathf.PI * 2);
				}
			}
			if(wave != 0  && Time.timeScale > 0 && speed > 1) {
				float translateChange = wave * bobbingAmount;
				float totalAxes = Mathf.Abs(vert) + Mathf.Abs(horz);
				totalAxes = Mathf.Clamp(totalAxes, 0.0f, 1.0f);
				translateChange = totalAxes * translateChange;
				transform.localPosition = new Vector3(0,
					midpoint + translateChange,
					0);
			}
			else {
				transform.localPosition = new Vector3
					(0,
					midpoint,
					0);
			}
		}
	}
}
