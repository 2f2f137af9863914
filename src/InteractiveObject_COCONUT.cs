using UnityEngine;

/// <summary>
/// Extends InteractiveObject for objects that are modified instead of damaged while they can be modified. I.e Coconuts.
/// </summary>
public class InteractiveObject_COCONUT : InteractiveObject
{		
	// =================================================================================================================
	/// <summary>
	/// Damage the specified damage.
	/// </summary>
	/// <param name="damage">Damage.</param>
	public override void Damage( float damage )
	{
		// While modifiable, damage only modifies the object and health is untouched.
		if ( CanModify )
		{
			Modify();
		}
		else
			base.Damage( damage );
	}
}
