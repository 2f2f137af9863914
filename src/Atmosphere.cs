/*
 * Runs the scene's sky, sun and moon lights, calendar and climate values from one component. Awake
 * turns the inscatter 2D texture into a 3D lookup table and binds it to the sky, BRDF and ocean
 * materials. It then renders the sky once per hour to bake a 24-pixel ambient color strip, picks a
 * random start month and day, and rebuilds the yearly temperature curves. Each Update follows the
 * camera, advances the clock, derives temperature and humidity, places the sun and moon, switches
 * which one lights the scene and publishes sky values as global shader properties. Save and Load
 * carry the clock and calendar across sessions.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

using Prinelix;
using Prinelix.Serialization.Json;

public class Atmosphere : Singleton<Atmosphere>, ISaveable {
    /// <summary>
    /// One light source, the sun or the moon, grouped with the renderer drawn for it and the camera
    /// effects tied to it, so that all three can be switched on and off together.
    /// </summary>
    [Serializable]
    public class Illuminary {
        [SerializeField]
        private GameObject _gameObject;
        /// <summary>
        /// Cache filled lazily by the Transform property from _gameObject.
        /// </summary>
        private Transform _transform;
        public Light Light;
        public Renderer Renderer;
        /// <summary>
        /// Full intensity that CalculateSunAndMoonColor fades the light up to after the source
        /// rises.
        /// </summary>
        [Range(0.0f, 8.0f)]
        [SerializeField]
        private float _intensity;
        [SerializeField]
        private Gradient _gradient;
        /// <summary>
        /// Camera effects switched with this source; GetEffects can replace the inspector list at
        /// startup.
        /// </summary>
        [SerializeField]
        private List<MonoBehaviour> _effects;

        public GameObject GameObject {
            get { return _gameObject; }
        }

        /// <summary>
        /// Looks up the component only while the cache is empty, so later calls reuse the stored
        /// reference.
        /// </summary>
        public Transform Transform {
            get {
                if (!_transform) {
                    _transform = _gameObject.GetComponent<Transform> ();
                }

                return _transform;
            }
        }

        public float Intensity {
            get { return _intensity; }
        }

        public Gradient Gradient {
            get { return _gradient; }
        }

        public List<MonoBehaviour> Effects {
            get { return _effects; }
            set { _effects = value; }
        }

        /// <summary>
        /// Effects stay off underwater even while the light and renderer come on;
        /// CalculateSunAndMoonColor calls this every frame for the source that is up.
        /// </summary>
        public void Enable () {
            Light.enabled = true;
            Renderer.enabled = true;

            if (!Cameras.IsUnderwater) {
                EnableEffects ();
            }
        }

        /// <summary>
        /// Unlike Enable, the effects are switched off whatever the camera's underwater state is.
        /// </summary>
        public void Disable () {
            Light.enabled = false;
            Renderer.enabled = false;

            DisableEffects ();
        }

        /// <summary>
        /// Searches the main camera's Sunshafts components for the first one aimed at this source's
        /// transform and makes it the only effect. If none match, the existing list is kept
        /// unchanged.
        /// </summary>
        public void GetEffects () {
            Sunshafts[] cameraEffects = Cameras.Main.GetComponents<Sunshafts> ();

            foreach (Sunshafts effect in cameraEffects) {
                if (effect.SunTransform == Transform) {
                    _effects = new List<MonoBehaviour> ();
                    _effects.Add (effect);

                    break;
                }
            }
        }

        /// <summary>
        /// Loops over _effects, so the list must be non-null; GetEffects or the inspector supplies
        /// it.
        /// </summary>
        public void EnableEffects () {
            for (int i = 0; i < _effects.Count; i++) {
                _effects [i].enabled = true;
            }
        }

        public void DisableEffects () {
            for (int i = 0; i < _effects.Count; i++) {
                _effects [i].enabled = false;
            }
        }
    }

    /// <summary>
    /// One row of the climate table; ApparentMinTemp and ApparentMaxTemp are filled in by
    /// InitializeTemperature rather than in the table itself.
    /// </summary>
    public class Month {
        public string Name;
        public int Days;
        public float MinTemp;
        public float MaxTemp;
        public float ApparentMinTemp;
        public float ApparentMaxTemp;
        public float RelativeHumidity;
        public float OceanTemperature;
        public int HeatWaveChance;
        public int HeatWaveDays;
    }

    public delegate void SunsetEventHandler ();

    public delegate void TickEventHandler ();

    /// <summary>
    /// Raised on each day/night switch in either direction, not only at dusk.
    /// </summary>
    public event SunsetEventHandler SunsetEvent;

    [SerializeField]
    private Illuminary _sunIlluminary;
    [SerializeField]
    private Illuminary _moonIlluminary;
    /// <summary>
    /// Climate table indexed by _month (0 to 11). The Days values bound _day and drive the month
    /// rollover in IncrementDay; the other values become keys of the yearly curves.
    /// </summary>
    private Month[] _months = new Month[12] { new Month () { Name = "JAN", Days = 31, MinTemp = 65.6f, MaxTemp = 80.1f, RelativeHumidity = 55.0f, OceanTemperature = 76.0f },
                                             new Month () { Name = "FEB", Days = 28, MinTemp = 65.4f, MaxTemp = 80.5f, RelativeHumidity = 69.5f, OceanTemperature = 76.0f },
                                             new Month () { Name = "MAR", Days = 31, MinTemp = 67.2f, MaxTemp = 81.6f, RelativeHumidity = 66.0f, OceanTemperature = 76.0f },
                                             new Month () { Name = "APR", Days = 30, MinTemp = 68.7f, MaxTemp = 82.8f, RelativeHumidity = 63.5f, OceanTemperature = 76.0f },
                                             new Month () { Name = "MAY", Days = 31, MinTemp = 70.3f, MaxTemp = 84.7f, RelativeHumidity = 61.0f, OceanTemperature = 78.0f },
                                             new Month () { Name = "JUN", Days = 30, MinTemp = 72.2f, MaxTemp = 86.5f, RelativeHumidity = 59.5f, OceanTemperature = 79.0f, HeatWaveChance = 2 },
                                             new Month () { Name = "JUL", Days = 31, MinTemp = 73.5f, MaxTemp = 87.5f, RelativeHumidity = 60.0f, OceanTemperature = 80.0f, HeatWaveChance = 6 },
                                             new Month () { Name = "AUG", Days = 31, MinTemp = 74.2f, MaxTemp = 88.7f, RelativeHumidity = 59.5f, OceanTemperature = 80.0f, HeatWaveChance = 12 },
                                             new Month () { Name = "SEP", Days = 30, MinTemp = 73.5f, MaxTemp = 88.5f, RelativeHumidity = 60.5f, OceanTemperature = 81.0f, HeatWaveChance = 11 },
                                             new Month () { Name = "OCT", Days = 31, MinTemp = 72.3f, MaxTemp = 86.9f, RelativeHumidity = 61.5f, OceanTemperature = 81.0f, HeatWaveChance = 5 },
                                             new Month () { Name = "NOV", Days = 30, MinTemp = 70.3f, MaxTemp = 84.1f, RelativeHumidity = 65.0f, OceanTemperature = 79.0f },
                                             new Month () { Name = "DEC", Days = 31, MinTemp = 67.0f, MaxTemp = 81.2f, RelativeHumidity = 69.0f, OceanTemperature = 77.0f } };
    private int _year;
    /// <summary>
    /// Zero-based month index into _months, 0 to 11.
    /// </summary>
    private int _month;
    /// <summary>
    /// Zero-based day within the month; GetDate adds 1 when formatting.
    /// </summary>
    private int _day;
    private int _daysElapsed;
    /// <summary>
    /// Hours in the range 0 to 24, with the fractional part as the part-hour.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    private float _timeOfDay = 12.0f;
    [HideInInspector]
    [SerializeField]
    private bool _enableCycle = false;
    /// <summary>
    /// Day-of-year input to the sun position formulas; the calendar fields _month and _day do not
    /// feed those formulas.
    /// </summary>
    private float _date = 180.0f;
    /// <summary>
    /// Game-time speed: with 20, a game day lasts 1440 / 20 = 72 real minutes.
    /// </summary>
    [SerializeField]
    [HideInInspector]
    private float _timeScale = 20.0f;
    /// <summary>
    /// Day speed captured at startup; night runs at twice this and day restores it.
    /// </summary>
    private float _originalTimeScale;
    /// <summary>
    /// Starts false, so the first frame with the sun above the horizon counts as a switch to day.
    /// </summary>
    private bool _dayTime;
    private float _latitude;
    private float _longitude;
    /// <summary>
    /// Slightly inside the dome's x scale, so the sun and moon sit just within the sky mesh.
    /// </summary>
    private float _sunOrbitRadius;
    /// <summary>
    /// Sun elevation computed in CalculateSunAndMoonColor; positive means day.
    /// </summary>
    private float _altitude;
    /// <summary>
    /// Yearly curves over 0 to 1 (one year), rebuilt from _months at startup by
    /// InitializeTemperature.
    /// </summary>
    [SerializeField]
    private AnimationCurve _temperatureMinYear;
    [SerializeField]
    private AnimationCurve _temperatureMaxYear;
    [SerializeField]
    private AnimationCurve _temperatureApparentMinYear;
    [SerializeField]
    private AnimationCurve _temperatureApparentMaxYear;
    /// <summary>
    /// Depth curve whose value multiplies the surface ocean temperature in
    /// GetOceanTemperatureForDepth.
    /// </summary>
    [SerializeField]
    private AnimationCurve _oceanTemperatureThermocline;
    private float _temperature;
    private float _apparentTemperature;
    /// <summary>
    /// Apparent temperature 10 degrees lower, adjusted further while a weather event is active.
    /// </summary>
    private float _apparentShadeTemperature;
    private float _humidity;
    private float _oceanTemperature;
    [SerializeField]
    private Gradient _ambientGroundColorGradient;
    [SerializeField]
    private Gradient _ambientUnderwaterGroundColorGradient;
    private Material _skydomeMaterial;
    [HideInInspector]
    [SerializeField]
    private Texture2D _transmittance;
    [HideInInspector]
    [SerializeField]
    private Texture2D _inscatter;
    /// <summary>
    /// 3D copy of _inscatter built by ConvertLookUpTable and bound as _Inscatter on every
    /// initialized material; it stays null if the 2D texture is missing or has the wrong shape.
    /// </summary>
    private Texture3D _inscatterEncoded;
    [HideInInspector]
    [SerializeField]    
    private Texture2D _irradiance;
    /// <summary>
    /// Replaced in Awake by a 128x128 half-float target that the BRDF material renders into each
    /// frame.
    /// </summary>
    [SerializeField]
    private RenderTexture _atmosphereBRDFTexture;
    private Material _atmosphereBRDFMaterial;
    /// <summary>
    /// 24x1 strip, one pixel per hour, baked by CalculateAmbientLookup.
    /// </summary>
    [SerializeField]
    private Texture2D _ambientLUT;
    /// <summary>
    /// Rebuilt from _ambientLUT each frame, then blended by weather and dimmed underwater before
    /// going to RenderSettings.
    /// </summary>
    private Color _ambientLightColor;
    private Sunshine _sunshine;
    private Ocean _ocean;
    private Material _oceanMaterial;
    private Material _oceanMaterial_LOD;
    private Transform _transform;
    private Transform _mainCameraTransform;

    /// <summary>
    /// Raised by IncrementDay after the calendar has already moved forward.
    /// </summary>
    public event TickEventHandler DayTick;

    public Illuminary SunIlluminary {
        get { return _sunIlluminary; }
    }

    public Illuminary MoonIlluminary {
        get { return _moonIlluminary; }
    }

    public int Day {
        get { return _day; }
    }

    public int DaysElapsed {
        get { return _daysElapsed; }
    }

    public float TimeOfDay {
        get { return _timeOfDay; }
        set { _timeOfDay = value; }
    }

    /// <summary>
    /// Example: 18:00 gives 18 / 24 = 0.75.
    /// </summary>
    public float NormalizedTimeOfDay {
        get { return _timeOfDay / 24.0f; }
    }

    public bool EnableCycle {
        get { return _enableCycle; }
        set { _enableCycle = value; }
    }

    /// <summary>
    /// A value set here lasts only until the next day/night switch, where _timeScale is reset from
    /// _originalTimeScale.
    /// </summary>
    public float TimeScale {
        get { return _timeScale; }
        set { _timeScale = value; }
    }

    public bool DayTime {
        get { return _dayTime; }
    }

    public float Temperature {
        get { return _temperature; }
    }

    /// <summary>
    /// Converts the Fahrenheit-scale value to Celsius; example: 86 gives (86 - 32) × 0.555555 ≈ 30.
    /// </summary>
    public float TemperatureC {
        get { return (_temperature - 32.0f) * 0.555555f; }
    }

    public float ApparentTemperature {
        get { return _apparentTemperature; }
    }

    public float ApparentTemperatureC {
        get { return (_apparentTemperature - 32.0f) * 0.555555f; }
    }

    public float ApparentShadeTemperature {
        get { return _apparentShadeTemperature; }
    }

    public float ApparentShadeTemperatureC {
        get { return (_apparentShadeTemperature - 32.0f) * 0.555555f; }
    }

    public Gradient AmbientGroundColorGradient {
        get { return _ambientGroundColorGradient; }
    }

    public Gradient AmbientUnderwaterGroundColorGradient {
        get { return _ambientUnderwaterGroundColorGradient; }
    }

    public Texture2D Transmittance {
        get { return _transmittance; }
    }

    public Texture2D Inscatter {
        get { return _inscatter; }
    }

    public Texture2D Irradiance {
        get { return _irradiance; }
    }

    /// <summary>
    /// Copies the delegate to a local first, so a handler removed between the null check and the
    /// call cannot cause a null invocation.
    /// </summary>
    protected virtual void OnDayTick () {
        TickEventHandler handler = DayTick;

        if (handler != null) {
            handler ();
        }
    }

    protected virtual void OnSunsetEvent () {        
        SunsetEventHandler handler = SunsetEvent;

        if (handler != null) {
            handler ();
        }
    }

    /// <summary>
    /// Order matters here: the 3D table must exist before materials are initialized, since they
    /// bind it. The BRDF material must exist before CalculateAmbientLookup, which copies its
    /// shader. InitializeTimeOfDay must store _originalTimeScale before the first day/night switch
    /// uses it.
    /// </summary>
    void Awake () {
        _transform = this.GetComponent<Transform> ();
        _mainCameraTransform = Cameras.MainTransform;
        _sunOrbitRadius = _transform.localScale.x * 0.999f;

        // Each source replaces its effect list with the matching Sunshafts on the main camera, if
        // one is found.
        _sunIlluminary.GetEffects ();
        _moonIlluminary.GetEffects ();

        ConvertLookUpTable (_inscatter);
        InitializeShaders ();

        _skydomeMaterial = GetComponent<Renderer>().sharedMaterial;
        InitializeMaterial (_skydomeMaterial);

        Shader atmosphereBRDF = Shader.Find ("BravaNia/Atmosphere/Atmosphere BRDF");

        if (atmosphereBRDF) {
            // Replaces any inspector-assigned texture with a fresh target that
            // ComputeAtmosphereLookupTexture fills each frame.
            _atmosphereBRDFTexture = new RenderTexture (128, 128, 0, RenderTextureFormat.ARGBHalf);
            _atmosphereBRDFMaterial = new Material (atmosphereBRDF);
            InitializeMaterial (_atmosphereBRDFMaterial);
        } else {
            Debug.LogError ("Atmosphere::Start(): Atmosphere BRDF Shader could not be found.");
        }

        // Both ocean materials receive the atmosphere textures so the water can use the same sky
        // lookups.
        _ocean = Singleton<Ocean>.Instance;

        if (_ocean) {            
            _oceanMaterial = _ocean.material;
            _oceanMaterial_LOD = _ocean.material_LOD;

            InitializeMaterial (_oceanMaterial);
            InitializeMaterial (_oceanMaterial_LOD);
        } else {
            Debug.LogError ("Atmosphere::Start(): Ocean instance could not be found.");
        }

        // Bakes the hourly ambient strip before the first Update, because CalculateAmbientColor
        // reads it every frame.
        CalculateAmbientLookup ();
        InitializeTimeOfDay ();
        InitializeTemperature ();
    }

    /// <summary>
    /// The Sunshine reference is taken here rather than in Awake, and the first Update that uses it
    /// runs after Start.
    /// </summary>
    void Start () {
        _sunshine = Singleton<Sunshine>.Instance;
        Singleton<Cameras>.Instance.CameraEvent += ToggleUnderwater;
    }

    /// <summary>
    /// Unsubscribes only while the Cameras instance still exists, because it may be destroyed first
    /// during teardown.
    /// </summary>
    void OnDestroy () {
        BravaNia.DestroyImmediate (_atmosphereBRDFMaterial);

        if (Singleton<Cameras>.Instance) {
            Singleton<Cameras>.Instance.CameraEvent -= ToggleUnderwater;
        }
    }

    /// <summary>
    /// Underwater, both sources' effects go off. Above water, only the effects of the source that
    /// matches _dayTime go back on.
    /// </summary>
    void ToggleUnderwater (bool underwater) {
        if (underwater) {
            _sunIlluminary.DisableEffects ();

            _moonIlluminary.DisableEffects ();
        } else {
            if (_dayTime) {
                _sunIlluminary.EnableEffects ();

                _moonIlluminary.DisableEffects ();
            } else {
                _sunIlluminary.DisableEffects ();

                _moonIlluminary.EnableEffects ();
            }
        }
    }

    /// <summary>
    /// Rearranges a 2D texture that stores 16 slices side by side into a 16 × height × 16 volume.
    /// The height must equal the floor of the square root of the width; for a 256-wide, 16-high
    /// source the check passes and the volume holds 16 × 16 × 16 = 4096 texels, the same count as
    /// the source.
    /// </summary>
    void ConvertLookUpTable (Texture2D texture) {
        if (texture) {
            if (texture.height != Mathf.FloorToInt (Mathf.Sqrt (texture.width))) {
                Debug.LogWarning ("Atmosphere::ConvertLookUpTable(): The given 2D texture " + texture.name + " cannot be used as a 3D LUT.");
                return;
            }

            // The 16s here match the RES_R and RES_MU_S values that InitializeMaterial gives the
            // shaders.
            int width = 16; // r - zenith angle
            int height = texture.height;  // mu - obs/sun & sun zenith angle
            int depth = 16; // mu_s - sun & view angle

            Color[] pixels = texture.GetPixels ();
            Color[] pixels3D = new Color[pixels.Length];

            for (int j = 0; j < width; j++) {
                for (int k = 0; k < height; k++) {
                    for (int l = 0; l < depth; l++) {
                        // Source texel (row k, column l × 16 + j) becomes volume texel (j, k, l).
                        // Example with height 16: j = 2, k = 3, l = 1 reads index 2 + 768 + 16 =
                        // 786 and writes index 2 + 48 + 256 = 306.
                        pixels3D [j + k * width + l * width * height] = pixels [j + k * width * depth + l * width];
                    }
                }
            }

            // Destroys a previous volume before replacing it so the old texture is not leaked.
            if (_inscatterEncoded) {
                UnityEngine.Object.DestroyImmediate (_inscatterEncoded);
            }

            _inscatterEncoded = new Texture3D (width, height, depth, TextureFormat.ARGB32, false);
            _inscatterEncoded.wrapMode = TextureWrapMode.Clamp;
            _inscatterEncoded.filterMode = FilterMode.Bilinear;
            _inscatterEncoded.SetPixels (pixels3D);
            _inscatterEncoded.Apply ();
        } else {
            Debug.LogError ("Atmosphere::ConvertLookUpTable(): Couldn't load 3D LUT texture. Texture3D will be disabled.");
        }
    }

    /// <summary>
    /// Bakes the ambient color for each whole hour. For each hour it places a temporary cube where
    /// the sun would be, renders the sky through a copy of the BRDF material to 32x32, and reduces
    /// that to 1x1. It reads the pixel back and desaturates it, then stores the 24 results as a
    /// strip that CalculateAmbientColor interpolates.
    /// </summary>
    void CalculateAmbientLookup () {
        Material material = new Material (_atmosphereBRDFMaterial.shader);
        InitializeMaterial (material);

        Material ambientLookupMaterial = new Material (Shader.Find ("BravaNia/Atmosphere/Atmosphere Ambient Lookup"));
        RenderTexture scaledDown = RenderTexture.GetTemporary (32, 32, 0, RenderTextureFormat.ARGB32);
        RenderTexture compressed = RenderTexture.GetTemporary (1, 1, 0, RenderTextureFormat.ARGB32);
        // ReadPixels reads from the active render texture, which is the 1x1 result.
        RenderTexture.active = compressed;
        Texture2D ambientReadback = new Texture2D (1, 1);
        Color[] ambientColors = new Color[24];

        // Used only as a positioned, oriented transform for the sun direction, and destroyed after
        // the loop.
        GameObject sun = GameObject.CreatePrimitive (PrimitiveType.Cube);

        // The loop overwrites _timeOfDay because the sun formulas read it, so the real value is
        // saved and restored afterwards.
        float temporaryTimeOfDay = _timeOfDay;

        for (int i = 0; i < 24; i++) {
            _timeOfDay = (float) i;

            float omega = 0.017453292f * _latitude;
            float sinOmega = Mathf.Sin (omega);
            float cosOmega = Mathf.Cos (omega);

            float lambda = 0.017453292f * _longitude;
            float deltaSun = 0.4093f * Mathf.Sin (0.017073873f * (_date - 81.0f));
            float sinDeltaSun = Mathf.Sin (deltaSun);
            float cosDeltaSun = Mathf.Cos (deltaSun);
            float lstm = (int) (_longitude / 15.0f);
            float B = 15.0f * lstm * 0.017453292f;
            // Same sun position calculation as CalculateSunAndMoonPosition, run here for whole
            // hours 0 to 23.
            float et = _timeOfDay + 0.17f * Mathf.Sin (0.03369f * (_date - 80.0f)) - 0.129f * Mathf.Sin (0.017699113f * (_date - 8.0f)) + 3.8197186f * (B - lambda);
            float H = 0.2617994f * et;
            float sinH = Mathf.Sin (H);
            float cosH = Mathf.Cos (H);

            float thetaZ = sinOmega * sinDeltaSun - cosOmega * cosDeltaSun * cosH;
            float theta = Mathf.Asin (thetaZ);
            float gammaS = -cosDeltaSun * sinH;
            float flatbottom = cosOmega * sinDeltaSun - sinOmega * cosDeltaSun * cosH;
            float psiS = Mathf.Atan2 (gammaS, flatbottom);

            float theta2 = 1.57079637f - theta;
            float phi = psiS;

            // Offsets from the dome centre are rotated by the dome's rotation, so the baked sun
            // matches where the live sun will be.
            sun.transform.position = _transform.position + _transform.rotation * SphericalToCartesian (_sunOrbitRadius, theta2, phi);
            sun.transform.LookAt (_transform.position);

            material.SetVector ("_SunPosition", sun.transform.position);
            material.SetVector ("_SunDirection", sun.transform.forward * -1.0f);

            // The first blit renders the sky for this sun; the second, through the lookup shader,
            // reduces it to a single pixel.
            Graphics.Blit (null, scaledDown, material);
            Graphics.Blit (scaledDown, compressed, ambientLookupMaterial);

            ambientReadback.ReadPixels (new Rect (0, 0, (float) compressed.width, (float) compressed.height), 0, 0);
            ambientReadback.Apply ();

            Color ambientColor = ambientReadback.GetPixel (0, 0);

            // Moves each channel halfway to a weighted gray. Example: pure red (1, 0, 0) has gray
            // 0.3 and becomes (0.65, 0.15, 0.15).
            float number = 0.5f;
            float gray = 0.3f * ambientColor.r + 0.6f * ambientColor.g + 0.1f * ambientColor.b;

            ambientColor.r = ambientColor.r + number * (gray - ambientColor.r);
            ambientColor.g = ambientColor.g + number * (gray - ambientColor.g);
            ambientColor.b = ambientColor.b + number * (gray - ambientColor.b);

            ambientColors [i] = ambientColor;
        }

        // The temporaries were taken from the pool with GetTemporary, and the active target is
        // cleared before they are released.
        _timeOfDay = temporaryTimeOfDay;

        RenderTexture.active = null;
        compressed.Release ();
        scaledDown.Release ();

        Destroy (sun);
        Destroy (ambientLookupMaterial);
        Destroy (material);

        // Pixel i holds the color for hour i; bilinear filtering and clamping apply when the strip
        // is sampled as a texture.
        _ambientLUT = new Texture2D (24, 1, TextureFormat.ARGB32, false);
        _ambientLUT.wrapMode = TextureWrapMode.Clamp;
        _ambientLUT.filterMode = FilterMode.Bilinear;
        _ambientLUT.SetPixels (ambientColors);
        _ambientLUT.Apply ();
    }

    /// <summary>
    /// Integer Random.Range excludes its upper bound, so the month is 0 to 11 and the day is 0 to
    /// Days - 1 of that month.
    /// </summary>
    void InitializeTimeOfDay () {
        _year = 2014;
        _month = UnityEngine.Random.Range (0, _months.Length);
        _day = UnityEngine.Random.Range (0, _months [_month].Days);
        // Captures the current speed before any night switch doubles it.
        _originalTimeScale = _timeScale;
    }

    void InitializeTemperature () {
        float normalizedMonth = 1.0f / 12.0f;

        // Clears the curves and rebuilds them from the month table, so keys set in the inspector
        // are replaced. Keys sit at i/12, from 0 to 11/12, and January again at 12/12.
        _temperatureMinYear.keys = null;
        _temperatureMaxYear.keys = null;
        _temperatureApparentMinYear.keys = null;
        _temperatureApparentMaxYear.keys = null;

        // Runs 13 times, with i % 12 mapping the last pass back to January, so the curves end
        // where they start.
        for (int i = 0; i <= _months.Length; i++) {
            Month month = _months [i % _months.Length];

            // Writes the apparent temperatures back into the shared month rows, so the table keeps
            // them after startup.
            month.ApparentMinTemp = GetHeatIndexForTemperature (month.MinTemp, month.RelativeHumidity);
            month.ApparentMaxTemp = GetHeatIndexForTemperature (month.MaxTemp, month.RelativeHumidity);

            _temperatureApparentMinYear.AddKey ((float) i * normalizedMonth, month.ApparentMinTemp);
            _temperatureApparentMaxYear.AddKey ((float) i * normalizedMonth, month.ApparentMaxTemp);
            _temperatureMinYear.AddKey ((float) i * normalizedMonth, month.MinTemp);
            _temperatureMaxYear.AddKey ((float) i * normalizedMonth, month.MaxTemp);
        }
    }

    /// <summary>
    /// Rebuilds the depth curve with both axes scaled to 0 to 1: depth over 7000 and temperature
    /// over 75, so the surface key is 1.0.
    /// </summary>
    void InitializeOceanTemperature () {
        _oceanTemperatureThermocline.keys = null;

        float normalizedDepth = 1.0f / 7000.0f;
        float normalizedT = 1.0f / 75.0f;

        _oceanTemperatureThermocline.AddKey (0.0f * normalizedDepth, 75.0f * normalizedT);
        _oceanTemperatureThermocline.AddKey (500.0f * normalizedDepth, 68.0f * normalizedT);
        _oceanTemperatureThermocline.AddKey (700.0f * normalizedDepth, 53.6f * normalizedT);
        _oceanTemperatureThermocline.AddKey (900.0f * normalizedDepth, 46.4f * normalizedT);
        _oceanTemperatureThermocline.AddKey (1250.0f * normalizedDepth, 41.8f * normalizedT);
        _oceanTemperatureThermocline.AddKey (1500.0f * normalizedDepth, 41.0f * normalizedT);
        _oceanTemperatureThermocline.AddKey (2000.0f * normalizedDepth, 40.1f * normalizedT);
        _oceanTemperatureThermocline.AddKey (3500.0f * normalizedDepth, 39.2f * normalizedT);
        _oceanTemperatureThermocline.AddKey (7000.0f * normalizedDepth, 33.8f * normalizedT);
    }

    /// <summary>
    /// Recomputes the climate values every frame from the calendar, the time of day and any active
    /// weather event.
    /// </summary>
    void CalculateTemperature () {
        float normalizedYear = 1.0f / 12.0f;

        int minIndex = _month;
        int maxIndex = _month + 1;

        // Wraps December's neighbour to January for the humidity and ocean table lookups.
        if (maxIndex > 11) {
            maxIndex = 0;
        }

        // The fraction of the month elapsed blends this month's climate keys with the next
        // month's, and December blends towards January's key at 12/12. Example: day 15 of a
        // 30-day month gives blend 0.5.
        float blend = (float) _day / (float) _months [_month].Days;

        // Example: June (index 5), day 15 of 30 gives blend 0.5, so the curves are read at 5.5 /
        // 12 ≈ 0.458.
        float normalizedMonth = Mathf.Lerp (((float) minIndex * normalizedYear), ((float) (minIndex + 1) * normalizedYear), blend);

        float minTemp = _temperatureMinYear.Evaluate (normalizedMonth);
        float maxTemp = _temperatureMaxYear.Evaluate (normalizedMonth);
        float minTempApparent = _temperatureApparentMinYear.Evaluate (normalizedMonth);
        float maxTempApparent = _temperatureApparentMaxYear.Evaluate (normalizedMonth);
        float tempRange = maxTemp - minTemp;
        // Forms a triangle over the day that peaks at noon: 6:00 gives 0.5, 12:00 gives 1, 18:00
        // gives 0.5 and 24:00 gives 0.
        float increment = 1.0f / 12.0f * _timeOfDay;
        float decrement = 1.0f - (1.0f / 12.0f * _timeOfDay - 1.0f);

        float time = _timeOfDay < 12.0f ? increment : decrement;

        // Humidity and ocean temperature come straight from the table rows, not the curves, using
        // the same month blend.
        _humidity = Mathf.Lerp (_months [minIndex].RelativeHumidity, _months [maxIndex].RelativeHumidity, blend);
        _temperature = Mathf.Lerp (minTemp, maxTemp, time);
        _apparentTemperature = Mathf.Lerp (minTempApparent, maxTempApparent, time);
        _apparentShadeTemperature = _apparentTemperature - 10.0f;

        _oceanTemperature = Mathf.Lerp (_months [minIndex].OceanTemperature, _months [maxIndex].OceanTemperature, blend);
        // The ocean runs cooler by the day's air temperature range at midnight and reaches the
        // table value at noon. Example: a range of 14.3 with time 0.5 gives table value − 7.15.
        _oceanTemperature = Mathf.Lerp (_oceanTemperature - tempRange, _oceanTemperature, time);

        // While a weather event is active, its fade value (0 to 1) pulls the calendar values
        // toward the event's temperature and humidity.
        if (Singleton<AtmosphereStorm>.Instance && Singleton<AtmosphereStorm>.Instance.CurrentWeatherEvent != null) {
            WeatherEvent weatherEvent = Singleton<AtmosphereStorm>.Instance.CurrentWeatherEvent;
            float weatherFade = weatherEvent.GetNormalizedFadeValue ();

            _temperature = Mathf.Lerp (_temperature, weatherEvent.Temperature, weatherFade);
            _apparentTemperature = Mathf.Lerp (_apparentTemperature, GetHeatIndexForTemperature (weatherEvent.Temperature, weatherEvent.Humidity), weatherFade);
            float tempDelta = 10.0f * weatherFade;
            float mixedTemp = Mathf.Lerp (minTemp, maxTemp, time);
            // The shade offset becomes fade × 10 and flips sign with the weather's temperature
            // compared to the day's value. Example: fade 0.5 sets shade to apparent − 5 when the
            // event is hotter.
            _apparentShadeTemperature = Mathf.Lerp (_apparentShadeTemperature, weatherEvent.Temperature > mixedTemp ? _apparentTemperature - tempDelta : _apparentTemperature + tempDelta, weatherFade);
        }
    }

    /// <summary>
    /// Polynomial in temperature and relative humidity, with humidity given as stored in the month
    /// table (for example 55.0), that returns an apparent temperature on the same scale as the
    /// input.
    /// </summary>
    float GetHeatIndexForTemperature (float temperature, float humidity) {
        float temperatureSquared = Mathf.Pow (temperature, 2.0f);
        float humiditySquared = Mathf.Pow (humidity, 2.0f);
        float thousandPercent = Mathf.Pow (10.0f, -3.0f);

        return -42.379f + 2.0490153f * temperature + 10.143332f * humidity -
        0.2247554f * temperature * humidity - 6.83783f * thousandPercent *
        temperatureSquared - 5.481717f * Mathf.Pow (10.0f, -2.0f) * humiditySquared +
        1.22874f * thousandPercent * temperatureSquared * humidity +
        8.5282f * Mathf.Pow (10.0f, -4.0f) * temperature * humiditySquared -
        1.99f * Mathf.Pow (10.0f, -6.0f) * temperatureSquared * humiditySquared;
    }

    /// <summary>
    /// Depths below zero are divided by 128 to read the thermocline curve. Example: −64 reads the
    /// curve at 0.5. Zero or positive depth returns the surface value unscaled.
    /// </summary>
    public float GetOceanTemperatureForDepth (float depth) {
        return _oceanTemperature * (depth < 0.0f ? _oceanTemperatureThermocline.Evaluate (Mathf.Abs (depth / 128.0f)) : 1.0f);
    }

    /// <summary>
    /// Seeds the shared shader noise once and starts the sky and storm fades at zero.
    /// </summary>
    void InitializeShaders () {
        Shader.SetGlobalFloat ("_RandomSeed", UnityEngine.Random.Range (0.0f, 1000.0f));
        Shader.SetGlobalFloat ("_SkyFade", 0.0f);
        Shader.SetGlobalFloat ("_StormFade", 0.0f);
    }

    /// <summary>
    /// Null materials are skipped, so materials that were not found in Awake can be passed safely.
    /// Update re-applies this each frame to the sky and BRDF materials.
    /// </summary>
    public void InitializeMaterial (Material material) {
        if (!material) {
            return;
        }
        
        material.SetTexture ("_Transmittance", _transmittance);
        material.SetTexture ("_Inscatter", _inscatterEncoded);
        material.SetTexture ("_Irradiance", _irradiance);

        // Fixed scattering parameters shared by every atmosphere material; the three RES values
        // set to 16 match the table dimensions built in ConvertLookUpTable.
        material.SetFloat ("_MieG", 0.8f);
        material.SetFloat ("Rg", 6360000.0f);
        material.SetFloat ("Rt", 6420000.0f);
        material.SetFloat ("Rl", 6421000.0f);
        material.SetFloat ("RES_R", 16.0f);
        material.SetFloat ("RES_MU", 16.0f);
        material.SetFloat ("RES_MU_S", 16.0f);
        material.SetFloat ("RES_NU", 1.0f);
    }

    /// <summary>
    /// Order matters: the clock moves before temperature is derived, and the ambient color is
    /// rebuilt from the strip before CalculateSunAndMoonPosition dims it underwater. Because of
    /// that order, the dimming does not compound across frames.
    /// </summary>
    void Update () {
        ClampSkyPosition ();
        AdvanceTimeOfDay ();
        CalculateTemperature ();
        CalculateAmbientColor ();
        CalculateSunAndMoonPosition ();
        InitializeMaterial (_skydomeMaterial);
        InitializeMaterial (_atmosphereBRDFMaterial);
        ComputeAtmosphereLookupTexture ();

        // Publishes the freshly rendered sky texture and the current sun and moon values for every
        // shader.
        Shader.SetGlobalTexture ("_SkyMap", _atmosphereBRDFTexture);
        Shader.SetGlobalColor ("_SunColor", _sunIlluminary.Light.color.linear);
        Shader.SetGlobalFloat ("_SunIntensity", _sunIlluminary.Light.intensity);
        Shader.SetGlobalVector ("_SunPosition", _sunIlluminary.Transform.position);
        Shader.SetGlobalVector ("_SunDirection", _sunIlluminary.Transform.forward * -1.0f);
        Shader.SetGlobalVector ("_MoonDirection", _moonIlluminary.Transform.forward * -1.0f);
    }

    /// <summary>
    /// Advances the day, rolling over to the next month and then to the next year. Example: day
    /// index 30 of January (31 days) becomes day 0 of February.
    /// </summary>
    public void IncrementDay () {
        _day += 1;
        _daysElapsed += 1;

        if (_day > _months [_month].Days - 1) {
            _day = 0;
            _month += 1;

            if (_month > 11) {
                _month = 0;
                _year += 1;
            }
        }

        // Fires only after the rollover, so handlers see the new date.
        OnDayTick ();
    }

    /// <summary>
    /// Does nothing unless the cycle is enabled. Each frame adds real seconds divided by the real
    /// seconds per game hour. Example: scale 20 gives 72-minute days and 180 seconds per hour, so
    /// one frame of 0.02 s adds about 0.00011 hours.
    /// </summary>
    void AdvanceTimeOfDay () {
        if (_enableCycle) {
            float dayLength = 1440.0f / _timeScale;
            float hourLength = dayLength / 24.0f;
            float minuteLength = hourLength * 60.0f;

            _timeOfDay += Time.deltaTime / minuteLength;

            // Resets to exactly 0 and drops any overshoot past 24, then counts a new day.
            if (_timeOfDay > 24.0f) {
                _timeOfDay = 0.0f;

                IncrementDay ();
            }
        }
    }

    /// <summary>
    /// Keeps the sky dome centred under the camera horizontally while its height stays at 0.
    /// </summary>
    void ClampSkyPosition () {
        Vector3 mainCamPos = _mainCameraTransform.position;
        mainCamPos.y = 0.0f;
        _transform.position = mainCamPos;
    }

    /// <summary>
    /// Renders the BRDF material over the whole 128x128 texture that Update publishes as _SkyMap.
    /// </summary>
    void ComputeAtmosphereLookupTexture () {
        Graphics.Blit (null, _atmosphereBRDFTexture, _atmosphereBRDFMaterial);
    }

    /// <summary>
    /// Computes the sun's elevation and azimuth from _latitude, _longitude, _date and _timeOfDay,
    /// then places both lights on a sphere around the dome. The hour angle H grows by 0.2617994 per
    /// hour, so 24 hours add about 6.283, one full turn.
    /// </summary>
    void CalculateSunAndMoonPosition () {
        float omega = 0.017453292f * _latitude;
        float sinOmega = Mathf.Sin (omega);
        float cosOmega = Mathf.Cos (omega);

        float lambda = 0.017453292f * _longitude;
        float deltaSun = 0.4093f * Mathf.Sin (0.017073873f * (_date - 81.0f));
        float sinDeltaSun = Mathf.Sin (deltaSun);
        float cosDeltaSun = Mathf.Cos (deltaSun);
        float lstm = (int) (_longitude / 15.0f);
        float B = 15.0f * lstm * 0.017453292f;
        float et = _timeOfDay + 0.17f * Mathf.Sin (0.03369f * (_date - 80.0f)) - 0.129f * Mathf.Sin (0.017699113f * (_date - 8.0f)) + 3.8197186f * (B - lambda);
        float H = 0.2617994f * et;
        float sinH = Mathf.Sin (H);
        float cosH = Mathf.Cos (H);

        float thetaZ = sinOmega * sinDeltaSun - cosOmega * cosDeltaSun * cosH;
        // theta is the sun's elevation above the horizon plane, and psiS its direction around the
        // vertical axis.
        float theta = Mathf.Asin (thetaZ);
        float gammaS = -cosDeltaSun * sinH;
        float flatbottom = cosOmega * sinDeltaSun - sinOmega * cosDeltaSun * cosH;
        float psiS = Mathf.Atan2 (gammaS, flatbottom);
        // Converts elevation to an angle from the dome's up axis, the form SphericalToCartesian
        // expects.
        float theta2 = 1.57079637f - theta;
        float phi = psiS;

        _sunIlluminary.Transform.position = _transform.position + _transform.rotation * SphericalToCartesian (_sunOrbitRadius, theta2, phi);
        _sunIlluminary.Transform.LookAt (_transform.position);
        // Adding π to the polar angle negates every component of the offset, so the moon is always
        // diametrically opposite the sun.
        _moonIlluminary.Transform.position = _transform.position + _transform.rotation * SphericalToCartesian (_sunOrbitRadius, theta2 + 3.14159274f, phi);
        _moonIlluminary.Transform.LookAt (_transform.position);

        CalculateSunAndMoonColor (theta2);
    }

    /// <summary>
    /// Chooses which source lights the scene from the sun's elevation. It fades that source's
    /// intensity in near the horizon, tints both lights from their day gradients and darkens
    /// lighting with depth underwater.
    /// </summary>
    void CalculateSunAndMoonColor (float theta) {
        _altitude = 1.57079637f - theta;

        float alpha = Mathf.Abs (_altitude);
        // Ramp widths for the intensity fade: 1 and 12 times the same degree-to-radian factor used
        // for the latitude.
        float sunrise = 0.017453292f * 1f;
        float sunset = 0.017453292f * 12f;

        if (_altitude > 0) {
            _sunshine.SunLight = _sunIlluminary.Light;

            // Day
            _sunIlluminary.Enable ();
            _moonIlluminary.Disable ();
            // Example: a full intensity of 1.2 with the sun halfway up the sunrise ramp gives 0.6.
            float sunTransition = Mathf.Lerp (0.0f, _sunIlluminary.Intensity, alpha / sunrise);
            _sunIlluminary.Light.intensity = alpha < sunrise ? sunTransition : _sunIlluminary.Intensity;

            // A switch to day raises SunsetEvent and restores the normal clock speed.
            if (!_dayTime) {
                _dayTime = true;

                OnSunsetEvent ();

                _timeScale = _originalTimeScale;
            }
        } else {
            _sunshine.SunLight = _moonIlluminary.Light;

            // Night
            _moonIlluminary.Enable ();
            _sunIlluminary.Disable ();
            float moonTransition = Mathf.Lerp (0.0f, _moonIlluminary.Intensity, alpha / sunset);
            _moonIlluminary.Light.intensity = alpha < sunset ? moonTransition : _moonIlluminary.Intensity;

            if (_dayTime) {
                _dayTime = false;

                OnSunsetEvent ();

                // Doubling the scale halves dayLength in AdvanceTimeOfDay, so night hours pass
                // twice as fast.
                _timeScale = _originalTimeScale * 2;
            }
        }

        // Color
        float tod = 1.0f / 24.0f * _timeOfDay;
        // The gradients are sampled by time of day from 0 to 1, not by sun elevation.
        Color sunColor = _sunIlluminary.Gradient.Evaluate (tod);
        Color moonColor = _moonIlluminary.Gradient.Evaluate (tod);
        Color ambientGroundColor = Cameras.IsUnderwater ? _ambientUnderwaterGroundColorGradient.Evaluate (tod) : _ambientGroundColorGradient.Evaluate (tod);        

        // An active weather event transforms the gradient colors and blends the ambient color
        // toward its own by the event's fade.
        if (Singleton<AtmosphereStorm>.Instance && Singleton<AtmosphereStorm>.Instance.CurrentWeatherEvent != null) {
            sunColor = Singleton<AtmosphereStorm>.Instance.CurrentWeatherEvent.GetSunColor (sunColor);
            moonColor = Singleton<AtmosphereStorm>.Instance.CurrentWeatherEvent.GetMoonColor (moonColor);
            _ambientLightColor = Color.Lerp (_ambientLightColor, Singleton<AtmosphereStorm>.Instance.CurrentWeatherEvent.GetAmbientSkyColor (), Singleton<AtmosphereStorm>.Instance.CurrentWeatherEvent.GetNormalizedFadeValue ());
            ambientGroundColor = Singleton<AtmosphereStorm>.Instance.CurrentWeatherEvent.GetAmbientGroundColor (ambientGroundColor);
        }
        
        _sunIlluminary.Light.color = sunColor;
        _moonIlluminary.Light.color = moonColor;

        // Only the source that is currently up is dimmed and tinted, toward a blue-green multiply.
        if (Cameras.IsUnderwater) {
            Illuminary illuminary = _dayTime ? _sunIlluminary : _moonIlluminary;

            float visibility = Singleton<Ocean>.Instance.BelowVisibility * 1.5f;
            // Goes from 1 at the surface to 0 at 1.5 × the ocean's visibility below it. Example:
            // visibility 10 gives 15, so a camera at y = −7.5 gets 0.5.
            float more = Mathf.Clamp01 ((Cameras.MainTransform.position.y + visibility) / visibility);
            illuminary.Light.color = Color.Lerp (illuminary.Light.color * new Color (0.6f, 0.9f, 1.0f), illuminary.Light.color, more);
            illuminary.Light.intensity *= more;
            _ambientLightColor *= more;
            ambientGroundColor *= more;            
        }

        // Applied every frame because CalculateAmbientColor rebuilds _ambientLightColor each
        // Update.
        RenderSettings.ambientLight = _ambientLightColor;
        Shader.SetGlobalColor ("_WeatherSkyColor", _ambientLightColor.linear);
    }

    /// <summary>
    /// Blends the two strip pixels around the current hour. Example: 6.25 reads pixels 6 and 7 and
    /// mixes them 75% to 25%.
    /// </summary>
    void CalculateAmbientColor () {
        int minIndex = (int) _timeOfDay;
        int maxIndex = minIndex + 1;

        float a = _timeOfDay - (int) _timeOfDay;

        Color evening = _ambientLUT.GetPixel (minIndex, 0);
        Color morning = _ambientLUT.GetPixel (maxIndex, 0);

        _ambientLightColor = Color.Lerp (evening, morning, a);
    }

    /// <summary>
    /// Takes the hour from the text before the decimal point and derives minutes from the fraction.
    /// Example: 6.25 gives "06:15".
    /// </summary>
    public string GetTimeOfDay () {
        string[] tokens = _timeOfDay.ToString ().Split ('.');
        string minutes = ((int) (60.0f * (_timeOfDay - (int) _timeOfDay))).ToString ();

        return string.Format ("{0}:{1}", tokens [0].PadLeft (2, '0'), minutes.PadLeft (2, '0'));
    }

    /// <summary>
    /// Shows the zero-based day plus one, so day 0 of January reads "01 JAN".
    /// </summary>
    public string GetDate () {
        return string.Format ("{0} {1}", (_day + 1).ToString ().PadLeft (2, '0'), _months [_month].Name);
    }

    public float GetAltitude () {
        return _altitude;
    }

    /// <summary>
    /// Polar angle theta is measured from the +y axis and phi turns in the x-z plane. Example:
    /// theta 0 gives (0, r, 0); theta at a quarter turn with phi 0 gives (r, 0, 0).
    /// </summary>
    Vector3 SphericalToCartesian (float radius, float theta, float phi) {
        float sinTheta = Mathf.Sin (theta);
        float cosTheta = Mathf.Cos (theta);
        float sinPhi = Mathf.Sin (phi);
        float cosPhi = Mathf.Cos (phi);
        Vector3 result = Vector3.zero;

        result.x = radius * sinTheta * cosPhi;
        result.y = radius * cosTheta;
        result.z = radius * sinTheta * sinPhi;

        return result;
    }

    /// <summary>
    /// Stores only the clock and the calendar; the climate values are rederived from these each
    /// Update.
    /// </summary>
    public JObject Save () {
        JObject data = new JObject ();
        data.AddField ("timeOfDay", JSerializer.Serialize (_timeOfDay));
        data.AddField ("year", JSerializer.Serialize (_year));
        data.AddField ("month", JSerializer.Serialize (_month));
        data.AddField ("day", JSerializer.Serialize (_day));
        data.AddField ("daysElapsed", JSerializer.Serialize (_daysElapsed));

        return data;
    }

    /// <summary>
    /// Overwrites the clock and calendar directly without range checks; temperatures and light
    /// positions follow on the next Update.
    /// </summary>
    public void Load (JObject data) {
        var timeOfDay = data.GetField("timeOfDay").GetValue<float>();
        _timeOfDay = timeOfDay;
        var year = data.GetField("year").GetValue<int>();
        _year = year;
        var month = data.GetField("month").GetValue<int>();
        _month = month;
        var day = data.GetField("day").GetValue<int>();
        _day = day;
        var daysElapsed = data.GetField("daysElapsed").GetValue<int>();
        _daysElapsed = daysElapsed;
    }
}
