using UnityEngine;

public class InteractiveObject_HAMMER : InteractiveObject
{
	public override void Hold(bool holding)
	{
		base.Hold(holding);
		// Holding the hammer opens crafting selection, and putting it away hides it.
		playerCrafting.State = holding ? PlayerCrafting.CraftingState.SELECTING : PlayerCrafting.CraftingState.HIDDEN;
	}
}
