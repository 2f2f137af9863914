/// <summary>
/// Builds ready-made GraphicsSettings for five quality tiers, creating a new object on every
/// property read, so a caller can change the result without affecting later reads of the same
/// preset. Every preset sets FieldOfView to 0.5. LAPTOP sets nothing else, leaving Preset and every
/// quality field at the GraphicsSettings defaults. LOW through ULTRA raise the options tier by
/// tier: MEDIUM adds textures, shaders, FXAA, motion blur, lens effects and refractions, while HIGH
/// and ULTRA add vertical sync, parallax occlusion, bloom and caustics, and ULTRA switches to SMAA.
/// Fields a preset leaves unset, such as texture quality in LOW, keep their constructor defaults.
/// </summary>
public static class GraphicsPreset
{
	public static GraphicsSettings LAPTOP
	{
		get
		{
			var result = new GraphicsSettings();
			result.FieldOfView = 0.5f;
			return result;
		}
	}

	public static GraphicsSettings LOW
	{
		get
		{
			var result = new GraphicsSettings();
			result.Preset = Quality_Preset.LOW;
			result.FieldOfView = 0.5f;
			result.DrawDistance = Quality_DrawDistance.NEAR;
			result.ShadowQuality = Quality_OFF_ULTRA.LOW;
			result.AmbientOcclusion = Quality_OFF_ULTRA.LOW;
			return result;
		}
	}

	public static GraphicsSettings MEDIUM
	{
		get
		{
			var result = new GraphicsSettings();
			result.Preset = Quality_Preset.MEDIUM;
			result.FieldOfView = 0.5f;
			result.DrawDistance = Quality_DrawDistance.FAR;
			result.TextureQuality = Quality_LOW_ULTRA.MEDIUM;
			result.ShadowQuality = Quality_OFF_ULTRA.MEDIUM;
			result.ShaderQuality = Quality_LOW_ULTRA.MEDIUM;
			result.Antialiasing = Quality_Antialiasing.FXAA;
			result.AmbientOcclusion = Quality_OFF_ULTRA.MEDIUM;
			result.MotionBlur = Quality_OFF_ULTRA.MEDIUM;
			result.LensEffects = true;
			result.Refractions = true;
			return result;
		}
	}

	public static GraphicsSettings HIGH
	{
		get
		{
			var result = new GraphicsSettings();
			result.Preset = Quality_Preset.HIGH;
			result.VerticalSync = Quality_VerticalSync.ONE_FRAME;
			result.FieldOfView = 0.5f;
			result.DrawDistance = Quality_DrawDistance.FAR;
			result.TextureQuality = Quality_LOW_ULTRA.HIGH;
			result.ShadowQuality = Quality_OFF_ULTRA.HIGH;
			result.ShaderQuality = Quality_LOW_ULTRA.HIGH;
			result.ParallaxOcclusion = Quality_OFF_ULTRA.HIGH;
			result.Antialiasing = Quality_Antialiasing.FXAA;
			result.AmbientOcclusion = Quality_OFF_ULTRA.HIGH;
			result.MotionBlur = Quality_OFF_ULTRA.HIGH;
			result.Bloom = true;
			result.LensEffects = true;
			result.Refractions = true;
			result.Caustics = true;
			return result;
		}
	}

	public static GraphicsSettings ULTRA
	{
		get
		{
			var result = new GraphicsSettings();
			result.Preset = Quality_Preset.ULTRA;
			result.VerticalSync = Quality_VerticalSync.ONE_FRAME;
			result.FieldOfView = 0.5f;
			result.DrawDistance = Quality_DrawDistance.VERY_FAR;
			result.TextureQuality = Quality_LOW_ULTRA.ULTRA;
			result.ShadowQuality = Quality_OFF_ULTRA.ULTRA;
			result.ShaderQuality = Quality_LOW_ULTRA.ULTRA;
			result.ParallaxOcclusion = Quality_OFF_ULTRA.ULTRA;
			result.Antialiasing = Quality_Antialiasing.SMAA;
			result.AmbientOcclusion = Quality_OFF_ULTRA.ULTRA;
			result.MotionBlur = Quality_OFF_ULTRA.ULTRA;
			result.Bloom = true;
			result.LensEffects = true;
			result.Refractions = true;
			result.Caustics = true;
			return result;
		}
	}
}
