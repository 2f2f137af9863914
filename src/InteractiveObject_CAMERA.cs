/*
 * Use falls straight through to the base InteractiveObject handling, adding nothing.
 */
using UnityEngine;

public class InteractiveObject_CAMERA : InteractiveObject
{
	protected override void UseEvent ()
	{
		base.UseEvent ();
	}
}
