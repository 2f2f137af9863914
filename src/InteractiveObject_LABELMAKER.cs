/*
 * Using it on an object opens the label maker for that object.
 */
using UnityEngine;

public class InteractiveObject_LABELMAKER : InteractiveObject
{
	protected override void UseOnObjectEvent(InteractiveObject io)
	{
		Singleton<Labelmaker>.Instance.CurrentObject = io;
		Singleton<Labelmaker>.Instance.Show();
	}
}
