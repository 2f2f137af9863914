/*
 * Turns a held torch, flashlight, goggles or flippers into a permanent player upgrade: the
 * matching player component is set, the item is removed from the inventory and destroyed, and a
 * four-second notification is shown.
 */
using UnityEngine;

public class InteractiveObject_MODIFIER : InteractiveObject
{
	public override void Hold (bool value)
	{			
		// Other item types do nothing when held, and base.Hold is not called for any type.
		if( Type == InteractiveObjectType.TOOLS_TORCH || Type == InteractiveObjectType.TOOLS_FLASHLIGHT)
		{
			Singleton<PlayerTorch>.Instance.SetTorch();
			Singleton<PlayerInventory>.Instance.RemoveAndDestroyObject(this);
			Singleton<NotificationSystem>.Instance.NewNotification( NGUITools.FormatColor("Torch", "FF4F00") + " is now permanently equipped.\nPress " + NGUITools.FormatColor( "[R]", "FFE400") + " to use.", 4f );
		}
		else if( Type == InteractiveObjectType.TOOLS_GOGGLES )
		{
			Singleton<PlayerMovement>.Instance.SetGoggles();
			Singleton<PlayerInventory>.Instance.RemoveAndDestroyObject(this);
			Singleton<NotificationSystem>.Instance.NewNotification( NGUITools.FormatColor("Goggles", "FF4F00") + " are now permanently equipped.", 4f );
		}
		else if( Type == InteractiveObjectType.TOOLS_FLIPPERS )
		{
			Singleton<PlayerMovement>.Instance.SetFlippers();
			Singleton<PlayerInventory>.Instance.RemoveAndDestroyObject(this);
			Singleton<NotificationSystem>.Instance.NewNotification( NGUITools.FormatColor("Flippers", "FF4F00") + " are now permanently equipped.", 4f );
		}
	}
}
