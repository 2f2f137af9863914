/// <summary>
/// OFF is 0, the default. Every other Description starts with its frame rate followed by a space,
/// which is what PostEffectsManager parses.
/// </summary>
public enum Quality_FixedFrameRate
{
	[Description("OFF")]
	OFF,
	[Description("30 FPS")]
	FPS_30,
	[Description("60 FPS")]
	FPS_60,
	[Description("90 FPS")]
	FPS_90
}
