/*
 * Construction object with no behaviour of its own beyond ConstructionObject.
 */
using UnityEngine;
using Prinelix.Building;

public class InteractiveObject_COCKTAILINGREDIENTS : ConstructionObject
{
}
