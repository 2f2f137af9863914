/*
 * Keeps a list of transforms whose rigidbodies can be switched to kinematic or back together; the
 * trigger callbacks return without acting.
 */
using UnityEngine;
using System.Collections.Generic;


/*	Class:			ContainerTrigger
 *	Inherits:		MonoBehaviour
 *	File:			ContainerTrigger.cs
 */


public class ContainerTrigger : MonoBehaviour
{    
	[SerializeField]
	private List<Transform> _containerItems;	
	
	void Start ()
	{
		// Start replaces any list assigned in the inspector with an empty one.
		_containerItems = new List<Transform>();
	}
	
    public void ContainItems (bool val)
	{
		foreach (Transform t in _containerItems)
		{
		    Rigidbody rigidbody = t.GetComponent<Rigidbody>();
		    
		    if (rigidbody != null)
				rigidbody.isKinematic = val;
			
		}
	}
	
	void OnTriggerEnter (Collider collided)
	{
	    if (!enabled) return;
	
	}

	void OnTriggerExit (Collider collided)
	{
	    if (!enabled) return;
	
	    
	}
}
