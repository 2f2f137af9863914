/*
 * After the shared trigger step, records the first support's parent as the wall's foundation
 * whenever placing is allowed.
 */
using Smooth.Slinq;
using UnityEngine;

public class BuildingTrigger_WALL : BuildingTrigger<ConstructionObject_WALL>
{
    public override void FixedUpdate()
    {
        base.FixedUpdate();

        if (Supports.Count > 0 && ConstructionObject.CanPlace)
        {
            ConstructionObject.Foundation = Supports[0].transform.parent;
        }
    }
}
