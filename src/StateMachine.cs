using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Base of the creatures driven by a BehaviourState enum. Setting currentState runs the old state's
/// [State]_ExitState and then the new state's [State]_EnterState (coroutines, started at once, so
/// their code up to the first yield runs inside the setter), and each frame calls [State]_Update.
/// The methods are found on T by name, private ones included; any of them may be missing. The
/// new value is stored before the exit method runs, so an exit method reads the state being
/// entered; if an exit method changes the state itself, the enter of the overridden state is
/// skipped. Setting the current value again changes nothing.
/// </summary>
public class StateMachine<T> : MonoBehaviour where T : StateMachine<T>
{
	private Enum _currentState;
	private Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo>();

	public Enum currentState
	{
		get { return _currentState; }
		set
		{
			if (Equals(_currentState, value))
				return;

			Enum previous = _currentState;
			_currentState = value;

			if (previous != null)
				RunState(previous, "_ExitState");
			if (Equals(_currentState, value))
				RunState(value, "_EnterState");
		}
	}

	protected void Update()
	{
		if (_currentState != null)
			RunState(_currentState, "_Update");
	}

	private void RunState(Enum state, string suffix)
	{
		string name = state + suffix;
		MethodInfo method;
		if (!_methods.TryGetValue(name, out method))
		{
			method = typeof(T).GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			_methods[name] = method;
		}
		if (method == null)
			return;

		IEnumerator routine = method.Invoke(this, null) as IEnumerator;
		if (routine != null)
			StartCoroutine(routine);
	}
}
