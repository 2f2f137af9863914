/*
 * Each fish swims inside a cube centred on the FishSystem, shifted every physics step by the
 * player's velocity. Awake picks a random swimming speed, and Start places the fish at a random
 * point in the cube. Update switches between two states. While swimming, the fish steers toward a
 * waypoint, avoids obstacles and picks a new waypoint on arrival. While polling (hidden), it only
 * drifts with the player until it is back inside the allowed height band and clear of terrain. A
 * fish that leaves the cube is either moved to the far side or returned to the FishSystem pool.
 */
using UnityEngine;
using System.Collections.Generic;

public class Fish : MonoBehaviour {

    [SerializeField]
    private float        _minimumHeight      = -1f;
    [SerializeField]
    private float        _maximumHeight;
    [SerializeField]
    private float        _turnSpeed          = 2f;
    [SerializeField]
    private float        _minimumSwimmingSpeed;
    [SerializeField]
    private float        _maximumSwimmingSpeed;
    [SerializeField]
    private float        _waypointDistance   = 20f;
    [SerializeField]
    private float        _fishBoundsSize     = 0.2f;
    [SerializeField, Range(0, 1)]
    private float        _randomizedDirection = 0.4f;
    private float        _originalTurnSpeed;
    private float        _originalWaypointDistance;
    private List<Fish>   _population;
    [SerializeField]
    private FishSystem.FishSpecies _species;
    private Vector3      _targetPosition;
    /// <summary>
    /// Edge length of the cube around the FishSystem. It must be set through Width before Start
    /// runs; otherwise the cube has zero size and Radius is 0.
    /// </summary>
    private float        _width;
    private float        _radius;
    private LayerMask    _layermask;
    /// <summary>
    /// When true, the fish is hidden and does not steer. It only drifts with the player until
    /// Update finds it back in range.
    /// </summary>
    private bool         _polling            = false;
    private Transform    _transform          = null;
    private Transform    _fishSystem         = null;
    private Rigidbody    _rigidbody          = null;
    private Animator     _animator           = null;
    private InteractiveObject _interactiveObject = null;
    private Bounds       _fishBounds;
    private float        _raycastDistance;
    private float        _swimmingSpeed;
    private float        _originalSpeed;
    private float        _direction;

    #region Properties
    public float        MinimumHeight           { get { return _minimumHeight; } }
    public float        MaximumHeight           { get { return _maximumHeight; } }
    protected float     TurnSpeed               { get { return _turnSpeed; } set { _turnSpeed = value; } }
    protected float     OriginalTurnSpeed       { get { return _originalTurnSpeed; } set { _originalTurnSpeed = value; } }
    protected float     WaypointDistance        { get { return _waypointDistance; } set { _waypointDistance = value; } }
    protected float     OriginalWaypointDistance{ get { return _originalWaypointDistance; } set { _originalWaypointDistance = value; } }
    protected float     FishBoundsSize          { get { return _fishBoundsSize; } }
    public  List<Fish>  Population              { get { return _population; } set { _population = value; } }
    public  FishSystem.FishSpecies Species      { get { return _species; } }
    public  Vector3     TargetPosition          { get { return _targetPosition; } protected set { _targetPosition = value; } }
    public  float       Width                   { get { return _width; }    set { _width = value; } }
    public  float       Radius                  { get { return _radius; }   protected set { _radius = value; } }
    public  LayerMask   Layermask               { get { return _layermask; } set { _layermask = value; } }
    protected bool      Polling                 { get { return _polling; }  set { _polling = value; } }
    /// <summary>
    /// Looks up the Transform lazily, so it still works if called before Awake has cached it.
    /// </summary>
    public  Transform   Transform               { get { if (!_transform) { _transform = GetComponent<Transform>(); } return _transform; } }
    public  InteractiveObject InteractiveObject { get { return _interactiveObject; } }
    protected float     RaycastDistance         { get { return _raycastDistance; } }

    protected float     SwimmingSpeed           { get { return _swimmingSpeed; }                   set { _swimmingSpeed = value; } }
    protected float     OriginalSpeed           { get { return _originalSpeed; } }
    #endregion

    private void Awake() {
        _interactiveObject  = GetComponent<InteractiveObject>();
        _transform          = GetComponent<Transform>();
        _rigidbody          = GetComponent<Rigidbody>();
        _animator           = GetComponent<Animator>();
        if (_animator) {
            _animator.applyRootMotion   = false;
            _animator.speed             = _swimmingSpeed;
            _animator.SetFloat("Speed", _swimmingSpeed);
            _animator.SetFloat("Direction", 0);
        }
            // The speed is picked after the animator block, so the animator's speed and "Speed"
            // values set just above still hold the previous field value. UpdateAnimations
            // refreshes them once the fish is swimming.
            _swimmingSpeed = Random.Range(_minimumSwimmingSpeed, _maximumSwimmingSpeed);
        _originalSpeed      = _swimmingSpeed;
        _originalTurnSpeed  = _turnSpeed;
        _originalWaypointDistance = _waypointDistance;
        // The look-ahead distance for CheckCollisions scales with speed but is never below 1; for
        // example, speed 3 gives 6 units.
        _raycastDistance    = Mathf.Max(1f, _swimmingSpeed * 2f);
    }

    protected virtual void Start() {
        _fishSystem     = Singleton<FishSystem>   .Instance.GetComponent<Transform>();
        _fishBounds     = new Bounds(_fishSystem.position, new Vector3(_width, _width, _width));
        // The cube's half-extent. For example, Width 40 gives Radius 20, so the cube spans 20
        // units on each side of the centre on every axis.
        _radius = _width * 0.5f;

        // The random sign only flips the unit-sphere sample; the point still lies within Radius of
        // the centre.
        float direction = Random.value < 0.5f ? 1 : -1;
        Vector3 courseVector = Random.insideUnitSphere * direction * _radius;
        courseVector = ClampToBounds(courseVector);
        courseVector = TargetModifier(courseVector);
        _transform.position = _fishSystem.position + courseVector;

        NewWaypoint();
    }

    private void Update() {
        if (SaveManager.IsLoading) return;

        if (_polling) {
            // The height band is the FishSystem's y plus or minus Radius; outside it the fish
            // stays hidden.
            bool isAboveFishSystem = _transform.position.y > _fishSystem.position.y + _radius;
            bool isBelowFishSystem = _transform.position.y < _fishSystem.position.y + -_radius;
            if (isAboveFishSystem || isBelowFishSystem) {
                _fishBounds.center = _fishSystem.position;
                // Outside the band, only the horizontal extent is tested, by projecting the fish
                // onto the FishSystem's height, so height alone never triggers a respawn.
                if (!_fishBounds.Contains(new Vector3(_transform.position.x, _fishSystem.position.y, _transform.position.z))) {
                    Respawn();
                    return;
                }
            }
            else {
                _fishBounds.center = _fishSystem.position;
                if (!_fishBounds.Contains(_transform.position)) {
                    Respawn();
                    return;
                }
                // Polling ends only when the fish is inside the band and no terrain lies within
                // FishBoundsSize of it.
                if (!Physics.CheckSphere(_transform.position, _fishBoundsSize, 1 << Layers.TERRAIN)) {
                    _polling = false;
                    _interactiveObject.SetRenderer(true);
                }
            }
        }
        else {
            _fishBounds.center = _fishSystem.position;
            if (!_fishBounds.Contains(_transform.position)) {
                Respawn();
                return;
            }
            // The arrival radius equals the swimming speed; for example, at speed 3 a new waypoint
            // is chosen within 3 units of the target.
            if ((_transform.position - _targetPosition).magnitude < _swimmingSpeed) {
                NewWaypoint();
            }
            CheckCollisions();

            UpdateAnimations();
        }
    }

    private void FixedUpdate() {
        if (SaveManager.IsLoading) return;
        Vector3 playerSpeed = Singleton<PlayerMovement>.Instance.GetVelocity();
        // The player's vertical motion is carried over only while the player is in water and not
        // floating.
        if (!Singleton<PlayerMovement>.Instance.inWater || Singleton<PlayerMovement>.Instance.isFloating) {
            playerSpeed.y = 0;
        }
        if (_polling) {
            // The player's velocity is subtracted as-is each step, not scaled by the time step,
            // matching Move.
            _rigidbody.MovePosition(_rigidbody.position - playerSpeed);
        }
        else {
            Move(playerSpeed);
        }
    }

    protected virtual void Move(Vector3 playerSpeed) {
        Vector3 forwardVector = _transform.forward * _swimmingSpeed * Time.deltaTime;
        // The interpolation factor is speed × turn speed × time step; for example, 3 × 2 × 0.02 =
        // 0.12, so each step turns 12% of the remaining way toward the target.
        _rigidbody.MoveRotation(Quaternion.Lerp(_transform.localRotation,
                                                Quaternion.LookRotation(_targetPosition - _transform.position),
                                                _swimmingSpeed * _turnSpeed * Time.deltaTime));
        _rigidbody.MovePosition(_rigidbody.position + forwardVector - playerSpeed);
    }

    protected virtual void CheckCollisions() {
        RaycastHit hit;
        // A sphere of FishBoundsSize radius is cast forward along the fish's heading.
        bool isHit = Physics.SphereCast(new Ray(_transform.position, _transform.forward), _fishBoundsSize, out hit, _raycastDistance, (int)_layermask);
        if (isHit) {
            // On a hit, the waypoint is replaced by one WaypointDistance away, 90 degrees around
            // the fish's local up axis.
            Quaternion rotation  = Quaternion.AngleAxis(90f, _transform.up);
            Vector3 courseVector = rotation * _transform.forward;
            _targetPosition      = _transform.position + courseVector * _waypointDistance;
            _targetPosition      = ClampToBounds(_targetPosition);
            _targetPosition      = TargetModifier(_targetPosition);
        }

        // The terrain overlap test uses half of FishBoundsSize, which is smaller than the sphere
        // Update uses to leave polling.
        bool isUnderworld = Physics.CheckSphere(_transform.position, _fishBoundsSize * 0.5f, 1 << Layers.TERRAIN);
        bool isAboveFishSystem = _transform.position.y > _fishSystem.position.y + _radius;
        bool isBelowFishSystem = _transform.position.y < _fishSystem.position.y + -_radius;
        if (isAboveFishSystem || isBelowFishSystem || isUnderworld) {
            _polling = true;
            _interactiveObject.SetRenderer(false);
        }
    }

    protected virtual void Respawn() {
        // If the FishSystem does not allow a respawn for this species, the fish leaves its
        // Population and goes back to the pool. Population must be assigned for this path, whereas
        // Kill accepts a null list.
        if (!Singleton<FishSystem>.Instance.CheckForRespawn(_species)) {
            Population.Remove(this);
            Singleton<FishSystem>.Instance.PoolFish(this);
            return;
        }
        // This is the direction from the fish toward its parent's origin. The fish is placed just
        // inside the cube (0.99 × Radius) along that direction from the FishSystem, so it
        // reappears on the opposite side.
        Vector3 courseVector = (Vector3.zero - _transform.localPosition).normalized;
        Vector3 spawnPoint = _fishSystem.position + courseVector * (_radius * 0.99f);
        spawnPoint = ClampToBounds(spawnPoint);
        spawnPoint = TargetModifier(spawnPoint);
        _rigidbody.position = spawnPoint;

        // These checks read the Transform right after the Rigidbody position is set, and can
        // switch the fish into polling.
        bool isUnderworld = Physics.CheckSphere(_transform.position, _fishBoundsSize * 0.5f, 1 << Layers.TERRAIN);
        bool isAboveFishSystem = _transform.position.y > _fishSystem.position.y + _radius;
        bool isBelowFishSystem = _transform.position.y < _fishSystem.position.y + -_radius;
        if (isAboveFishSystem || isBelowFishSystem || isUnderworld) {
            _polling = true;
            _interactiveObject.SetRenderer(false);
        }

        NewWaypoint();
    }

    protected virtual void NewWaypoint() {
        float direction = Random.value < 0.5f ? 1 : -1;
        // Blends the current heading with a random vector by _randomizedDirection; at 0.4, the
        // result is 60% forward and 40% random. The target is then WaypointDistance along it.
        Vector3 courseVector = Vector3.Lerp(_transform.forward, Random.insideUnitSphere * direction, _randomizedDirection);
        _targetPosition      = _rigidbody.position + courseVector * _waypointDistance;
        _targetPosition      = ClampToBounds(_targetPosition);
        _targetPosition      = TargetModifier(_targetPosition);
    }

    public void Kill() {
        if (_population != null) _population.Remove(this);
    }

    private void UpdateAnimations() {
        if (!_animator) return;
        // The dot product with the fish's right axis is +1 when the target is fully to the right,
        // -1 when fully to the left, and 0 when it is straight ahead or behind.
        _direction = Vector3.Dot((_targetPosition - _transform.position).normalized, _transform.right.normalized);
        _animator.SetFloat("Direction", _direction);
        _animator.SetFloat("Speed", _swimmingSpeed);
        _animator.speed = _swimmingSpeed;
    }

    protected Vector3 ClampToBounds(Vector3 point) {
        Vector3 clampedVector   = point;
        // Only y is changed. It is held between _maximumHeight and the lower of the water height
        // and _minimumHeight; x and z pass through unchanged. For example, -30, -1 and water at 0
        // give y in [-30, -1].
        clampedVector.y         = Mathf.Clamp(clampedVector.y, _maximumHeight, Mathf.Min(Singleton<Ocean>.Instance.WaterHeight, _minimumHeight));
        return clampedVector;
    }

    /// <summary>
    /// Every computed position passes through ClampToBounds and then this hook, so subclasses can
    /// reshape targets and spawn points. The base version returns the point unchanged.
    /// </summary>
    protected virtual Vector3 TargetModifier(Vector3 point) {
        return point;
    }
}
