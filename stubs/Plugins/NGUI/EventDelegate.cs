// Replacement for the NGUI plug-in (not available): EventDelegate, the callback lists that widgets run when they fire (onClick, onChange, onSubmit).
using System.Collections.Generic;

public class EventDelegate
{
	public delegate void Callback();

	Callback mCallback;

	public EventDelegate(Callback call)
	{
		mCallback = call;
	}

	public bool Execute()
	{
		if (mCallback == null) return false;
		mCallback();
		return true;
	}

	/// <summary>
	/// Runs every delegate of the list in order. A handler may change the list while it runs:
	/// as NGUI does, the walk stops when the list has shrunk below the current index.
	/// </summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;

		for (int i = 0; i < list.Count; )
		{
			EventDelegate del = list[i];

			if (del != null)
			{
				del.Execute();

				if (i >= list.Count) break;
				if (list[i] != del) continue;
			}
			++i;
		}
	}
}
