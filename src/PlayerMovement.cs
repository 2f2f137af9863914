using UnityEngine;
using UnityEngine.UI;
using Prinelix.Serialization.Json;

[RequireComponent (typeof (Rigidbody))]
[RequireComponent (typeof (CapsuleCollider))]
public class PlayerMovement : Singleton<PlayerMovement>, ISaveable
{
	// State
	public Condition IsBusy;

	// Components
	private CameraMovement _cameraMovement;
	private PlayerStatistics _playerStats;
	private MouseLook _mouseLook;
	private Ocean _ocean;
	private StatsManager _statsManager;
	private PlayerAudioManager _playerAudioManager;

	[SerializeField]
	private LayerMask clipMask;

	// Movement
	private bool _limitDiagonalSpeed = true;
	private bool _airControl = true;
	private bool _slideOnTaggedObjects = false;
	private bool _movingPlatformSupport = true;
	private bool _rotatingPlatformSupport = false;
	private bool _snapToLadderRotation = false;
	private bool _reactsToWaves = false;
	private bool _waveBobbing = true;
	public float currentSpeed = 0f;

	// Buoyancy
	[HideInInspector]
	public bool inWater = false;
	[HideInInspector]
	public bool onLadder = false;
	[HideInInspector]
	public bool isFloating = false; // used when in water
	[HideInInspector]
	public bool grounded = false;
	[HideInInspector]
	public bool crouched = false;
	[HideInInspector]
	public bool sprinting = false;
	[HideInInspector]
	public bool touchingWater = false; // used to make the player slow down when wading
	[HideInInspector]
	public bool touchingBush = false; // used to make the player slow down when touching bushes
	[HideInInspector]
	public bool falling = false;
	[HideInInspector]
	public bool isFallDiving = false;
	[HideInInspector]
	public bool sliding = false;
	[HideInInspector]
	public bool HasFlippers = false;
	[HideInInspector]
	public bool HasGoggles = false;
	[HideInInspector]
	public bool boatControl = false;

	private CapsuleCollider _capsuleCollider;

	private Transform _mainCamera;
	private Transform _transform;

	private Rigidbody _rigidbody;
	[HideInInspector]
	public Rigidbody pullRigidbody;

	private float _playerSpeed = 0.0f;
	private float _fallStartLevel;

	public bool heightLimit = true;
	private float _playerHeight = 1.8f;
	private float _crouchHeight = 1f;
	private float _jumpHeight = 1f;
	public bool canJump = true;
	public bool slideWhenOverSlopeLimit = true;

	private float _CCRayDist;
	private float _jumpTimer;
	private float _jumpInterval = 1f;
	private float _gravity = 20f;
	private float _underwaterGravity = 20f;
	[HideInInspector]public Transform activePlatform;
	private bool _activePlatformSucess;
	private Vector3 _lastPlatformVelocity;
	private Vector3 _activeGlobalPlatformPoint;
	private Vector3 _activeLocalPlatformPoint;
	private Quaternion _activeGlobalPlatformRotation;
	private Quaternion _activeLocalPlatformRotation;
	[HideInInspector]public Transform activeLadder;
	private float _fallDamageHeight = 4f;
	private float _aboveWaterTime = 0.0f;
	private float _diveFallTime = 0.0f;

	private float _antiBumpFactor = .75F;
	private float _slideLimit = 60f;
	private float _playerFloatOffset = -0.5f;

	// Controls
	public float walkSpeed = 4.0f;
	public float walkBackwardSpeed = 2.0f;
	public float runSpeed = 7.0f;
	public float crouchSpeed = 1.5f;
	public float swimSpeed = 1.5f;
	public float swimSprintSpeed = 3.0f;
	public float swimBackwardSpeed = 1f;
	public float diveSpeed = 3.0f;
	public float diveSprintSpeed = 5.0f;
	public float slideSpeed = 8.0f;
	public float ladderClimbSpeed = 1.5f;

	private Vector3 _targetVelocity = Vector3.zero;
	private float _maxVelocityChange = 10.0f;

	public Transform transform
	{
		get
		{
			if( !_transform )
			{
				_transform = GetComponent<Transform>();
			}
			return _transform;
		}
		set
		{
			_transform = value;
		}
	}

	public Rigidbody rigidbody
	{
		get
		{
			if( !_rigidbody )
			{
				_rigidbody = GetComponent<Rigidbody>();
			}
			return _rigidbody;
		}
		set
		{
			_rigidbody = value;
		}
	}

	private float playerWavePos;
	private Vector3 _playerPosition;
	public float gearWeight = 0f;

	[HideInInspector]public bool flyMode = false;
	private bool _crouchButtonDown;
	private bool _crouchToggle;

	private Vector3 _statPreviousPoisition;

	private bool _recentering = false;

	public bool CrouchToggle
	{
		get{ return _crouchToggle; }
		set{ _crouchToggle = value; }
	}

	void Awake()
	{
		_transform = GetComponent<Transform>();
		_rigidbody = GetComponent<Rigidbody>();
		_rigidbody.freezeRotation = true;
		_rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
		_rigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
		_capsuleCollider = GetComponent<CapsuleCollider>();
		_playerAudioManager = GetComponent<PlayerAudioManager>();
		_playerSpeed = walkSpeed;
		_jumpTimer = _jumpInterval;
		_gravity = Physics.gravity.y;

		this.gearWeight = 0;

		// Recenter listener
		if( Game.State != GameState.INTRO && Singleton<WorldRecenter>.Instance && Singleton<WorldRecenter>.Instance.gameObject.activeSelf )
		{
			Singleton<WorldRecenter>.Instance.RecenterWorld += RecenterWaypoints;
		}
	}

	void Start()
	{
		_mainCamera = Camera.main.GetComponent<Transform>();
		_ocean = Ocean.Instance;
		_playerStats = PlayerStatistics.Instance;
		_cameraMovement = CameraMovement.Instance;
		_mouseLook = _cameraMovement.GetComponent<MouseLook>();
		_statsManager = StatsManager.Instance;
		_statPreviousPoisition = _transform.position;

		//we want to load the controls every time we load a world
		LoadOptions();

		if( !SaveManager.IsLoading )
		{
			Singleton<Cameras>.Instance.InitializeHeight();
		}
	}

	public void LoadOptions()
	{
		//control settings
		_crouchToggle = Options.InputSettings.CrouchToggle;
		Debug.Log("PlayerMovement:: Loaded settings");
	}

	void OnDestroy()
	{
		// Recenter listener
		if( WorldRecenter.Instance && WorldRecenter.Instance.gameObject.activeSelf )
		{
			WorldRecenter.Instance.RecenterWorld -= RecenterWaypoints;
		}
	}

	void RecenterWaypoints(Vector3 position)
	{
		// Read and cleared in FixedUpdate, so the platform velocity is ignored for exactly the one
		// step after the world shifts.
		_recentering = true;
	}

	void Update()
	{
		if( !_crouchToggle )
		{
			if( CInput.GetButtonDown("Crouch") )
			{
				_crouchButtonDown = true;
			}
		} else
		{
			if( CInput.GetButton("Crouch") )
			{
				_crouchButtonDown = true;
			} else if( CInput.GetButtonUp("Crouch") )
			{
				_crouchButtonDown = false;
			}
		}

		float distance = Vector3.Distance(_statPreviousPoisition, _transform.position);
		if( distance >= 1 )
		{
			// Despite the name, this flag is true in water. Each statistic counts one per metre or
			// more moved, so fast movement is undercounted.
			bool ground = inWater;
			if( ground )
			{
				if( isFloating )
				{
					_statsManager.statSwam += 1;
				} else
				{
					_statsManager.statUnderwater += 1;
				}
			} else if( grounded )
			{
				if( activePlatform == null )
				{
					_statsManager.statWalked += 1;
				}
			}
			_statPreviousPoisition = _transform.position;
		}
	}

	public void PushPlayer(Vector3 direction, float force)
	{
	}

	void FixedUpdate()
	{
		_targetVelocity = Vector3.zero;

		// If loading, or frozen, or whatnot - don't do any movecrafting
		if( SaveManager.IsLoading || _rigidbody.isKinematic )
		{
			return;
		}

		if( flyMode )
		{
			return;
		}

		float inputHorizontal = CInput.GetAxis("Horizontal");
		float inputVertical = CInput.GetAxis("Vertical");
		float inputModifyFactorLimit = 1f;

		if( inputHorizontal != 0f && inputVertical != 0f && _limitDiagonalSpeed )
		{
			// 0.7071 is about 1/√2, so pressing two axes at once yields a speed of 1 instead of
			// about 1.414.
			inputModifyFactorLimit = .7071f;//find the two angles it should be with a Pythagorean right triangle
		}

		RaycastHit hit;

		float capsuleRadius = _capsuleCollider.radius - 0.03f;
		float capsuleHeight = _capsuleCollider.height;

		Vector3 velocity = _rigidbody.velocity;
		// Set CCRayDist equal to half the height
		_CCRayDist = capsuleHeight / 2f;
		// Save the current camera y rotation
		_playerPosition = _transform.position;
		Quaternion cameraYRotation = Quaternion.Euler(new Vector3(-0f, _mainCamera.eulerAngles.y, 0f));

		if( !IsBusy )
		{
			_rigidbody.rotation = cameraYRotation;
			_rigidbody.useGravity = false;
		}

		playerWavePos = _ocean.WaterHeight + _playerFloatOffset;

		if( _waveBobbing )
		{
			playerWavePos += Mathf.Cos(Time.time * 2f) * 0.1f;
		}

		if( _aboveWaterTime < 4f )
		{
			_aboveWaterTime += Time.deltaTime;
		}

		// If busy, remove movement
		if( IsBusy )
		{
			inputHorizontal = 0f;
			inputVertical = 0f;
			inputModifyFactorLimit = 0f;
		}

		// Reset states
		sliding = false;
		sprinting = false;

		// Don't let the player go further than a certain height.
		if( heightLimit )
		{
			// Above y = 20 the player is put back onto whatever lies below; if nothing is found,
			// or the hit is below −3, y is set to 0.
			if( transform.position.y > 20.0f )
			{
				// If there's something below (terrain or rigidbody), set World Height
				if( Physics.Raycast(_playerPosition, -Vector3.up, out hit, 100.0f, clipMask.value) )
				{
					if( hit.point.y < -3f )
					{
						transform.position = new Vector3(transform.position.x, 0f, transform.position.z);
					} else
					{
						// Supercentered
						transform.position = hit.point + Vector3.up * _capsuleCollider.height;
					}
				} else
				{
					// Back to 0
					transform.position = new Vector3(transform.position.x, 0f, transform.position.z);
				}
			}
		}

		// Turned on when near water. Modifies player speed
		if( transform.position.y - 1.3f < playerWavePos )
		{
			touchingWater = true;
		} else
		{
			touchingWater = false;
		}

		// If the player is even close to the water's surface, make him glide on top of it.
		if( transform.position.y <= playerWavePos )
		{
			inWater = true;
		} else
		{
			// Leaving the water needs ground contact, so jumping up out of a wave does not count
			// as leaving the water.
			if( grounded || Physics.Raycast(_playerPosition, -Vector3.up, out hit, _CCRayDist, clipMask.value) )
			{
				inWater = false;
			}
		}

		// And now check if the player is floating above the water
		if( !grounded && inWater )
		{
			// If player is above water and close to the surface then make him glue to the top.
			if( transform.position.y + 0.1f <= playerWavePos )
			{
				if( isFloating )
				{
					_playerAudioManager.PlaySoundRange(_playerAudioManager.AirGasp_Quick);
				}
				isFloating = false;
			} else
			{
				isFloating = true;
			}
		} else
		{
			isFloating = false;
		}
		// ======================================= END WATER PHYSICS
		if( onLadder )
		{
			// Stop us crouching while on the ladder.  We need a new animation.
			crouched = false;

			_playerSpeed = ladderClimbSpeed;
			_targetVelocity = new Vector3(inputHorizontal * inputModifyFactorLimit, inputVertical * inputModifyFactorLimit, 0f);
			_targetVelocity = _transform.TransformDirection(_targetVelocity);
			_targetVelocity *= _playerSpeed;

			// Jump off a ladder if we are in water, busy or can't jump?
			if( !inWater && !IsBusy && canJump )
			{
				// If we have pressed the jump button and the player is not jumping yet, perform a high jump
				if( !CInput.GetButton("Jump") )
				{
					_jumpTimer++;
				} else if( _jumpTimer >= _jumpInterval )
				{
					if( !Physics.Raycast(_playerPosition, Vector3.up, out hit, _CCRayDist, clipMask.value) &&
						!Physics.SphereCast(_playerPosition, capsuleRadius, -transform.up, out hit, (capsuleHeight / 2f) - capsuleRadius, clipMask.value) )
					{
						// Vertical speed is overwritten rather than added, so a jump always
						// reaches the same height no matter the current fall speed.
						_rigidbody.velocity = new Vector3(velocity.x, CalculateJumpVerticalSpeed(), velocity.z);
						_playerAudioManager.PlaySoundRange(_playerAudioManager.jump);
						_cameraMovement.PlayAnimationClip("Jump");
						activeLadder = null;
					}
					_jumpTimer = 0f;
				}
			}

			// Landing on a ladder
			if( falling )
			{
				falling = false;
				isFallDiving = false;
				if( transform.position.y < _fallStartLevel - _fallDamageHeight )
				{
					if( onLadder )
					{
						// Ladder landings take one eighth of the fall height as damage, while
						// ground landings take the full height.
						_playerStats.ApplyFallDamage((_fallStartLevel - transform.position.y) / 8f);
					}
					_cameraMovement.PlayAnimationClip("Land_High");
				} else if( transform.position.y < _fallStartLevel - 1f )
				{
					_playerAudioManager.PlaySoundRange(_playerAudioManager.land);
					_cameraMovement.PlayAnimationClip("Land");
				}
			}
		}

		// ========================================= START WATER PHYSICS
		else if( inWater )
		{
			// CROUCH
			if( crouched )
			{
				if( !Physics.Raycast(_playerPosition, Vector3.up, out hit, _CCRayDist, clipMask.value) &&
					!Physics.SphereCast(_playerPosition, capsuleRadius, transform.up, out hit, (capsuleHeight / 2f) - capsuleRadius, clipMask.value) )
				{
					crouched = false;
				}
			}

			// GLIDING ON THE SURFACE OF THE WATER
			if( inputVertical > 0 && CInput.GetKey("Sprint") )
			{
				if( isFloating )
				{
					_playerSpeed = swimSprintSpeed;
					sprinting = true;
				} else
				{
					_playerSpeed = diveSprintSpeed;
					sprinting = true;
				}
				// PingPong over π fed into Sin gives a value from 0 to 1, so the speed pulses
				// between one and two times the base speed, like swim strokes. For example, a
				// swimSprintSpeed of 3 ranges from 3 to 6.
				float playerSpeed = (Mathf.Sin(Mathf.PingPong(Time.time * Mathf.PI, Mathf.PI)) + 1) * _playerSpeed;

				_playerSpeed = playerSpeed;
			} else if( isFloating )
			{
				// Move slowly back
				if( inputVertical < 0 )
				{
					_playerSpeed = swimBackwardSpeed;
				} else
				{
					_playerSpeed = swimSpeed;
				}
			} else if( inputVertical < 0 )
			{
				// Move slowly back
				_playerSpeed = swimBackwardSpeed;
			} else
			{
				// Move slowly ahead
				_playerSpeed = diveSpeed;
			}

			// Flippers
			if( HasFlippers )
			{
				_playerSpeed = _playerSpeed * 1.5f;
			}

			// Definitions
			if( isFloating )
			{
				// Get water above
				if( _mouseLook.rotationY > 25f )
				{
					if( inputVertical <= 0 )
					{
						// Players's local space rotation, with 'slipping off'
						_targetVelocity = new Vector3(inputHorizontal * inputModifyFactorLimit, 0f, inputVertical * inputModifyFactorLimit);
						_targetVelocity = _transform.TransformDirection(_targetVelocity);
						_targetVelocity *= _playerSpeed;

						// Force body to start sinking
						if( Physics.Raycast(_playerPosition, Vector3.up, out hit, _CCRayDist, clipMask.value) )
						{
							_rigidbody.AddForce(new Vector3(0f, (-_gravity * _rigidbody.mass), 0f));
						} else
						{
							_rigidbody.position = new Vector3(_transform.position.x, playerWavePos, _transform.position.z);
						}
					} else
					{
						// Players's local space rotation, with 'slipping off'
						_targetVelocity = new Vector3(inputHorizontal * inputModifyFactorLimit, 0f, inputVertical * inputModifyFactorLimit);
						_targetVelocity = _mainCamera.TransformDirection(_targetVelocity);
						_targetVelocity *= _playerSpeed;            
					}
				} else
				{
					// Players's local space rotation, with 'slipping off'
					_targetVelocity = new Vector3(inputHorizontal * inputModifyFactorLimit, 0f, inputVertical * inputModifyFactorLimit);
					_targetVelocity = _transform.TransformDirection(_targetVelocity);
					_targetVelocity *= _playerSpeed;

					// Snap position. Keep raycast check to see above head. If we are in water but we don't see anything above our head and idle. Snap us position.
					if( !Physics.Raycast(_playerPosition, Vector3.up, out hit, _CCRayDist, clipMask.value) )
					{
						_rigidbody.position = new Vector3(_transform.position.x, playerWavePos, _transform.position.z);
					} else if( transform.position.y >= playerWavePos )
					{
						// For peeking
						_rigidbody.position = new Vector3(_transform.position.x, playerWavePos, _transform.position.z);
					}
				}
			} else
			{
				_aboveWaterTime = 0f;
				// Players's local space rotation, with 'slipping off'
				_targetVelocity = new Vector3(inputHorizontal * inputModifyFactorLimit, 0f, inputVertical * inputModifyFactorLimit);
				_targetVelocity = _mainCamera.TransformDirection(_targetVelocity);
				_targetVelocity *= _playerSpeed;

				// Loads more gravity! More anchor :)
				if( _underwaterGravity != 0f )
				{
					_rigidbody.AddForce(new Vector3(0f, -gearWeight * _underwaterGravity, 0f));
				}
			}

			//diving from above water
			if( falling )
			{
				falling = false;
				isFallDiving = false;
				float fallDepth = _fallStartLevel - transform.position.y;
				if( fallDepth > 0.5f )
				{//light fall damage
					Singleton<Fader>.Instance.FadeIn(1.0f);
					_diveFallTime = Time.time;
					ParticleManager.CreateParticle(Singleton<ParticleManager>.Instance.playerBubbles, transform.position + new Vector3(1f, -1f, 0f));
					if( fallDepth > 5f )
					{
						Singleton<ArmsAnimation>.Instance.StartCoroutine(Singleton<ArmsAnimation>.Instance.PlayEventAnimation("Death_Drown", 0f, 1f));
					}
					if( fallDepth >= 10f )
					{
						// Diving into water starts to hurt only at 10 units or more. For example,
						// a 15 unit drop does 15 / 7.5 = 2 damage.
						_playerStats.ApplyFallDamage(fallDepth / 7.5f);
					}
				}
			}

			// For 0.2 seconds after a dive entry, and while nothing is below within half the
			// capsule height, the player is pushed down to give a plunge.
			if( _diveFallTime + 0.2f > Time.time && !Physics.Raycast(_playerPosition, -Vector3.up, out hit, _CCRayDist, clipMask.value) )
			{
				_rigidbody.AddForce(new Vector3(0f, -6f, 0f), ForceMode.VelocityChange);
			}

			//don't allow player out of the waves
			float disToTop = 1.5f - Mathf.Clamp(Mathf.Abs((transform.position.y - playerWavePos)), 0f, 1.5f);

			if( _reactsToWaves )
			{
				_rigidbody.velocity += Vector3.left * disToTop;
			}
		}

		// Player is grounded
		else if( grounded )
		{
			//fall damage
			if( falling )
			{
				falling = false;
				isFallDiving = false;
				if( transform.position.y < _fallStartLevel - _fallDamageHeight )
				{
					_playerStats.ApplyFallDamage(_fallStartLevel - transform.position.y);
					_cameraMovement.PlayAnimationClip("Land_High");
				} else if( transform.position.y < _fallStartLevel - 1f )
				{
					_playerAudioManager.PlaySoundRange(_playerAudioManager.land);
					_cameraMovement.PlayAnimationClip("Land");
				}
			}

			// TEST SLIDING
			if( Physics.Raycast(_playerPosition, -Vector3.up, out hit, 5f, clipMask.value) && !onLadder )
			{
				// Calculate the angle of the current slope.  If we're not dragging, check the angle of the slope and slide if needed.
				if( Vector3.Angle(hit.normal, Vector3.up) > _slideLimit )
				{
					// A slope steeper than 60° sets sliding unless the player is dragging in
					// crafting.
					sliding = !Singleton<PlayerCrafting>.Instance.IsDragging;
				}
			}

			// hit comes from the slope raycast; if that cast missed, the hit holds no collider.
			if( (sliding && slideWhenOverSlopeLimit) || (_slideOnTaggedObjects && hit.collider.tag == "Slide") )
			{
				Vector3 hitNormal = hit.normal;
				_playerSpeed = slideSpeed;
				// The normal with its y sign flipped, orthonormalized against the normal, gives
				// the downhill direction along the surface.
				_targetVelocity = new Vector3(hitNormal.x, -hitNormal.y, hitNormal.z);
				Vector3.OrthoNormalize(ref hitNormal, ref _targetVelocity);
				_targetVelocity *= _playerSpeed;
			} else
			{
				//not sliding
				if( crouched )
				{
					_playerSpeed = crouchSpeed;
				}

				// Player's local space rotation, with 'slipping off'
				_targetVelocity = new Vector3(inputHorizontal * inputModifyFactorLimit, -_antiBumpFactor, inputVertical * inputModifyFactorLimit);
				_targetVelocity = _transform.TransformDirection(_targetVelocity);
				_targetVelocity *= _playerSpeed;
			}

			//=======================================   Crouch and movement logic
			if( !IsBusy )
			{
				if( !_crouchToggle )
				{
					if( _crouchButtonDown )
					{
						_crouchButtonDown = false;
						// Depending if we are already crouched, holding the button down will make us crouch
						if( crouched )
						{
							// Standing up again needs about 0.1 of headroom above the capsule;
							// otherwise the player stays crouched.
							if( !Physics.SphereCast(_playerPosition, capsuleRadius, transform.up, out hit, (capsuleHeight / 2f) - capsuleRadius + 0.1f, clipMask.value) )
							{
								crouched = false;
								_playerSpeed = walkSpeed;
							}
						} else
						{
							crouched = true;
							_playerSpeed = crouchSpeed;
						}
					}
				} else
				{
					if( _crouchButtonDown )
					{
						crouched = true;
						_playerSpeed = crouchSpeed;
					} else
					{
						if( !Physics.SphereCast(_playerPosition, capsuleRadius, transform.up, out hit, (capsuleHeight / 2f) + 0.1f, clipMask.value) )
						{
							crouched = false;
							_playerSpeed = walkSpeed;
						}
					}
				}

				if( inputVertical > 0 && CInput.GetKey("Sprint") )
				{
					if( crouched )
					{//if crouching check to see if there is something above us before allowing us to stand up and sprint
						if( !Physics.Raycast(_playerPosition, Vector3.up, out hit, _CCRayDist, clipMask.value) &&
						   !Physics.SphereCast(_playerPosition, capsuleRadius, transform.up, out hit, (capsuleHeight / 2f) - capsuleRadius, clipMask.value) )
						{
							_playerSpeed = runSpeed;
							crouched = false;
							sprinting = true;
						}
					} else
					{
						_playerSpeed = runSpeed;
						sprinting = true;
					}
				} else if( !crouched )
				{
					if( inputVertical < 0 )
					{
						// Move slowly back
						_playerSpeed = walkBackwardSpeed;
					} else
					{
						// Move slowly ahead
						_playerSpeed = walkSpeed;
					}
				}

				// Modify player speed if touching the water. Add different effects here.
				if( !crouched )
				{
					if( touchingWater )
					{
						if( (transform.position.y - 0.8f < playerWavePos) )
						{
							// Wading slows the player only when the water is within 0.8 of the
							// position, which is deeper than the 1.3 test that sets touchingWater.
							_playerSpeed = _playerSpeed / 1.3f;
						}
					}
					if( touchingBush )
					{
						_playerSpeed = _playerSpeed / 1.4f;
					}
				}

				if( canJump )
				{
					// If we have pressed the jump button and the player is not jumping yet, perform a high jump
					if( !CInput.GetButton("Jump") )
					{
						_jumpTimer++;
					} else if( _jumpTimer >= _jumpInterval )
					{
						if( !Physics.Raycast(_playerPosition, Vector3.up, out hit, _CCRayDist, clipMask.value) &&
							!Physics.SphereCast(_playerPosition, capsuleRadius, transform.up, out hit, (capsuleHeight / 2f) - capsuleRadius, clipMask.value) )
						{
							_rigidbody.velocity = new Vector3(velocity.x, CalculateJumpVerticalSpeed(), velocity.z);
							if( !crouched )
							{
								_playerAudioManager.PlaySoundRange(_playerAudioManager.jump);
							}
							_cameraMovement.PlayAnimationClip("Jump");
							crouched = false;
						}
						_jumpTimer = 0f;
					}
				}
			}
			//=======================================   End crouch and movement logic

		}
		// However, if we're not on the ground
		else
		{
			if( !falling )
			{
				falling = true;
				// The fall height is recorded once when the player leaves the ground; later
				// landings measure damage from this level.
				_fallStartLevel = transform.position.y;
			}

			// Calculate velocity change while airborne
			if( _airControl && !sliding && !IsBusy )
			{
				// Players's local space rotation, with 'slipping off'
				_targetVelocity = new Vector3(inputHorizontal * inputModifyFactorLimit, 0f, inputVertical * inputModifyFactorLimit);
				_targetVelocity = _transform.TransformDirection(_targetVelocity);
				_targetVelocity *= _playerSpeed;
			}
		}

		// Add in diving bonus
		if( inWater && !isFloating && HasFlippers )
		{
			_targetVelocity *= 1.25f;
		}

		// If Player is on moving platform a pull on platform velocity
		if( !_recentering && activePlatform != null && _movingPlatformSupport && _activePlatformSucess )
		{
			Vector3 newGlobalPlatformPoint = activePlatform.TransformPoint(_activeLocalPlatformPoint);
			// Platform velocity is the anchor point's movement since the last step. For example,
			// moving 0.1 units with a smoothDeltaTime of 0.02 gives 5 units per second, and that
			// is added to the target velocity.
			_lastPlatformVelocity = (newGlobalPlatformPoint - _activeGlobalPlatformPoint) / Time.smoothDeltaTime;
			_targetVelocity += _lastPlatformVelocity;

			if( _rotatingPlatformSupport )
			{
				// Support moving platform rotation as well:
				Quaternion newGlobalPlatformRotation = activePlatform.rotation * _activeLocalPlatformRotation;
				Quaternion rotationDiff = newGlobalPlatformRotation * Quaternion.Inverse(_activeGlobalPlatformRotation);

				// Prevent rotation of the local up vector
				rotationDiff = Quaternion.FromToRotation(rotationDiff * transform.up, transform.up) * rotationDiff;

				rigidbody.rotation = rotationDiff * transform.rotation;
			}
		} else
		{
			_lastPlatformVelocity = Vector3.zero;
		}

		if( crouched )
		{
			if( _capsuleCollider.height > _crouchHeight )
			{
				// The capsule shrinks or grows about 5 units per second, so crouching from 1.8 to
				// 1 takes about 0.16 seconds; the clamp stops any overshoot.
				_capsuleCollider.height -= 5f * Time.deltaTime;
			}
			_capsuleCollider.height = Mathf.Clamp(_capsuleCollider.height, _crouchHeight, _playerHeight);
		} else
		{
			// Size the capsule to normal height
			if( inWater && !isFloating )
			{
				if( _capsuleCollider.height > _crouchHeight )
				{
					_capsuleCollider.height -= 5f * Time.deltaTime;
				}
			} else
			{
				// Check if we can stand up. If we touch gruond, don't stand up
				if( _capsuleCollider.height < _playerHeight && !Physics.Raycast(_playerPosition, Vector3.up, out hit, _CCRayDist, clipMask.value) )
				{
					_capsuleCollider.height += 5f * Time.deltaTime;
				}
			}
			_capsuleCollider.height = Mathf.Clamp(_capsuleCollider.height, _crouchHeight, _playerHeight);
		}

		// Case for swimming. Reset gravity inside the capsule
		if( !inWater && !onLadder )
		{
			_rigidbody.useGravity = true;
		}

		// Push us forward if being pulled by a rope.
		if( pullRigidbody )
		{
			// Rope pull replaces all movement with a heading toward the puller, at the puller's
			// speed.
			_targetVelocity = -(_transform.position - pullRigidbody.transform.position).normalized;
			_targetVelocity *= pullRigidbody.velocity.magnitude;
		}

		// Apply a force that attempts to reach our target velocity using Unity built in physics
		Vector3 velocityChange = (_targetVelocity - velocity);
		velocityChange.x = Mathf.Clamp(velocityChange.x, -_maxVelocityChange, _maxVelocityChange);
		velocityChange.z = Mathf.Clamp(velocityChange.z, -_maxVelocityChange, _maxVelocityChange);

		if( onLadder || inWater )
		{
			velocityChange.y = Mathf.Clamp(velocityChange.y, -_maxVelocityChange, _maxVelocityChange);
		} else
		{
			velocityChange.y = 0f;
		}

		_rigidbody.AddForce(velocityChange, ForceMode.VelocityChange);
		// onLadder is cleared here and set again from activeLadder just below, so the ladder state
		// read at the top of the next step always reflects the ladder assigned during this step.
		onLadder = false;

		// Are we on a ladder? Set the ladder check last for better responsiveness
		if( activeLadder != null )
		{
			onLadder = true;
		}

		// Platform tracking is valid only for the step in which the ground cast hits the active
		// platform itself; any other outcome leaves it false, so the next step adds no platform
		// velocity.
		_activePlatformSucess = false;

		// Spherecast to make sure we're on the ground
		if( onLadder || (Physics.SphereCast(_playerPosition, capsuleRadius, -transform.up, out hit, (capsuleHeight / 2f) - capsuleRadius, clipMask.value)) )
		{
			grounded = true;

			// Use the possible platform's vel direction to make it possible to stand on and move with a falling platform.
			if( (activePlatform != null) && (hit.collider != null) && onLadder != true && hit.collider.gameObject.transform == activePlatform.transform )
			{
				_activeGlobalPlatformPoint = _transform.position;
				_activeLocalPlatformPoint = activePlatform.InverseTransformPoint(_transform.position);

				if( _rotatingPlatformSupport )
				{
					_activeGlobalPlatformRotation = _transform.rotation;
					_activeLocalPlatformRotation = Quaternion.Inverse(activePlatform.rotation) * _transform.rotation;
				}
				_activePlatformSucess = true;
			}
		} else
		{
			grounded = false;
		}

		currentSpeed = _playerSpeed;
		_recentering = false; // Reset recenter flag; Player can be ignored again
	}

	//========== Custom functions
	float CalculateJumpVerticalSpeed()
	{
		// From the jump height and gravity we deduce the upwards speed 
		// for the character to reach at the apex.
		return Mathf.Sqrt(2 * _jumpHeight * -_gravity);
	}

	public Vector3 GetVelocity()
	{
		// This is the displacement over one frame, not a velocity.
		return _rigidbody.velocity * Time.deltaTime;
	}

	//set flippers
	public void SetFlippers()
	{
		HasFlippers = true;
	}

	//set goggles
	public void SetGoggles()
	{
		HasGoggles = true;
	}

	public JObject Save()
	{
		JObject data = new JObject();

		data.AddField(_transform.GetType().Name, JSerializer.Serialize(_transform));

		data.AddField("crouched", JSerializer.Serialize(crouched));
		data.AddField("hasFlippers", JSerializer.Serialize(HasFlippers));
		data.AddField("hasGoggles", JSerializer.Serialize(HasGoggles));

		return data;
	}

	public void Load(JObject data)
	{
		// The transform is keyed by its type name, so Save and Load must use the same key.
		var transformInfo = data.GetField(_transform.GetType().Name);
		JSerializer.DeserializeInto(transformInfo, _transform);

		bool crouch = data.GetField("crouched").GetValue<bool>();
		crouched = crouch;

		bool flippers = data.GetField("hasFlippers").GetValue<bool>();
		HasFlippers = flippers;

		bool goggles = data.GetField("hasGoggles").GetValue<bool>();
		HasGoggles = goggles;

		// Resetting the stats anchor stops a load teleport from counting as distance moved.
		_statPreviousPoisition = _transform.position;

		Debug.Log("PlayerMovement:: Loaded.");
	}
}
