/*
 * Makes this object NGUI's fall-through target for input that misses the UI, closing four menus
 * when UseItem or DragObject is pressed.
 */
using UnityEngine;

public class UICameraFallthrough : MonoBehaviour
{
	private void Start()
	{
		UICamera.fallThrough = gameObject;
	}

	private void OnPress(bool isPressed)
	{
		if (CInput.GetKeyDown("UseItem") || CInput.GetKeyDown("DragObject"))
		{
			ConstructionPopupMenu.Close();
			ConstructionMaterialMenu.Close();
			PlayerInventory.Close();
			Labelmaker.Close();
		}
	}

	private void OnDrop(GameObject go)
	{
	}
}
