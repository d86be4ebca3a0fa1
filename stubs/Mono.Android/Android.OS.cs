// Stand-in for Mono.Android's Android.OS: build info, power manager, storage folders, and the main thread's Looper.
using System.Diagnostics.CodeAnalysis;
using Microsoft.Maui.Dispatching;

namespace Android.OS;

public enum BuildVersionCodes
{
    JellyBean = 16,
    M = 23,
    O = 26,
    S = 31,
    Tiramisu = 33,
    UpsideDownCake = 34,
}

public static class Build
{
    /// <summary>Set by a host or test to act as another maker's phone.</summary>
    public static string? Manufacturer { get; set; } = "Generic";

    public static string? Model { get; set; } = "Phone";

    public static class VERSION
    {
        /// <summary>Set by a host or test to act as another Android version.</summary>
        public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.UpsideDownCake;

        public static string? Release { get; set; } = "14";
    }
}

public class Bundle : Java.Lang.Object
{
}

public enum WakeLockFlags
{
    ScreenBright = 10,
}

public class PowerManager : Java.Lang.Object
{
    readonly HashSet<string> _ignoring = new();

    /// <summary>Packages a host or test exempted from battery optimization.</summary>
    public void SetIgnoringBatteryOptimizations(string packageName, bool ignoring)
    {
        if (ignoring) _ignoring.Add(packageName); else _ignoring.Remove(packageName);
    }

    public bool IsIgnoringBatteryOptimizations(string? packageName) => packageName != null && _ignoring.Contains(packageName);

    public WakeLock NewWakeLock(WakeLockFlags levelAndFlags, string? tag) => new WakeLock(tag);

    public class WakeLock : Java.Lang.Object
    {
        int _count;
        internal WakeLock(string? tag) => Tag = tag;
        public string? Tag { get; }
        public bool IsHeld => _count > 0;
        public void Acquire() => _count++;
        public void Release()
        {
            if (_count == 0)
                throw new Java.Lang.RuntimeException("WakeLock under-locked " + Tag);
            _count--;
        }
    }
}

/// <summary>The phone's vibrator (Context.VibratorService): keeps the vibrations it was asked for.</summary>
public class Vibrator : Java.Lang.Object
{
    readonly List<TimeSpan> _vibrations = new();

    public bool HasVibrator => true;

    public IReadOnlyList<TimeSpan> Vibrations { get { lock (_vibrations) return _vibrations.ToArray(); } }

    public void Vibrate(long milliseconds)
    {
        lock (_vibrations) _vibrations.Add(TimeSpan.FromMilliseconds(milliseconds));
    }

    public void Cancel() { }
}

/// <summary>Android's storage folders, mapped into the stand-in's file system folder.</summary>
public static class Environment
{
    public const string DirectoryDownloads = "Download";

    public static Java.IO.File? ExternalStorageDirectory => new Java.IO.File("/storage/emulated/0");

    public static Java.IO.File? GetExternalStoragePublicDirectory(string? type) =>
        new Java.IO.File("/storage/emulated/0/" + type);
}

/// <summary>
/// A thread's message loop. The main looper is the app's main thread: it carries a
/// SynchronizationContext and MAUI's dispatcher, so MainThread, bindings, timers and
/// TaskScheduler.FromCurrentSynchronizationContext() run their work on it.
/// </summary>
public sealed class Looper : Java.Lang.Object
{
    static Looper? _main;
    [ThreadStatic] static Looper? _mine;

    readonly object _lock = new();
    readonly PriorityQueue<Action, (long due, long seq)> _queue = new();
    long _seq;
    bool _quit;

    Looper()
    {
        Thread = Java.Lang.Thread.CurrentThread();
        SystemThread = System.Threading.Thread.CurrentThread;
        Dispatcher = new LooperDispatcher(this);
        SynchronizationContext = new LooperSynchronizationContext(this);
    }

    public static Looper? MainLooper => _main;

    public static Looper? MyLooper() => _mine;

    public Java.Lang.Thread Thread { get; }

    internal System.Threading.Thread SystemThread { get; }

    /// <summary>MAUI's dispatcher of this loop.</summary>
    public IDispatcher Dispatcher { get; }

    public SynchronizationContext SynchronizationContext { get; }

    public bool IsCurrentThread => System.Threading.Thread.CurrentThread == SystemThread;

    public static void Prepare()
    {
        if (_mine != null)
            throw new Java.Lang.RuntimeException("Only one Looper may be created per thread");
        _mine = new Looper();
        SynchronizationContext.SetSynchronizationContext(_mine.SynchronizationContext);
    }

    /// <summary>Makes the calling thread the main thread and installs MAUI's dispatcher provider.</summary>
    public static void PrepareMainLooper()
    {
        if (_main != null && !_main._quit)
            throw new Java.Lang.IllegalStateException("The main Looper has already been prepared.");
        Prepare();
        _main = _mine;
        DispatcherProvider.SetCurrent(new LooperDispatcherProvider());
        InstallMainThread();
    }

    /// <summary>
    /// MAUI's MainThread has no implementation off a platform; its own hook (internal, meant for
    /// tests) points it at the main looper.
    /// </summary>
    static void InstallMainThread()
    {
        var hook = typeof(Microsoft.Maui.ApplicationModel.MainThread).GetMethod("SetCustomImplementation",
            System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
        if (hook == null)
            throw new MissingMethodException("MainThread.SetCustomImplementation");
        Func<bool> isMainThread = () => _main?.IsCurrentThread == true;
        Action<Action> beginInvoke = action =>
        {
            if (_main == null || !_main.Post(action))
                throw new Java.Lang.IllegalStateException("The main Looper does not run.");
        };
        hook.Invoke(null, new object[] { isMainThread, beginInvoke });
    }

    /// <summary>Runs the calling thread's loop until Quit.</summary>
    public static void Loop()
    {
        var me = _mine ?? throw new Java.Lang.RuntimeException("No Looper; Looper.Prepare() wasn't called on this thread.");
        me.Run();
        _mine = null;
    }

    /// <summary>
    /// Starts a new thread that becomes the main thread and runs its loop; returns the main
    /// looper once it runs (the one that already runs, if any).
    /// </summary>
    public static Looper StartMainLooper()
    {
        lock (typeof(Looper))
        {
            if (_main != null && !_main._quit)
                return _main;
            using var ready = new ManualResetEventSlim();
            var thread = new System.Threading.Thread(() =>
            {
                PrepareMainLooper();
                ready.Set();
                Loop();
            }) { IsBackground = true, Name = "main" };
            thread.Start();
            ready.Wait();
            return _main!;
        }
    }

    public void Quit()
    {
        lock (_lock)
        {
            _quit = true;
            Monitor.PulseAll(_lock);
        }
    }

    public bool Post(Action action) => PostDelayed(action, TimeSpan.Zero);

    public bool PostDelayed(Action action, TimeSpan delay)
    {
        lock (_lock)
        {
            if (_quit)
                return false;
            var due = Clock.Now + (long)Math.Max(0, delay.TotalMilliseconds);
            _queue.Enqueue(action, (due, _seq++));
            Monitor.PulseAll(_lock);
            return true;
        }
    }

    /// <summary>Runs the action on this loop and waits for it to finish.</summary>
    public void Send(Action action)
    {
        if (IsCurrentThread)
        {
            action();
            return;
        }
        InvokeAsync(() => { action(); return Task.CompletedTask; }).GetAwaiter().GetResult();
    }

    /// <summary>Runs the function on this loop; the task ends when the function's task ends.</summary>
    public Task<T> InvokeAsync<T>(Func<Task<T>> function)
    {
        var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        if (!Post(async () =>
        {
            try { tcs.TrySetResult(await function()); }
            catch (Exception ex) { tcs.TrySetException(ex); }
        }))
            tcs.TrySetException(new Java.Lang.IllegalStateException("The Looper has quit."));
        return tcs.Task;
    }

    public Task InvokeAsync(Func<Task> function) => InvokeAsync(async () => { await function(); return true; });

    public Task InvokeAsync(Action action) => InvokeAsync(() => { action(); return Task.CompletedTask; });

    void Run()
    {
        while (true)
        {
            Action? next = null;
            lock (_lock)
            {
                while (next == null)
                {
                    if (_quit)
                        return;
                    if (_queue.TryPeek(out _, out var key))
                    {
                        var wait = key.due - Clock.Now;
                        if (wait <= 0)
                            next = _queue.Dequeue();
                        else
                            Monitor.Wait(_lock, TimeSpan.FromMilliseconds(wait));
                    }
                    else
                        Monitor.Wait(_lock);
                }
            }
            try
            {
                next();
            }
            catch (Exception ex)
            {
                // An uncaught exception on Android's main thread ends the app; here it is reported and the loop goes on.
                Console.Error.WriteLine("Uncaught exception on the main thread: " + ex);
                UncaughtException?.Invoke(this, ex);
            }
        }
    }

    /// <summary>Raised for an exception that an action posted to the loop did not catch.</summary>
    public static event EventHandler<Exception>? UncaughtException;

    static class Clock
    {
        public static long Now => System.Environment.TickCount64;
    }
}

public class Handler : Java.Lang.Object
{
    readonly Looper _looper;

    public Handler(Looper looper) => _looper = looper;

    public Looper Looper => _looper;

    public bool Post(Action action) => _looper.Post(action);

    public bool PostDelayed(Action action, long delayMillis) => _looper.PostDelayed(action, TimeSpan.FromMilliseconds(delayMillis));
}

sealed class LooperSynchronizationContext : SynchronizationContext
{
    readonly Looper _looper;

    public LooperSynchronizationContext(Looper looper) => _looper = looper;

    public override void Post(SendOrPostCallback d, object? state) => _looper.Post(() => d(state));

    public override void Send(SendOrPostCallback d, object? state) => _looper.Send(() => d(state));

    public override SynchronizationContext CreateCopy() => this;
}

sealed class LooperDispatcherProvider : IDispatcherProvider
{
    /// <summary>A looper thread has its dispatcher; other threads have none, as on Android.</summary>
    public IDispatcher? GetForCurrentThread() => Looper.MyLooper()?.Dispatcher;
}

sealed class LooperDispatcher : IDispatcher
{
    readonly Looper _looper;

    public LooperDispatcher(Looper looper) => _looper = looper;

    public bool IsDispatchRequired => !_looper.IsCurrentThread;

    public bool Dispatch(Action action) => _looper.Post(action);

    public bool DispatchDelayed(TimeSpan delay, Action action) => _looper.PostDelayed(action, delay);

    public IDispatcherTimer CreateTimer() => new LooperTimer(_looper);
}

sealed class LooperTimer : IDispatcherTimer
{
    readonly Looper _looper;
    int _generation;

    public LooperTimer(Looper looper) => _looper = looper;

    public TimeSpan Interval { get; set; }

    public bool IsRepeating { get; set; } = true;

    public bool IsRunning { get; private set; }

    public event EventHandler? Tick;

    public void Start()
    {
        if (IsRunning)
            return;
        IsRunning = true;
        Schedule(++_generation);
    }

    public void Stop()
    {
        IsRunning = false;
        _generation++;
    }

    void Schedule(int generation)
    {
        _looper.PostDelayed(() =>
        {
            // A tick scheduled before Stop (or before a restart) is dropped.
            if (!IsRunning || generation != _generation)
                return;
            if (!IsRepeating)
                IsRunning = false;
            Tick?.Invoke(this, EventArgs.Empty);
            if (IsRunning && IsRepeating && generation == _generation)
                Schedule(generation);
        }, Interval);
    }
}
