/*
 * Camera animation names for movement and damage effects; callers get the string values, such as
 * "Land_High", not the constant names.
 */
using UnityEngine;

public static class CameraAnimation {
	public const string ANIMATION_JUMP 		= "Jump";
	public const string ANIMATION_LAND 		= "Land";
	public const string ANIMATION_LANDHIGH 	= "Land_High";
	public const string ANIMATION_VOMIT 	= "Vomit";
	public const string ANIMATION_TAKEDAMAGE = "TakeDamage";
	public const string ANIMATION_COLLAPSE 	= "Collapse";
}
