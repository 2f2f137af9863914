/*
 * Looks up an icon texture per InteractiveObjectType. Awake copies the serialized list into a
 * dictionary, and GetIcon reads only that dictionary, so later changes to Icons do not affect
 * lookups.
 */
using System.Collections.Generic;
using Smooth.Slinq;
using UnityEngine;

public class InteractiveTypeIcons : Singleton<InteractiveTypeIcons>
{
    [HideInInspector] [SerializeField] private List<InteractiveTypeIcon> _icons;

    
    #region PUBLIC PROPERTIES

    public List<InteractiveTypeIcon> Icons { get { return _icons; } }
    /// <summary>
    /// Filled once in Awake; a GetIcon call made before Awake returns null for every type.
    /// </summary>
    private Dictionary<InteractiveObjectType, Texture2D> _interactiveTypeIconLookup = new Dictionary<InteractiveObjectType, Texture2D>();

    #endregion
    
    #region MONOBEHAVIOUR METHODS

    private void Awake()
    {
        DeserializeIcons();
    }

    #endregion
    
    #region PRIVATE METHODS
    
    /// <summary>
    /// Deserializes the _icons list into dictionary
    /// </summary>
    private void DeserializeIcons()
    {
        foreach (InteractiveTypeIcon icon in _icons)
        {
            // Dictionary.Add throws on a repeated type, so each type may appear only once in the
            // list.
            _interactiveTypeIconLookup.Add(icon.Type, icon.Icon);
        }
    }
    #endregion
    
    #region PUBLIC METHODS

    public Texture2D GetIcon(InteractiveObjectType type)
    {
        // Returns null for a type with no icon rather than throwing.
        if (_interactiveTypeIconLookup.ContainsKey(type))
        {
            return _interactiveTypeIconLookup[type];
        }
            
        return null;
    }

    #endregion
    
    #region CLASS DEFINITIONS

    [System.Serializable]
    public class InteractiveTypeIcon
    {
        [SerializeField] private InteractiveObjectType _type;
        [SerializeField] private string               _typeId;   
        [SerializeField] private Texture2D            _icon;

        public InteractiveObjectType Type { get { return _type; } set { _type = value; } }
        public string                TypeId { get { return _typeId; } set { _typeId = value; } }
        public Texture2D             Icon { get { return _icon; } set { _icon = value; } }
    }
    
    #endregion
}
