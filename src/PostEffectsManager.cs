/*
 * Keeps the main camera's post effects and Unity quality settings in line with the saved graphics
 * options and with whether the camera is underwater. Awake sets up depth textures and finds each
 * effect component once. It then applies the saved options through the private setters and
 * subscribes TogglePostEffects to the camera event, which OnDestroy removes again. The cached
 * components are shared state, so GetPostEffects must fill them before LoadSavedOptions or
 * TogglePostEffects reads them. LoadSavedOptions is public so the saved options can be applied
 * again after they change.
 */
using UnityEngine;
using System;
using Prinelix.Reflection;
using Prinelix.Utility;
using Prinelix.PostEffects;

public class PostEffectsManager : Singleton<PostEffectsManager>
{
    //--------  Fields  --------//

    private bool _above;
    /// <summary>
    /// Effect components are looked up once in GetPostEffects and may be null if missing.
    /// TogglePostEffects and several setters check them before use.
    /// </summary>
    private FXAA _FXAAEffect;
    private SMAA _SMAAEffect;
    private Sunshine _sunshineEffect;
    private SunshineCamera _sunshineCameraEffect;
    private Sunshafts _sunShaftsEffect;
    private BravaNiaVolumetricFog _volumetricFogEffect;
    private BravaNiaGodRays _godRays;
    private BravaNiaCausticsOverlay _causticOverlay;
    private SENaturalBloomAndDirtyLens _seBloomEffect;
    private bool _lensEffects;

    //--------  Unity Methods  --------//

    void Awake()
    {
        // Depth is assigned first and DepthNormals is OR-ed in, so the main camera renders both
        // textures for the effects to sample.
        Cameras.Main.depthTextureMode = DepthTextureMode.Depth;
        Cameras.Main.depthTextureMode |= DepthTextureMode.DepthNormals;
        Cameras.Main.layerCullSpherical = true;
        Cameras.Depth.layerCullSpherical = true;

        // Must come before LoadSavedOptions, because the setters work on the components cached
        // here.
        GetPostEffects();
        LoadSavedOptions();

        // From here on, every underwater or above-water change reported by Cameras swaps the
        // effect set.
        Cameras.Instance.CameraEvent += TogglePostEffects;
    }

    void Start()
    {
        // Starts in the above-water state for these two effects until the first camera event
        // arrives.
        _causticOverlay.enabled = false;
        _godRays.enabled = false;
    }

    void OnDestroy()
    {
        // The Unity object check is false when Cameras has already been destroyed during teardown,
        // so there is nothing left to unsubscribe from.
        if (Cameras.Instance)
        {
            Cameras.Instance.CameraEvent -= TogglePostEffects;
        }
    }

    //--------  Methods  --------//

    private void GetPostEffects()
    {
        // Sunshine comes from its own instance, while every other effect is taken from the main
        // camera's components.
        _sunshineEffect = Sunshine.Instance;
        // Each lookup only logs a missing component and carries on, leaving that field null.
        if (!_sunshineEffect)
        {
            Debug.LogError("PostEffectsManager::GetPostEffects:: No Sunshine component found.", this);
        }

        _sunshineCameraEffect = Cameras.Main.GetComponent<SunshineCamera>();
        if (!_sunshineCameraEffect)
        {
            Debug.LogError("PostEffectsManager::GetPostEffects:: No Sunshine Camera component found.", this);
        }

        _godRays = Cameras.Main.GetComponent<BravaNiaGodRays>();
        if (!_godRays)
        {
            Debug.LogError("PostEffectsManager::GetPostEffects(): ", this);
        }

        _causticOverlay = Cameras.Main.GetComponent<BravaNiaCausticsOverlay>();
        if (!_causticOverlay)
        {
            Debug.LogError("PostEffectsManager::GetPostEffects(): ", this);
        }

        _SMAAEffect = Cameras.Main.GetComponent<SMAA>();
        if (!_SMAAEffect)
        {
            Debug.LogError("PostEffectsManager::GetPostEffects(): ", this);
        }

        _FXAAEffect = Cameras.Main.GetComponent<FXAA>();
        if (!_FXAAEffect)
        {
            Debug.LogError("PostEffectsManager::GetPostEffects(): ", this);
        }
        
        _seBloomEffect = Cameras.Main.GetComponent<SENaturalBloomAndDirtyLens>();
        if (!_seBloomEffect)
        {
            Debug.LogError("PostEffectsManager::GetPostEffects(): ", this);
        }

        _volumetricFogEffect = Cameras.Main.GetComponent<BravaNiaVolumetricFog>();
        if (!_volumetricFogEffect)
        {
            Debug.LogError("PostEffectsManager::GetPostEffects(): ", this);
        }

        _sunShaftsEffect = Cameras.Main.GetComponent<Sunshafts>();
        if (!_sunShaftsEffect)
        {
            Debug.LogError("PostEffectsManager::GetPostEffects(): ", this);
        }
    }

    public void LoadSavedOptions()
    {
        // Each call reads one value from Options.GraphicsSettings and pushes it straight into the
        // engine or an effect.
        SetFixedFrameRate(Options.GraphicsSettings.FixedFrameRate);
        SetVerticalSync(Options.GraphicsSettings.VerticalSync);
        SetFullScreen(Options.GraphicsSettings.FullScreen);
        SetFieldOfView(Options.GraphicsSettings.FieldOfView);
        SetDrawDistance(Options.GraphicsSettings.DrawDistance);
        SetTextureQuality(Options.GraphicsSettings.TextureQuality);
        SetShadowQuality(Options.GraphicsSettings.ShadowQuality);
        SetShaderQuality(Options.GraphicsSettings.ShaderQuality);
        SetAntialiasing(Options.GraphicsSettings.Antialiasing);
        SetBloom(Options.GraphicsSettings.Bloom);
        SetLensEffects(Options.GraphicsSettings.LensEffects);
        SetCaustics(Options.GraphicsSettings.Caustics);
    }

    private void TogglePostEffects(bool underwater)
    {
        // The underwater branch turns off the Depth and Edge cameras and sun shafts, and turns on
        // caustics and god rays. The other branch reverses each of these steps.
        if (underwater)
        {
            Cameras.Main.backgroundColor = Ocean.Instance.currentUnderwaterColor;
            Cameras.Depth.enabled = false;
            Cameras.Edge.enabled = false;

            if (_sunShaftsEffect)
            {
                _sunShaftsEffect.enabled = false;
            }

            if (_causticOverlay)
            {
                _causticOverlay.enabled = true;
            }

            if (_godRays)
            {
                _godRays.enabled = true;
            }

            // The keyword being left is disabled before the other is enabled, so shaders see only
            // one of WATER_ABOVE and WATER_BELOW at a time.
            Shader.DisableKeyword("WATER_ABOVE");
            Shader.EnableKeyword("WATER_BELOW");
         }
        else
        {
            Cameras.Main.backgroundColor = Color.black;
            Cameras.Depth.enabled = true;
            Cameras.Edge.enabled = true;

            if (_sunShaftsEffect)
            {
                _sunShaftsEffect.enabled = true;
            }

            if (_causticOverlay)
            {
                _causticOverlay.enabled = false;
            }

            if (_godRays)
            {
                _godRays.enabled = false;
            }

            Shader.DisableKeyword("WATER_BELOW");
            Shader.EnableKeyword("WATER_ABOVE");
        }
    }

    private void SetFixedFrameRate(Quality_FixedFrameRate fixedFrameRate)
    {
        // OFF returns early and leaves Application.targetFrameRate at whatever it already was.
        if (fixedFrameRate == Quality_FixedFrameRate.OFF)
        {
            return;
        }
        // The frame rate is parsed from the enum's description text. A description such as "45
        // FPS" splits to "45" and gives 45, and a first word that isn't a number changes nothing.
        string v = TypeUtilities.GetDescriptionAttribute(fixedFrameRate);
        string[] parts = v.Split(' ');
        int value;
        if (int.TryParse(parts[0], out value))
        {
            // The range is 30 to 90 inclusive. A parsed 120 is logged and replaced by 60.
            if (value < 30 || value > 90)
            {
                Debug.LogError("EffectsManager::SetFixedFrameRate(): " +
                    "Something went wrong. Saved frame rate value was out of bounds." +
                    "Frame rate is now set to 60 FPS.");
                value = 60;
            }
            else
            {
                Debug.Log("EffectsManager::SetFixedFrameRate(): " +
                    "Application target frame rate set at [" + value +
                    "] frames per second.");
            }
            Application.targetFrameRate = value;
        }
    }

    private void SetVerticalSync(Quality_VerticalSync verticalSync)
    {
        // vSyncCount is the number of vertical blanks Unity waits between frames. Any other value
        // leaves the current count as it is.
        switch (verticalSync)
        {
            
            case Quality_VerticalSync.TWO_FRAMES:
                QualitySettings.vSyncCount = 2;
                break;
                
            case Quality_VerticalSync.ONE_FRAME:
                QualitySettings.vSyncCount = 1;
                break;
                
            case Quality_VerticalSync.OFF:
                QualitySettings.vSyncCount = 0;
                break;

        }
    }

    private void SetFullScreen(bool fullscreen)
    {

    }

    private void SetFieldOfView(float view)
    { 
        // Maps a saved 0 to 1 fraction onto 60 to 90 degrees. For example 0.5 gives 75 and 1 gives
        // 90, while 1.2 gives 96, which is logged and set to 75.
        float v = 60 + (view * 30);

        if (v < 60 || v > 90)
        {
            Debug.LogError("PostEffectsManager::SetFieldOfView(): " +
                "Something went wrong. Saved field of view value was out of bounds." +
                "Field of view is now set to 75.0");
            v = 75.0f;
        }

        // All cameras get the same value so they keep matching views.
        foreach(Camera camera in Cameras.AllCameras)
        {
            camera.fieldOfView = v;
        }
    }

    private void SetDrawDistance(Quality_DrawDistance drawDistance)
    {
        
    }

    private void SetTextureQuality(Quality_LOW_ULTRA textureQuality)
    {
        // A masterTextureLimit of 1 drops the top mipmap level, which halves texture resolution
        // for LOW and MEDIUM. Other values leave the limit unchanged.
        switch (textureQuality)
        {
            case Quality_LOW_ULTRA.LOW:
            case Quality_LOW_ULTRA.MEDIUM:
                QualitySettings.masterTextureLimit = 1;
                break;
            case Quality_LOW_ULTRA.HIGH:
            case Quality_LOW_ULTRA.ULTRA:
                QualitySettings.masterTextureLimit = 0;
                break;

        }
    }

    private void SetShadowQuality(Quality_OFF_ULTRA shadowQuality)
    {
        // Unity's own cascades and shadow distance are zeroed on every call, so shadows come only
        // from the Sunshine components set below.
        QualitySettings.shadowProjection = ShadowProjection.CloseFit;
        QualitySettings.shadowCascades = 0;
        QualitySettings.shadowDistance = 0.0f;

        switch (shadowQuality)
        {
            // OFF turns the Sunshine components off and zeroes their cascade, distance and
            // lightmap values. The other levels enable both components and differ only in cascade
            // count, light distance, resolution, filter and shader set.
            case Quality_OFF_ULTRA.OFF:
                _sunshineEffect.DisableShadows();
                _sunshineEffect.enabled = false;
                _sunshineCameraEffect.enabled = false;
                _sunshineEffect.CustomCascadeCount = 0;
                _sunshineEffect.CustomLightDistance = 0.0f;
                _sunshineEffect.CustomLightmapResolution = 0;
                _sunshineEffect.ShadowFilter = SunshineShadowFilters.Hard;
                break;
            case Quality_OFF_ULTRA.LOW:
                _sunshineEffect.enabled = true;
                _sunshineCameraEffect.enabled = true;
                _sunshineEffect.CustomCascadeCount = 1;         
                _sunshineEffect.CustomLightDistance = 20.0f;
                _sunshineEffect.LightmapResolution = SunshineLightResolutions.HighResolution;
                _sunshineEffect.ShadowFilter = SunshineShadowFilters.PCF2x2;
                _sunshineEffect.ShaderSet = SunshineShaderSets.MobileShaders;
                break;
            case Quality_OFF_ULTRA.MEDIUM:
                _sunshineEffect.enabled = true;
                _sunshineCameraEffect.enabled = true;
                _sunshineEffect.CustomCascadeCount = 2;           
                _sunshineEffect.CustomLightDistance = 30.0f;
                _sunshineEffect.LightmapResolution = SunshineLightResolutions.HighResolution;
                _sunshineEffect.ShadowFilter = SunshineShadowFilters.PCF3x3;
                _sunshineEffect.ShaderSet = SunshineShaderSets.DesktopShaders;
                break;
            case Quality_OFF_ULTRA.HIGH:
                _sunshineEffect.enabled = true;
                _sunshineCameraEffect.enabled = true;
                _sunshineEffect.CustomCascadeCount = 4;
                _sunshineEffect.CustomLightDistance = 30.0f;
                _sunshineEffect.LightmapResolution = SunshineLightResolutions.MediumResolution;
                _sunshineEffect.ShadowFilter = SunshineShadowFilters.PCF3x3;
                _sunshineEffect.ShaderSet = SunshineShaderSets.DesktopShaders;
                break;
            case Quality_OFF_ULTRA.ULTRA:
                _sunshineEffect.enabled = true;
                _sunshineCameraEffect.enabled = true;
                _sunshineEffect.CustomCascadeCount = 4;
                _sunshineEffect.CustomLightDistance = 40.0f;
                _sunshineEffect.LightmapResolution = SunshineLightResolutions.HighResolution;
                _sunshineEffect.ShadowFilter = SunshineShadowFilters.PCF3x3;
                _sunshineEffect.ShaderSet = SunshineShaderSets.DesktopShaders;
                break;
        }
    }

    private void SetShaderQuality(Quality_LOW_ULTRA shaders)
    {
        // The keyword is chosen by the saved preset. LAPTOP enables SHADER_QUALITY_LAPTOP and any
        // other preset enables SHADER_QUALITY_HIGH, with the other four keywords disabled so that
        // exactly one is on.
        Quality_Preset preset = Options.GraphicsSettings.Preset;
        switch (preset)
        {
            case Quality_Preset.LAPTOP:
                Shader.EnableKeyword("SHADER_QUALITY_LAPTOP");
                Shader.DisableKeyword("SHADER_QUALITY_LOW");
                Shader.DisableKeyword("SHADER_QUALITY_MEDIUM");
                Shader.DisableKeyword("SHADER_QUALITY_HIGH");
                Shader.DisableKeyword("SHADER_QUALITY_ULTRA");
                break;

            default:
                Shader.EnableKeyword("SHADER_QUALITY_HIGH");
                Shader.DisableKeyword("SHADER_QUALITY_LAPTOP");
                Shader.DisableKeyword("SHADER_QUALITY_LOW");
                Shader.DisableKeyword("SHADER_QUALITY_MEDIUM");
                Shader.DisableKeyword("SHADER_QUALITY_ULTRA");
                break;
        }
    }

    private void SetAntialiasing(Quality_Antialiasing antialiasing)
    {
        switch (antialiasing)
        {
            // Although it is written first, default only catches values other than SMAA and OFF,
            // and those use FXAA.
            default:
                if (_SMAAEffect)
                {
                    _SMAAEffect.enabled = false;
                }
                if (_FXAAEffect)
                {
                    _FXAAEffect.enabled = true;
                }
                break;
            case Quality_Antialiasing.SMAA:
                if (_SMAAEffect)
                {
                    _SMAAEffect.enabled = true;
                }
                if (_FXAAEffect)
                {
                    _FXAAEffect.enabled = false;
                }
                break;
            case Quality_Antialiasing.OFF:
                if (_SMAAEffect)
                {
                    _SMAAEffect.enabled = false;
                }
                if (_FXAAEffect)
                {
                    _FXAAEffect.enabled = false;
                }
                break;

        }
    }

    private void SetAmbientOcclusion(Quality_OFF_ULTRA ambientOcclusion)
    {
    }

    private void SetMotionBlur(Quality_OFF_ULTRA motionBlur)
    {
       
    }

    private void SetBloom(bool bloom) 
    {
        if (_seBloomEffect)
        {
            _seBloomEffect.enabled = bloom;
        }
    }

    private void SetLensEffects(bool lensEffects)
    {
        // During the intro lens effects are always stored as off, whatever the saved option says.
        if (Game.State == GameState.INTRO)
        {
            lensEffects = false;
        }

        _lensEffects = lensEffects;
    }

    private void SetCaustics(bool caustics)
    {
        // The caustics option goes to the volumetric fog effect, not to the caustics overlay that
        // TogglePostEffects switches on underwater.
        if (_volumetricFogEffect)
        {
            _volumetricFogEffect.SetCaustics(caustics);
        }
    }
}
