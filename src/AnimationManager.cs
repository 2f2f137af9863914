/*
 * Picks animation clips for pairs of interactive object types from serialized lists. Each
 * AnimationCombo holds a primary type, that type's idle clip and a list of AnimationTypeCombo
 * entries keyed by a second type. Lookups scan these lists in order on every call, so edits to
 * Combos take effect on the next call. GetAnimation falls back to the combo's BASE entry when the
 * secondary type has no usable clip. Both lookups log an error and return null when nothing fits.
 */
using System.Collections.Generic;
using Smooth.Slinq;
using UnityEngine;

/// <summary>
/// AnimationManager
/// </summary>
public class AnimationManager : Singleton<AnimationManager>
{
    // PRIVATE VARIABLES
    
    // Serialised
    [SerializeField] [HideInInspector] private List<AnimationCombo> _combos = new List<AnimationCombo>();
    
    // PUBLIC PROPERTIES
    
    // Serialised
    public List<AnimationCombo> Combos { get { return _combos; } }
    
    /// <summary>
    /// Gets the animation combo
    /// </summary>
    /// <param name="primary">
    /// The primary <see cref="InteractiveObjectType"/>
    /// </param>
    /// <param name="secondary">
    /// The secondardy <see cref="InteractiveObjectType"/>
    /// </param>
    /// <returns>
    /// The <see cref="AnimationClip"/>
    /// </returns>
    public AnimationClip GetAnimation(InteractiveObjectType primary, InteractiveObjectType secondary)
    {
        // Only the first combo with a matching primary type is used, so a later entry for the same
        // type is never reached.
        AnimationCombo combo = _combos.Slinq()
                                      .FirstOrDefault(entry => entry.Type == primary);
            
        if (combo != null)
        {
            AnimationTypeCombo typeCombo = combo.Combos.Slinq()
                                                .FirstOrDefault(entry => entry.Type == secondary);

            // An entry that exists but has no clip counts as missing, so the search moves on to
            // BASE. For example, primary A with secondary B, where B's entry has no clip, returns
            // A's BASE clip if it has one.
            if (typeCombo != null && typeCombo.Value != null)
            {
                return typeCombo.Value;
            }

            // Fallback to the BASE entry, which a newly constructed AnimationCombo already
            // contains, so it serves as the default clip for any secondary type without its own
            // clip.
            typeCombo = combo.Combos.Slinq()
                             .FirstOrDefault(entry => entry.Type == InteractiveObjectType.BASE);

            if (typeCombo != null && typeCombo.Value != null)
            {
                return typeCombo.Value;
            }
        }            

        // Reached when the primary type has no combo, or when neither the secondary nor the BASE
        // entry holds a clip; callers get null and must handle it.
        Debug.LogError("AnimationManager::GetAnimation(): No animation combo found for " +
                       "[" + primary + "] [" + secondary + "]");
        
        return null;
    }
    
    /// <summary>
    /// Gets the idle animation for the specified type
    /// </summary>
    /// <param name="primary">
    /// The <see cref="InteractiveObjectType"/>
    /// </param>
    /// <returns>
    /// The <see cref="AnimationClip"/>
    /// </returns>
    public AnimationClip GetIdleAnimation(InteractiveObjectType primary)
    {
        AnimationCombo combo = _combos.Slinq()
                                      .FirstOrDefault(entry => entry.Type == primary);
        
        if (combo != null)
        {
            // A combo without an idle clip is treated the same as having no combo at all.
            if (combo.IdleAnimation != null)
            {
                return combo.IdleAnimation;
            }
        }

        Debug.LogError("AnimationManager::GetIdleAnimation(): No idle animation found for " +
                       "[" + primary + "]");
        
        return null;
    }

    [System.Serializable]
    public class AnimationCombo
    {
        [SerializeField] private InteractiveObjectType _type;
        [SerializeField] private string               _typeId;
        [SerializeField] private AnimationClip        _idleAnimation;
        /// <summary>
        /// Seeded with one BASE entry whose TypeId is the enum name, which gives GetAnimation its
        /// fallback; Unity replaces this list with the saved data when the object is deserialized.
        /// </summary>
        [SerializeField] private List<AnimationTypeCombo> _combos = new List<AnimationTypeCombo>()
        {
            new AnimationTypeCombo()
            {
                Type = InteractiveObjectType.BASE,
                TypeId = InteractiveObjectType.BASE.ToString()
            }
        };

        public InteractiveObjectType Type { get { return _type; } set { _type = value; } }
        public string                TypeId { get { return _typeId; } set { _typeId = value; } }
        public AnimationClip         IdleAnimation { get { return _idleAnimation; } set { _idleAnimation = value; } }
        public List<AnimationTypeCombo> Combos { get { return _combos; } set { _combos = value; } }
    }

    /// <summary>
    /// One secondary-type-to-clip entry inside an AnimationCombo; Value may be left empty, and
    /// lookups treat that as absent.
    /// </summary>
    [System.Serializable]
    public class AnimationTypeCombo
    {
        [SerializeField] private InteractiveObjectType _type;
        [SerializeField] private string                _typeId;
        [SerializeField] private AnimationClip        _value;
        
        public InteractiveObjectType Type { get { return _type; } set { _type = value; } }        
        public string                TypeId { get { return _typeId; } set { _typeId = value; } }
        public AnimationClip         Value { get { return _value; } set { _value = value; } }        
    }
}
