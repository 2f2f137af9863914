/*
 * Renders a disabled camera into its own 256×256 render texture, and only when Render is called;
 * Target exposes that texture so it can be displayed elsewhere. Start creates the texture, so
 * Target is null and Render draws nowhere until Start has run.
 */
using UnityEngine;

/// <summary>
/// Watch camera.
/// </summary>
[RequireComponent(typeof(Camera))]
public class WatchCamera : MonoBehaviour
{
	private RenderTexture _target;

	private Camera _camera;

	#region Properties

	/// <summary>
	/// Gets the target.
	/// </summary>
	/// <value>The target.</value>
	public RenderTexture Target
	{
		get { return _target; }
	}

	#endregion

	#region MonoBehaviour

	void Start()
	{
		_target = new RenderTexture(256, 256, 0);
		_target.anisoLevel = 9;
		_target.filterMode = FilterMode.Trilinear;
		_target.useMipMap = false;
		_camera = GetComponent<Camera>();
		_camera.targetTexture = _target;
		// Disabled so the camera draws only on explicit Render calls, not every frame.
		_camera.enabled = false;
	}

	void OnDestroy()
	{
		// Detached before the texture is destroyed so the camera keeps no reference to it.
		_camera.targetTexture = null;
		BravaNia.Destroy(_target);
	}

	#endregion

	#region Functions

	/// <summary>
	/// Render this instance.
	/// </summary>
	public void Render()
	{
		_camera.Render();
	}

	#endregion
}
