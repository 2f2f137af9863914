/*
 * Describes one construction recipe: its display texts, a prefab reference and asset name, four
 * flags (placeable, extension, modifier and notified) and the list of material types it needs.
 * Save turns these into a JSON object, and Load reads the same keys back. The materials are stored
 * as a nested object of indexed entries. The prefab reference itself is not written; only its
 * asset name is.
 */
using UnityEngine;
using Prinelix.Serialization.Json;
using System.Collections.Generic;
using Smooth.Slinq;

/*	Class:			ConstructionCombination
 *	Description:	- Class holds information for a construction
 *					  combination.
				
 *	Inherits:		Nothing
  *	File:			ConstructionCombination.cs
*/

[System.Serializable]
public class ConstructionCombination : ISaveable
{
	// Private
    [SerializeField]
	private GameObject _prefab;

    private string _name = "New Combination";
    private string _description = "Description goes here.";
    private string _modifierDescription = "Modifier description goes here.";
    private string _prefabAssetName;

    /// <summary>
    /// Save's indexed keys follow this order, and Load rebuilds the list in the order of the stored
    /// children, possibly with INVALID entries.
    /// </summary>
    private List<InteractiveObjectType> _materials = new List<InteractiveObjectType>();

    private bool _isPlaceable;
    private bool _isExtension;
    private bool _isModifier;
    private bool _isNotified;

	// Accessor/Mutator
	public string Name
    {
        set { _name = value; }
        get { return _name; }
	}

    public string Description
    {
        get { return _description; }
    }

    public string ModifierDescription
    {
        get { return _modifierDescription; }
    }

	public List<InteractiveObjectType> Materials
	{
		set { _materials = value; }
		get { return _materials; }
	}

	public GameObject Prefab
	{
	    set { _prefab = value; }
		get { return _prefab; }
	}

    public string PrefabAssetName
    {
        set { _prefabAssetName = value; }
        get { return _prefabAssetName; }
    }
    
    public bool IsPlaceable
    {
        set { _isPlaceable = value; }
        get { return _isPlaceable; }
    }
    
    public bool IsExtension
    {
        set { _isExtension = value; }
        get { return _isExtension; }
    }
    
    public bool IsModifier
    {
        set { _isModifier = value; }
        get { return _isModifier; }
    }
    
    public bool IsNotified
    {
        set { _isNotified = value; }
        get { return _isNotified; }
    }


	// Methods
	public JObject Save ()
	{
		// Every field is written on each save, so Load can read the required keys without checking
		// for them.
		JObject data = new JObject();

        // Trim assumes every string field is non-null; a null prefab asset name is saved as empty.
        data.AddField("name", JSerializer.Serialize(_name.Trim()));
        data.AddField("description", JSerializer.Serialize(_description.Trim()));
        data.AddField("modifierDescription", JSerializer.Serialize(_modifierDescription.Trim()));
        data.AddField("prefabAssetName", JSerializer.Serialize((_prefabAssetName ?? string.Empty).Trim()));
        data.AddField("isPlaceable", JSerializer.Serialize(_isPlaceable));
        data.AddField("isExtension", JSerializer.Serialize(_isExtension));
        data.AddField("isModifier", JSerializer.Serialize(_isModifier));
        data.AddField("isNotified", JSerializer.Serialize(_isNotified));

		// Materials go in a nested object keyed "[0]Material", "[1]Material" and so on; an empty
		// list still writes an empty materials object.
		JObject materials = new JObject();
		int currentMaterial = 0;

		foreach (InteractiveObjectType type in _materials)
		{
			materials.AddField("[" + currentMaterial + "]Material", JSerializer.Serialize(type));
			currentMaterial += 1;
		}

		data.AddField("materials", materials);

		return data;
	}
	
	/// <summary>
	/// Load expects name, prefabAssetName and the four flags to be present. Description and
	/// modifierDescription are optional; when one is absent, the current text is kept, which is the
	/// placeholder default on a new instance.
	/// </summary>
	public void Load (JObject data)
	{
		string name = data.GetField("name").GetValue<string>();
		_name = name;

        JObject descriptionNode = data.GetField("description");

        if (descriptionNode)
        {
            string description = data.GetField("description").GetValue<string>();
            _description = description;
        }

        JObject modifierDescriptionNode = data.GetField("modifierDescription");

        if (modifierDescriptionNode)
        {
            string modifierDescription = modifierDescriptionNode.GetValue<string>();
            _modifierDescription = modifierDescription;
        }

        string prefabAssetName = data.GetField("prefabAssetName").GetValue<string>();
        _prefabAssetName = prefabAssetName;

		bool isPlaceable = data.GetField("isPlaceable").GetValue<bool>();
		_isPlaceable = isPlaceable;

        bool isExtension = data.GetField("isExtension").GetValue<bool>();
        _isExtension = isExtension;

        bool isModifier = data.GetField("isModifier").GetValue<bool>();
        _isModifier = isModifier;

        bool isNotified = data.GetField("isNotified").GetValue<bool>();
        _isNotified = isNotified;

		// A missing or null materials field leaves the current list unchanged rather than clearing
		// it.
		JObject materials = data.GetField("materials");

		if (materials != null && !materials.IsNull())
		{
			List<InteractiveObjectType> serializedMaterials = new List<InteractiveObjectType>();

			foreach (JObject materialData in materials.Children)
			{
				string material = materialData.GetValue<string>();

                // Each stored value is matched against the enum's names by exact string comparison
                // before parsing, so Enum.Parse only sees a known name. A name with no match
                // becomes INVALID instead of being dropped, so the list keeps its length and
                // positions: a known name followed by an unknown one loads as that type followed
                // by INVALID.
                if (System.Enum.GetNames(typeof(InteractiveObjectType)).Slinq().Any(materialName => materialName == material))
                    serializedMaterials.Add((InteractiveObjectType)System.Enum.Parse(typeof(InteractiveObjectType), material));

                else serializedMaterials.Add(InteractiveObjectType.INVALID);
			}

			_materials = serializedMaterials;
		}
	}
}
