// Replacement for the Sunshine shadow plug-in (renderer, not available): Sunshine and SunshineCamera are plain MonoBehaviours keeping the values set on them; no shadow maps are drawn.
using UnityEngine;

public enum SunshineShadowFilters
{
	Hard,
	PCF2x2,
	PCF3x3,
}

public enum SunshineLightResolutions
{
	LowResolution,
	MediumResolution,
	HighResolution,
}

public enum SunshineShaderSets
{
	DesktopShaders,
	MobileShaders,
}

public class Sunshine : MonoBehaviour
{
	/// <summary>
	/// The last Sunshine component woken.
	/// </summary>
	public static Sunshine Instance;

	public Light SunLight;
	public Texture2D OvercastTexture;
	public int CustomCascadeCount = 4;
	public float CustomLightDistance = 40f;
	public int CustomLightmapResolution = 2048;
	public SunshineLightResolutions LightmapResolution = SunshineLightResolutions.HighResolution;
	public SunshineShadowFilters ShadowFilter = SunshineShadowFilters.PCF2x2;
	public SunshineShaderSets ShaderSet = SunshineShaderSets.DesktopShaders;

	bool mShadowsDisabled;

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		if (Instance == this) Instance = null;
	}

	/// <summary>
	/// Turns the shadows off (they are never drawn here).
	/// </summary>
	public void DisableShadows()
	{
		mShadowsDisabled = true;
	}
}

public class SunshineCamera : MonoBehaviour
{
}
