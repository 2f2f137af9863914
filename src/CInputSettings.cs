/*
 * Builds the CInput table of named keys and axes from an InputSettings object. Start picks the
 * path: when Game.State is nonzero, ReloadInput updates the existing names in place; otherwise
 * LoadInput clears the table and defines every name from scratch. Axes are defined from key names,
 * so the keys an axis refers to must exist before its SetAxis call runs.
 */
using UnityEngine;

public class CInputSettings : Singleton<CInputSettings> {
	// Use this for initialization
	public void Start () {
		// ReloadInput only changes names that already exist, so it depends on LoadInput having run
		// earlier; a zero state takes the full load instead.
		if(Game.State != 0) {
			ReloadInput(Options.InputSettings);
		}
		else
			LoadInput(Options.InputSettings);
	}
	
	public static void LoadInput(InputSettings settings) {
		CInput.Clear();
		// PauseMenu and the four look names pass a fixed input as well as the settings value, so
		// that fixed binding is always present; the two scroll-wheel names get only fixed inputs
		// and nothing from settings.
		CInput.SetKey("PauseMenu", "Escape", settings.KEYS_PAUSE_MENU);	
		CInput.SetKey("Inventory", settings.KEYS_INVENTORY);	
		CInput.SetKey("Watch", settings.KEYS_WATCH);
		CInput.SetKey("Torch", settings.KEYS_TORCH);
		CInput.SetKey("Pickup", settings.KEYS_PICKUP);
		CInput.SetKey("DropItem", settings.KEYS_DROP);
		CInput.SetKey("UseItem", settings.KEYS_USE);
		CInput.SetKey("DragObject", settings.KEYS_DRAG);
		CInput.SetKey("RotateObject", settings.KEYS_ROTATE);
		
		CInput.SetKey("Forwards", settings.KEYS_FORWARD);
		CInput.SetKey("Backwards", settings.KEYS_BACKWARD);
		CInput.SetKey("Left", settings.KEYS_LEFT);
		CInput.SetKey("Right", settings.KEYS_RIGHT);
		CInput.SetKey("Jump", settings.KEYS_JUMP);
		CInput.SetKey("Sprint", settings.KEYS_SPRINT);
		CInput.SetKey("Crouch", settings.KEYS_CROUCH);
		
		CInput.SetKey("Mouse Left", "Mouse Left", settings.KEYS_LOOK_LEFT);
		CInput.SetKey("Mouse Right", "Mouse Right", settings.KEYS_LOOK_RIGHT);
		CInput.SetKey("Mouse Up", "Mouse Up", settings.KEYS_LOOK_UP);
		CInput.SetKey("Mouse Down", "Mouse Down", settings.KEYS_LOOK_DOWN);
		CInput.SetKey("Scroll Wheel Up", "Mouse Wheel Up");
		CInput.SetKey("Scroll Wheel Down", "Mouse Wheel Down");
		CInput.SetAxis("Mouse Scroll Wheel", "Scroll Wheel Up", "Scroll Wheel Down");	
		
		// These axes are built from the key names set just above, so they must stay after those
		// SetKey calls.
		CInput.SetAxis("Mouse X", "Mouse Left", "Mouse Right");	
		CInput.SetAxis("Mouse Y", "Mouse Down", "Mouse Up");	
		 
		CInput.SetAxis("Horizontal", "Left", "Right");
		CInput.SetAxis("Vertical", "Backwards", "Forwards");
		
		Debug.Log("Input:: Loaded from settings.");
	}
		
		
	public static void ReloadInput(InputSettings settings) {
		// ChangeKey keeps each existing name and gives it the current settings value; the look and
		// scroll names pass their fixed inputs again, so those stay part of the binding.
		CInput.ChangeKey("PauseMenu", settings.KEYS_PAUSE_MENU);
		CInput.ChangeKey("Inventory", settings.KEYS_INVENTORY);	
		CInput.ChangeKey("Watch", settings.KEYS_WATCH);
		CInput.ChangeKey("Torch", settings.KEYS_TORCH);
		CInput.ChangeKey("Pickup", settings.KEYS_PICKUP);
		CInput.ChangeKey("DropItem", settings.KEYS_DROP);
		CInput.ChangeKey("UseItem", settings.KEYS_USE);
		CInput.ChangeKey("DragObject", settings.KEYS_DRAG);
		CInput.ChangeKey("RotateObject", settings.KEYS_ROTATE);
		
		CInput.ChangeKey("Forwards", settings.KEYS_FORWARD);
		CInput.ChangeKey("Backwards", settings.KEYS_BACKWARD);
		CInput.ChangeKey("Left", settings.KEYS_LEFT);
		CInput.ChangeKey("Right", settings.KEYS_RIGHT);
		CInput.ChangeKey("Jump", settings.KEYS_JUMP);
		CInput.ChangeKey("Sprint", settings.KEYS_SPRINT);
		CInput.ChangeKey("Crouch", settings.KEYS_CROUCH);
		
		CInput.ChangeKey("Mouse Left", "Mouse Left", settings.KEYS_LOOK_LEFT);
		CInput.ChangeKey("Mouse Right", "Mouse Right", settings.KEYS_LOOK_RIGHT);
		CInput.ChangeKey("Mouse Up", "Mouse Up", settings.KEYS_LOOK_UP);
		CInput.ChangeKey("Mouse Down", "Mouse Down", settings.KEYS_LOOK_DOWN);
		CInput.ChangeKey("Scroll Wheel Up", "Mouse Wheel Up");
		CInput.ChangeKey("Scroll Wheel Down", "Mouse Wheel Down");
		
		// Only the movement axes are defined again here; the mouse and scroll axes built by
		// LoadInput are left as they were.
		CInput.SetAxis("Horizontal", "Left", "Right");
		CInput.SetAxis("Vertical", "Backwards", "Forwards");
		
		Debug.Log("Input:: Reloaded from settings.");
	}
}
