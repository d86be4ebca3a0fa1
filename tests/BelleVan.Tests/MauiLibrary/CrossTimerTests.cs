/*
 * Starts CrossTimer on the main loop and checks when its action runs: each tick runs on the main
 * thread, ticks repeat while the action returns true, and they end when it returns false or when
 * Stop is called. The constructor starts the loop and creates a Maui Application if none exists,
 * before any timer starts.
 */
using Android.App;
using Android.OS;
using MauiLibrary.Timer;

namespace BelleVan.Tests.MauiLibrary;

// CrossTimer on the Android stand-in's main loop (the app's dispatcher).
[Collection("Android host")]
public class CrossTimerTests
{
    private static readonly TimeSpan Interval = TimeSpan.FromMilliseconds(10);

    public CrossTimerTests()
    {
        AndroidHost.StartMainLoop();
        AndroidHost.InvokeOnMainThreadAsync(() =>
        {
            Microsoft.Maui.Controls.Application.Current ??= new Microsoft.Maui.Controls.Application();
        }).Wait();
    }

    /// <summary>
    /// The timer is created and started on the main thread, and the awaited task hands it back so a
    /// test can call Stop.
    /// </summary>
    private static Task<CrossTimer> Start(Func<CrossTimer, bool> action) =>
        AndroidHost.InvokeOnMainThreadAsync(() => Task.FromResult(CrossTimer.CreateTimerAndStart(Interval, action)));

    [Fact]
    public async Task TicksOnTheMainThread_UntilTheActionReturnsFalse()
    {
        var ticks = new List<bool>();
        var third = new TaskCompletionSource();
        await Start(timer =>
        {
            ticks.Add(Looper.MainLooper!.IsCurrentThread);
            if (ticks.Count < 3)
                return true;
            third.TrySetResult();
            return false;
        });

        await third.Task.WaitAsync(TimeSpan.FromSeconds(10));
        // Waiting ten more intervals (100 ms) gives a fourth tick time to appear; if one did, the
        // three-entry assertion would fail.
        await Task.Delay(Interval * 10);

        Assert.Equal(new[] { true, true, true }, ticks);
    }

    [Fact]
    public async Task Stop_EndsTheTicks()
    {
        var count = 0;
        var first = new TaskCompletionSource();
        var timer = await Start(_ =>
        {
            count++;
            first.TrySetResult();
            return true;
        });
        await first.Task.WaitAsync(TimeSpan.FromSeconds(10));

        await AndroidHost.InvokeOnMainThreadAsync(timer.Stop);
        var stoppedAt = count;
        await Task.Delay(Interval * 10);

        Assert.Equal(stoppedAt, count);
    }
}
