using UnityEngine;

public class InteractiveObject_HAMMER : InteractiveObject
{
	public override void Hold(bool holding)
	{
		base.Hold(holding);
		// Holding the hammer switches to building, and putting it away switches back to crafting.
		playerCrafting.State = holding ? PlayerCrafting.CraftingState.Building : PlayerCrafting.CraftingState.Crafting;
	}
}
