/// <summary>
/// OFF is 0, the default; each Description matches its member name.
/// </summary>
public enum Quality_OFF_ULTRA
{
	[Description("OFF")]
	OFF,
	[Description("LOW")]
	LOW,
	[Description("MEDIUM")]
	MEDIUM,
	[Description("HIGH")]
	HIGH,
	[Description("ULTRA")]
	ULTRA
}
