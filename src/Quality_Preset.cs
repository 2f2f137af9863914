/// <summary>
/// Each Description matches its member name. CUSTOM stays last: the options menu leaves the last
/// description out of its list, so it is only set when a single option is changed.
/// </summary>
public enum Quality_Preset
{
	[Description("LAPTOP")]
	LAPTOP,
	[Description("LOW")]
	LOW,
	[Description("MEDIUM")]
	MEDIUM,
	[Description("HIGH")]
	HIGH,
	[Description("ULTRA")]
	ULTRA,
	[Description("CUSTOM")]
	CUSTOM
}
