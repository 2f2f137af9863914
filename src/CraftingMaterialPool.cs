/*
 * Keeps prebuilt, inactive copies of crafting material objects in one stack per
 * InteractiveObjectType, so objects are reused instead of instantiated on demand. Awake fills the
 * pool from the _materials prefabs. Pop activates a copy and moves it into the terrain's dumped
 * container. Push deactivates an object and returns it under _pooledParent. Both set
 * TransformParent together with the transform parent, keeping the two in step.
 */
using System.Collections.Generic;
using UnityEngine;

public class CraftingMaterialPool : Singleton<CraftingMaterialPool>
{
	// PRIVATE VARIABLES
	
	// Serialised
	[SerializeField]      private Transform             _pooledParent;
    [SerializeField]      private InteractiveObject[]  _materials;
	
	// Standard
	private Dictionary<InteractiveObjectType, Stack<InteractiveObject>> _materialPool 
	    = new Dictionary<InteractiveObjectType, Stack<InteractiveObject>>();
        
    // Constants
    private const int STACK_SIZE = 20;
        
    // PUBLIC PROPERTIES
    
    // Standard
    public Dictionary<InteractiveObjectType, Stack<InteractiveObject>> MaterialPool { get { return _materialPool; } }
    
    private void Awake()
    {
        CreateMaterialPool();
    }
    
    /// <summary>
    /// Creates the material pool.
    /// </summary>
    private void CreateMaterialPool()
    {
        // Create a STACK and add some crafting materials to it
        foreach (InteractiveObject material in _materials)
        {
            Stack<InteractiveObject> materialStack = new Stack<InteractiveObject>();
            
            // Builds STACK_SIZE (20) copies per prefab, so three prefabs give 60 inactive objects
            // at startup.
            for (int i = 0; i < STACK_SIZE; ++i)
            {
                // Copies are placed under _pooledParent and deactivated until popped.
                GameObject go = (GameObject) Object.Instantiate(material.gameObject);
                
                InteractiveObject matInteractiveObject = go.GetComponent<InteractiveObject>();
                matInteractiveObject.TransformParent = _pooledParent;
                matInteractiveObject.transform.parent = _pooledParent;
                go.SetActive(false);
                materialStack.Push(matInteractiveObject);
            }
            
            if (!_materialPool.ContainsKey(material.Type))
            {
                _materialPool.Add(material.Type, null);
            }  
            
            // Assignment replaces any existing stack, so if two prefabs share a Type, only the
            // stack built last stays in the pool.
            _materialPool[material.Type] = materialStack;
        }
    }
    
    /// <summary>
    /// Pop the specified stack and return material.
    /// </summary>
    /// <param name="type">
    /// Object type.
    /// </param>
    public InteractiveObject Pop(InteractiveObjectType type)
    {
        // The indexer throws KeyNotFoundException for a type that neither Awake nor Push has
        // added; an existing but empty stack returns null instead.
        if (_materialPool[type].Count > 0)
        {
            InteractiveObject item = _materialPool[type].Pop();
            
            item.gameObject.SetActive(true);  
            item.transform.parent = TerrainGeneration.Instance.DumpedContainerTransform;
            item.TransformParent = null;
            
            // Finally, return the material object
            return item;
        }
        
        return null;
    }
    
    public void Push(InteractiveObject io)
    {
        io.TransformParent = _pooledParent;
        io.transform.parent = _pooledParent;
        io.gameObject.SetActive(false);
                
        // Push accepts types not built at startup, and it can grow a stack past 20 because nothing
        // caps the stack's size.
        if (!_materialPool.ContainsKey(io.Type))
        {
            _materialPool.Add(io.Type, new Stack<InteractiveObject>());
        }
        
        _materialPool[io.Type].Push(io);
    }
}
