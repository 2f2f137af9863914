/// <summary>
/// Each Description matches its member name. LOW is 0, the default.
/// </summary>
public enum Quality_LOW_ULTRA
{
	[Description("LOW")]
	LOW,
	[Description("MEDIUM")]
	MEDIUM,
	[Description("HIGH")]
	HIGH,
	[Description("ULTRA")]
	ULTRA
}
