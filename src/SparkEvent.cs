/*
 * Exposes the SPFX system's static clip-event callback as an observable that is built once and
 * kept in a static field. The extension target is not used. Each call returns a new
 * Publish().RefCount() wrapper, which attaches a handler to SPFXSystem.ClipEventEventCallback on
 * its first subscription and detaches it when its last subscriber leaves.
 */
using System;
using SPFX;
using UniRx;

public static class SparkEvent
{
    private static IObservable<CLIPEVENTDATA> _sparkEventAsObservable = null;

    public static IObservable<CLIPEVENTDATA> SparkEventAsObservable(this UnityEngine.Object self)
    {
        if (_sparkEventAsObservable == null)
        {
            _sparkEventAsObservable = Observable.FromEvent<SPFXSystem.ClipEventEvent, CLIPEVENTDATA>(
                h => new SPFXSystem.ClipEventEvent(h),
                h => SPFXSystem.ClipEventEventCallback += h,
                h => SPFXSystem.ClipEventEventCallback -= h);
        }

        return _sparkEventAsObservable.Publish().RefCount();
    }
}
