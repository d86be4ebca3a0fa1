using MauiLibrary.Timer;

namespace JalroLio.Platforms.Android;

/// <summary>
/// Timer on the main thread: the callback runs each interval until it returns false or Stop is
/// called.
/// </summary>
internal class TimerPrineraDroid : TimerPrinera
{
    private CrossTimer _timer;

    internal TimerPrineraDroid(TimeSpan interval, bool start, Func<TimerPrinera, bool> callback)
    {
        this.interval = interval;
        if (start)
            _timer = CrossTimer.CreateTimerAndStart(interval, _ => callback(this));
    }

    public override void Stop()
    {
        _timer?.Stop();
        _timer = null;
    }
}
