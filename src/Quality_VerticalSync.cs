/// <summary>
/// OFF is 0, the default. The member gives how many frames each swap waits.
/// </summary>
public enum Quality_VerticalSync
{
	[Description("OFF")]
	OFF,
	[Description("ONE FRAME")]
	ONE_FRAME,
	[Description("TWO FRAMES")]
	TWO_FRAMES
}
