/// <summary>
/// Anti-aliasing settings, each labelled with its own name; OFF is 0, the default.
/// </summary>
public enum Quality_Antialiasing
{
	[Description("OFF")]
	OFF,
	[Description("FXAA")]
	FXAA,
	[Description("SMAA")]
	SMAA
}
