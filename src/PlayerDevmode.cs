using UnityEngine;

public class PlayerDevmode : Singleton<PlayerDevmode>
{
    public bool InFlyMode
    {
        get { return _inFlyMode; }
    }

    public KeyCode toggleMode = KeyCode.G;
    public KeyCode flyUp = KeyCode.E;
    public KeyCode flyDown = KeyCode.Q;

    public float minFlySpeed = 2.0f;
    public float nrmFlySpeed = 6.0f;
    public float maxFlySpeed = 15.0f;

    public bool startInFlyMode;

    //Internals
    PlayerMovement _playerMovement;
    float curSpeed;

    bool _inFlyMode;
    Transform _camera;

    CapsuleCollider _capsuleCollider;
    Rigidbody _rigidbody;

    // Use this for initialization
    void Start()
    {
        _camera = Cameras.MainTransform;
        _rigidbody = GetComponent<Rigidbody>();
        _capsuleCollider = GetComponent<CapsuleCollider>();

        _playerMovement = GetComponent<PlayerMovement>();
        if (startInFlyMode)
            SwitchModes();
    }

    void FixedUpdate()
    {
        if (!_inFlyMode)
            return;

        //Get the X/Z Movement of the Player
        float inputX = CInput.GetAxis("Horizontal");
        float inputY = CInput.GetAxis("Vertical");

        // LeftControl is checked last, so slow mode wins over sprint when both are held.
        curSpeed = nrmFlySpeed;
        if (CInput.GetKey("Sprint"))
            curSpeed = maxFlySpeed;
        if (Input.GetKey(KeyCode.LeftControl))
            curSpeed = minFlySpeed;

        Vector3 forceVector = new Vector3(inputX, 0, inputY);

        //Make the force vector relative to the camera instead of the global object.
        forceVector = _camera.TransformDirection(forceVector);

        //Get the up/Down movement of the player
        if (Input.GetKey(flyUp))
            forceVector += Vector3.up;
        else if (Input.GetKey(flyDown))
            forceVector += -Vector3.up;

        // Diagonal input combined with vertical input is not normalised, so combined movement goes
        // faster than curSpeed.
        forceVector *= curSpeed;

        Vector3 currentVel = _rigidbody.velocity;

        //Set the force to achieve the desired velocity.
        Vector3 velocityChange = (forceVector - currentVel);

        // VelocityChange with the difference sets the velocity to the target in a single step.
        // Letting go of the input stops the player at once.
        _rigidbody.AddForce(velocityChange, ForceMode.VelocityChange);
    }

    public void SwitchModes()
    {
        if (!_inFlyMode)
        {
            // The collider is turned off to allow flying through geometry. PlayerMovement turns
            // gravity back on once fly mode has ended.
            _capsuleCollider.enabled = false;
            _rigidbody.useGravity = false;
            _playerMovement.flyMode = true;
            _playerMovement.falling = false;
            _playerMovement.grounded = false;
            _playerMovement.inWater = false;
            _playerMovement.activePlatform = null;
            _playerMovement.activeLadder = null;

            _inFlyMode = true;

        }
        else if (_inFlyMode)
        {
            if (!_capsuleCollider.enabled)
                _capsuleCollider.enabled = true;
            _playerMovement.activeLadder = null;
            _playerMovement.activePlatform = null;
            _playerMovement.flyMode = false;
            _inFlyMode = false;
        }
    }
}
