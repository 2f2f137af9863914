/*
 * String names for player input actions, kept in one place so every caller uses the same spelling.
 */
using UnityEngine;

public static class CInputKeys {
	public const string PAUSE_MENU = "PauseMenu";
	public const string INVENTORY = "Inventory";
	public const string WATCH = "Watch";
	public const string TORCH = "Torch";
	public const string PICKUP = "Pickup";
	public const string DROP_ITEM = "DropItem";
	public const string USE_ITEM = "UseItem";
	public const string DRAG_OBJECT = "DragObject";
	public const string ROTATE_OBJECT = "RotateObject";
	
	public const string LEFT = "Left";	
	public const string RIGHT = "Right";
	/// <summary>
	/// The stored text is "Forwards", not the constant's name, so anything matched against it must
	/// use that spelling; BACKWARD likewise holds "Backwards".
	/// </summary>
	public const string FORWARD = "Forwards";
	public const string BACKWARD = "Backwards";
 
	public const string JUMP = "Jump";
	public const string SPRINT = "Sprint";
	public const string CROUCH = "Crouch";
}
