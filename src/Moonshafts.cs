/*
 * Adds no members of its own and inherits all behaviour from Sunshafts.
 */
using UnityEngine;

public class Moonshafts : Sunshafts
{
	
}
