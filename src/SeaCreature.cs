using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Wanders inside a biome centred on the parent's x and z at height 0. Update picks waypoints and
/// avoids obstacles, while FixedUpdate moves the rigidbody. Every new target passes through
/// ClampToBounds and then TargetModifier.
/// </summary>
public class SeaCreature : MonoBehaviour {
    /// <summary>
    /// The minimum height this creature can swim.
    /// </summary>
    [SerializeField]
    private float _minimumHeight = -1.0f;
    
    /// <summary>
    /// How fast this creature can change directions.
    /// </summary>
    [SerializeField]
    private float _turnSpeed = 2.0f;
    
    /// <summary>
    /// How far the next waypoint should be in front of the creature.
    /// </summary>
    [SerializeField]
    private float _waypointDistance = 20.0f;
    
    /// <summary>
    /// The maximum height this creature can swim.
    /// </summary>
    [SerializeField]
    private float _maximumHeight;
    
    /// <summary>
    /// The minimum swimming speed.
    /// </summary>
    [SerializeField]
    private float _minimumSwimmingSpeed;
    
    /// <summary>
    /// The maximum swimming speed.
    /// </summary>
    [SerializeField]
    private float _maximumSwimmingSpeed;
    
    /// <summary>
    /// How large the creatures bounds should be. 
    /// Used in the SphereCast calculation.
    /// </summary>
    [SerializeField]
    private float _creatureBoundsSize = 0.2f;
    
    /// <summary>
    /// How random the waypoint angle should be in reletion to the
    /// creatures forward vector. 
    /// </summary>
    [Range(0.0f, 1.0f)]
    [SerializeField]
    private float _randomizedDirection = 0.4f;
    
    /// <summary>
    /// The FPS for the creature's swimming animation.
    /// </summary>
    [SerializeField]
    private float _animationSpeed = 1.0f;
    
    /// <summary>
    /// Stores the original turning speed. 
    /// </summary>
    private float _originalTurnSpeed;
    
    /// <summary>
    /// Stores the original creature waypoint distance.
    /// </summary>
    private float _originalWaypointDistance;
    
    /// <summary>
    /// Reference to the population list.
    /// This creature will be removed
    /// from the list if killed.
    /// </summary>
    private List<SeaCreature> _population;
    
    /// <summary>
    /// Gets the minimum height this creature can swim.
    /// </summary>
    /// <value>The height.</value>
    protected float MinimumHeight { get { return _minimumHeight; } }

    /// <summary>
    /// Gets or sets the turn speed.
    /// </summary>
    /// <value>The turn speed.</value>
    protected float TurnSpeed { get { return _turnSpeed; } set { _turnSpeed = value; } }
    
    /// <summary>
    /// Gets or sets the original turn speed.
    /// </summary>
    /// <value>The original turn speed.</value>
    protected float OriginalTurnSpeed { get { return _originalTurnSpeed; } set { _originalTurnSpeed = value; } }

    /// <summary>
    /// Gets or sets the waypoint distance.
    /// </summary>
    /// <value>The waypoint distance.</value>
    protected float WaypointDistance { get { return _waypointDistance; } set { _waypointDistance = value; } }
    
    /// <summary>
    /// Gets or sets the original waypoint distance.
    /// </summary>
    /// <value>The original waypoint distance.</value>
    protected float OriginalWaypointDistance { get { return _originalWaypointDistance; } set { _originalWaypointDistance = value; } }
    
    /// <summary>
    /// Gets the size of the creatures bounding box. Used for
    /// SphereCasts
    /// </summary>
    /// <value>The size of the creatures bounding box.</value>
    protected float CreatureBoundsSize { get { return _creatureBoundsSize; } }

    /// <summary>
    /// Gets or sets the population.
    /// </summary>
    /// <value>The population.</value>
    public List<SeaCreature> Population { get { return _population; } set { _population = value; } }    
    
    /// <summary>
    /// Reference to the the target position that this creature
    /// is currently swimming towards.
    /// </summary>
    private Vector3 _targetPosition;
    
    /// <summary>
    /// Gets the target position.
    /// </summary>
    /// <value>The target position.</value>
    public Vector3 TargetPosition { get { return _targetPosition; }
    
        // Only this class and its subclasses can redirect the creature.
        protected set
        {
            _targetPosition = value;
        }
    }
    
    /// <summary>
    /// The diameter of this creatures biome.
    /// </summary>
    private float _biomeDiameter;
    
    /// <summary>
    /// Gets or sets the diameter of the biome.
    /// </summary>
    /// <value>The diameter of the biome.</value>
    public float BiomeDiameter { get { return _biomeDiameter; } set { _biomeDiameter = value; } }
    
    /// <summary>
    /// Reference to the biome radius.
    /// </summary>
    private float _biomeRadius;
    
    /// <summary>
    /// Gets the biome radius.
    /// </summary>
    /// <value>The biome radius.</value>
    public float BiomeRadius { get { return _biomeRadius; } protected set { _biomeRadius = value; } }

    /// <summary>
    /// The layermask used for creature to creature collision detection.
    /// </summary>
    [SerializeField]
    private LayerMask _layermask;
    
    /// <summary>
    /// Gets or sets the layermask.
    /// </summary>
    /// <value>The layermask.</value>
    public LayerMask Layermask { get { return _layermask; } set { _layermask = value; } }

    /// <summary>
    /// Cached here by Awake, so the property below only looks it up if it is read before Awake or
    /// the cached component is gone.
    /// </summary>
    private Transform _transform;

    public Transform Transform
    {
        get
        {
            // Unity's bool test on objects is also false for destroyed components, not just for
            // null.
            if ((!_transform))
            {
                _transform = GetComponent<Transform>();
            }
            
            return _transform;
        }
    }
    
    /// <summary>
    /// Reference to the rigidbody. Used for movement calculation.
    /// </summary>
    private Rigidbody _rigidbody;
    
    /// <summary>
    /// Reference to the animation component.
    /// </summary>
    [SerializeField]
    private Animation _animation;
    
    /// <summary>
    /// Reference to the creatures interactive object component.
    /// Used to call animation events and play sound.
    /// </summary>
    private InteractiveObject _interactiveObject;
    
    /// <summary>
    /// Gets the interactive object for this creature.
    /// </summary>
    /// <value>The interactive object.</value>
    protected InteractiveObject InteractiveObject { get { return _interactiveObject; } }
    
    /// <summary>
    /// The length of the raycast used for collision detection.
    /// </summary>
    private float _raycastDistance;

    /// <summary>
    /// How fast this creature can swim.
    /// </summary>
    private float _swimmingSpeed;

    /// <summary>
    /// Stores the original creature speed.
    /// </summary>
    private float _originalSpeed;

    /// <summary>
    /// Gets the length of the raycast distance.
    /// </summary>
    /// <value>The length of the raycast distance.</value>
    protected float RaycastDistance { get { return _raycastDistance; } }

    /// <summary>
    /// Gets or sets the speed of the swimming.
    /// </summary>
    /// <value>The speed of the swimming.</value>
    protected float SwimmingSpeed { get { return _swimmingSpeed; } set { _swimmingSpeed = value; } }

    /// <summary>
    /// Gets the original swimming speed.
    /// </summary>
    /// <value>Original speed.</value>
    protected float OriginalSpeed { get { return _originalSpeed; } }

    /// <summary>
    /// Backing field to the biomes central point.
    /// </summary>
    private Vector3 _biomeCenter;
    
    /// <summary>
    /// Gets the biome center.
    /// </summary>
    /// <value>The biome center.</value>
    protected Vector3 BiomeCenter { get { return _biomeCenter; } }

    /// <summary>
    /// Reference to the creatures primary direction.
    /// </summary>
    private float _direction;
    
    /// <summary>
    /// Tells is this creature is currently in the bounds
    /// of its biome.
    /// </summary>
    private bool _inBounds;

    /// <summary>
    /// Gets a value indicating whether this instance is in bounds.
    /// </summary>
    /// <value><c>true</c> if this instance is in bounds; otherwise, <c>false</c>.</value>
    protected bool InBounds { get { return _inBounds; } }
    
    /// <summary>
    /// Set when the creature has left its biome, so that the
    /// next waypoint leads back towards the center.
    /// </summary>
    protected bool _test;

    /// <summary>
    /// Called by Unity on startup
    /// </summary>
    private void Awake() {
        //Initialize variables
        _interactiveObject = GetComponent< InteractiveObject >();
        _transform = GetComponent< Transform >();
        _rigidbody = GetComponent< Rigidbody >();
        
        //Randomize the swimming speed using a range set by the designers
        _swimmingSpeed = Random.Range(_minimumSwimmingSpeed, _maximumSwimmingSpeed);
        
        //Store the original speed as a reference
        _originalSpeed = _swimmingSpeed;
        
        //Store the original turn speed as a reference
        _originalTurnSpeed = _turnSpeed; 
        
        //Store the original waypoint distance as a reference
        _originalWaypointDistance = _waypointDistance;
        
        //Raycast distance is arbitrary at the moment
        _raycastDistance = Mathf.Max(1.0f, _swimmingSpeed * 2.0f);
        
        //Set the default biome diameter
        _biomeDiameter = 256f;
        // Derived only here. Setting BiomeDiameter later leaves the radius at 128 unless a
        // subclass sets BiomeRadius.
        _biomeRadius = _biomeDiameter * 0.5f;
        
        //Double check that there is an animation
        //component attached to this object and if so
        //adjust the speeds to the designers specifications.
        if(_animation)
        {
            //Base animation that doesn't support turning
            _animation[ "Swimming" ].speed = _animationSpeed;
            
            //Alternate animations that do support turning
            if(_animation[ "Swimming_Right" ] != null)
                _animation[ "Swimming_Right" ].speed = _animationSpeed;
            
            if(_animation[ "Swimming_Left" ] != null)
                _animation[ "Swimming_Left" ].speed = _animationSpeed;
            
            //Prioritized over everything else, including eating.
            if(_animation[ "TakeDamage" ] != null)
                _animation["TakeDamage"].layer = 2;
        }
    }

    /// <summary>
    /// Called by unity on the creatures initial update
    /// </summary>
    protected virtual void Start()
    {
        //Centerpoint of the biome
        _biomeCenter = new Vector3(_transform.parent.position.x, 0.0f, _transform.parent.position.z);
        
        //Attempt to select a random free starting position
        float accrueTime = 0.0f;
        
        // No frame passes inside this loop, so accrueTime grows by the same deltaTime each pass.
        // The two-second cap is really a count of tries, about 100 at a delta of 0.02.
        while(true)
        {
            //Randomly flip between + and -
            float value = (Random.value < 0.5f) ? 1f : -1f;
            
            //Place the creature in a random
            //position around its biome
            Vector3 spawnLoc = _biomeCenter + Random.insideUnitSphere * value * (_biomeRadius * 0.9f);
            
            //Clamp to the minimum height
            //and move to adjusted target position
            spawnLoc = ClampToBounds(spawnLoc);
            
            //Target position modifier allows for future expansion
            //on the ground or ocean height checks
            spawnLoc = TargetModifier(spawnLoc);
            
            _transform.position = spawnLoc;
            
            //If there is no object at the spawn position
            //generate a new waypoint and exit the loop
            if(!Physics.CheckSphere(_transform.position, _creatureBoundsSize, _layermask))
            {
                // The first target has to be built from the chosen spawn point. Without it Update
                // would steer towards the zero vector.
                NewWaypoint();
                break;
            }
            
            accrueTime += Time.deltaTime;
            
            if(accrueTime > 2.0f)
            {
                Debug.Log("SeaCreature:: Failed to find a valid starting position.");
                // Destroy only takes effect after this frame, so the break is needed to leave the
                // loop. The subscription below still runs, and OnDestroy removes it again.
                Destroy(gameObject);
                break;
            }
        }
        
        // Paired with the removal in OnDestroy. Without that, the event would keep calling into a
        // destroyed creature.
        Singleton<WorldRecenter>.Instance.RecenterWorld += RecenterWaypoints;
    }
    
    /// <summary>
    /// Lets the creatures unregister important delegates when removed from the world.
    /// </summary>
    private void OnDestroy()
    {
        // Only unsubscribes while the instance still tests true.
        if(Singleton<WorldRecenter>.Instance)
            Singleton<WorldRecenter>.Instance.RecenterWorld -= RecenterWaypoints;
    }

    /// <summary>
    /// The target is shifted by the recenter offset. The biome centre is read again from the
    /// parent, keeping y at 0.
    /// </summary>
    private void RecenterWaypoints(Vector3 position)
    {
        _targetPosition -= position;
        _biomeCenter = new Vector3(_transform.parent.position.x, 0.0f, _transform.parent.position.z);
    }
    
    /// <summary>
    /// Called by unity every frame
    /// </summary>
    private void Update()
    {
        //If we are loading a game we will want to return :)
        if(SaveManager.IsLoading) return;
        
        //If the distance between this sea creatures position
        //and its target position is close enough, generate a new waypoint.
        if((_transform.position - _targetPosition).magnitude < _swimmingSpeed)
        {
            // The reach radius equals the swimming speed, so a creature at speed 3 takes a new
            // waypoint once it is within 3 units.
            NewWaypoint();
        }

        //Check to see if this sea creature has
        //swam out of bounds or is about to collide
        //with something
        CheckBounds();
        // Runs after CheckBounds, so an obstacle hit overrides the return-to-centre target set in
        // the same frame.
        CheckCollisions();
        
        //Update sea creature animations
        UpdateAnimations();
    }

    /// <summary>
    /// Called by unity every fixed frame
    /// </summary>
    private void FixedUpdate()
    {
        //If we are loading a game return
        if(SaveManager.IsLoading) return;
        
        //Determine what position this creature is moving towards
        Vector3 velocity = _transform.forward * _swimmingSpeed * Time.deltaTime;

        //Move this sea creature in the specified direction
        //Using rigidbody movement and rotation
        _rigidbody.MoveRotation(Quaternion.Lerp(_transform.localRotation, Quaternion.LookRotation(_targetPosition - _transform.position), _swimmingSpeed * _turnSpeed * Time.deltaTime));
        // The creature always moves along its current forward and reaches the target only by
        // turning. The rotation lerp factor above is speed × turn speed × delta, e.g. 3 × 2 × 0.02
        // = 0.12 per step, and Unity clamps it to 1.
        _rigidbody.MovePosition(_rigidbody.position + velocity);
    }

    /// <summary>
    /// Check if this sea creature's last waypoint was out of bounds
    /// if so, enables the flag allowing for an adjusted waypoint
    /// to be opened to the center of the biome
    /// </summary>
    private void CheckBounds()
    {
        //Starts off assuming that this sea creature
        //is in its its bounds and then test
        //if this creatures waypoint is out of bounds,
        //if so return it back to its biome.
        _inBounds = true;
        
        //Check if this sea creature is 90% of the was to the biomes radius
        if((_transform.position - _biomeCenter ).magnitude > _biomeRadius * 0.9f)
        {
            //If so tell this creature it has gone out of bounds for the sake
            //of new waypoints. Also set the creatures target position to directly
            //in front of it and send it towards the middle of its biome.
            _inBounds = false;
            
            // The distance is measured in 3D from a centre at y 0, so depth counts towards
            // leaving. This is reset every frame while outside, and the height is not clamped
            // here.
            _targetPosition = (_transform.position + (_biomeCenter - _transform.position).normalized * _waypointDistance);
            _targetPosition.y = _minimumHeight;
            
            // Stays set until NewWaypoint consumes it, so the next waypoint is also aimed at the
            // centre.
            if(!_test)
                _test = true;
        }
    }
    
    /// <summary>
    /// Checks for collisions and generates waypoints near objects
    /// </summary>
    protected virtual void CheckCollisions()
    {
        //Sphere cast a ray in the direction of this sea creatures forward vector
        //if it hits anything the sea creature will turn 90 degrees and
        //generate a new waypoint.
        RaycastHit hit;
        
        // Probe length is max(1, speed × 2), e.g. 6 units at speed 3.
        bool result = Physics.SphereCast(new Ray(_transform.position, _transform.forward), _creatureBoundsSize, out hit, _raycastDistance, _layermask);
        
        //If the sphere cast hit something set the target position to
        //90 degress in any direction
        if(result)
        {
            // A positive angle about up turns forward to the creature's right, so obstacles are
            // always avoided to the right.
            Quaternion rot = Quaternion.AngleAxis(90, _transform.up);
            
            Vector3 fwd = rot * _transform.forward;
                      
            _targetPosition = _transform.position + fwd * _waypointDistance;
            _targetPosition = ClampToBounds(_targetPosition);
            // Order matters: TargetModifier sees the already clamped point and may move it past
            // the clamp.
            _targetPosition = TargetModifier(_targetPosition);
        }
    }
    
    /// <summary>
    /// Sets the creature's animation settings
    /// </summary>
    private void UpdateAnimations()
    {
        //If there is no animation component return
        if(!_animation) return;
        
        //Find the direction the creature is turning
        Vector3 localTarget = _transform.InverseTransformPoint(TargetPosition);
        
        // Reset on every call, so turn is only the angle to the target times 4 × deltaTime. At a
        // delta of 0.016, a 0.8 rad angle gives about 0.05, the threshold below. Negative values
        // mean the target is on the left.
        float turn = 0.0f;
        
        //Smooth out the calculated turn amount
        turn = Mathf.Lerp(turn, Mathf.Atan2(localTarget.x, localTarget.z), 4f * Time.deltaTime);
        
        //If the creature is turning left and there's a turning left animation,
        //play that animation
        if(turn < -0.05f && _animation[ "Swimming_Left" ] != null)
            _animation.CrossFade("Swimming_Left", 0.4f);
        
        //Else if the creature is turning right and there's a turning right animation
        //play that animation
        else if(turn > 0.05f && _animation[ "Swimming_Right" ] != null)
            _animation.CrossFade("Swimming_Right", 0.4f);
        
        //Otherwise play the base animation
        else
            _animation.CrossFade("Swimming", 0.4f);
    }

    /// <summary>
    /// Calculate a new waypoint based on mostly the current position, with
    /// a slight randomized/accute value. 
    /// Also some awkward behavior when dealing with catching up to the biome boundries
    /// </summary>
    protected virtual void NewWaypoint()
    {
        //Randomly negate spawn value
        float randomDirection = (Random.value < 0.5f) ? 1 : -1;
        
        //Store the direction of the creatures movement as a randomized vector
        Vector3 dir = Vector3.Lerp(_transform.forward, Random.insideUnitSphere * randomDirection, _randomizedDirection);
        
        //If this sea creature is outside of bounds, direct it towards the center of the biome
        if(_test)
        {
            // Measured from the last target, which CheckBounds set towards the centre. The flag is
            // cleared, so only one waypoint is redirected.
            dir = (_biomeCenter - _targetPosition).normalized;
            dir.y = _minimumHeight;
            
            _test = false;
        }
        
        //Compute the target position
        _targetPosition = _rigidbody.position + (dir * _waypointDistance);
        // The waypoint is built from the rigidbody position and then clamped before the modifier,
        // as in CheckCollisions.
        _targetPosition = ClampToBounds(_targetPosition);
        _targetPosition = TargetModifier(_targetPosition);
    }

    /// <summary>
    /// Clamps the supplied vector within the bounds of the maximum and minimum height
    /// </summary>
    /// <returns>The adjusted vector.</returns>
    /// <param name="point">The supplied vector.</param>
    protected Vector3 ClampToBounds(Vector3 point)
    {
        Vector3 result = point;

        // The lower limit is _maximumHeight and the upper limit is the smaller of the water height
        // and _minimumHeight. For example, with -30, -1 and water at 0, y ends up in [-30, -1].
        result.y = Mathf.Clamp(result.y, _maximumHeight, Mathf.Min(Singleton<Ocean>.Instance.WaterHeight, _minimumHeight));
        return result;
    }

    /// <summary>
    /// Hook for modifying the targets position - Also helps
    /// differentiate between different creatures in the future
    /// </summary>
    /// <returns>The altered position</returns>
    /// <param name="point">The unaltered position.</param>
    protected virtual Vector3 TargetModifier(Vector3 point)
    {
        // The base creature keeps the point unchanged.
        return point;
    }
}
