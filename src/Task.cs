using System.Collections;
using UnityEngine;

/// <summary>
/// Constructs a new task object with a routine class.
/// A task object has the 4 main controls: STOP, START, PAUSE, UNPAUSE
/// States whether task is running or is paused from running.
/// </summary>
public class Task
{
    /// <summary>
    /// manual is passed through unchanged from the TaskState's own Finished event.
    /// </summary>
    public delegate void FinishedHandler(bool manual);

    #region Fields
    TaskManager.TaskState _task;
    #endregion

    #region Events
    public event FinishedHandler Finished;
    #endregion

    #region Properties
    /// <summary>
    /// Whether the running coroutine is running or not.
    /// </summary>
    public bool Running
    {
        get { return _task.Running; }
    }

    /// <summary>
    /// Whether the running coroutine is paused or not.
    /// </summary>
    public bool Paused
    {
        get { return _task.Paused; }
    }
    #endregion

    #region Constructors
    /// <summary>
    /// Creates a new task with the given coroutine.
    /// </summary>
    /// <param name="c">IEnumerator method.</param>
    public Task(IEnumerator c, bool autoStart = true)
    {
        this._task = TaskManager.CreateTask(c);
        // Subscribed before Start, so no completion raised during Start is missed.
        this._task.Finished += new TaskManager.TaskState.FinishedHandler(OnFinished);

        // With autoStart true, handlers added to Finished after construction can miss a completion
        // that happens during Start.
        if (autoStart) Start();
    }
    #endregion

    #region Methods
    protected virtual void OnFinished(bool manual)
    {
        // With no subscribers nothing is raised.
        if (Finished != null)
            Finished(manual);
    }
    #endregion

    #region Controls
    /// <summary>
    /// Starts the task.
    /// </summary>
    public void Start()
    {
        _task.Start();
    }

    /// <summary>
    /// Stops the coroutine.
    /// </summary>
    public void Stop()
    {
        _task.Stop();
    }

    /// <summary>
    /// Pauses the coroutine.
    /// </summary>
    public void Pause()
    {
        _task.Pause();
    }

    /// <summary>
    /// Unpauses the coroutine.
    /// </summary>
    public void Unpause()
    {
        _task.Unpause();
    }
    #endregion
}
