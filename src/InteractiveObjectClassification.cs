/*
 * Broad categories for interactive objects; NONE is 0 and so is the default.
 */
using UnityEngine;

public enum InteractiveObjectClassification {
	NONE,
	Tool,
	Craftable,
	Medical,
	Food,
	Awesome,
	NatureObject
}
