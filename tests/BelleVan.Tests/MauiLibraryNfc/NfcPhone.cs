using Android.App;
using Android.Content;
using Android.Nfc;
using BelleVan.Host;
using MauiLibraryNfc.CoreGaltevio;
using SimulatedNfcTag;

namespace BelleVan.Tests.MauiLibraryNfc;

/// <summary>
/// The phone side for the NFC tests: the app started as host/ starts it (its AppShell initialises
/// the NFC service, once per process, and reacts to the results as it does for a user) with its
/// MainActivity in front, which hands the tapped tags and its lifecycle to the NFC handler.
/// </summary>
public sealed class NfcPhone : IDisposable
{
    public ManagerNfcEvent Events { get; }

    public NfcPhone()
    {
        if (AndroidHost.CurrentActivity == null)
            AndroidHost.FileSystemRoot = Directory.CreateTempSubdirectory("android").FullName;
        AndroidPhone.Start();
        Events = NfcGaltevioService.GetManagerEvent();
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

    /// <summary>
    /// Runs an app call that starts listening on the main thread.
    /// </summary>
    public async Task Start(Func<bool> appCall)
    {
        bool started = false;
        await AndroidHost.InvokeOnMainThreadAsync(() =>
        {
            started = appCall();
        });
        Assert.True(started);
    }

    /// <summary>Closes what the app showed for the tests' tags.</summary>
    public void Dispose() => AndroidHost.InvokeOnMainThreadAsync(() =>
    {
        // Cancel on the listening dialog also stops the listening.
        foreach (var dialog in AlertDialog.ShownDialogs.Where(d => d.IsShowing))
        {
            if (dialog.ButtonText(DialogButtonType.Negative) != null)
                dialog.Press(DialogButtonType.Negative);
            else
                dialog.Cancel();
        }
        foreach (var popup in CommunityToolkit.Maui.Views.Popup.Open)
            popup.Close();
        Acr.UserDialogs.UserDialogs.Reset();
    }).Wait();
}
