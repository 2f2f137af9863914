/*
 * Keeps the scene's main, depth, edge, reflection and refraction cameras behind static accessors
 * on a singleton, and tracks whether the main camera is below the ocean surface. OnEnable caches
 * the main camera's transform and builds the camera array, so MainTransform and AllCameras stay
 * null until the component has been enabled. Every frame Update compares the main camera's height
 * with the Ocean singleton's WaterHeight and raises CameraEvent only when the underwater state
 * flips. InitializeHeight sets the state and raises the event whatever the previous state was, so
 * listeners can be given the current state once.
 */
using UnityEngine;

public class Cameras : Singleton<Cameras>
{
    public delegate void CameraEventHandler(bool underwater);
    /// <summary>
    /// Subscribers get true when the main camera goes below the water height and false when it
    /// comes back above it.
    /// </summary>
    public event CameraEventHandler CameraEvent;

    [SerializeField]
    private Camera _mainCamera;
    [SerializeField]
    private Camera _depthCamera;
    [SerializeField]
    private Camera _edgeCamera;
    [SerializeField]
    private Camera _reflectionCamera;
    [SerializeField]
    private Camera _refractionCamera;

    private Camera[] _allCameras;

    private Transform _mainCameraTransform;
    private bool _isUnderwater;

    public static Camera Main
    {
        get { return Singleton<Cameras>.Instance._mainCamera; }
    }

    public static Transform MainTransform
    {
        get { return Singleton<Cameras>.Instance._mainCameraTransform; }
    }

    public static Camera Depth
    {
        get { return Singleton<Cameras>.Instance._depthCamera; }
    }

    public static Camera Edge
    {
        get { return Singleton<Cameras>.Instance._edgeCamera; }
    }

    public static Camera Reflection
    {
        get { return Singleton<Cameras>.Instance._reflectionCamera; }
    }

    public static Camera Refraction
    {
        get { return Singleton<Cameras>.Instance._refractionCamera; }
    }

    public static bool IsUnderwater
    {
        get { return Singleton<Cameras>.Instance._isUnderwater; }
    }

    public static Camera[] AllCameras
    {
        get { return Singleton<Cameras>.Instance._allCameras; }
    }

    protected virtual void OnCameraEvent(bool underwater)
    {
        // Copies the delegate to a local first, so a handler removed between the null check and
        // the call cannot leave a null invocation.
        CameraEventHandler handler = CameraEvent;
        if (handler != null) handler(underwater);
    }

    void OnEnable()
    {
        _mainCameraTransform = _mainCamera.GetComponent<Transform>();
        // Order is fixed: main, depth, edge, reflection, refraction, and unassigned cameras stay
        // in the array as null entries.
        _allCameras = new Camera[] {_mainCamera, _depthCamera, _edgeCamera, _reflectionCamera, _refractionCamera};
    }

    void Update()
    {
        CheckHeight();
    }

    public void CheckHeight()
    {
        // Uses a strict comparison, so a camera exactly at the water height counts as above water.
        if (_mainCameraTransform.position.y < Singleton<Ocean>.Instance.WaterHeight)
        {
            if (IsUnderwater == false)
            {
                _isUnderwater = true;
                OnCameraEvent(_isUnderwater);
            }
        }
        else
        {
            if (IsUnderwater == true)
            {
                _isUnderwater = false;
                OnCameraEvent(_isUnderwater);
            }
        }
    }

    /// <summary>
    /// Unlike CheckHeight, this raises CameraEvent even when the state has not changed, for example
    /// to push the starting state to newly subscribed listeners.
    /// </summary>
    public void InitializeHeight()
    {
        if (_mainCameraTransform.position.y < Singleton<Ocean>.Instance.WaterHeight)
        {
            _isUnderwater = true;
            OnCameraEvent(_isUnderwater);
        }
        else
        {
            _isUnderwater = false;
            OnCameraEvent(_isUnderwater);
        }
    }
}
