using UnityEngine;

public class ContainerObjectSpawner : MonoBehaviour
{
    /// <summary>
    /// Each slot holds a spawn point and the prefabs that may fill it.
    /// </summary>
    [SerializeField] private Slot[] _objectSlots;

    public Slot[] objectSlots
    {
        get { return _objectSlots; }
    }

    [System.Serializable]
    public class Slot
    {
        public Transform slot;           //The slot the object is attached to
        public SlotItem[] items;          //The items that can be spawned in the slot
        /// <summary>
        /// Hidden from the inspector and set at runtime, so a slot is filled at most once.
        /// </summary>
        [HideInInspector] public bool occupied;   //The item has been spawned
    }

    [System.Serializable]
    public class SlotItem
    {
        public GameObject prefab;   //The prefab of the object
        /// <summary>
        /// A chance out of 100 within the slot's group.
        /// </summary>
        public float rarity;        //The rarity of the object in the group (chance out of 100)
    }
}
