/// <summary>
/// The unit temperatures are shown in. Each Description matches its member name.
/// </summary>
public enum Temperature
{
	[Description("CELSIUS")]
	CELSIUS,
	[Description("FAHRENHEIT")]
	FAHRENHEIT
}
