using UnityEngine;
using Smooth.Slinq;

/*	Class:			BurningTrigger
 *	Description:	Heats objects in their trigger area/
				
 *	Inherits:		MonoBehaviour
 *	File:			BurningTrigger.cs
 */

public class BurningTrigger : MonoBehaviour
{
	// Private
	[SerializeField]
	private float _heat;
	
	// Private Cached
    private Collider _collider;

    // Private References
    private ConstructionObject_CAMPFIRE _fire;

    // Accessor/Mutator
    public float Heat
    {
        get { return _heat; }
        set { _heat = value; }
    }

    public Collider Collider
    {
        get
        {
            // The component is looked up lazily so the property works even before Awake has run.
            if (!_collider)  _collider = GetComponent<Collider>();
            return _collider;
        }
    }	

	//	Method:		Awake()
	//	Purpose:	Cache components
	void Awake ()
	{
        // Assumes the trigger is a direct child of the campfire; without that parent every trigger
        // callback will fail on a null fire.
        _fire = transform.parent.GetComponent<ConstructionObject_CAMPFIRE>();
	}

	//	Method:		OnTriggerEnter()
	//	Purpose:	Isolates any objects that have a Cooking component and 
	//              adds it to the campfire's Cookables list.
	void OnTriggerEnter(Collider collided)
	{
        Cooking cooking = collided.GetComponent<Cooking>();
		if (!cooking) return;
        
        // Guards against adding the same item twice when it has several colliders or re-enters the
        // trigger.
        if (_fire.Cookables.Slinq().DoesntContain(cooking))
        {
			_fire.Cookables.Add(cooking);
			
            // NOTE:
    		// This is a workaround because crabs aren't killed by burning, so they're killed when they're thrown into the fire.	
    		InteractiveObject_FOOD food = cooking.InteractiveObject as InteractiveObject_FOOD;
    		
    		// Crabs are killed only on first entry to the fire, since the duplicate check above
    		// skips repeat entries.
    		if (food && food.Type == InteractiveObjectType.ANIMALS_CRAB)
    			food.Kill();
		}		
	}

	//	Method:		OnTriggerExit()
	//	Purpose:	Removes the object it's in its list.
	void OnTriggerExit(Collider collided)
	{
        Cooking cooking = collided.GetComponent<Cooking>();
		if (!cooking) return;
		
        // Removal runs only when the item is still in the list, so exits of extra colliders are
        // harmless.
        if (_fire.Cookables.Slinq().Contains(cooking))
			_fire.Cookables.Remove(cooking);		
	}
}
