using System;

/// <summary>
/// This class periodically runs the garbage collector.
/// </summary>
public class PeriodicGarbageCollector : Singleton<PeriodicGarbageCollector>
{
    private void Update()
    {
        // Collects on every 30th frame, which is about twice a second at 60 fps.
        if (UnityEngine.Time.frameCount % 30 == 0)
        {
            GC.Collect();
        }
    }
}
