/*
 * Handles using a medical item. PreUse removes the status effect tied to the item type; if nothing
 * was removed it only waits out the animation, and otherwise it falls through to the base PreUse.
 * Each use event spends one durability point, then leaves an empty, unusable item or destroys it.
 */
using System.Collections;
using UnityEngine;

// ReSharper disable once CheckNamespace

/// <summary>
/// Base class for medical interactive objects. Derived from InteractiveObject
/// </summary>
public class InteractiveObject_MEDICAL : InteractiveObject
{
	protected override Coroutine PreUse()
	{
		var status = false;

		if (Type == InteractiveObjectType.MEDICAL_MORPHINE)
		{
			status = playerStats.RemoveStatusEffect(PlayerStatistics.StatusEffect.BROKENBONES);
		}
		else if (Type == InteractiveObjectType.MEDICAL_BANDAGE)
		{
			status = playerStats.RemoveStatusEffect(PlayerStatistics.StatusEffect.BLEEDING);
		}
		else if (Type == InteractiveObjectType.MEDICAL_ANTIVENOM)
		{
			status = playerStats.RemoveStatusEffect(PlayerStatistics.StatusEffect.POISON);
		}
		else if (Type == InteractiveObjectType.MEDICAL_ANTIBIOTICS)
		{
			status = playerStats.RemoveStatusEffect(PlayerStatistics.StatusEffect.ILLNESS);
		}
		else if (Type == InteractiveObjectType.MEDICAL_VITAMINS)
		{
		}

		if (!status)
		{
			var animClip = AnimationManager.Instance.GetAnimation(Type, InteractiveObjectType.BASE);
			if (!animClip)
			{
				Debug.LogError("Medical Item: No animation clip.");
				return null;
			}

			// Vitamins never clear an effect, so they always take this path, as does morphine when
			// there are no broken bones.
			return StartCoroutine(WaitAnimationLength(animClip.length));
		}

		return base.PreUse();
	}
	
	protected override void UseEvent()
	{
		base.UseEvent();

		DurabilityPoints--;
		// With DestroyOnEmpty off, durability going from 1 to 0 (or lower) is clamped at 0, the
		// empty name is shown and both use flags are cleared.
		if (DurabilityPoints <= 0)
		{
			if (!DestroyOnEmpty)
			{
				DurabilityPoints = 0;
				DisplayName = EmptyDisplayName;
				CanUse = false;
				CanUseOnObjects = false;
			}
			else
			{
				Destroy();
			}
		}
	}

	private IEnumerator WaitAnimationLength(float length)
	{
		yield return new WaitForSeconds(length);
	}
}
