/*
 * Steers a swimming whale through behaviour states held in currentState, each written as methods
 * named after a BehaviourState value with _EnterState, _Update and _ExitState suffixes. Explore
 * wanders between random waypoints and switches to InspectTarget when the player is within 75
 * units and inside the biome. Reaching 20 units of the inspection point starts CircleTarget, which
 * may idle, dive or roll over; after 240 seconds of interaction, Flee swims away until the whale
 * is 100 units from the player. Every state update goes through UpdateMovement, which advances
 * speed, rotation, position, sound, particles and the timers the states read; leaving the biome
 * radius forces FleeBiome.
 */
using UnityEngine;
using System.Collections;

public class Whale_Creature : StateMachine<Whale_Creature> {
		
	public enum BehaviourState
	{
		Idle, //0
		Explore, //1
		CircleTarget, //2
		InspectTarget, //3
		Flee, //4
		FleeBiome, //5
	}

	[SerializeField]
	private bool debug;
	[SerializeField]
	private LayerMask _collisionLayermask;
	[SerializeField]
	private Whale_TailForce _whaleTailForce;
	private AudioSource _audioSrc;
	private Vector3 _biomeCenter;
	private Vector3 _fleeBiomePosition;
	/// <summary>
	/// This is the radius around _biomeCenter used for leaving the biome, for accepting the player
	/// as a target, and for the spread of spawn positions.
	/// </summary>
	private float _biomeSize = 100;
	private float _minSpeed = 1.2f;
	private float _maxSpeed = 2.5f;
	private float _adjustedSpeed;
	private float _currentSpeed;
	private Transform _transform;
	private Rigidbody _rigidBody;
	private Transform _playerTransform;
	private float _minExploreDepth = -15;
	private float _waypointDistance = 30;
	/// <summary>
	/// This is the lower height limit for ClampToBounds: -1 until Explore is first entered, -15
	/// after that.
	/// </summary>
	private float _curWaypointHeight = -1;
	private float _whaleBoundSize = 1;
	private float _waypointArrivalDist = 4;
	private float _circleRadius = 20;
	private Vector3 _inspectionPosition;
	private Vector3 _movementPosition;
	private float _distanceToMovePos;
	private float _lastSpitTime = 60;
	private float _nextSpitTime = 60;
	private GameObject _inspectTarget;
	[SerializeField]
	private BehaviourState DebugCurrentState;
	[SerializeField]
	private Animation _anim;
	[SerializeField]
	private Transform _airhole;
	[SerializeField]
	private ParticleSystem _tailWaterSpray;
	[SerializeField]
	private AudioClip _triggerAudio;
	private float _lastTriggerAudio;
	private float _lastWhaleNoise = 1;
	private float _nextWhaleNoise = 60;
	[SerializeField]
	private AudioClip _spitAudio;
	[SerializeField]
	private ParticleSystem _spitParticle;
	private float _underTerrainTime;
	private float _inspectingTime;
	private float _playerInteractionTime;
	private bool _exploring;
	private float _curIdleTime;
	private float _maxIdleTime;
	private bool _breaking;

	private void Start() {
		debug = false;
		_audioSrc = GetComponent<AudioSource>();
		_audioSrc.volume = 0;
		_transform = GetComponent<Transform>();
		_rigidBody = GetComponent<Rigidbody>();
		_playerTransform = GameObject.FindGameObjectWithTag("Player").transform;
		// The bound is 1.5 times the capsule radius; it sizes the obstacle sphere cast, the
		// terrain overlap test and the ceiling in ClampToBounds.
		_whaleBoundSize = GetComponent<CapsuleCollider>().radius * 1.5f;
		
		if(_anim != null) {
			_anim.wrapMode = WrapMode.Loop;
			_anim["Dive"].wrapMode = WrapMode.Once;
			_anim["RollOver"].wrapMode = WrapMode.Once;
			_anim["RollOver"].speed = 0.3f;
			_anim["Dive"].layer = 1;
			_anim["RollOver"].layer = 1;
		}
		
		currentState = BehaviourState.Explore;
		// The biome center is the parent's position flattened to height zero, so biome distance
		// checks include the whale's depth.
		_biomeCenter = new Vector3(_transform.parent.position.x, 0, _transform.parent.position.z);
		
		if(Singleton<WorldRecenter>.Instance) {
			Singleton<WorldRecenter>.Instance.RecenterWorld += RecenterWaypoints;
		}
		
		// At start, only a whale at local (0, 130, 0) is moved to a random seabed position.
		if(_transform.localPosition == Vector3.zero+Vector3.up*130) {
			StartCoroutine(SetupWhalePosition());
		}
	}
	
	private void OnDestroy() {
		if(Singleton<WorldRecenter>.Instance) {
			Singleton<WorldRecenter>.Instance.RecenterWorld -= RecenterWaypoints;
		}
	}

	/// <summary>
	/// Stored world-space targets are shifted by the given offset, and the biome center is taken
	/// again from the parent.
	/// </summary>
	private void RecenterWaypoints(Vector3 position) {
		_movementPosition -= position;
		_fleeBiomePosition -= position;
		_inspectionPosition -= position;
		_biomeCenter = new Vector3(_transform.parent.position.x, 0, _transform.parent.position.z);
	}
	
	private IEnumerator  SetupWhalePosition() {
		int attmepts = 0;
		while(true) {
			// Each attempt casts a radius-4 sphere straight down from 50 units above a point up to
			// _biomeSize away on x and z; one attempt runs per frame.
			Vector3 newPos = _transform.position + new Vector3(Random.Range(-_biomeSize, _biomeSize), 50, Random.Range(-_biomeSize, _biomeSize));
			RaycastHit hit;
			if(Physics.SphereCast(newPos, 4, -Vector3.up, out hit, float.PositiveInfinity, _collisionLayermask)) {
				// A hit counts only below -5: a hit at -20 places the whale at -15, and a hit at
				// -10 places it 5 units above the seabed, at -5.
				if(hit.point.y < -5) {
					if(hit.point.y < _minExploreDepth) {
						_transform.position = new Vector3(hit.point.x, _minExploreDepth, hit.point.z);
					}
					else {
						_transform.position = hit.point + Vector3.up * 5;
					}
					yield break;
				}
			}
			attmepts++;
			if(attmepts > 20) {
				GameObject.Destroy(gameObject);
				yield break;
			}
			yield return null;
		}
	}
	
	#region Idle State
	private IEnumerator Idle_EnterState (){
		_adjustedSpeed = 0.2f;
		_curIdleTime = 0;
		// The integer overload of Random.Range excludes the maximum, so idling lasts 5 to 29
		// seconds before CircleTarget resumes.
		_maxIdleTime = Random.Range(5, 30);
		yield break;
	}

	private void Idle_Update() {
		_playerInteractionTime += Time.deltaTime;
		_curIdleTime += Time.deltaTime;
		if(_lastSpitTime > _nextSpitTime)
			Spray();
		if(_distanceToMovePos < _waypointArrivalDist)
			NewExploreWaypoint();
			
		UpdateMovement();
		
		if(_curIdleTime > _maxIdleTime) {
			currentState = BehaviourState.CircleTarget;
		}
	}
	#endregion
	
	#region Explore State
	private IEnumerator  Explore_EnterState() {
		_adjustedSpeed = _minSpeed;
		_exploring = true;
		_curWaypointHeight = _minExploreDepth;
		_inspectTarget = null;
		NewExploreWaypoint();
		yield break;
	}

	private void Explore_Update() {
		if(SaveManager.IsLoading)
			return;
		if(_distanceToMovePos < _waypointArrivalDist)
			NewExploreWaypoint();
		
		UpdateMovement();
		
		SearchForTargets();
	}

	private IEnumerator Explore_ExitState() {
		_exploring = false;
		yield break;
	}
	
	private void SearchForTargets() {
		if(_exploring) {
			float playerDist = (_transform.position - _playerTransform.position).magnitude;
			if(playerDist < 75) {
				if((_biomeCenter - _playerTransform.position).magnitude < _biomeSize) {
					_inspectTarget = _playerTransform.gameObject;
					// The trigger sound is tried only after 1800 seconds counted in
					// UpdateMovement, and PlayWhaleNoise applies its own interval on top of that.
					if(_triggerAudio != null && _lastTriggerAudio >= 30 * 60) {
						PlayWhaleNoise();
					}
					InspectArea(_playerTransform.position);
				}
			}
		}
	}
	
	private void InspectArea(Vector3 _inspectPos) {
		// While circling, a new sighting does not restart the inspection, so
		// _playerInteractionTime keeps growing toward the flee limit.
		if(currentState.Equals(BehaviourState.CircleTarget))
			return;
		_playerInteractionTime = 0;
		
		// The target is moved by -15 to 14 units on x and z (integer Random.Range), then clamped
		// in height only.
		_inspectPos = ClampToBounds(_inspectPos + new Vector3(Random.Range(-15, 15), 0, Random.Range(-15, 15)));
		
		_inspectionPosition = _inspectPos;
		_inspectingTime = 0;
		_movementPosition = _inspectionPosition;
		currentState = BehaviourState.InspectTarget;
	}
	#endregion
	
	#region Inspect Target State
	private IEnumerator  InspectTarget_EnterState() {
		_adjustedSpeed = _maxSpeed;
		_inspectingTime = 0;
		_movementPosition = _inspectionPosition;
		yield break;
	}

	private void InspectTarget_Update (){
		_inspectingTime += 1 * Time.deltaTime;
		// An inspection that never comes within _circleRadius gives up after 120 seconds.
		if(_inspectingTime > 30 * 4) {
			currentState = BehaviourState.Explore;
		}
			
		if(_distanceToMovePos < _waypointArrivalDist) {//If close to the target position keep moving
			_movementPosition = _inspectionPosition;
		}
		if((_transform.position - _inspectionPosition).magnitude < _circleRadius) {
			currentState = BehaviourState.CircleTarget;
		}
		UpdateMovement();
	}
	#endregion
	
	#region Circle Target State
	private IEnumerator CircleTarget_EnterState() {
		_adjustedSpeed = _minSpeed;
		
		if(_inspectTarget == null) {
			currentState = BehaviourState.Explore;
			yield break;
		}
		// A distance of zero makes the first update choose a circle point at once.
		_distanceToMovePos = 0;
		yield break;
	}
	
	private void CircleTarget_Update() {
		_playerInteractionTime += Time.deltaTime;
		
		if(_playerInteractionTime > 30 * 8) {//The whale has approached close to the player for 4 minutes. Flee
			currentState = BehaviourState.Flee;
		}
		
		if(_inspectTarget == null) {
			currentState = BehaviourState.Explore;
			return;
		}
		
		// Each branch draws a fresh Random.value, so the chances are checked in order: 10% idle,
		// then 4% dive, then 2% roll, otherwise the next circle point; the dive and roll need the
		// airhole at or above 0.
		if(_distanceToMovePos < _waypointArrivalDist) {
			float airholeHeight = _airhole.transform.position.y;
			if(Random.value < 0.1f && airholeHeight >= -2) {
				currentState = BehaviourState.Idle;
			}
			else if(Random.value < 0.04f && airholeHeight >= 0) {
				_movementPosition = _transform.position + _transform.forward * 6 + -_transform.up * 20;
				_movementPosition = ClampToBounds(_movementPosition);
				Dive();
			}
			else if(Random.value < 0.02f && airholeHeight >= 0) {
				_movementPosition = _transform.position + _transform.forward * 6;
				_movementPosition = ClampToBounds(_movementPosition);
				RollOver();
			}
			else {
				Vector3 movePos = _transform.position + _transform.forward * 6;
				// The point 6 units ahead is pulled onto the 20-unit circle around the target:
				// with the target at (0,0) and the point at (30,40), the result is (12,16).
				Vector2 pos2d = ClampPositionToCircle(new Vector2(_inspectTarget.transform.position.x, _inspectTarget.transform.position.z), _circleRadius, new Vector2(movePos.x, movePos.z));
				_movementPosition = new Vector3(pos2d.x, Mathf.Lerp(_movementPosition.y, _inspectTarget.transform.position.y, 8*Time.deltaTime), pos2d.y);
				_movementPosition = ClampToBounds(_movementPosition);
			}
		}
		if(_lastSpitTime > _nextSpitTime) {
			Spray();
		}
		UpdateMovement();
	}
	#endregion
	
	#region Flee State
	private IEnumerator Flee_EnterState() {
		_adjustedSpeed = _maxSpeed;
		_movementPosition = _transform.position + _transform.forward * 6 + -_transform.up * 20;
		_movementPosition = ClampToBounds(_movementPosition);
		Dive();
		if(_inspectTarget == null) {
			currentState = BehaviourState.Explore;
			yield break;
		}
		yield break;
	}

	private void Flee_Update() {
		if(_inspectTarget == null) {
			currentState = BehaviourState.Explore;
			return;
		}
		if(_distanceToMovePos < _waypointArrivalDist) {
			_movementPosition = Avoid(_inspectTarget.transform.position, 100);
			_movementPosition = ClampToBounds(_movementPosition);
		}
		if((_transform.position - _inspectTarget.transform.position).magnitude > 100) {
			currentState = BehaviourState.Explore;
		}
		UpdateMovement();
	}
	#endregion
	
	#region Flee Biome State
	private IEnumerator FleeBiome_EnterState() {
		_adjustedSpeed = _minSpeed;
		// Avoiding a point 1000 units outward along the line from the center gives a point 6 units
		// from the whale, heading back toward the center.
		_fleeBiomePosition = Avoid(_biomeCenter + (_transform.position-_biomeCenter).normalized * 1000, 6);
		_fleeBiomePosition = ClampToBounds(_fleeBiomePosition);
		yield break;
	}

	private void FleeBiome_Update() {
		if(_distanceToMovePos < _waypointArrivalDist) {
			if((_transform.position - _biomeCenter).magnitude > _biomeSize) {
				_fleeBiomePosition = Avoid(_biomeCenter + (_transform.position-_biomeCenter).normalized * 1000, 6);
				_fleeBiomePosition = ClampToBounds(_fleeBiomePosition);
			}
			else {
				currentState = BehaviourState.Explore;
			}
			// The flee point becomes the movement target only on arrival at the current one, after
			// which the whale checks again whether it is back inside the biome.
			_movementPosition = _fleeBiomePosition;
		}
			
		UpdateMovement();
	}
	#endregion

	
	private void Dive() {
		if(_lastSpitTime > _nextSpitTime)
			Spray();
		if(_anim != null)
			_anim.CrossFade("Dive", 0.5f);
		StartCoroutine(_whaleTailForce.DiveForce());
	}
	
	private void RollOver() {
		Spray();
		if(_anim != null)
			_anim.CrossFade("RollOver", 0.5f);
		StartCoroutine(_whaleTailForce.DiveForce());
	}
	
	private void Spray() {
		// Spraying needs the airhole near the surface; on success, the next spray waits 15 to 59
		// seconds.
		if(_airhole.position.y >= -0.25f) {
			_nextSpitTime = Random.Range(15, 60);
			_lastSpitTime = 0;
			_spitParticle.Play();
			_audioSrc.PlayOneShot(_spitAudio);
		}
	}
	
	private void PlayWhaleNoise() {
		if(_lastWhaleNoise > _nextWhaleNoise) {
			_nextWhaleNoise = Random.Range(80, 30 * 15);
			_lastWhaleNoise = 0;
			// The volume is full only when the player is in water and not floating, otherwise 0.1;
			// the next noise waits 80 to 449 seconds.
			_audioSrc.PlayOneShot(_triggerAudio, ((!Singleton<PlayerMovement>.Instance.isFloating && Singleton<PlayerMovement>.Instance.inWater)) ? 1 : 0.1f);
		}
	}
	
	private void UpdateMovement() {
		if(_lastTriggerAudio < 30 * 60 + 1) {
			_lastTriggerAudio += Time.deltaTime;
		}
		float playerDist = (_transform.position - _playerTransform.position).magnitude;
		if(debug) {
			DebugCurrentState = (BehaviourState)currentState;
			Debug.DrawRay(_transform.position, _movementPosition - _transform.position, Color.green);
			Debug.DrawRay(_transform.position, _biomeCenter, Color.red);
		}
		if(_breaking) {
			// Speed eases toward _minSpeed while an obstacle is ahead, otherwise toward the
			// state's target speed, closing 0.2 of the gap per second of frame time.
			_currentSpeed = Mathf.Lerp(_currentSpeed, _minSpeed, Time.deltaTime * 0.2f);
		}
		else {
			_currentSpeed = Mathf.Lerp(_currentSpeed, _adjustedSpeed, Time.deltaTime * 0.2f);
		}
		
		
		DynamicCollision();
		// Rotation turns toward the movement target faster as speed grows, and movement is always
		// along the whale's own forward axis, so targets are reached by turning.
		_rigidBody.MoveRotation(Quaternion.Lerp(_transform.localRotation, Quaternion.LookRotation(_movementPosition-_transform.position), _currentSpeed/4 * Time.deltaTime));
		Vector3 moveVec = _transform.forward * _currentSpeed * Time.deltaTime;
		_rigidBody.MovePosition(_transform.position + moveVec);
		_distanceToMovePos = (_transform.position - _movementPosition).magnitude;
		PlayWhaleNoise();
		if(transform.position.y > -4) {
			if(_audioSrc.volume < 0.5f)
				_audioSrc.volume += 0.05f * Time.deltaTime;
		}
		else {
			if(_audioSrc.volume > 0)
				_audioSrc.volume -= 0.05f * Time.deltaTime;
		}
		if(_tailWaterSpray.transform.position.y > 0) {
			if(_tailWaterSpray.isStopped)
				_tailWaterSpray.Play();
		}
		else {
			if(_tailWaterSpray.isPlaying)
				_tailWaterSpray.Stop();
		}
		if(_lastSpitTime < _nextSpitTime + 10) {
			_lastSpitTime += 1 * Time.deltaTime;
		}
		_lastWhaleNoise += Time.deltaTime;

		if(_anim != null)
		{
			// Swim playback follows speed: 2.5 gives 0.625, and anything under 0.8 plays at the
			// 0.2 floor.
			_anim["Swim"].speed = Mathf.Clamp(_currentSpeed / 4, 0.2f, 1.0f);
			_anim.CrossFade("Swim", 2);
		}
	}
	
	private void DynamicCollision() {
		if((_transform.position - _biomeCenter).magnitude > _biomeSize && !currentState.Equals(BehaviourState.FleeBiome))
			currentState = BehaviourState.FleeBiome;
		SteerAvoidance();
		if(Physics.CheckSphere(_transform.position, _whaleBoundSize*0.75f, 1 << Layers.TERRAIN)) {
			_underTerrainTime += Time.deltaTime;
		}
		// Overlap time adds up across frames and is only reset once it passes 5, so 5 seconds of
		// terrain contact in total, not necessarily in a row, triggers a new seabed placement.
		if(_underTerrainTime > 5) {
			_underTerrainTime = 0;
			StartCoroutine(SetupWhalePosition());
		}
	}

	private void SteerAvoidance() {
		_breaking = false;
		float checkDist = 15;
		RaycastHit hit;
		if(Physics.SphereCast(_transform.position, _whaleBoundSize, _transform.forward, out hit, checkDist, _collisionLayermask)) {
			 // With an obstacle within 15 units ahead, the target climbs 1 unit per second within
			 // the height clamp, and braking is set for this frame.
			 _movementPosition += Vector3.up * 1 * Time.deltaTime;
			_movementPosition = ClampToBounds(_movementPosition);
			_breaking = true;
		}
	}
	
	private Vector3 Avoid(Vector3 targetPos, float _distance = 6) {
		Vector3 awayDir = _transform.position - targetPos;
		// The integer Random.Range(-1, 1) returns -1 or 0, so the sideways offset is either one
		// unit to the left or none.
		Vector3 fleePos = _transform.position + awayDir.normalized * _distance + _transform.right * Random.Range(-1, 1);
		return fleePos;
	}
	
	private void NewExploreWaypoint() {
		float mulDir = Random.value < 0.5f ? 1f : -1;
		// The new heading is 60% the current forward direction blended with a random direction,
		// giving a waypoint up to 30 units away.
		Vector3 Nrand = Vector3.Lerp(_transform.forward, (Random.insideUnitSphere * mulDir), 0.4f);
		_movementPosition = _transform.position + Nrand*_waypointDistance;
		_movementPosition = ClampToBounds(_movementPosition);
	}
	
	private Vector3 ClampToBounds(Vector3 point) {
		Vector3 clampedPos = point;
		// Only height is clamped, between _curWaypointHeight and a ceiling just under the surface:
		// with a capsule radius of 2, the bound is 3 and the ceiling -0.75, and a point at -20
		// after Explore becomes -15.
		clampedPos.y = Mathf.Clamp(clampedPos.y, _curWaypointHeight, 1.5f - (_whaleBoundSize*0.75f));
		return clampedPos;
	}
	
	private Vector2 ClampPositionToCircle(Vector2 center, float radius, Vector2 position)
	{
	     Vector2 fromOriginToObject = position - center;
	     float distance = fromOriginToObject.magnitude;
	
	     if(radius < distance) // if distance between the point and center is 
	                        //  greater than the radius then clamp position to the radius along the line between point and center
	         position = center + (fromOriginToObject / distance) * radius;
	
	     return position;
	}
}
