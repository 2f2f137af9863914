/*
 * At start, gives every camera in the list per-layer culling distances. Interactive objects and
 * animals use the shorter distance, while the animal collision, construction and terrain object
 * layers use the longer one.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CullingSettings : MonoBehaviour
{
    [SerializeField]
    private Camera[] _cameras = null;

    [SerializeField]
    private float _interactiveObjectsCullingDistance = 40;
    [SerializeField]
    private float _terrainObjectCullingDistance = 80;

    void Start()
    {
		// There is one entry for each of Unity's 32 layers. Any layer left at zero keeps the
		// camera's far clip plane as its cull distance.
		float[] distances = new float[32];
		distances[Layers.INTERACTIVE_OBJECTS] = _interactiveObjectsCullingDistance;
		distances[Layers.INTERACTIVE_ANIMALS] = _interactiveObjectsCullingDistance;
		distances[Layers.INTERACTIVE_ANIMALS_COLLISION] = _terrainObjectCullingDistance;
		distances[Layers.CONSTRUCTION_OBJECTS] = _terrainObjectCullingDistance;
		distances[Layers.TERRAIN_OBJECTS] = _terrainObjectCullingDistance;
		foreach (Camera camera in _cameras)
		{
		    camera.layerCullDistances = distances;
		}
    }

}
