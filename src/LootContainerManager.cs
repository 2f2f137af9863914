using UnityEngine;

/// <summary>
/// This class is a container for all lootable containers. It uses a local pseudo random seed to obtain the correct item that
/// should be in the container. This allows for irregular loot but predefined loot patterns. In essence, all lootable containers
/// are can only create either nothing, or any of the set possible objects without the user being able to change what it produces.
/// </summary>
public class LootContainerManager : Singleton<LootContainerManager>
{
	public enum Containers
	{
		Locker_Small,
		Locker_Medium,
		Locker_Large,
		Hardcase,
		Wall_Cabinet,
		Toolbox,
		Console_Small,
		Console_Large
	}

	[System.Serializable]
	public class Slot
	{
		public string Name;
		public Containers container;
		public SlotItem[] items;
	}

	[System.Serializable]
	public class SlotItem
	{
		[HideInInspector]
		public string Name;
		public GameObject prefab;
		public float rarity;
	}

	[SerializeField]
	private Slot[] _slotType;
	public Slot[] slotType
	{
		get { return _slotType; }
	}


	/// <summary>
	/// Returns null when no slot matches or when the roll falls past the summed rarities, so
	/// rarities act as percentages of a 0 to 99.9 roll.
	/// </summary>
	public GameObject SpawnLoot(Containers type, Vector3 containerPos, int seedChange)
	{
		// Generate seed from class
		System.Random seed = Singleton<TerrainGeneration>.Instance.GenerateLocalSeed(containerPos, seedChange);

		// Loop through all slot items
		foreach (Slot slot in slotType)
		{
			// If match
			if (type == slot.container)
			{
				// Run seed check
				float itemVal = (seed.Next(1000) / 10);

				float prevItemChance = 0f;

				// Find out which item to spawn
				foreach (SlotItem item in slot.items)
				{
					// Weights add up cumulatively. For example, rarities 30 and 20 give rolls 0 to
					// 29 to the first item, 30 to 49 to the second, and nothing above that.
					if (itemVal < item.rarity + prevItemChance)
					{
						return Instantiate(item.prefab) as GameObject;
					}
					prevItemChance += item.rarity;
				}
				break;
			}
		}
		return null;
	}
}
