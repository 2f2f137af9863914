// Replacement for the TaskManager plug-in (not available): CreateTask wraps an IEnumerator in a TaskState that runs it as a coroutine on a hidden TaskManager object (created on first use), with Start, Stop, Pause, Unpause and a Finished event (true when stopped by hand).
using System.Collections;
using UnityEngine;

public class TaskManager : MonoBehaviour
{
	public class TaskState
	{
		public delegate void FinishedHandler(bool manual);

		public event FinishedHandler Finished;

		IEnumerator mCoroutine;
		bool mRunning;
		bool mPaused;
		bool mStopped;

		public bool Running
		{
			get { return mRunning; }
		}

		public bool Paused
		{
			get { return mPaused; }
		}

		public TaskState(IEnumerator coroutine)
		{
			mCoroutine = coroutine;
		}

		public void Pause()
		{
			mPaused = true;
		}

		public void Unpause()
		{
			mPaused = false;
		}

		public void Start()
		{
			mRunning = true;
			mSingleton.StartCoroutine(CallWrapper());
		}

		public void Stop()
		{
			mStopped = true;
			mRunning = false;
		}

		/// <summary>
		/// Steps the wrapped routine one yield at a time from the next frame on, holding while
		/// paused, until it ends or is stopped; then raises Finished.
		/// </summary>
		IEnumerator CallWrapper()
		{
			yield return null;

			IEnumerator e = mCoroutine;
			while (mRunning)
			{
				if (mPaused)
				{
					yield return null;
				}
				else if (e != null && e.MoveNext())
				{
					yield return e.Current;
				}
				else
				{
					mRunning = false;
				}
			}

			FinishedHandler handler = Finished;
			if (handler != null) handler(mStopped);
		}
	}

	static TaskManager mSingleton;

	public static TaskState CreateTask(IEnumerator coroutine)
	{
		if (mSingleton == null)
		{
			GameObject go = new GameObject("TaskManager");
			mSingleton = go.AddComponent<TaskManager>();
		}
		return new TaskState(coroutine);
	}
}
