/*
 * Drives one underwater creature around its biome as a state machine. It wanders between random
 * waypoints, inspects disturbances, and circles a bait target while an attack metre fills. It then
 * lunges at the player with either a nip or a grab that holds the player in its mouth, and it
 * flees when badly hurt, when threatened or when outside its home range. Each state has an
 * EnterState coroutine and an Update method, and states switch by assigning currentState. Every
 * Update ends in UpdateMovement, which turns toward _movementPosition, swims forward, runs
 * obstacle steering and refreshes _distanceToMovePos; states read that distance to decide when to
 * choose their next waypoint, and FinishAttack is the shared exit that releases the player and
 * clears pursuit flags.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// _currentTarget is only ever cleared inside this class; it gains a value only through the public
/// currentTarget property, and it is the bait that the circling and attack states act on.
/// </summary>
public class Piscus_Creature : StateMachine<Piscus_Creature>
{
	public enum BehaviourState
	{
		Explore,InspectTarget,CircleTarget,AttackObject,AttackingObject,AttackPlayer,AttackingPlayer,Flee,FleeBiome,Speared,Die
	}

	[SerializeField]
	private bool debug;
	public PiscusInspectionManager.PiscusType Species ;
	private InteractiveObject_PISCUS ioPiscus;
	public PiscusInspectionManager.PiscusType[] Predators;
	[SerializeField]
	private SphereCollider triggerCollider;
	private Ocean _ocean;
	[SerializeField]
	private LayerMask _collisionLayermask;
	[SerializeField]
	private LayerMask _attackingCollisionLayermask;
	/// <summary>
	/// Chosen every frame by SteerAvoidance: the attacking mask while an attack target is held, the
	/// normal mask otherwise.
	/// </summary>
	private LayerMask _currentCollisionMask;
	public bool attackHumans;
	private float _currentCircleTime;
	private float _currentSpeed;
	private float _adjustedSpeed;
	/// <summary>
	/// Selects the newer tuning for damage reactions, circle radius, speed and metre gain, and also
	/// enables health regeneration and the close-range back-off.
	/// </summary>
	private bool experimentalBehaviour = true;
	/// <summary>
	/// Set by SteerAvoidance when any probe ray hits; UpdateMovement then eases speed toward
	/// _minSpeed instead of _adjustedSpeed.
	/// </summary>
	private bool _breaking;
	private Transform _transform;
	private Rigidbody _rigidBody;
	private Transform _player;
	private Vector3 _inspectionPosition;
	private Vector3 _fleeBiomePosition;
	/// <summary>
	/// World-space steering goal shared by every state; UpdateMovement always turns toward it, and
	/// RecenterWaypoints shifts it when the world origin moves.
	/// </summary>
	private Vector3 _movementPosition;
	/// <summary>
	/// Written at the end of UpdateMovement, so each state compares against the previous frame's
	/// distance; the stuck check can force it to 0.
	/// </summary>
	private float _distanceToMovePos;
	/// <summary>
	/// Radius of the home range around _biomeCenter, used both to scatter spawn points and as the
	/// leash that triggers FleeBiome.
	/// </summary>
	private float _biomeSize = 115;
	/// <summary>
	/// The parent's x and z at y 0; distances to it are 3D, so depth counts toward the leash.
	/// </summary>
	private Vector3 _biomeCenter;
	private PiscusBait _currentTarget;
	[SerializeField]
	private float _maxExploreDepth;
	[SerializeField]
	private float _attackDamage = 1000f;
	[SerializeField]
	private float _attackEventChance = 0.3f;
	/// <summary>
	/// Highest y a waypoint may take in a normal clamp, and the height above which probe-ray hits
	/// are ignored.
	/// </summary>
	private float _clampedHeight;
	[SerializeField]
	private float _aggression = 4f;
	[SerializeField]
	private float _inspectRadius = 10f;
	[SerializeField]
	private float _triggerSize = 10f;
	[SerializeField]
	private float _circleRadius = 15f; //Circle Target
	/// <summary>
	/// Working circle radius, which shrinks toward _triggerSize as health drops when
	/// experimentalBehaviour is on.
	/// </summary>
	private float _curCircleRadius = 15f; //Circle Target Cur
	[SerializeField]
	private float _randCircleFreq = 0.5f;
	/// <summary>
	/// -1 disables the circling timeout; 0 stops SearchForTargets from starting CircleTarget.
	/// </summary>
	[SerializeField]
	private float _circleTargetTime = -1f;
	[SerializeField]
	private float _minSpeed = 3f;
	[SerializeField]
	private float _maxSpeed = 10f;
	[SerializeField]
	private float _minExploreDepth = -30f;
	private float _waypointDistance = 20f;
	/// <summary>
	/// Lower bound for waypoint height; it starts at -1 and becomes _minExploreDepth each time
	/// Explore is entered.
	/// </summary>
	private float _curWaypointHeight = -1f;
	private float _piscusBoundsSize = 1f;
	private float _raycastDistance = 1f;

	[SerializeField]
	private float _waypointArrivalDist = 2f;
	[SerializeField]
	private BehaviourState DebugCurrentState;
	[SerializeField]
	private Animation _anim;
	[SerializeField]
	private Transform _mouthPosition;
	[SerializeField]
	private Transform _mouthPlayerPosition;
	[SerializeField]
	private float _attackRate = 10;
	/// <summary>
	/// Seconds since the last attack ended; it starts at 100, so the first attack is not held back
	/// by the _attackRate cooldown.
	/// </summary>
	private float _lastAttack = 100;
	[SerializeField]
	private float _attackMetre;
	private float _attackingTime;
	private float inspectingTime;
	private float _wayPointStuckTime;
	private float _underTerrainTime;
	private float _targetOutOfReachTime;
	private float _lastDamagedTime;

	[SerializeField]
	private GameObject _sharkTracker;
	private PiscusBait _currentAttackTarget;
	/// <summary>
	/// Stays false during the one-second grab wind-up, while AttackingPlayer_Update only pins the
	/// player and aims the camera.
	/// </summary>
	private bool _attackSetup;
	/// <summary>
	/// True only while a grab has locked the player, so that PlayerAttackRecover runs once and
	/// balances the IsBusy increment.
	/// </summary>
	private bool _playerEngaged;
	private Transform _fleeAwayFrom;

	public int wideRayDistance = 20;
	public int tightRayDistance = 20;
	public int longRayDistance = 20;
	public int sideRayDistance = 4;
	/// <summary>
	/// Ranges from 1 at contact to 0.1 at the ray's full length; it is 0 when the long ray is
	/// clear.
	/// </summary>
	public float longRayBraking;

	public PiscusBait currentTarget
	{
		get { return _currentTarget; }
		set { _currentTarget = value; }
	}

	/// <summary>
	/// Caches components, sizes the trigger, prepares the animation layers, registers with the
	/// inspection manager and starts in Explore.
	/// </summary>
	void Start()
	{
		debug = false;
		_ocean = Ocean.Instance;
		ioPiscus = GetComponent<InteractiveObject_PISCUS>();
		_transform = GetComponent<Transform>();
		_rigidBody = GetComponent<Rigidbody>();
		_player = GameObject.FindGameObjectWithTag("Player").transform;

		triggerCollider.radius = _triggerSize;
		_curCircleRadius = _circleRadius;
		_piscusBoundsSize = GetComponent<CapsuleCollider>().radius;

		// Example: _maxExploreDepth -5, WaterHeight 0 and capsule radius 1 give a ceiling of -6.
		_clampedHeight = _maxExploreDepth + _ocean.WaterHeight - _piscusBoundsSize;

		if(_sharkTracker != null)
		{
			// About 15% of creatures activate their tracker object.
			if(Random.value < 0.15f)
				_sharkTracker.SetActive(true);
			else
				_sharkTracker.SetActive(false);
		}

		if(_anim != null)
		{
			// Swim clips loop on layer 0, damage clips play once on layer 1, and attack clips sit
			// on layer 2, so they blend over the swim cycle.
			_anim.wrapMode = WrapMode.Loop;

			if(_anim["Attack"])
			{
				_anim["Attack"].layer = 2;
				_anim["Attack"].wrapMode = WrapMode.ClampForever;
			}
			if(_anim["Damage_Left"])
			{
				_anim["Damage_Left"].layer = 1;
				_anim["Damage_Left"].wrapMode = WrapMode.Once;
			}
			if(_anim["Damage_Right"])
			{
				_anim["Damage_Right"].layer = 1;
				_anim["Damage_Right"].wrapMode = WrapMode.Once;
			}
			if(_anim["Attacking"])
			{
				_anim["Attacking"].wrapMode = WrapMode.Once;
				_anim["Attacking"].layer = 2;
			}
		}

		PiscusInspectionManager.Instance.piscuses.Add(this);

		currentState = BehaviourState.Explore;
		// Taken from the parent, so the home range is centred on the spawner rather than on the
		// creature's own position.
		_biomeCenter = new Vector3(_transform.parent.position.x,0,_transform.parent.position.z);

		if(WorldRecenter.Instance)
			WorldRecenter.Instance.RecenterWorld += RecenterWaypoints;

		// Runs only when the local position is exactly (0,130,0); the coroutine then moves the
		// creature to a point near the seabed.
		if(_transform.localPosition == Vector3.zero + Vector3.up * 130)
		{
			StartCoroutine(SetupPiscusPosition());
		}
	}

	void OnDestroy()
	{
		if(WorldRecenter.Instance)
			WorldRecenter.Instance.RecenterWorld -= RecenterWaypoints;

		// Passing destroyed=true releases the player and pursuit flags without choosing a new
		// state for an object that is going away.
		FinishAttack (false,true);
	}

	/// <summary>
	/// World-origin shift handler: the stored world-space goals move by the same offset, and the
	/// centre is read again from the parent.
	/// </summary>
	void RecenterWaypoints(Vector3 position)
	{
		_fleeBiomePosition -= position;
		_movementPosition -= position;
		_inspectionPosition -= position;
		_biomeCenter = new Vector3(_transform.parent.position.x,0,_transform.parent.position.z);
	}

	/// <summary>
	/// Samples random points within ±_biomeSize of the current x and z, 50 units up, and
	/// sphere-casts down; it accepts only a floor hit below y -5 and places the creature at
	/// _minExploreDepth if the floor is deeper, otherwise 5 units above it. The loop never yields,
	/// so all attempts run in one frame, and after 21 misses the creature is destroyed.
	/// DynamicCollision also reuses it when the creature has been stuck in terrain.
	/// </summary>
	IEnumerator SetupPiscusPosition()
	{
		int attmepts = 0;
		while(true)
		{
			Vector3 newPos = _transform.position + new Vector3(Random.Range(-_biomeSize,_biomeSize), 50, Random.Range(-_biomeSize,_biomeSize));

			RaycastHit hit;
			if(Physics.SphereCast(newPos, 4 , -Vector3.up, out hit, Mathf.Infinity,_collisionLayermask)) 
			{
				if(hit.point.y < -5)
				{
					if(hit.point.y < _minExploreDepth)
						_transform.position = new Vector3(hit.point.x,_minExploreDepth,hit.point.z);
					else
						_transform.position = hit.point + Vector3.up * 5;
					yield break;
				}
			}
			
			attmepts++;
			if(attmepts > 20)
			{
				Destroy(gameObject);
				yield break;
			}
		}
	}

	/// <summary>
	/// Starts circling only when a target is set, the player is within 60 units and
	/// _circleTargetTime is not 0.
	/// </summary>
	private void SearchForTargets()
	{
		if(_currentTarget == null)
			return;

		{

			float _targetPlayerDist = (_transform.position - ((Component)_player).transform.position).magnitude;

			if(_targetPlayerDist > 60)
				return;

			if(_circleTargetTime != 0)
				currentState = BehaviourState.CircleTarget;
		}
	}

	/// <summary>
	/// Reacts only when the player is within 5 units. It applies damage, plays a side-specific hit
	/// clip, and then either flees below 20% health or turns on the player.
	/// </summary>
	public void ApplyDamage(bool speared, float damage)
	{
		if(Vector3.Distance(_player.position, transform.position) <= 5)
		{
			// Resets the regeneration timer, so RegainHealth waits another 320 seconds.
			_lastDamagedTime = 0f;

			ParticleManager.CreateParticle(ParticleManager.Instance.underwaterBloodHit,_transform.position,Vector3.zero);
			ioPiscus.HealthPoints -= damage;

			if(_anim != null)
			{
				float _enemyAngle = 0;
				// Atan2 of local x over z is the signed yaw to the player in radians, negative on
				// the left; ±0.05 rad is a small dead zone that falls back to the left clip.
				Vector3 dirToTarget = _transform.InverseTransformPoint(_player.position);  
				_enemyAngle = Mathf.Atan2(dirToTarget.x, dirToTarget.z);

				if(_enemyAngle < -0.05f && _anim["Damage_Left"])
					_anim.CrossFade("Damage_Left",0.2F); 
				else if (_enemyAngle > 0.05f && _anim["Damage_Right"])
					_anim.CrossFade("Damage_Right",0.2F);
				else if(_anim["Damage_Left"])
					_anim.CrossFade("Damage_Left",0.2F); 
			}


			// During an attack only the damage and animation apply; behaviour does not change.
			if(_currentAttackTarget != null)
				return;

			float hp = (ioPiscus.HealthPoints/ioPiscus.OriginalHealthPoints);
			if(hp < 0.2f)
			{
				_adjustedSpeed = _maxSpeed;
				currentState = BehaviourState.Flee;
			}
			else
			{

				// Hitting a creature that can attack humans raises its metre and meets the attack
				// cooldown at once.
				if(attackHumans)
				{
					if(experimentalBehaviour)
						_attackMetre +=35;
					else
						_attackMetre +=30;
					_lastAttack = _attackRate;
				}

				Vector3 dirToPlayer = (_player.position - (_transform.position+_transform.forward*2)).normalized;

				_adjustedSpeed = _maxSpeed;
				// Backs off 10 units from where the player will be in about one second (position
				// plus velocity).
				_movementPosition = Avoid(_player.position+((Component)_player).rigidbody.velocity,10);
				_movementPosition = ClampToBounds(_movementPosition);

				// Half the time a hit provokes an immediate counter-attack, which still has to
				// pass AttemptAttack's angle and visibility checks.
				if(Random.value < 0.5f && attackHumans)
				{
					_attackMetre = 100;
					AttemptAttack();
				}
			}	
		}
	}

	/// <summary>
	/// Restores slow cruising and the normal depth floor, forgets the target and re-arms the
	/// trigger so nearby bait can be picked up again.
	/// </summary>
	IEnumerator Explore_EnterState()
	{
		_adjustedSpeed = _minSpeed;
		_curWaypointHeight = _minExploreDepth;
		_currentTarget = null;

		RefreshTrigger();
		NewExploreWaypoint();

		yield break;
	}

	void Explore_Update()
	{
		// Movement pauses entirely while a save is loading.
		if(SaveManager.IsLoading){
			return;
		}

		if(_distanceToMovePos < _waypointArrivalDist)
		{
			NewExploreWaypoint();	
		}

		UpdateMovement();

		SearchForTargets();
	}
	/// <summary>
	/// Reacts to a disturbance only while exploring or inspecting, only if it is within
	/// _inspectRadius of the creature and only if it is within 120 units of the biome centre; the
	/// target's height is clamped before the creature heads there.
	/// </summary>
	public void InspectArea(Vector3 _inspectPos)
	{
		if(currentState.Equals(BehaviourState.Explore) || currentState.Equals(BehaviourState.InspectTarget))
		{
			if((_inspectPos - _transform.position).magnitude < _inspectRadius)
			{
				// Disturbances more than 120 units from the biome centre (the home anchor at sea
				// level) are ignored, which keeps inspection inside the biome.
				if((_inspectPos - _biomeCenter).magnitude < 120)
				{
					_inspectPos = ClampToBounds(_inspectPos);
					_inspectionPosition = _inspectPos;
					inspectingTime = 0;
					_movementPosition = _inspectionPosition;
					currentState = BehaviourState.InspectTarget;
				}
			}
		}
	}

	IEnumerator InspectTarget_EnterState()
	{
		inspectingTime = 0;
		_movementPosition = _inspectionPosition;

		yield break;
	}

	/// <summary>
	/// Swims slowly to the inspection point and gives up after 60 seconds or once within the circle
	/// radius; a target acquired meanwhile switches to circling.
	/// </summary>
	void InspectTarget_Update()
	{
		_adjustedSpeed = _minSpeed;
		inspectingTime +=1 * Time.deltaTime;
		if(inspectingTime > 60)
		{
			currentState = BehaviourState.Explore;
		}

		if(_distanceToMovePos < _waypointArrivalDist)
		{
			// On arrival the same point is aimed at again, so the creature keeps pressing toward
			// it.
			_movementPosition = _inspectionPosition;
		}

		if((_transform.position - _inspectionPosition).magnitude < _curCircleRadius)
		{
			currentState = BehaviourState.Explore;
		}

		if(_currentTarget != null)
			currentState = BehaviourState.CircleTarget;

		UpdateMovement();

		SearchForTargets();
	}
	
	/// <summary>
	/// Picks the point on the target's circle on the creature's own side and heads 6 units toward
	/// it at its current depth.
	/// </summary>
	IEnumerator CircleTarget_EnterState()
	{
		if(_currentTarget == null)
		{
			currentState = BehaviourState.Explore;
			yield break;
		}

		// Avoid returns a point 100 units beyond the creature, directly away from the target, so
		// the clamp below lands on the near side of the circle.
		Vector3 _avoidPos = Avoid(new Vector3(_currentTarget.transform.position.x,_transform.position.y,_currentTarget.transform.position.z),100);

		Vector2 waypointClamp = ClampPositionToCircle(new Vector2( _currentTarget.transform.position.x,
				                                                   _currentTarget.transform.position.z),
				                                      _curCircleRadius, new Vector2(_avoidPos.x,_avoidPos.z));

		Vector3 newDir = new Vector3(waypointClamp.x , _transform.position.y, waypointClamp.y) - _transform.position;

		_movementPosition = _transform.position + (newDir.normalized)*6;
		_movementPosition = ClampToBounds(_movementPosition);

		yield break;
	}

	/// <summary>
	/// Each frame this updates the circle radius, the timeouts, the approach speed, the next orbit
	/// waypoint and the attack metre, then attacks when the metre is full.
	/// </summary>
	void CircleTarget_Update()
	{
		if(experimentalBehaviour)
		{
			// Example: _circleRadius 15, _triggerSize 10 and half health give 15 + (10-15)*0.5 =
			// 12.5.
			_curCircleRadius = _circleRadius + (_triggerSize - _circleRadius) * (1-(ioPiscus.HealthPoints/ioPiscus.OriginalHealthPoints));
		}else{
			_curCircleRadius = _circleRadius;
		}

		// Once the circling time passes _circleTargetTime the creature flees; the timer only runs
		// when the limit is not -1.
		if(_circleTargetTime != -1) {
			if(_currentCircleTime > _circleTargetTime)
			{
				_currentCircleTime = 0;
				_adjustedSpeed = _minSpeed;
				currentState = BehaviourState.Flee;
				return;
			}

			_currentCircleTime += Time.deltaTime;
		}

		if(_currentTarget == null)
		{
			currentState = BehaviourState.Explore;
			return;
		}

		if(experimentalBehaviour)
		{
			// A target above y 2 for 7 seconds in a row counts as out of reach and makes the
			// creature flee.
			if(currentTarget.transform.position.y > 2)
			{
				_targetOutOfReachTime += Time.deltaTime;
				if(_targetOutOfReachTime >= 7)
				{
					_targetOutOfReachTime = 0;
					_adjustedSpeed = _minSpeed;
					currentState = BehaviourState.Flee;

					return;
				}
			}
			else
			{
				_targetOutOfReachTime = 0;
			}
		}

		// This is the angle between the target's facing and the direction to the creature, so
		// values above 60 mean the creature is outside the player's forward view; non-player
		// targets are always treated as unseen.
		float _playerAngle = Vector3.Angle (_currentTarget.transform.forward, transform.position - _currentTarget.transform.position);
		if(_currentTarget.transform != _player)
			_playerAngle = 100;

		// Speed and the next orbit point are chosen only on arrival at the current waypoint.
		if(_distanceToMovePos < _waypointArrivalDist)
		{
			_attackMetre = Mathf.Clamp(_attackMetre,0,100);
			if(experimentalBehaviour)
			{
				if(_playerAngle > 60)
				{
					// Example: min 3, max 10, metre 50 gives 3.5, which Clamp01 limits to 1, so
					// the speed is 4; adding a player moving at 2 while unseen gives 6.
					_adjustedSpeed = Mathf.Clamp(_minSpeed + Mathf.Clamp01((_maxSpeed - _minSpeed)*(_attackMetre/100))+((Component)_player).GetComponent<Rigidbody>().velocity.magnitude,_minSpeed,_maxSpeed);
				}
				else
					_adjustedSpeed = Mathf.Clamp(_minSpeed + Mathf.Clamp01((_maxSpeed - _minSpeed)*(_attackMetre/100)),_minSpeed,_maxSpeed);
				
			}
			else
			{
				if(_playerAngle > 60)
					_adjustedSpeed = Mathf.Clamp(_minSpeed + _attackMetre/10+((Component)_player).GetComponent<Rigidbody>().velocity.magnitude,_minSpeed,_maxSpeed);
				else
					_adjustedSpeed = Mathf.Clamp(_minSpeed + _attackMetre/10,_minSpeed,_maxSpeed);
			}
			// With the default 0.5 chance, the next point is a random spot about 1.5 radii around
			// the target; otherwise a point 6 units ahead is projected onto the circle, and its
			// height eases toward the target's.
			if(Random.value < _randCircleFreq)
			{
				float sign = Random.value < 0.5f ? 1 : -1;
				Vector3 waypoint = Vector3.Lerp(_transform.forward,Random.insideUnitSphere * sign, 0.4f);
				_movementPosition = _currentTarget.transform.position + waypoint * _curCircleRadius*1.5f;
				_movementPosition = ClampToBounds(_movementPosition);

			} else {
				Vector3 pos = _transform.position + (_transform.forward )*6;

				Vector2 waypointClamp = ClampPositionToCircle(new Vector2( _currentTarget.transform.position.x,
				                                                           _currentTarget.transform.position.z),
				                                               _curCircleRadius, new Vector2(pos.x,pos.z));

				_movementPosition = new Vector3(waypointClamp.x,

				                                Mathf.Lerp(_movementPosition.y,
				                                           _currentTarget.transform.position.y,8*Time.deltaTime),
				                                waypointClamp.y);

				_movementPosition = ClampToBounds(_movementPosition);
			}
		}

		// A target above y 0 drains the metre at _aggression per second; underwater targets fill
		// it.
		if(_currentTarget.transform.position.y > 0)
		{
			if(_attackMetre > 0)
				_attackMetre -= _aggression * Time.deltaTime;
		}
		else
			if(_attackMetre < 101) // Fixes some exploits
		{
			if(_currentTarget.transform == _player)
			{
				if(attackHumans)
				{
					// Example with _aggression 4 and the experimental rates: unseen, the metre
					// fills at 4 per second, taking 25 s from 0 to 100; in view it fills at 1.2
					// per second, taking about 83 s.
					if(_playerAngle > 60)
					{
						if(experimentalBehaviour)
							_attackMetre += _aggression*1.0f * Time.deltaTime;
						else
							_attackMetre += _aggression*2.0f * Time.deltaTime;
						
					} else {

						if(experimentalBehaviour)
							_attackMetre += _aggression*0.3f * Time.deltaTime;
						else
							_attackMetre += _aggression*0.5f * Time.deltaTime;
					}
				}
			}
            else{
                if(_playerAngle > 60)
                {
                    if(experimentalBehaviour)
                        _attackMetre += _aggression*1.0f * Time.deltaTime;
                    else
                        _attackMetre += _aggression*2.0f * Time.deltaTime;
                    
                } else {
                    if(experimentalBehaviour)
                        _attackMetre += _aggression*0.3f * Time.deltaTime;
                    else
                        _attackMetre += _aggression*0.5f * Time.deltaTime;
                }
            }
		}

		if(_attackMetre >= 100)
		{
			AttemptAttack();
		}
		
		if(experimentalBehaviour)
		{
			// Closer than 3 units, the creature slows and picks a point 5 units away from the
			// player to avoid bumping into it.
			if((_transform.position - _currentTarget.transform.position).magnitude < 3)
			{
				_adjustedSpeed = _minSpeed;
				_movementPosition = Avoid(_player.position,5);
				_movementPosition = ClampToBounds(_movementPosition);
			}
		}

		UpdateMovement();
	}

	/// <summary>
	/// Gates an attack on several conditions: the target exists and is not already pursued, the
	/// cooldown has passed, the target is underwater, the target is within 100° of the creature's
	/// forward direction, and a body-sized sphere cast reaches it. Only the player is attacked.
	/// </summary>
	void AttemptAttack()
	{
		if(_currentTarget == null) return;

		// beingPursude lives on the bait, so it stops a second creature from attacking the same
		// target.
		if(_currentTarget.beingPursude)
			return;

		if(_lastAttack < _attackRate || _currentTarget.transform.position.y > 0) return;
		float _targetAngle = Vector3.Angle(transform.forward,_currentTarget.transform.position - transform.position);
		if(_targetAngle > 100)
			return;

		bool _targetVisible = true;
		RaycastHit hit;  
		Vector3 _directionToTarget = _currentTarget.transform.position - _transform.position;
		if(Physics.SphereCast(_transform.position,_piscusBoundsSize, _directionToTarget, 
		                     out hit, _directionToTarget.magnitude, _attackingCollisionLayermask)) 
		{
			// Hits on the target itself or on this creature do not block the line of sight.
			if(hit.collider.gameObject.transform != _currentTarget.transform && hit.collider.gameObject.transform != transform) {
				_targetVisible = false;
			}
		}

		if(_targetVisible && _currentTarget.transform == _player)
		{
			_currentTarget.beingPursude = true;
			_currentAttackTarget = _currentTarget;

			currentState = BehaviourState.AttackPlayer;
		}
	}

	IEnumerator AttackPlayer_EnterState()
	{
		if(_currentTarget == null)
		{
			FinishAttack(false,false);
			yield break;
		}
		// Aims at the target's position one second ahead; the false flag lets the waypoint rise to
		// y 0.
		_movementPosition = _currentTarget.transform.position + _currentTarget.GetComponent<Rigidbody>().velocity; 
		_movementPosition = ClampToBounds(_movementPosition, false);

		yield break;
	}

	/// <summary>
	/// Charges at _maxSpeed plus the target's speed so that a fleeing player can be caught.
	/// </summary>
	void AttackPlayer_Update()
	{
		if(_currentTarget == null)
		{
			FinishAttack(false,false);
			return;
		}

		_adjustedSpeed = _maxSpeed+((Component)_currentTarget).GetComponent<Rigidbody>().velocity.magnitude;
		float _playerAngle = Vector3.Angle (transform.forward, _currentTarget.transform.position - transform.position);

		// The bite clip starts when the mouth is within 5 units, before contact.
		if((_mouthPosition.position - _currentTarget.transform.position).magnitude < 5f
		   && _anim != null && _anim["Attack"])
		{
			_anim.CrossFade("Attack");
			_anim["Attack"].enabled = true;
		}
		// On reaching the waypoint, the mouth must be within 3 units and the target within 90°
		// ahead; otherwise the attack is abandoned.
		if(_distanceToMovePos < _waypointArrivalDist) // ATTACK TARGET
		{
			if((_mouthPosition.position - _currentTarget.transform.position).magnitude < 3f)
			{		
					if(_playerAngle < 90)
					{
						if(_currentTarget != null)
							_currentTarget.BaitAttacked();
						
						// With the default 0.3 chance, and only if a mouth hold point exists, the
						// attack becomes a grab; otherwise it is a nip.
						if(Random.value < _attackEventChance && _mouthPlayerPosition)
							currentState = BehaviourState.AttackingPlayer;
						else
							AttackPlayerNudge();
					}
					else
					{
						FinishAttack(false,false);
					}
			} 
			else 
			{
				FinishAttack(false,false);
			}
		}

		UpdateMovement();
	}

	/// <summary>
	/// Moving into the grab keeps the attack going; any other exit finishes it.
	/// </summary>
	IEnumerator AttackPlayer_ExitState()
	{
		if(!currentState.Equals(BehaviourState.AttackingPlayer))
			FinishAttack();
		yield break;
	}

	/// <summary>
	/// A nip: it plays the player's flinch, has a 10% bleeding chance, pushes the player away with
	/// force 30, deals 30–50% of _attackDamage, and finishes as completed, so the target's
	/// BaitDestroy runs.
	/// </summary>
	void AttackPlayerNudge()
	{
		if(_currentTarget == null)
		{
			FinishAttack(false,false);
			return;
		}

		StartCoroutine(ArmsAnimation.Instance.PlayEventAnimation("Shark_PreAttack", 1.0f, 1.0f));
		if(Random.value < 0.1f)
			PlayerStatistics.Instance.ApplyStatusEffect(PlayerStatistics.StatusEffect.BLEEDING);

		PlayerMovement.Instance.PushPlayer((_currentTarget.transform.position-transform.position).normalized,30f);
		PlayerStatistics.Instance.ApplyDamage(Random.Range(_attackDamage*0.3f,_attackDamage*0.5f),"Shark_nip");

		FinishAttack(true);
	}

	/// <summary>
	/// The grab locks the player: the body becomes kinematic, the busy counter goes up and mouse
	/// look is disabled. After one second the player is snapped into the mouth, clips, sound and
	/// blood play, and heavy damage is applied.
	/// </summary>
	IEnumerator AttackingPlayer_EnterState()
	{
		_attackingTime = 0;
		_attackSetup = false;

		if(_currentTarget == null)
		{
			FinishAttack(false,false);
			yield break;
		}

		_playerEngaged = true;
		((Component)_currentTarget).rigidbody.isKinematic = true;
		PlayerMovement.Instance.IsBusy++;
		((Behaviour)CameraMovement.Instance.GetComponent<MouseLook>()).enabled = false;

		StartCoroutine(ArmsAnimation.Instance.PlayEventAnimation("Shark_PreAttack", 1.0f, 1.0f));
		// During this wait _attackSetup is false, so the update only holds the player at the mouth
		// and turns the camera toward it.
		yield return new WaitForSeconds(1f);
		
		((Component)_currentTarget).transform.position = _mouthPlayerPosition.position + _mouthPlayerPosition.up * (((Component)_player).GetComponent<CapsuleCollider>().height/2);
		((Component)_currentTarget).transform.rotation = ((Component)_mouthPlayerPosition).transform.rotation;

		StartCoroutine(ArmsAnimation.Instance.PlayEventAnimation("Shark_Atack", 5.0f,1.0f));
		if(_anim != null && _anim["Attacking"] && _anim["Attack"])
		{
			_anim["Attacking"].enabled = true;
			_anim.CrossFade("Attacking");
			_anim["Attack"].enabled = false;
		}

		PlayerAudioManager.Instance.PlaySound(PlayerAudioManager.Instance.sharkAttack);

		// The blood effect is parented to the player so that it follows them while they are
		// carried.
		GameObject _blood = ParticleManager.CreateParticle(ParticleManager.Instance.piscusAttackBlood,
		                   _mouthPlayerPosition.position+((Component)_mouthPlayerPosition).transform.up*0.7f,
		                                      Vector3.zero);
		if(_blood)
		{
			_blood.transform.parent = ((Component)_currentTarget).transform;
		}


		PlayerStatistics.Instance.ApplyStatusEffect(PlayerStatistics.StatusEffect.BLEEDING);

		float sign = Random.value < 0.5f ? 1 : -1;
		Vector3 waypoint = Vector3.Lerp(_transform.forward,Random.insideUnitSphere * sign, 0.4f);
		// The escape waypoint is about 20 units out, 5 down and 5 along world forward, with the
		// height allowed up to y 0.
		_movementPosition = _transform.position+waypoint*_waypointDistance + -Vector3.up*5 + Vector3.forward*5;
		_movementPosition = ClampToBounds(_movementPosition, false);

		PlayerStatistics.Instance.ApplyDamage(Random.Range(_attackDamage*0.75f,_attackDamage),"Shark");
		_attackSetup = true;
		yield break;
	}

	/// <summary>
	/// Carries the player, pinning their position and the camera rotation to the mouth point every
	/// frame, wanders between explore waypoints and releases the player after 6 seconds.
	/// </summary>
	void AttackingPlayer_Update()
	{
		if(_currentTarget == null)
		{
			FinishAttack(false,false);
			return;
		}

		if(!_attackSetup)
		{
			CameraMovement.Instance.LookAtPosition(_mouthPosition.position,4f,8f);
			((Component)_currentTarget).transform.position = _mouthPlayerPosition.position + _mouthPlayerPosition.up * (((Component)_player).GetComponent<CapsuleCollider>().height/2);

			_movementPosition = ClampToBounds(_movementPosition, false);
			UpdateMovement();
			return;
		}

		_adjustedSpeed = _minSpeed;
		_attackingTime +=1 * Time.deltaTime;

		((Component)_currentTarget).transform.position = _mouthPlayerPosition.position + _mouthPlayerPosition.up * (((Component)_player).GetComponent<CapsuleCollider>().height/2);
		((Component)_currentTarget).transform.rotation = ((Component)_mouthPlayerPosition).transform.rotation;

		((Component)CameraMovement.Instance).transform.rotation = ((Component)_mouthPlayerPosition).transform.rotation;

		if(_distanceToMovePos < _waypointArrivalDist)
		{
			NewExploreWaypoint();
		}

		if(_attackingTime > 6)
		{
			_attackingTime = 0;
			FinishAttack(true);
		}

		UpdateMovement();
	}

	IEnumerator AttackingPlayer_ExitState()
	{

		FinishAttack();
		yield break;
	}

	void PlayerAttackRecover()
	{
		((Component)_player).GetComponent<PiscusBait>().beingPursude = false;

		((Component)_player).rigidbody.isKinematic = false;
		PlayerMovement.Instance.IsBusy--;
		((Behaviour)CameraMovement.Instance.GetComponent<MouseLook>()).enabled = true;
	}

	/// <summary>
	/// Common end of every attack: it resets the metre and cooldown, stops attack clips, unlocks
	/// the player, releases pursuit flags, picks Explore or CircleTarget unless destroyed, and
	/// finally clears the target and re-arms the trigger.
	/// </summary>
	void FinishAttack(bool _completed = false,bool destroyed = false)
	{
		// Setting this to 0 starts the _attackRate cooldown counted in UpdateMovement.
		_lastAttack = 0;
		_attackMetre = 0;
		_attackSetup = false;
		
		if(_anim != null)
		{
			if(_anim["Attacking"] && _anim["Attack"])
			{
				_anim["Attack"].enabled = false;
				_anim["Attacking"].enabled = false;
			}
		}

		// Guarded so the IsBusy decrement and re-enabling mouse look only happen after a grab
		// actually locked the player.
		if(_playerEngaged)
			PlayerAttackRecover();

		if(_currentAttackTarget)
		{
			_currentAttackTarget.beingPursude = false;
			_currentAttackTarget = null;
		}

		_adjustedSpeed = _maxSpeed;

		if(!destroyed)
		{
			if(_currentTarget == null)
			{
				currentState = BehaviourState.Explore;
			}
			else
			{
				currentState = BehaviourState.CircleTarget;
			}
		}
    
		if(_currentTarget != null)
		{
			_movementPosition = _transform.position + transform.forward*6; 
			_movementPosition = ClampToBounds(_movementPosition);
		}

		// A completed attack destroys the bait through BaitDestroy.
		if(_currentTarget != null)
		{
			_currentTarget.beingPursude = false;
			if(_completed)
				_currentTarget.BaitDestroy();
		}
		
		// A failed attack on the player gives a light shove of force 10 if the player is within 6
		// units.
		if(!_completed && _currentTarget != null && _currentTarget.transform == _player.transform)
		{
			if((_player.transform.position - transform.position).magnitude < 6){
				PlayerMovement.Instance.PushPlayer((_currentTarget.transform.position-transform.position).normalized,10);
			}
		}


		_currentTarget = null;
		_playerEngaged = false;
		RefreshTrigger();
	}

	/// <summary>
	/// Public entry for a predator threat; the creature flees from the given transform at top
	/// speed.
	/// </summary>
	public void FleeFromPredator(Transform trans)
	{
		_fleeAwayFrom = trans;

		_adjustedSpeed = _maxSpeed;
		currentState = BehaviourState.Flee;
	}

	IEnumerator Flee_EnterState()
	{
		if(_currentTarget == null && _fleeAwayFrom == null)
		{
			currentState = BehaviourState.Explore;
			yield break;
		}

		// Without a predator, the creature flees from its current target instead.
		if(_fleeAwayFrom == null) 
			_fleeAwayFrom = _currentTarget.GetComponent<Transform>();

		_movementPosition = Avoid(_fleeAwayFrom.position,6);
		_movementPosition = ClampToBounds(_movementPosition);

		yield break;
	}

	/// <summary>
	/// Keeps moving 6 units directly away on each arrival, and returns to Explore once farther than
	/// _inspectRadius.
	/// </summary>
	void Flee_Update()
	{
		if(_fleeAwayFrom == null) 
		{
			currentState = BehaviourState.Explore;
			return;
		}

		if(_distanceToMovePos < _waypointArrivalDist)
		{
			_movementPosition = Avoid(_fleeAwayFrom.position,6);
			_movementPosition = ClampToBounds(_movementPosition);
		}

		if((_transform.position - _fleeAwayFrom.position).magnitude > _inspectRadius)
		{
			_fleeAwayFrom = null;
			currentState = BehaviourState.Explore;
		}

		UpdateMovement();
	}

	/// <summary>
	/// Heads back toward the biome centre slowly.
	/// </summary>
	IEnumerator FleeBiome_EnterState()
	{
		_adjustedSpeed = _minSpeed;

		// Avoid moves away from a point 1000 units outward along the centre-to-creature line,
		// which gives a point 6 units back toward the centre.
		_fleeBiomePosition = Avoid(_biomeCenter + (_transform.position-_biomeCenter).normalized*1000,6);
		_fleeBiomePosition = ClampToBounds(_fleeBiomePosition); 

		_movementPosition = _fleeBiomePosition;
		yield break;
	}

	void FleeBiome_Update()
	{
		if(_distanceToMovePos < _waypointArrivalDist)
		{
			// The creature returns to Explore only once it has reached a waypoint inside
			// _biomeSize.
			if((_transform.position - _biomeCenter).magnitude > _biomeSize)
			{
				_fleeBiomePosition =  Avoid(_biomeCenter + (_transform.position-_biomeCenter).normalized*1000,6);
				_fleeBiomePosition = ClampToBounds(_fleeBiomePosition);
			}
			else
			{
				currentState =  BehaviourState.Explore;
			}
			_movementPosition = _fleeBiomePosition;
		}

		UpdateMovement();
	}

	/// <summary>
	/// Every state runs this last each frame. It advances the cooldown and regeneration, steers
	/// around obstacles, and eases speed toward a target value. It turns toward _movementPosition
	/// and moves along its own forward axis, so paths curve rather than jump.
	/// </summary>
	void UpdateMovement()
	{
		if(debug)
		{
			DebugCurrentState = (BehaviourState)currentState;

			Debug.DrawRay(_transform.position, _movementPosition - _transform.position, Color.green);
			Debug.DrawRay(_transform.position, _biomeCenter - _transform.position, Color.red);
		}

		if(_lastAttack <= _attackRate)
			_lastAttack += Time.deltaTime;


		if(experimentalBehaviour)
		{
			RegainHealth();
		}

		DynamicCollision();


		if(_breaking)
			_currentSpeed = Mathf.Lerp(_currentSpeed,_minSpeed,Time.deltaTime*2);
		else
			_currentSpeed = Mathf.Lerp(_currentSpeed,_adjustedSpeed,Time.deltaTime*2);

		// Turn rate scales with speed: at speed 6 and 60 fps each frame closes about 5% of the
		// remaining rotation.
		_rigidBody.MoveRotation(Quaternion.Lerp(_transform.localRotation, 
		Quaternion.LookRotation(_movementPosition - _transform.position), (_currentSpeed/2)*Time.deltaTime));

		Vector3 forward = _transform.forward * _currentSpeed * Time.deltaTime;

		_rigidBody.MovePosition(_transform.position + forward);

		_distanceToMovePos = (_transform.position - _movementPosition).magnitude;

		// Hovering within 5 units of a goal for over 10 seconds zeroes the distance, so the next
		// state check treats the waypoint as reached and picks another.
		if(_distanceToMovePos < 5)
		{
			_wayPointStuckTime += 1 * Time.deltaTime;
		}
		else
		{
			_wayPointStuckTime = 0;
		}

		if(_wayPointStuckTime > 10)
		{
			_wayPointStuckTime = 0;
			_distanceToMovePos = 0;
		}

		if(_anim != null)
		{
			float _enemyAngle = 0;
			Vector3 dirToTarget = _transform.InverseTransformPoint(_movementPosition);  
			_enemyAngle = Mathf.Lerp(_enemyAngle,Mathf.Atan2(dirToTarget.x, dirToTarget.z),4*Time.deltaTime);

			if(_enemyAngle < -0.05f && _anim["Swimming_Left"])
			{
				// Clip speed is a quarter of swim speed, clamped to between 0.5 and 2: speed 6
				// plays at 1.5.
				_anim["Swimming_Left"].speed = Mathf.Clamp(_currentSpeed/4,0.5f,2f);
				_anim.CrossFade("Swimming_Left",0.4f);
			}
			else if(_enemyAngle > 0.05f && _anim["Swimming_Right"])
			{
				_anim["Swimming_Right"].speed = Mathf.Clamp(_currentSpeed/4,0.5f,2f);
				_anim.CrossFade("Swimming_Right",0.4f);
			} 
			else 
			{
				_anim["Swimming"].speed = Mathf.Clamp(_currentSpeed/4,0.5f,2f);
				_anim.CrossFade("Swimming",0.4f);
			}
		}
	}

	/// <summary>
	/// Enforces the leash, runs ray steering and tracks time spent overlapping terrain; after 5
	/// such seconds the creature is respawned near the seabed.
	/// </summary>
	void DynamicCollision()
	{
		_raycastDistance = 6;

		if((_transform.position - _biomeCenter).magnitude > _biomeSize && !currentState.Equals(BehaviourState.FleeBiome))
		{
			currentState = BehaviourState.FleeBiome;
		}

		SteerAvoidance();

		// The check uses half the capsule radius, so only deep overlap counts.
		if(Physics.CheckSphere(_transform.position, _piscusBoundsSize*0.5f, 1<<Layers.TERRAIN))
		{
			_underTerrainTime += Time.deltaTime;
		}

		if(_underTerrainTime > 5)
		{
			_underTerrainTime = 0;
			StartCoroutine(SetupPiscusPosition());
		}
	}

	/// <summary>
	/// Casts seven probes from just below the centre: wide ±25°, tight ±7°, side ±90° and a
	/// straight long ray. Each hit below _clampedHeight adds a steering weight that grows as the
	/// hit gets closer, and any hit sets _breaking.
	/// </summary>
	void SteerAvoidance()
	{
		bool wideRayCollideLeft = false;
		bool wideRayCollideRight = false;
		bool tightRayCollideLeft = false;
		bool tightRayCollideRight = false;
		bool sideRayCollideLeft = false;
		bool sideRayCollideRight = false;
		bool longRayCollide = false;


		Vector3 forward = _transform.TransformDirection(new Vector3(0, 0, 1));
		Vector3 down = _transform.position + -_transform.up * 0.2f;
		RaycastHit hit;
		//Piscus rays
		float wideRayLeft = 0;
		float tightRayLeft = 0;
		float wideRayRight = 0;
		float tightRayRight = 0;
		float sideRayRight = 0;
		float sideRayLeft = 0;

		if(debug)
		{
			Debug.DrawRay(down, Quaternion.AngleAxis(25, _transform.up) * forward * wideRayDistance, Color.white);
			Debug.DrawRay(down, Quaternion.AngleAxis(-25, _transform.up) * forward  * wideRayDistance, Color.white);
			Debug.DrawRay(down, Quaternion.AngleAxis(7, _transform.up) * forward * tightRayDistance, Color.white);
			Debug.DrawRay(down, Quaternion.AngleAxis(-7, _transform.up) * forward * tightRayDistance, Color.white);
			Debug.DrawRay(down, Quaternion.AngleAxis(0, _transform.up) * forward * longRayDistance, Color.white);

			Debug.DrawRay(down, Quaternion.AngleAxis(90, _transform.up) * forward * sideRayDistance, Color.white);
			Debug.DrawRay(down, Quaternion.AngleAxis(-90, _transform.up) * forward  * sideRayDistance, Color.white);
		}

		if(_currentTarget != null &&  _currentAttackTarget)
		{
			_currentCollisionMask = _attackingCollisionLayermask;
		} else {
			_currentCollisionMask = _collisionLayermask;
		}

		wideRayLeft = 0;
		wideRayCollideLeft = false;
		// Positive angles about up turn toward the creature's right in Unity, so this ray looks
		// right-forward, and its negative weight pushes the steer to the left.
		if(Physics.Raycast(down, Quaternion.AngleAxis(25, _transform.up) * forward, out hit, wideRayDistance, _currentCollisionMask))
		{
			if(hit.point.y < _clampedHeight)
			{
				if(debug)
					Debug.DrawRay(down, Quaternion.AngleAxis(25, _transform.up) * forward * wideRayDistance, Color.red);
				// Example: range 20 with a hit at 5 gives Lerp(-0.5, 0, 0.25) = -0.375; for a
				// tight ray the result is -0.75.
				wideRayLeft = Mathf.Lerp(-0.5f,0,hit.distance/wideRayDistance);
				wideRayCollideLeft = true;
			}
		}

		tightRayRight = 0;
		wideRayCollideRight = false;
		if(Physics.Raycast(down, Quaternion.AngleAxis(-25, _transform.up) * forward, out hit, wideRayDistance, _currentCollisionMask))
		{
			if(hit.point.y < _clampedHeight)
			{
				if(debug)
					Debug.DrawRay(down, Quaternion.AngleAxis(-25, _transform.up) * forward * wideRayDistance, Color.red);
				tightRayRight = Mathf.Lerp(0.5f,0,hit.distance/wideRayDistance);
				wideRayCollideRight = true;
			}
		}

		tightRayLeft = 0;
		tightRayCollideLeft = false;
		if(Physics.Raycast(down, Quaternion.AngleAxis(7, _transform.up) * forward, out hit, tightRayDistance, _currentCollisionMask))
		{
			if(hit.point.y < _clampedHeight)
			{
				if(debug)
					Debug.DrawRay(down, Quaternion.AngleAxis(7, _transform.up) * forward * tightRayDistance, Color.red);
				tightRayLeft = Mathf.Lerp(-1,0,hit.distance/tightRayDistance);
				tightRayCollideLeft = true;
			}
		}

		wideRayRight = 0;
		tightRayCollideRight = false;
		if(Physics.Raycast(down, Quaternion.AngleAxis(-7, _transform.up) * forward, out hit, tightRayDistance, _currentCollisionMask))
		{
			if(hit.point.y < _clampedHeight)
			{
				if(debug)
					Debug.DrawRay(down, Quaternion.AngleAxis(-7, _transform.up) * forward * tightRayDistance, Color.red);
				wideRayRight = Mathf.Lerp(1,0,hit.distance/tightRayDistance);
				tightRayCollideRight = true;
			}
		}


		sideRayLeft = 0;
		sideRayCollideLeft = false;
		if(Physics.Raycast(down, Quaternion.AngleAxis(90, _transform.up) * forward, out hit, sideRayDistance, _currentCollisionMask))
		{
			if(hit.point.y < _clampedHeight)
			{
				if(debug)
					Debug.DrawRay(down, Quaternion.AngleAxis(90, _transform.up) * forward * sideRayDistance, Color.red);
				sideRayLeft = Mathf.Lerp(-0.5f,0,hit.distance/sideRayDistance);
				sideRayCollideLeft = true;
			}
		}


		sideRayRight= 0;
		sideRayCollideRight = false;
		if(Physics.Raycast(down, Quaternion.AngleAxis(-90, _transform.up) * forward, out hit, sideRayDistance, _currentCollisionMask))
		{
			if(hit.point.y < _clampedHeight)
			{
				if(debug)
					Debug.DrawRay(down, Quaternion.AngleAxis(-90, _transform.up) * forward * sideRayDistance, Color.red);
				sideRayRight = Mathf.Lerp(0.5f,0,hit.distance/sideRayDistance);
				sideRayCollideRight = true;
			}
		}


		longRayBraking = 0;
		if(Physics.Raycast(down, Quaternion.AngleAxis(0, _transform.up) * forward, out hit, longRayDistance, _currentCollisionMask))
		{
			if(hit.point.y < _clampedHeight)
			{
				if(debug)
					Debug.DrawRay(down, Quaternion.AngleAxis(0, _transform.up) * forward * longRayDistance, Color.red);
				longRayBraking = Mathf.Lerp(1f,0.1f,hit.distance/longRayDistance);
				longRayCollide = true;
			}
		}

		if(debug)
			Debug.DrawRay(down, _transform.forward*longRayDistance + _transform.up, Color.white);

		_breaking= false;
		if(wideRayCollideLeft || wideRayCollideRight || tightRayCollideLeft || 
		   tightRayCollideRight || sideRayCollideLeft || sideRayCollideRight || longRayCollide)
		{
			_breaking = true;
			// When all four front rays are blocked, the creature turns a hard 90° to its right.
			if(wideRayCollideLeft && wideRayCollideRight && tightRayCollideLeft && tightRayCollideRight)
			{
				Quaternion headingAngle = Quaternion.AngleAxis(90, _transform.up);
				Vector3 newDir = headingAngle * _transform.forward;

				_movementPosition = _transform.position+newDir*6; 
				_movementPosition = ClampToBounds(_movementPosition);
			}  
			else // VERTICAL AVOIDANCE IS HERE!
			{
				Vector3 _yLift = Vector3.zero; 

				if(wideRayCollideLeft || wideRayCollideRight || tightRayCollideLeft || tightRayCollideRight || longRayCollide)
				{
					// If a probe angled slightly upward is clear, the creature rises over the
					// obstacle and stops braking.
					if(!Physics.Raycast(down, _transform.forward*longRayDistance + _transform.up, out hit, longRayDistance, _currentCollisionMask))
					{
						Vector3 _pos = down + _transform.forward*_raycastDistance + _transform.up*1;

						if(debug)
							Debug.DrawRay(down, _transform.forward*longRayDistance + _transform.up, Color.red);
						_yLift = _transform.up;

						_breaking = false;
					}
				} 

				float avoidDir = wideRayLeft+tightRayLeft+wideRayRight+tightRayRight+sideRayLeft+sideRayRight;

				// Normalising leaves only the sign of avoidDir, so the sideways offset is always 6
				// units; a zero sum leaves just the point 1 unit ahead plus any lift.
				_movementPosition = _transform.position+_transform.forward + (_transform.right*avoidDir).normalized * 6 + _yLift; 
				_movementPosition = ClampToBounds(_movementPosition);
			}
		}
	}

	/// <summary>
	/// Returns a point _distance units directly away from targetPos; the integer Random.Range gives
	/// a sideways offset of -1 or 0 units.
	/// </summary>
	Vector3 Avoid(Vector3 targetPos,float _distance = 6) {
		// get direction away from host
		Vector3 toTarget = _transform.position - targetPos;
		
		return _transform.position + toTarget.normalized * _distance + _transform.right * Random.Range(-1,1);
	}

	/// <summary>
	/// Switching the trigger off and on lets objects already inside it be detected again.
	/// </summary>
	void RefreshTrigger()
	{
		triggerCollider.enabled = false;
		triggerCollider.enabled = true;
	}

	/// <summary>
	/// Mixes 60% of the forward direction with 40% of a random direction and scales it by 20,
	/// giving a waypoint roughly ahead.
	/// </summary>
	void NewExploreWaypoint()
	{
		float sign = Random.value < 0.5f ? 1 : -1;
		Vector3 waypoint = Vector3.Lerp(_transform.forward,Random.insideUnitSphere * sign, 0.4f);
		_movementPosition = _transform.position+waypoint*_waypointDistance;
		_movementPosition = ClampToBounds(_movementPosition);
	}
	/// <summary>
	/// Only the height is clamped: it goes between _curWaypointHeight and _clampedHeight, or up to
	/// 0 when _minClamp is false for attack waypoints.
	/// </summary>
	Vector3 ClampToBounds(Vector3 _point, bool _minClamp = true)
	{
		Vector3 newPos = _point;

		if(_minClamp)
			newPos.y = Mathf.Clamp(newPos.y,_curWaypointHeight,_clampedHeight);
		else
			newPos.y = Mathf.Clamp(newPos.y,_curWaypointHeight,0);

		return newPos;
	}

	/// <summary>
	/// Example: centre (0,0), radius 15 and position (30,40) at distance 50 become (9,12); points
	/// already inside the circle are returned unchanged.
	/// </summary>
	private Vector2 ClampPositionToCircle(Vector2 center, float radius, Vector2 position)
	{
		Vector2 fromOriginToObject = position - center;
		
		float distance = fromOriginToObject.magnitude; 
		
		// If the distance is less than the radius, it is already within the circle. 
		if (radius < distance) 
		{
			Vector2 normalised = fromOriginToObject / distance;
			
			position = center + normalised * radius;
		}
		
		return position;
	}

	/// <summary>
	/// After 320 seconds without damage, health regrows at 0.5 per second up to its original value;
	/// before that the timer counts up.
	/// </summary>
	void RegainHealth()
	{
		
		if(_lastDamagedTime > 320)
		{
			if(ioPiscus.HealthPoints < ioPiscus.OriginalHealthPoints)
				ioPiscus.HealthPoints+= 0.5f*Time.deltaTime;
		}
		else
		{
			_lastDamagedTime+= Time.deltaTime;
		}
	}
	/// <summary>
	/// The creature bolts 6 units away from the player at top speed.
	/// </summary>
	IEnumerator Speared_EnterState()
	{
		_adjustedSpeed = _maxSpeed;

		_movementPosition = Avoid(_player.transform.position,6);
		_movementPosition = ClampToBounds(_movementPosition);

		yield break;
	}

	void Speared_Update()
	{
		float _relativeHP = (ioPiscus.HealthPoints/ioPiscus.OriginalHealthPoints);


		// Speed falls with health while the creature bleeds 0.25 per second; at zero health
		// Damage(0) is called.
		_adjustedSpeed = _maxSpeed*_relativeHP;
		ioPiscus.HealthPoints -= 0.25f * Time.deltaTime;
		if(ioPiscus.HealthPoints <= 0)
		{
			ioPiscus.Damage(0);
		}

		if(_distanceToMovePos < _waypointArrivalDist)
		{
			// 20% of flee points are taken straight from the player; the rest use a player
			// position jittered by up to 5 units on each axis.
			if(Random.value < 0.2f)
				_movementPosition = Avoid(_player.transform.position,6);
			else
				_movementPosition = Avoid(_player.transform.position + new Vector3(Random.Range(-5,5),Random.Range(-5,5),Random.Range(-5,5)),6);
			
			_movementPosition = ClampToBounds(_movementPosition);
		}




		// Beyond 50 units the player's pull is released and the creature returns to exploring.
		if((_transform.position - _player.transform.position).magnitude > 50)
		{
			PlayerMovement.Instance.pullRigidbody = null;
			currentState = BehaviourState.Explore; 
		}


		UpdateMovement();
	}
}
