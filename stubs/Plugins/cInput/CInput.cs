// Replacement for the cInput plug-in (not available), spelled `CInput` as the game calls it: named actions bound to a primary and a secondary input (a KeyCode name, "Mouse Left/Right/Up/Down", "Mouse Wheel Up/Down", "JoyN Axis M+/-") and axes built from two actions, all read through UnityEngine.Input. Axes give the raw value (no sensitivity or gravity smoothing).
using System;
using System.Collections.Generic;
using UnityEngine;

public static class CInput
{
	class Binding
	{
		public string primary;
		public string secondary;
	}

	class Axis
	{
		public string negative;
		public string positive;
	}

	static readonly Dictionary<string, Binding> mKeys = new Dictionary<string, Binding>();
	static readonly Dictionary<string, Axis> mAxes = new Dictionary<string, Axis>();

	/// <summary>
	/// Forgets every action and axis.
	/// </summary>
	public static void Clear()
	{
		mKeys.Clear();
		mAxes.Clear();
	}

	public static void SetKey(string action, string primary)
	{
		SetKey(action, primary, "None");
	}

	public static void SetKey(string action, string primary, string secondary)
	{
		mKeys[action] = new Binding { primary = primary, secondary = secondary };
	}

	/// <summary>
	/// Rebinds the primary input and keeps the secondary one.
	/// </summary>
	public static void ChangeKey(string action, string primary)
	{
		Binding binding;
		if (mKeys.TryGetValue(action, out binding)) binding.primary = primary;
		else SetKey(action, primary);
	}

	public static void ChangeKey(string action, string primary, string secondary)
	{
		SetKey(action, primary, secondary);
	}

	/// <summary>
	/// An axis reads the positive action minus the negative one.
	/// </summary>
	public static void SetAxis(string axis, string negative, string positive)
	{
		mAxes[axis] = new Axis { negative = negative, positive = positive };
	}

	/// <summary>
	/// The name of the input bound to an action: 1 the primary, 2 the secondary (used by the host
	/// to press an action by name).
	/// </summary>
	public static string GetText(string action, int input = 1)
	{
		Binding binding;
		if (!mKeys.TryGetValue(action, out binding)) return "None";
		return input == 2 ? binding.secondary : binding.primary;
	}

	public static bool GetKey(string action)
	{
		return ActionValue(action) > 0f;
	}

	public static bool GetKeyDown(string action)
	{
		Binding binding;
		if (!mKeys.TryGetValue(action, out binding)) return false;
		return InputDown(binding.primary) || InputDown(binding.secondary);
	}

	public static bool GetKeyUp(string action)
	{
		Binding binding;
		if (!mKeys.TryGetValue(action, out binding)) return false;
		return InputUp(binding.primary) || InputUp(binding.secondary);
	}

	public static bool GetButton(string action)
	{
		return GetKey(action);
	}

	public static bool GetButtonDown(string action)
	{
		return GetKeyDown(action);
	}

	public static bool GetButtonUp(string action)
	{
		return GetKeyUp(action);
	}

	public static float GetAxis(string axis)
	{
		Axis a;
		if (!mAxes.TryGetValue(axis, out a)) return 0f;
		return ActionValue(a.positive) - ActionValue(a.negative);
	}

	/// <summary>
	/// The raw value of an input-manager axis such as "Joy1 Axis 3" (no calibration offsets are kept).
	/// </summary>
	public static float GetCalibratedAxisInput(string axis)
	{
		return Input.GetAxisRaw(axis);
	}

	static float ActionValue(string action)
	{
		Binding binding;
		if (action == null || !mKeys.TryGetValue(action, out binding)) return 0f;
		return Mathf.Max(InputValue(binding.primary), InputValue(binding.secondary));
	}

	/// <summary>
	/// How far an input is pressed, 0 to 1: a key is 0 or 1, a mouse or joystick direction is the
	/// axis value in that direction.
	/// </summary>
	static float InputValue(string input)
	{
		if (string.IsNullOrEmpty(input) || input == "None") return 0f;

		switch (input)
		{
			case "Mouse Left": return Mathf.Max(0f, -Input.GetAxisRaw("Mouse X"));
			case "Mouse Right": return Mathf.Max(0f, Input.GetAxisRaw("Mouse X"));
			case "Mouse Up": return Mathf.Max(0f, Input.GetAxisRaw("Mouse Y"));
			case "Mouse Down": return Mathf.Max(0f, -Input.GetAxisRaw("Mouse Y"));
			case "Mouse Wheel Up": return Mathf.Max(0f, Input.GetAxisRaw("Mouse ScrollWheel"));
			case "Mouse Wheel Down": return Mathf.Max(0f, -Input.GetAxisRaw("Mouse ScrollWheel"));
		}

		if (input.EndsWith("+") || input.EndsWith("-"))
		{
			float v = Input.GetAxisRaw(input.Substring(0, input.Length - 1));
			return Mathf.Max(0f, input.EndsWith("+") ? v : -v);
		}

		KeyCode key;
		return ParseKey(input, out key) && Input.GetKey(key) ? 1f : 0f;
	}

	static bool InputDown(string input)
	{
		KeyCode key;
		return ParseKey(input, out key) && Input.GetKeyDown(key);
	}

	static bool InputUp(string input)
	{
		KeyCode key;
		return ParseKey(input, out key) && Input.GetKeyUp(key);
	}

	static bool ParseKey(string input, out KeyCode key)
	{
		key = KeyCode.None;
		if (string.IsNullOrEmpty(input) || input == "None") return false;
		return Enum.TryParse(input, false, out key) && Enum.IsDefined(typeof(KeyCode), key);
	}
}
