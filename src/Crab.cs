/*
 * Drives one wandering crab: it starts in Explore, heads for a random point near home, goes Idle
 * on arrival and returns to Explore after a random wait. UpdateMovement turns it toward the target
 * each frame, and FixedUpdate pushes the rigidbody forward. While the crab is dragged, both skip
 * steering and FixedUpdate makes the body heavy and unconstrained. Waypoints shift with each world
 * recenter.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Crab : StateMachine<Crab>
{
    private InteractiveObject_FOOD _interactiveObject;
    private CrabSpawner _crabSpawner;

    public CrabSpawner CrabSpawner
    {
        get { return _crabSpawner; }
        set { _crabSpawner = value; }
    }

    [HideInInspector]
    public int _crabAge = 1;
    /// <summary>
    /// Upper bound on wander radius; NewExploreWaypoint uses the smaller of this and _crabAge, so a
    /// crab of age 3 roams within 3 units and any crab past 10 within 10.
    /// </summary>
    private float _wanderRange = 10;

    private CharacterController controller;
    public Animation anim;
    private Crab.BehaviourState _behaviourState = Crab.BehaviourState.Idle;
    [HideInInspector]
    public Transform home;
    private Transform _player;
    private Transform _transform;
    private Rigidbody _rigidbody;
    [HideInInspector]
    public bool female;

    //Movement variables
    private Vector3 _movementTarget;
    private float _stuckWaypointTime;

    //Speed variables
    private float _controllerSpeed = 1;
    private float _currentSpeed = 1;
    private float walkSpeed = 4f;

    private float turnSpeed = 2.5f;

    //How long to wait before a new destination is sat
    private float _waitTime = 1;

    private float _randomClapTime = 3;

    private float _idleTime = 0;
    private float _lastclapTime = 0;
    private bool _idling = false;

    #region CrabStates
    public enum BehaviourState
    {
        Idle,
        Explore,
        PickedUp
    }
    #endregion

    #region Unity Methods
    void Awake()
    {
        _interactiveObject = GetComponent<InteractiveObject_CRAB>();
        _interactiveObject.CanPickup = false;

        _transform = GetComponent<Transform>();
        _rigidbody = GetComponent<Rigidbody>();

        _rigidbody.freezeRotation = true;
        _rigidbody.mass = .01f;
        if (anim)
        {
            anim.wrapMode = WrapMode.Loop;
            anim["Death"].wrapMode = WrapMode.Once;
        }
    }

    void Start()
    {
        _player = Singleton<PlayerMovement>.Instance.GetComponent<Transform>();
        Singleton<WorldRecenter>.Instance.RecenterWorld += RecenterWaypoints;
        // Without an assigned home the crab uses its own transform, so later waypoints are picked
        // around wherever it is at the time.
        if (home == null)
        {
            home = _transform;
        }
        currentState = BehaviourState.Explore;
    }

    void OnDestroy()
    {
        //Hack to make sure we exit out correctly
        if (Singleton<WorldRecenter>.Instance)
        {
            Singleton<WorldRecenter>.Instance.RecenterWorld -= RecenterWaypoints;
        }
    }

    #endregion Unity Methods

    #region World methods
    /// <summary>
    /// Keeps the target at the same spot relative to the moved world: a target at (100, 0, 50) with
    /// a shift of (100, 0, 0) becomes (0, 0, 50).
    /// </summary>
    void RecenterWaypoints(Vector3 position)
    {
        _movementTarget -= position;
    }
    #endregion

    #region state methods
    void UpdateMovement()
    {
        if (SaveManager.IsLoading == true) { return; }

        if (_interactiveObject.IsDragging == true) { return; }

        _controllerSpeed = _rigidbody.velocity.magnitude;

        if (!_idling)
        {
            // Flattening the target to the crab's own height keeps LookRotation level, so the crab
            // turns only around its vertical axis.
            _movementTarget = new Vector3(_movementTarget.x, _transform.position.y, _movementTarget.z);
            _transform.rotation = Quaternion.Lerp(_transform.rotation, Quaternion.LookRotation(_movementTarget - _transform.position), turnSpeed * Time.deltaTime);
        }
        if (anim != null)
        {
            //Set the animation state
            if (_controllerSpeed >= .1f)
            {
                // Walk playback runs from 2 to 4: a speed of 0.5 clamps to 1 and gives 2, 1.5
                // gives 3, and anything above 2 gives 4.
                anim["Walk"].speed = Mathf.Max(2 * (Mathf.Clamp(_controllerSpeed, 1f, 2f)), 2f);
                anim.CrossFade("Walk");
            }
            else
            {
                anim.CrossFade("Idle");
            }
            _lastclapTime += Time.deltaTime;
            if (_lastclapTime > _randomClapTime)
            {
                _lastclapTime = 0;
                _randomClapTime = Random.Range(5, 20);
            }
        }
    }

    void FixedUpdate()
    {
        if (SaveManager.IsLoading == true) { return; }

        if (_interactiveObject.IsDragging == true)
        {
            // Mass doubles as a flag, so the body settings change once per switch between dragged
            // and free rather than on every physics step.
            if(_rigidbody.mass != 1)
            {
                _rigidbody.mass = 1;
                _rigidbody.constraints = RigidbodyConstraints.None;
            }
            
            return;
        }

        if (_rigidbody.mass != .01f)
        {
            _rigidbody.mass = .01f;
            _rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
        }


        if (!_idling)
        {
            _rigidbody.AddForce(_transform.forward * _currentSpeed, ForceMode.Acceleration);
        }
    }

    IEnumerator Idle_EnterState()
    {
        _idling = true;
        _idleTime = 0;
        _waitTime = Random.Range(3, 20);
        yield break;
    }
    void Idle_Update()
    {
        _idleTime += Time.deltaTime;

        // While idling, UpdateMovement skips turning and only keeps the animation in step with the
        // body's speed.
        UpdateMovement();

        if (_idleTime > _waitTime)
        {
            currentState = BehaviourState.Explore;
        }
    }
    IEnumerator Idle_ExitState()
    {
        _idling = false;
        yield break;
    }

    IEnumerator Explore_EnterState()
    {
        NewExploreWaypoint();
        _currentSpeed = walkSpeed;
        yield break;
    }


    void Explore_Update()
    {
        //Where were going - where we are
        Vector2 dist = new Vector2(_movementTarget.x, _movementTarget.z) - new Vector2(_transform.position.x, _transform.position.z);

        // Distance is measured on the horizontal plane only, so a target above or below the crab
        // still counts as reached within 1 unit.
        if (dist.magnitude < 1f)
        {
            currentState = BehaviourState.Idle;
        }

        _stuckWaypointTime += Time.deltaTime;
        // After 20 seconds without reaching the target a new waypoint is picked, and this frame
        // skips the movement update.
        if (_stuckWaypointTime > 20)
        {
            NewExploreWaypoint();
            _stuckWaypointTime = 0;
        }
        else
        {
            UpdateMovement();
        }
    }

    void NewExploreWaypoint()
    {
        _stuckWaypointTime = 0;
        _movementTarget = home.transform.position + Random.insideUnitSphere * Mathf.Min(_crabAge, _wanderRange);
    }
    #endregion

    /// <summary>
    /// Lets the body tumble, plays the one-shot death animation and takes the crab out of its
    /// spawner's list and gender counts.
    /// </summary>
    public void Kill()
    {
        _rigidbody.mass = 1;
        _rigidbody.constraints = RigidbodyConstraints.None;
        anim.CrossFade("Death");
        if (_crabSpawner)
        {
            _crabSpawner.RemoveCrab(this);
        }
    }
}
