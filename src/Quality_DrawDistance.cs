/// <summary>
/// NEAR is 0, the default.
/// </summary>
public enum Quality_DrawDistance
{
	[Description("NEAR")]
	NEAR,
	[Description("FAR")]
	FAR,
	[Description("VERY FAR")]
	VERY_FAR
}
