using Prinelix.Serialization.Json;
using UnityEngine;

/// <summary>
/// Subclass of InteractiveObject that handles the whale
/// </summary>
public class InteractiveObject_WHALE : InteractiveObject
{
	private Whale_Creature _whaleCreature;	// Reference to the whale

	protected override void Start()
	{
		base.Start();

		if (!_whaleCreature)
		{
			_whaleCreature = GetComponent<Whale_Creature>();
		}
	}

	/// <summary>
	/// Adds nothing of its own to the base save data.
	/// </summary>
	public override JObject Save()
	{
		var data = base.Save();

		return data;
	}

	public override void Load(JObject data)
	{
		base.Load(data);
	}
}
