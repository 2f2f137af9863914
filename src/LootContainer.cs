/*
 * Lists a container's spawn points, each pairing a container category with a scene position.
 */
using UnityEngine;

public class LootContainer : MonoBehaviour
{
	[System.Serializable]
	public class Slot
	{
		public LootContainerManager.Containers slotType;
		public Transform slotPosition;
	}

	[SerializeField]
	private Slot[] _slots;
	public Slot[] slots
	{
		get { return _slots; }
	}
}
