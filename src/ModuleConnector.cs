/*
 * Marks a connection point on a module, carrying Tags and an IsDefault flag, and draws editor
 * gizmos showing its orientation.
 */
using Prinelix;
using UnityEngine;

public class ModuleConnector : MonoBehaviour
{
    public string[] Tags;
    public bool IsDefault;

    #region Gizmos
    private void OnDrawGizmos()
    {
        float gizmoLen = 1F;

        Gizmos.color = Color.blue;
        // Blue shows forward, red the left-right axis and green world up, each one unit long.
        Gizmos.DrawLine(transform.position, transform.position + transform.forward * gizmoLen);
        Gizmos.color = Color.red;
        Gizmos.DrawLine(transform.position, transform.position - transform.right * gizmoLen);
        Gizmos.DrawLine(transform.position, transform.position + transform.right * gizmoLen);
        Gizmos.color = Color.green;
        Gizmos.DrawLine(transform.position, transform.position + Vector3.up * gizmoLen);

        // Draw sphere object
        Gizmos.color = Color.yellow;
        Gizmos.DrawSphere(transform.position, 0.125F);
    } 
    #endregion
}
