/*
 * Pins the marker's height to 0.2 on start, keeping its horizontal position.
 */
using UnityEngine;

public class Shipwreck_Marker : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {
        transform.position = new Vector3(transform.position.x, .2f, transform.position.z);
    }
}
