using Android.App;
using Android.Content;
using Android.Nfc;
using MauiLibraryNfc.CoreGaltevio;
using MauiLibraryNfc.Platforms.Android;
using Microsoft.Extensions.DependencyInjection;
using SimulatedNfcTag;

namespace BelleVan.Tests.MauiLibraryNfc;

/// <summary>
/// The phone side for the NFC tests: the main loop, a MAUI application whose dispatcher is the
/// main loop's (the app's results reach the UI through it), an activity in front that forwards its
/// intents and lifecycle to the NFC handler as the app's MainActivity does, and the app's NFC
/// service initialised once, as AppShell does.
/// </summary>
public sealed class NfcPhone
{
    public ManagerNfcEvent Events { get; }

    public NfcPhone()
    {
        AndroidHost.StartMainLoop();
        ManagerNfcEvent? events = null;
        AndroidHost.InvokeOnMainThreadAsync(() =>
        {
            var app = Microsoft.Maui.Controls.Application.Current ??= new Microsoft.Maui.Controls.Application();
            app.Handler ??= new DispatcherHandler(Dispatcher.GetForCurrentThread()!);
            events = NfcGaltevioService.Init(null);
        }).Wait();
        Events = events!;
    }

    /// <summary>
    /// Runs an app call on the main thread, holds the tag to the phone, and returns the first
    /// event of the given kind that follows.
    /// </summary>
    public async Task<T> Run<T>(Func<bool> appCall, SimulatedSt25dvTag tag,
        Action<EventHandler<T>> subscribe, Action<EventHandler<T>> unsubscribe)
    {
        var result = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        EventHandler<T> handler = (_, e) => result.TrySetResult(e);
        subscribe(handler);
        try
        {
            await Start(appCall);
            Assert.True(NfcAdapter.GetDefaultAdapter(null)!.TapTag(tag.CreateTag()));
            return await result.Task.WaitAsync(TimeSpan.FromSeconds(20));
        }
        finally
        {
            unsubscribe(handler);
        }
    }

    /// <summary>Gives the application the services MAUI's platform handler would: the dispatcher.</summary>
    sealed class DispatcherHandler : IElementHandler
    {
        public DispatcherHandler(IDispatcher dispatcher) =>
            MauiContext = new MauiContext(new ServiceCollection().AddSingleton(dispatcher).BuildServiceProvider());

        public object? PlatformView => null;
        public IElement? VirtualView { get; private set; }
        public IMauiContext? MauiContext { get; private set; }
        public void SetMauiContext(IMauiContext mauiContext) => MauiContext = mauiContext;
        public void SetVirtualView(IElement view) => VirtualView = view;
        public void UpdateValue(string property) { }
        public void Invoke(string command, object? args = null) { }
        public void DisconnectHandler() { }
    }

    /// <summary>
    /// Runs an app call that starts listening on the main thread, with the activity in front.
    /// </summary>
    public async Task Start(Func<bool> appCall)
    {
        bool started = false;
        await AndroidHost.InvokeOnMainThreadAsync(() =>
        {
            if (AndroidHost.CurrentActivity is not NfcActivity)
                AndroidHost.LaunchActivity(new NfcActivity());
            started = appCall();
        });
        Assert.True(started);
    }

    /// <summary>What the app's MainActivity does for NFC.</summary>
    sealed class NfcActivity : Activity
    {
        protected override void OnNewIntent(Intent? intent) => PlatformDroidNfc.OnNewIntent(intent!);

        protected override void OnResume() => PlatformDroidNfc.OnResume();

        protected override void OnPause() => PlatformDroidNfc.OnPause();
    }
}
