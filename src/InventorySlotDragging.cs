/*
 * Hides any inventory tooltip when a slot starts to be dragged, then runs the normal drag-drop
 * start.
 */
using UnityEngine;

public class InventorySlotDragging : UIDragDropItem
{
    protected override void OnDragDropStart()
    {
        Singleton<InventoryTooltips>.Instance.Hide();
        base.OnDragDropStart();
    }
}
