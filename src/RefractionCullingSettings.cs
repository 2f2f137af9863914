/*
 * Limits the attached camera's culling mask to the refraction layers and sets per-layer cull
 * distances, near for small object layers and far for trees and terrain.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class RefractionCullingSettings : MonoBehaviour
{
    //--------  Fields (Set in Inspector)  --------//

    [SerializeField]
    private LayerMask _refractionCullingMask;
    [SerializeField]
    private float _cullingDistanceNear = 30.0f;
    [SerializeField]
    private float _cullingDistanceFar = 30.0f;

    //--------  Unity Methods  --------//

    void Start()
    {
        // Unity has 32 layers. Entries left at 0 fall back to the camera's far clip plane.
        float[] distances = new float[32];
		distances[Layers.CONSTRUCTION_OBJECTS] = _cullingDistanceNear;
		distances[Layers.INTERACTIVE_ANIMALS] = _cullingDistanceNear;
		distances[Layers.INTERACTIVE_ANIMALS_COLLISION] = _cullingDistanceNear;
		distances[Layers.TERRAIN_OBJECTS] = _cullingDistanceNear;
		distances[Layers.INTERACTIVE_TREES] = _cullingDistanceFar;
		distances[Layers.TERRAIN] = _cullingDistanceFar;
		// Unity only picks up the distances when the whole array is assigned.
		camera.layerCullDistances = distances;
        camera.cullingMask = _refractionCullingMask;
    }
}
