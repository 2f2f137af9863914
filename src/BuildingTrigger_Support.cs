/*
 * Marks the parent support piece as placeable while a SupportSnapping collider overlaps this child
 * trigger. On entry it also snaps the parent's placing position to this trigger.
 */
using UnityEngine;

public class BuildingTrigger_Support : MonoBehaviour
{
    private ConstructionObject_SUPPORT _constructionObject;

    /// <summary>
    /// Set on entry and cleared on exit of a SupportSnapping collider. FixedUpdate only ever sets
    /// CanPlace to true, never back to false.
    /// </summary>
    private bool support;

    private void Awake()
    {
        gameObject.layer = Layers.IGNORE_RAYCAST;

        if (transform.parent)
        {
            _constructionObject = transform.parent.GetComponent<ConstructionObject_SUPPORT>();
        }
        else
        {
            Debug.LogError("BuildingTrigger::Start:: Error finding parent ConstructionObject component.");
            enabled = false;
        }
    }
    public virtual void FixedUpdate()
    {
        if (support)
        {
            _constructionObject.CanPlace = true;
        }
    }

    private void OnTriggerEnter(Collider collided)
    {
        if (!enabled) { return; }

        var transform = collided.GetComponent<Transform>();
        if (!transform.CompareTag("SupportSnapping")) { return; }

        support = true;

        _constructionObject.PlacingPosition = this.transform.position;

        Debug.Log("Hit");
    }
    private void OnTriggerExit(Collider collided)
    {
        if (!enabled) { return; }

        var transform = collided.GetComponent<Transform>();
        if (!transform.CompareTag("SupportSnapping")) { return; }

        support = false;
    }
}
