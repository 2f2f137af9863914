/*
 * Pushes wind, rain and terrain shading parameters into global shader properties. Awake sets every
 * global once from the serialized fields. Each frame, Update then scales the wind's x and z by
 * products of sine waves, recomputes the grass wave vector from the result, and, while the current
 * weather event affects specular, writes the rain amount from that event's fade. The properties
 * only change the fields, so wind and grass changes reach the shaders on the next Update. Terrain
 * values, and rain set through RainAmount, are sent only in Awake.
 */
using UnityEngine;

public class TreeManager : Singleton<TreeManager>
{
    public Transform[] treeSegments;
    public Transform leaves;

    [SerializeField, HideInInspector]
    private float _rainAmount;

    /// <summary>
    /// Update scales x and z over time, keeps w, and averages the scaled x and z into the grass
    /// wave amount.
    /// </summary>
    [SerializeField, HideInInspector]
    private Vector4 _wind = new Vector4(0.85f, 0.075f, 0.4f, 0.5f);
    [SerializeField, HideInInspector]
    private float _windFrequency = 0.75f;
    [SerializeField, HideInInspector]
    private float _waveSizeFoliage = 10f;

    [SerializeField, HideInInspector]
    private float _waveSizeGrassDetail = 10f;		// grass wind wave scale (lower value = stronger movement)
    [SerializeField, HideInInspector]
    private float _windMultiplierGrassDetail = 1f;						// global multiplier to the strength of wind on grass

    // amap params
    [SerializeField, HideInInspector]
    private float _specPower = 1f;

    // terrain engine shaders
    [SerializeField, HideInInspector]
    private Color _vertexLitTranslucencyColor = new Color(0.73f, 0.85f, 0.4f, 1);
    [SerializeField, HideInInspector]
    private float _vertexLitTranslucencyViewDependency = 0.7f;
    [SerializeField, HideInInspector]
    private float _vertexLitShadowStrength = 0.8f;
    [SerializeField, HideInInspector]
    private float _vertexLitShininess = 0.2f;
    [SerializeField, HideInInspector]
    private float _detailDistanceForGrassShader = 80.0f;	// global distance for grass on the shader side

    public Vector4 Wind
    {
        set { _wind = value;}
        get { return _wind;  }
    }
    public float WindFrequency
    {
        set { _windFrequency = value; }
        get { return _windFrequency; }
    }
    public float WaveSizeFoliage
    {
        set { _waveSizeFoliage = value; } 
        get { return _waveSizeFoliage; } 
    }
    public float WaveSizeGrassDetail
    {
        set { _waveSizeGrassDetail = value; }
        get { return _waveSizeGrassDetail; }
    }
    public float WindMultiplierGrassDetail
    {
        set { _windMultiplierGrassDetail = value; }
        get { return _windMultiplierGrassDetail; }
    }

    public float RainAmount
    {
        set { _rainAmount = value; }
        get { return _rainAmount; }
    }
    public float SpecPower
    {
        set { _specPower = value; }
        get { return _specPower; }
    }

    // Terrain params accessor
    public Color VertexLitTranslucencyColor
    {
        set { _vertexLitTranslucencyColor = value;  }
        get { return _vertexLitTranslucencyColor; }
    }
    public float VertexLitTranslucencyViewDependency
    {
        set { _vertexLitTranslucencyViewDependency = value; }
        get { return _vertexLitTranslucencyViewDependency; }
    }
    public float VertexLitShadowStrength
    {
        set { _vertexLitShadowStrength = value; }
        get { return _vertexLitShadowStrength; }
    }
    public float VertexLitShininess
    {
        set { _vertexLitShininess = value; }
        get { return _vertexLitShininess; }
    }
    public float VetailDistanceForGrassShader
    {
        set { _detailDistanceForGrassShader = value; }
        get { return _detailDistanceForGrassShader; }
    }

    void Awake()
    {
        // models params
        Shader.SetGlobalVector("_Wind", _wind);
        Shader.SetGlobalFloat("_AfsWaveSize", _waveSizeFoliage);

        // grass params
        float waveAmmount = (_wind.x + _wind.z) * 0.5f;
        // The components are a time-driven phase, 0.5 over the grass wave size, the wind amount
        // times the grass multiplier, and the grass distance plus 10 squared; with the default 80
        // the last is 90 squared, 8100.
        Shader.SetGlobalVector("_AfsWaveAndDistance", new Vector4(Time.time * (_windFrequency * 0.05f), 0.5f / _waveSizeGrassDetail, waveAmmount * _windMultiplierGrassDetail, (_detailDistanceForGrassShader + 10.0f) * (_detailDistanceForGrassShader + 10.0f)));

        Shader.SetGlobalFloat("_AfsRainamount", _rainAmount);
        Shader.SetGlobalFloat("_AfsSpecPower", _specPower);


        // terrain Params ============================================
        Shader.SetGlobalFloat("_AfsShininess", Mathf.Clamp(_vertexLitShininess, 0.03f, 1.0f));
        Shader.SetGlobalColor("_AfsTranslucencyColor", _vertexLitTranslucencyColor);
        Shader.SetGlobalFloat("_AfsTranslucencyViewDependency", _vertexLitTranslucencyViewDependency);
        Shader.SetGlobalFloat("_AfsShadowStrength", _vertexLitShadowStrength);
    }

    void Update()
    {
        //Model params
        Vector4 wind = _wind;
        // The factor (1.25 + sin(t*f) * sin(t*0.375)) * 0.5 ranges from 0.125 to 1.125, because
        // the product of sines lies in -1 to 1; x and z use different second frequencies so they
        // drift apart.
        wind.x *= ((1.25f + Mathf.Sin(Time.time * _windFrequency) * Mathf.Sin(Time.time * 0.375f))) * 0.5f;
        wind.z *= ((1.25f + Mathf.Sin(Time.time * _windFrequency) * Mathf.Sin(Time.time * 0.193f))) * 0.5f;
        wind.w = _wind.w;
        float waveAmmount = (wind.x + wind.z) * 0.5f;

        Shader.SetGlobalVector("_Wind", wind);
        Shader.SetGlobalFloat("_AfsWaveSize", 0.5f / _waveSizeFoliage);

        // grass params
        Shader.SetGlobalVector("_AfsWaveAndDistance", new Vector4(Time.time * (_windFrequency * 0.05f), 0.5f / _waveSizeGrassDetail, waveAmmount * _windMultiplierGrassDetail, (_detailDistanceForGrassShader + 10.0f) * (_detailDistanceForGrassShader + 10.0f)));

        // weather params
        if (Singleton<AtmosphereStorm>.Instance && Singleton<AtmosphereStorm>.Instance.CurrentWeatherEvent)
        {
            WeatherEvent we = Singleton<AtmosphereStorm>.Instance.CurrentWeatherEvent;
            if (we.AffectSpecular)
            {
                Shader.SetGlobalFloat("_AfsRainamount", 1f * we.GetNormalizedFadeValue());
                Shader.SetGlobalFloat("_AfsSpecPower", _specPower);
            }
        }
    }
}
