/*
 * Collects nearby support pieces for the parent construction object. Once it holds as many as the
 * parent requires, each physics step sets the parent's placing position, facing and CanPlace.
 * Awake reads the parent component and its required count. The enter and exit handlers add or drop
 * supports whose WallSnapping collider has a parent carrying ConstructionObject_SUPPORT.
 */
using System.Collections.Generic;
using System.Linq;
using Smooth.Slinq;
using Smooth.Slinq.Context;
using UnityEngine;

public class BuildingTrigger<T> : MonoBehaviour where T : ConstructionObject
{
    private T _constructionObject;
    private List<ConstructionObject_SUPPORT> _supports = new List<ConstructionObject_SUPPORT>(4);
    /// <summary>
    /// Starts at -1 so FixedUpdate never matches the list count until Awake copies the parent's
    /// requirement.
    /// </summary>
    private int _triggersRequired = -1;

    protected T ConstructionObject { get { return _constructionObject; } }

    public List<ConstructionObject_SUPPORT> Supports { get { return _supports; } }

    private void Awake()
    {
        gameObject.layer = Layers.IGNORE_RAYCAST;

        if (transform.parent)
        {
            _constructionObject = transform.parent.GetComponent<T>();
            _triggersRequired = _constructionObject.TriggersRequired;
        }
        else
        {
            Debug.LogError("BuildingTrigger::Start:: Error finding parent ConstructionObject component.");
            enabled = false;
        }
    }
    public virtual void FixedUpdate()
    {
        // Only indexes 0 and 1 are read, and the sum is divided by the required count. With a
        // count of 2, supports at x=0 and x=4 give a midpoint at x=2.
        if (_supports.Count == _triggersRequired)
        {
            Vector3 position = Vector3.zero;
            position += _supports[0].transform.position;
            position += _supports[1].transform.position;

            float triggers = _triggersRequired;
            position /= triggers;

            var difference = _supports[0].transform.position - _supports[1].transform.position;
            // Crossing the span between the supports with up gives a horizontal direction
            // perpendicular to it. It is stored as a facing vector, not as Euler angles.
            var rotation = Vector3.Cross(difference.normalized, Vector3.up).normalized;

            var dot = Vector3.Dot(Singleton<PlayerMovement>.Instance.transform.forward, rotation);
            // Negates the direction when it points the same way as the player's forward, so the
            // result faces back toward the player.
            var flip = (dot > 0 ? -1 : 1);

            _constructionObject.PlacingPosition = position;
            _constructionObject.PlacingRotationEuler = rotation * flip;
            _constructionObject.CanPlace = true;
        }
    }

    private void OnTriggerEnter(Collider collided)
    {
        if (!enabled) { return; }

        var transform = collided.GetComponent<Transform>();
        if (!transform.CompareTag("WallSnapping")) { return; }

        var parent = transform.parent;
        if (!parent) { return; }

        var support = parent.GetComponent<ConstructionObject_SUPPORT>();
        if (!support) { return; }

        // A support already in the list is not added again, so the count reflects distinct
        // supports.
        if (_supports.Slinq().DoesntContain(support))
        {
            _supports.Add(support);
        }
    }
    private void OnTriggerExit(Collider collided)
    {
        if (!enabled) { return; }

        var transform = collided.GetComponent<Transform>();
        if (!transform.CompareTag("WallSnapping")) { return; }

        var parent = transform.parent;
        if (!parent) { return; }

        var support = parent.GetComponent<ConstructionObject_SUPPORT>();
        if (!support) { return; }

        if (_supports.Slinq().Contains(support))
        {
            _supports.Remove(support);
        }
    }
}
