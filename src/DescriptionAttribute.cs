/*
 * Marks a field with a single description string, kept in an internal field for later reading.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
public class DescriptionAttribute : Attribute
{
	internal string Description;

	public DescriptionAttribute(string description)
	{
		Description = description;
	}
}
