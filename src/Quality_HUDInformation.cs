/// <summary>
/// ITEM_NAMES shows the name of the item under the crosshair; OFF hides it.
/// </summary>
public enum Quality_HUDInformation
{
	[Description("OFF")]
	OFF,
	[Description("ITEM NAMES")]
	ITEM_NAMES
}
