/// <summary>
/// Colours are six-digit RGB hex strings with no leading # and no alpha.
/// </summary>
public static class NGUIColor
{
	public const string BLUE = "003CFF";
	public const string RED = "FF0000";
	public const string YELLOW = "FFE400";
	public const string GREEN = "00B600";
	public const string ORANGE = "FF4F00";

	/// <summary>
	/// INSTRUCTION repeats YELLOW's value but is a separate constant; changing one leaves the
	/// other.
	/// </summary>
	public const string INSTRUCTION = "FFE400";

	public const string CONSOLE_PARAMETER = "33EE33"; // PARAMETER		-	green
	public const string CONSOLE_COMMAND = "2B99E7"; // COMMAND		-	blue
	public const string CONSOLE_AUTOCOMPLETE = "660090"; // AUTOCOMPLETE	-	purple
	public const string CONSOLE_SECONDARY_TEXT = "606060"; // OTHER			-	grey
	public const string CONSOLE_LOG = "FFFFFF"; // LOG			-	white
	public const string CONSOLE_WARNING = "CCAA00"; // WARNING		-	yellow
	public const string CONSOLE_ERROR = "FF6000"; // ERROR			-	orange
	/// <summary>
	/// CONSOLE_EXCEPTION has the same value as RED.
	/// </summary>
	public const string CONSOLE_EXCEPTION = "FF0000"; // EXCEPTION		-	red
	public const string CONSOLE_ASSERT = "0000FF"; // ASSERT			-	blue
}
