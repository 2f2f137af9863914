/*
 * Shows a frames-per-second readout in a UILabel, refreshed every _updateInterval seconds of
 * unscaled frame time. If no label is assigned, the component disables itself in Start.
 */
using UnityEngine;

public class FPSCounter : Singleton<FPSCounter>
{
    [SerializeField]
    private UILabel _label;

    [SerializeField]
    private float _updateInterval = 0.5F;

    private float _accum = 0; // FPS accumulated over the interval
    private int _frames = 0; // Frames drawn over the interval
    private float _timeleft; // Left time for current interval

    void Start()
    {
        if(!_label)
        {
            Debug.LogError("FPSCounter::Start(): Error. FPSCounter needs a UILabel component.");
            base.enabled = false;
            return;
        }
        _timeleft = _updateInterval;
    }

    /// <summary>
    /// Does nothing when no instance exists. Otherwise it switches the label and the component
    /// together, so Update stops counting while the counter is hidden.
    /// </summary>
    public static void Enable(bool value)
    {
        if (!Singleton<FPSCounter>.Instance)
        {
            return;
        }
        Singleton<FPSCounter>.Instance.Enable_(value);
    }

    protected void Enable_(bool value)
    {
        _label.enabled = value;
        base.enabled = value;
    }

    void Update()
    {
        _timeleft -= Time.deltaTime;
        // Adds each frame's speed, scaled by timeScale, and divides by the frame count at the end.
        // For example, 25 frames of 0.02 s at timeScale 1 each add 50, so the reading is 50.
        _accum += Time.timeScale / Time.deltaTime;
        ++_frames;
        if (_timeleft <= 0.0)
        {
            float fps = _accum / _frames;
            string color = string.Empty;
            // Below 10 and below 30 each get their own color tag, and 30 or more gets a third.
            if (fps < 10)
            {
                color = "[FF0000]";
            }
            else if (fps < 30)
            {
                color = "[42FF00]";
            }
            else
            {
                color = "[CCAA00]";
            }
            // The interval is reset to its full length instead of carrying over any overshoot, and
            // the running totals start again from zero.
            _timeleft = _updateInterval;
            _accum = 0.0F;
            _frames = 0;
            string value = string.Format("{0}{1:F2} FPS", color, fps);
            _label.text = value;
        }
    }
}
