/*
 * Easing curve kinds; implicit values run from Step as 0 to Quintic as 6.
 */
using UnityEngine;

public enum EasingType {
	Step,
	Linear,
	Sine,
	Quadratic,
	Cubic,
	Quartic,
	Quintic
}
