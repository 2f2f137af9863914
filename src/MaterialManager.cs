using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This manager is used to handle all materials used in the game.
/// 
/// When a material is pooled, the extension method will be called to pool it.
/// If the material doesn't exist, it'll be assigned to the dictionary and have its name as the key.
/// Otherwise if the material exists, the dictionary will be queried to look for a material of its name.
/// The found material will then replace the given material.
/// </summary>
public class MaterialManager : Singleton<MaterialManager>
{
    #region Fields
    /// Stored list of the materials used in the scene.
    Dictionary<string, Material> _materials = new Dictionary<string, Material>();
    #endregion

    #region Methods
    /// <summary>
    /// Searches the materials and pools them if not previously used by the system.
    /// </summary>
    /// <param name="material"></param>
    public void PoolMaterial(ref Material material)
    {
        // Keyed by material.name alone, so different materials that share a name resolve to
        // whichever one was pooled first.
        Material keyValue = null;
        _materials.TryGetValue(material.name, out keyValue);
        // Add only runs on a miss, so the same name is never added twice through this path.
        if (keyValue)
            material = keyValue;
        else
            _materials.Add(material.name, material);
    }
    #endregion
}
