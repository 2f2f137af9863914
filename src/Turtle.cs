/*
 * Inherits every sea creature behaviour unchanged, with no overrides of its own.
 */
using UnityEngine;

public class Turtle : SeaCreature{
}
