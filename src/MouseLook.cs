/*
 * Turns mouse deltas into accumulated pitch and yaw angles and eases the local rotation toward
 * them every Update. _axes selects pitch only, yaw only, or both. Pitch is clamped to
 * _minimumY.._maximumY whenever it updates. When clampView is set, the updated angles are also
 * held to the narrower interacting ranges and _clampedSmoothing replaces _smoothing. Start calls
 * LoadSettings, which overwrites the inspector smoothing, sensitivity and inversion values with
 * those from Options.InputSettings.
 */
using UnityEngine;

/// <summary>
/// <para> MouseLook rotates the transform based on the mouse delta. </para> 
/// <para> Minimum and Maximum values can be used to constrain the possible rotation. </para>
/// </summary>
[AddComponentMenu("Camera-Control/MouseLook")]
public class MouseLook : Singleton<MouseLook> 
{
    public enum RotationAxes 
    {
        MOUSE_XY = 0,
        MOUSE_X = 1,
        MOUSE_Y = 2
    }
    [SerializeField]
    private RotationAxes _axes = RotationAxes.MOUSE_XY;

    [SerializeField]
    private bool _clampView;
    [SerializeField]
    private float _smoothing = .5f;

    [SerializeField]
    private float _clampedSmoothing = 2f;

    [SerializeField]
    private float _sensitivityX = 5f;

    [SerializeField]
    private float _sensitivityY = 5f;

    [SerializeField]
    private float _interactingMinX = -10f;

    [SerializeField]
    private float _interactingMaxX = 10f;

    public float _interactingMinY = -10f;
    public float _interactingMaxY = 10f;

    [SerializeField]
    private float _minimumY = -85f;

    [SerializeField]
    private float _maximumY = 85f;

    [SerializeField]
    private bool _invertMouseY;

    /// <summary>
    /// Accumulated angles in degrees: _rotationY is pitch (Euler x) and _rotationX is yaw (Euler
    /// y).
    /// </summary>
    private float _rotationY;
    private float _rotationX;
    /// <summary>
    /// Only stored and returned in this class.
    /// </summary>
    private Vector3 _lookingAt;
    private Transform _transform;

    public bool clampView
    {
        set { _clampView = value; }
        get { return _clampView; }
    }

    public float rotationY
    {
        get { return _rotationY; }
    }

    public float rotationX
    {
        get { return _rotationX; }
    }

    public Vector3 lookingAt
    {
        get { return _lookingAt; }
        set { _lookingAt = value; }
    }

    // Use this for initialization

    void Start()
    {
        _transform = GetComponent<Transform>();
        LoadSettings();
    }

    public void LoadSettings()
    {
        // Example: a MouseSensitivity of 0.5 gives 2.5 + 2.5 = 5 on both axes, and a
        // MouseSmoothness of 0.25 gives 0.5.
        _smoothing = Options.InputSettings.MouseSmoothness*2f;
        _sensitivityX = 2.5f + (5f*Options.InputSettings.MouseSensitivity);
        _sensitivityY = 2.5f + (5f*Options.InputSettings.MouseSensitivity);
        _invertMouseY = (Options.InputSettings.InvertY);

        Debug.Log("MouseLook:: Loaded from settings.");
    }

    // Update is called once per frame

    public void Update()
    {
        float smoothing = _smoothing;
        Quaternion identity = Quaternion.identity;

        if (_axes == RotationAxes.MOUSE_Y)
        {
            float rot = (CInput.GetAxis("Mouse Y") * _sensitivityY);
            // By default the delta is subtracted: a positive Mouse Y lowers the Euler x angle,
            // which tilts the view up.
            _rotationY += _invertMouseY ? rot : -rot;
            // The remainder keeps the sign, so the clamp to the pitch limits that follows still
            // applies.
            _rotationY = _rotationY % 360.0F;
            _rotationY = Mathf.Clamp(_rotationY, _minimumY, _maximumY);

            if (_clampView)
            {
                smoothing = _clampedSmoothing;
                _rotationY = ClampAngle( _rotationY, _interactingMinY, _interactingMaxY);
            }

            if (_clampView)
            {
                // identity.eulerAngles.y is 0, so both branches aim at the same angle and differ
                // only in the smoothing used.
                _transform.localRotation = Quaternion.Lerp(
                    _transform.localRotation,
                    Quaternion.Euler((identity.eulerAngles.y + _rotationY), 0, 0),
                    Time.deltaTime * 10f / smoothing);
            }
            else
            {
                _transform.localRotation = Quaternion.Lerp(
                    _transform.localRotation,
                    Quaternion.Euler(_rotationY, 0, 0),
                    Time.deltaTime * 10f /smoothing);
            }
        }
        else if (_axes == RotationAxes.MOUSE_X)
        {
            _rotationX += (CInput.GetAxis("Mouse X") * _sensitivityX);
            // Wraps yaw, so 370 becomes 10 and -370 becomes -10; yaw has no limits unless
            // clampView is set.
            _rotationX = _rotationX % 360.0F;

            if (_clampView)
            {
                smoothing = _clampedSmoothing;
                _rotationX = ClampAngle(_rotationX, _interactingMinX, _interactingMaxX);
            }

            if (_clampView)
            {
                _transform.localRotation = Quaternion.Lerp(
                    _transform.localRotation,
                    Quaternion.Euler(0, (identity.eulerAngles.x + _rotationX), 0),
                Time.deltaTime * 10f / smoothing);
            }
            else 
            {
                _transform.localRotation = Quaternion.Lerp(
                    _transform.localRotation, 
                    Quaternion.Euler(0, _rotationX, 0), 
                    Time.deltaTime * 10f / smoothing);
            }
        }
        else if (_axes == RotationAxes.MOUSE_XY)
        {
            float rot = (CInput.GetAxis("Mouse Y") * _sensitivityY);
            _rotationY += _invertMouseY ? rot : -rot;
            _rotationY = _rotationY % 360.0F;
            _rotationY = Mathf.Clamp(_rotationY, _minimumY, _maximumY);

            _rotationX += (CInput.GetAxis("Mouse X") * _sensitivityX);
            _rotationX = _rotationX % 360.0F;

            if (_clampView)
            {
                smoothing = _clampedSmoothing;
                _rotationY = ClampAngle(_rotationY, _interactingMinY, _interactingMaxY);
                _rotationX = ClampAngle(_rotationX, _interactingMinX, _interactingMaxX);
            }

            // Pitch and yaw are combined with no roll.
            _transform.localRotation = Quaternion.Lerp(
                _transform.localRotation,
                Quaternion.Euler(_rotationY, _rotationX, 0),
                Time.deltaTime * 10f / smoothing);
        }
    }

    /// <summary>
    /// Shifts the angle by one turn when it lies beyond ±360, then clamps it. The callers pass
    /// values already reduced by % 360, so only the clamp takes effect: for example, 30 with a
    /// range of ±10 returns 10.
    /// </summary>
    private float ClampAngle(float angle, float min, float max)
    {
        if (angle < -360F)
        {
            angle += 360F;
        }
        if (angle > 360F)
        {
            angle -= 360F;
        }
        return Mathf.Clamp(angle, min, max);
    }
}
