/*
 * Resolves named Unity layers to layer indices once, when the class is first used, so other code
 * compares against these fields instead of looking up names repeatedly.
 */
using UnityEngine;

public static class Layers
{
    /// <summary>
    /// NameToLayer returns -1 for a name that is not defined in the project's layer settings, so
    /// each string must match a layer name exactly, including case and spaces.
    /// </summary>
    public static readonly int WATER = LayerMask.NameToLayer("Water");
    public static readonly int TERRAIN = LayerMask.NameToLayer("Terrain");
    public static readonly int TERRAIN_DETAILS = LayerMask.NameToLayer("TerrainObjects_Details");
    public static readonly int TERRAIN_OBJECTS = LayerMask.NameToLayer("TerrainObjects");
    public static readonly int IGNORE_TERRAIN = LayerMask.NameToLayer("TerrainCollision_Ignore");
    public static readonly int IGNORE_RAYCAST = LayerMask.NameToLayer("Ignore Raycast");
    public static readonly int INTERACTIVE_OBJECTS = LayerMask.NameToLayer("InteractiveObjects");
    public static readonly int CONSTRUCTION_OBJECTS = LayerMask.NameToLayer("ConstructionObjects");
    public static readonly int CONSTRUCTION_TRIGGER = LayerMask.NameToLayer("ConstructionTrigger");
    public static readonly int CONSTRUCTION_TRIGGER_SUPPORT = LayerMask.NameToLayer("ConstructionTriggerSupport");
    public static readonly int INTERACTIVE_TREES = LayerMask.NameToLayer("InteractiveTrees");
    public static readonly int INTERACTIVE_ANIMALS = LayerMask.NameToLayer("InteractiveAnimals_nonCollision");
    public static readonly int INTERACTIVE_ANIMALS_COLLISION = LayerMask.NameToLayer("InteractiveAnimals_Collision");
    public static readonly int PARTICLES = LayerMask.NameToLayer("Particles");
    public static readonly int UI_MAIN_MENU = LayerMask.NameToLayer("MainMenuUI");
}
