/*
 * Links construction objects that touch. Each trigger records every enabled ConstructionTrigger it
 * overlaps whose parent carries the matching tag, and these records form a graph of neighbours.
 * SetActive walks that graph from this trigger, highlighting each object and filling the
 * collection shared with PlayerCrafting. Gaining a link doubles the parent's rigidbody mass and
 * losing the last link restores it. Disabling or destroying the trigger removes it from its
 * neighbours' lists and from the shared collection.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Smooth.Slinq;
using Smooth.Delegates;


/*	Class:			ConstructionTrigger
 *	Description:	Detects other ConstructionTrigger's on the same layer
 *					and adds them to the construction chain.
				
 *	Inherits:		MonoBehaviour
 *	File:			ConstructionTrigger.cs
 */


public class ConstructionTrigger : MonoBehaviour
{
    public static bool debugMode;

    private List<InteractiveObject> _constructingCollection;
    private List<InteractiveObject> _newCollection;

    /// <summary>
    /// Each trigger keeps its own list; each side adds the other in its own OnTriggerEnter.
    /// </summary>
    private List<ConstructionTrigger> _collidingTriggers = new List<ConstructionTrigger>(20);

    private ConstructionObject _constructionObject;
    private Collider _collider;

    /// <summary>
    /// The parent's mass, read at Awake, is the base for doubling and restoring.
    /// </summary>
    private float _originalMass;
    
    private string _triggerTag = "Craftable";

    /// <summary>
    /// Depth-first walk: an object already in the collection stops that branch, so loops of links
    /// end, and each object is highlighted once.
    /// </summary>
    static readonly Action<ConstructionTrigger, List<InteractiveObject>> Recurse = (trigger, collection) =>
    {
        if (collection.Slinq().DoesntContain(trigger.ConstructionObject))
        {
            trigger.ConstructionObject.HighlightMaterial(true);
            collection.Add(trigger.ConstructionObject);

            for (int t = 0; t < trigger.CollidingTriggers.Count; t++)
                Recurse(trigger.CollidingTriggers[t], collection);
        }
    };


    public string TriggerTag
    {
        set { _triggerTag = value; }
    }
    
    public List<ConstructionTrigger> CollidingTriggers
    {
        get { return _collidingTriggers; }
        set { _collidingTriggers = value; }
    }
    
    protected ConstructionObject ConstructionObject
    {
        get { return _constructionObject; }
    }
    
    public new Collider collider
    {
        get { return _collider; }
    }
         
    
    // Private Methods
    void Awake ()
    {
        // The Ignore Raycast layer keeps the trigger out of default raycasts.
        gameObject.layer = Layers.IGNORE_RAYCAST; 
        
        _collider = GetComponent<Collider>();
        
        Transform parent = GetComponent<Transform>().parent;
        
        if (parent)
        {
            _constructionObject = parent.GetComponent<ConstructionObject>();
            _originalMass = _constructionObject.GetRigidBodyMass();
        }
        
        else
        {
            Debug.LogError("ConstructionTrigger::Start:: Error finding parent ConstructionObject component.");
            enabled = false;

            return;
        }
    }

    void Start ()
    {
        // The collection is shared with PlayerCrafting, so SetActive and OnDestroy change what it
        // holds; without a collection the trigger disables itself.
        _constructingCollection = Singleton<PlayerCrafting>.Instance.ConstructingCollection;
        
        // Error
        if (_constructingCollection == null)
        {
            Debug.LogError("ConstructionTrigger::Start:: Error finding constructing collection. \nPlayerCrafting instance could not be found.");
            enabled = false;
            
            return;
        }
    }
    
    void OnDestroy ()
    {
        // Each neighbour drops this trigger, then this list is emptied, and the parent object
        // leaves the shared collection with its highlight removed.
        if (_collidingTriggers != null)
        {
            for (int t = 0; t < _collidingTriggers.Count; t++)
                _collidingTriggers[t].CollidingTriggers.Remove(this);
                
            _collidingTriggers.Clear();
        }
        
        if (_constructingCollection != null)
        {
            if (_constructingCollection.Slinq().Contains(_constructionObject))
            {
                _constructingCollection.Remove(_constructionObject);
                _constructionObject.HighlightMaterial(false);
            }
        }        
    }
    
    void OnDisable ()
    {
        // Disabling runs the same unlinking, so a trigger switched off by its ConstructionObject
        // also loses its links.
        OnDestroy();
    }
    
    /// <summary>
    /// Clears the previous chain's highlights before collecting the new chain from this trigger.
    /// </summary>
    public void SetActive ()
    {       
        // Error
        if (_constructingCollection == null) return;
        
        // Clears currently active ConstructionTriggers
        for (int i = 0; i < _constructingCollection.Count; i++)
            _constructingCollection[i].HighlightMaterial(false);
        
        _constructingCollection.Clear();
        Recurse(this, _constructingCollection);
    }

    void OnTriggerEnter (Collider collided)
    {
        if (!enabled || !_collider.enabled || !collided.enabled) return;
        
        Transform transform = collided.GetComponent<Transform>();
        Transform parent = transform.parent;
        
        // Error
        if (!parent || !parent.CompareTag(_triggerTag)) return;
        
        ConstructionTrigger trigger = transform.GetComponent<ConstructionTrigger>();
        
        // Error
        if (!trigger || !trigger.enabled) return;
        
        // Blocks foundations from connecting to each other.
        if (_constructionObject.Type == InteractiveObjectType.BUILDING_FOUNDATION && trigger.ConstructionObject.Type == InteractiveObjectType.BUILDING_FOUNDATION) return;
        
        if (_collidingTriggers.Slinq().Contains(trigger)) return;
        
        _collidingTriggers.Add(trigger);
        // The mass is always set to twice the original rather than doubled again per link: a mass
        // of 10 becomes 20 with one neighbour or several.
        _constructionObject.SetRigidBodyMass(_originalMass * 2);
    }
    
    void OnTriggerExit (Collider collided)
    {
        if (!enabled || !_collider.enabled || !collided.enabled) return;
        
        Transform transform = collided.GetComponent<Transform>();
        Transform parent = transform.parent;
        
        // Error
        if (!parent || !parent.CompareTag(_triggerTag)) return;
        
        ConstructionTrigger trigger = transform.GetComponent<ConstructionTrigger>();
        
        // Error
        if (!trigger || !trigger.enabled) return;
        {
            _collidingTriggers.Remove(trigger);
            
            // Only when the last link leaves are the original mass and the unhighlighted look
            // restored.
            if (_collidingTriggers.Count == 0)
            {
                _constructionObject.SetRigidBodyMass(_originalMass);
                _constructionObject.HighlightMaterial(false);
            }
        }
    }
}
