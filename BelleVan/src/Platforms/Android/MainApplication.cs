using Android.Runtime;

namespace BelleVan;

/// <summary>
/// The Android application: Android creates it when the process starts, and it builds the app.
/// </summary>
public class MainApplication : MauiApplication
{
    public MainApplication(IntPtr handle, JniHandleOwnership ownership)
        : base(handle, ownership)
    {
    }

    protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
}
