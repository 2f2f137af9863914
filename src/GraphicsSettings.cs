/*
 * Holds the player's graphics choices and turns them into a JObject and back, through the Save and
 * Load pair of ISaveable. Save writes each stored field under its own key, and Load reads those
 * same keys back into the fields, so the two key lists must match.
 */
using Prinelix.Serialization.Json;

public class GraphicsSettings : ISaveable
{
    public Quality_Preset Preset;
    public string Resolution;
    public Quality_FixedFrameRate FixedFrameRate;
    public Quality_VerticalSync VerticalSync;
    public bool FullScreen;
    /// <summary>
    /// Starting value, used until Load runs; Load then replaces it with the stored "fieldOfView"
    /// number.
    /// </summary>
    public float FieldOfView = 0.5f;
    public Quality_DrawDistance DrawDistance;
    public Quality_LOW_ULTRA TextureQuality;
    public Quality_OFF_ULTRA ShadowQuality;
    public Quality_LOW_ULTRA ShaderQuality;
    public Quality_OFF_ULTRA ParallaxOcclusion;
    public Quality_Antialiasing Antialiasing;
    public Quality_OFF_ULTRA AmbientOcclusion;
    public Quality_OFF_ULTRA MotionBlur;
    public bool Bloom;
    public bool LensEffects;
    public Quality_OFF_ULTRA Reflections;
    public bool Refractions;
    public bool Caustics;

    /// <summary>
    /// Builds a new JObject on every call, so one save never carries entries over from an earlier
    /// one. Every value passes through JSerializer.Serialize, the bools and the float as well as
    /// the enums.
    /// </summary>
    public JObject Save()
    {
        JObject data = new JObject();

        data.AddField("preset", JSerializer.Serialize(Preset));
        data.AddField("fixedFrameRate", JSerializer.Serialize(FixedFrameRate));
        data.AddField("verticalSync", JSerializer.Serialize(VerticalSync));
        data.AddField("fullScreen", JSerializer.Serialize(FullScreen));
        data.AddField("fieldOfView", JSerializer.Serialize(FieldOfView));
        data.AddField("drawDistance", JSerializer.Serialize(DrawDistance));

        data.AddField("textureQuality", JSerializer.Serialize(TextureQuality));
        data.AddField("shadowQuality", JSerializer.Serialize(ShadowQuality));
        data.AddField("shaderQuality", JSerializer.Serialize(ShaderQuality));
        data.AddField("parallaxOcclusion", JSerializer.Serialize(ParallaxOcclusion));
        data.AddField("antialiasing", JSerializer.Serialize(Antialiasing));
        data.AddField("ambientOcclusion", JSerializer.Serialize(AmbientOcclusion));
        data.AddField("motionBlur", JSerializer.Serialize(MotionBlur));
        data.AddField("bloom", JSerializer.Serialize(Bloom));
        data.AddField("lensEffects", JSerializer.Serialize(LensEffects));
        // The key is the singular "reflection" while the field is Reflections; Load reads the same
        // singular key, so a rename must change both places together.
        data.AddField("reflection", JSerializer.Serialize(Reflections));
        data.AddField("refractions", JSerializer.Serialize(Refractions));
        data.AddField("caustics", JSerializer.Serialize(Caustics));

        return data;
    }

    /// <summary>
    /// Overwrites every stored field from data, using the keys Save wrote. Enum fields go through
    /// JSerializer.Deserialize, but the bools and FieldOfView are read with GetValue directly, so
    /// changing the type of one of those fields needs matching edits here and in Save.
    /// </summary>
    public void Load(JObject data)
    {
        Preset = JSerializer.Deserialize<Quality_Preset>(data.GetField("preset"));
        FixedFrameRate = JSerializer.Deserialize<Quality_FixedFrameRate>(data.GetField("fixedFrameRate"));
        VerticalSync = JSerializer.Deserialize<Quality_VerticalSync>(data.GetField("verticalSync"));
        FullScreen = data.GetField("fullScreen").GetValue<bool>();
        FieldOfView = data.GetField("fieldOfView").GetValue<float>();
        DrawDistance = JSerializer.Deserialize<Quality_DrawDistance>(data.GetField("drawDistance"));

        // Each enum field must be read back as its declared type: the LOW_ULTRA fields with
        // Quality_LOW_ULTRA and the OFF_ULTRA fields with Quality_OFF_ULTRA.
        TextureQuality = JSerializer.Deserialize<Quality_LOW_ULTRA>(data.GetField("textureQuality"));
        ShadowQuality = JSerializer.Deserialize<Quality_OFF_ULTRA>(data.GetField("shadowQuality"));
        ShaderQuality = JSerializer.Deserialize<Quality_LOW_ULTRA>(data.GetField("shaderQuality"));
        ParallaxOcclusion = JSerializer.Deserialize<Quality_OFF_ULTRA>(data.GetField("parallaxOcclusion"));
        Antialiasing = JSerializer.Deserialize<Quality_Antialiasing>(data.GetField("antialiasing"));
        AmbientOcclusion = JSerializer.Deserialize<Quality_OFF_ULTRA>(data.GetField("ambientOcclusion"));
        MotionBlur = JSerializer.Deserialize<Quality_OFF_ULTRA>(data.GetField("motionBlur"));
        Bloom = data.GetField("bloom").GetValue<bool>();
        LensEffects = data.GetField("lensEffects").GetValue<bool>();
        Reflections = JSerializer.Deserialize<Quality_OFF_ULTRA>(data.GetField("reflection"));
        Refractions = data.GetField("refractions").GetValue<bool>();
        Caustics = data.GetField("caustics").GetValue<bool>();
    }
}
