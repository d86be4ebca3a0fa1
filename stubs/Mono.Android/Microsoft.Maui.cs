// Stand-in for MAUI's Android-only members: MauiApplication (it sets Essentials' Android defaults), MauiAppCompatActivity, Platform.CurrentActivity/WaitForActivityAsync, Color.ToAndroid().
using Android.App;
using Android.OS;
using Android.Runtime;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.Dispatching;

namespace Microsoft.Maui
{
    /// <summary>The Android application that builds the MAUI app in OnCreate.</summary>
    public abstract class MauiApplication : Android.App.Application, IPlatformApplication
    {
        protected MauiApplication(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership) { }

        public static MauiApplication Current { get; private set; } = null!;

        protected abstract MauiApp CreateMauiApp();

        public IServiceProvider Services { get; protected set; } = null!;

        public IApplication Application { get; protected set; } = null!;

        public override void OnCreate()
        {
            // MAUI registers the platform's named font sizes at start on Android.
            Controls.DependencyService.Register<Controls.Internals.IFontNamedSizeService, Controls.FontNamedSizeService>();
            ApplicationModel.AndroidEssentials.SetDefaults();
            Current = this;
            IPlatformApplication.Current = this;
            var mauiApp = CreateMauiApp();
            Services = mauiApp.Services;
            // Resolved here, on the main thread, so that the app's dispatcher is the main loop's.
            Services.GetService<IDispatcher>();
            Application = Services.GetRequiredService<IApplication>();
            // Gives the application its MAUI context, through which elements find the dispatcher.
            Application.Handler = new ApplicationHandler(new MauiContext(Services));
            base.OnCreate();
        }

        /// <summary>The application's handler; there is no platform view to map onto.</summary>
        sealed class ApplicationHandler : IElementHandler
        {
            public ApplicationHandler(IMauiContext mauiContext) => MauiContext = mauiContext;

            public object? PlatformView => null;

            public IElement? VirtualView { get; private set; }

            public IMauiContext? MauiContext { get; private set; }

            public void SetMauiContext(IMauiContext mauiContext) => MauiContext = mauiContext;

            public void SetVirtualView(IElement view) => VirtualView = view;

            public void UpdateValue(string property) { }

            public void Invoke(string command, object? args = null) { }

            public void DisconnectHandler() => VirtualView = null;
        }
    }

    /// <summary>The activity that shows the MAUI app's window.</summary>
    public class MauiAppCompatActivity : AndroidX.AppCompat.App.AppCompatActivity
    {
        /// <summary>The MAUI window this activity shows.</summary>
        public IWindow? MauiWindow { get; private set; }

        protected override void OnCreate(Bundle? savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            var platformApp = IPlatformApplication.Current ?? throw new InvalidOperationException("No MauiApplication was created.");
            var context = new MauiContext(platformApp.Services);
            MauiWindow = platformApp.Application.CreateWindow(new ActivationState(context));
        }
    }
}

namespace Microsoft.Maui.ApplicationModel
{
    public static class PlatformAndroidExtensions
    {
        extension(Platform)
        {
            /// <summary>The activity in front, or null when none runs.</summary>
            public static Activity? CurrentActivity => AndroidHost.CurrentActivity;

            /// <summary>Ends when an activity runs (at once if one does).</summary>
            public static Task<Activity> WaitForActivityAsync(CancellationToken cancelToken = default) =>
                AndroidHost.WaitForActivityAsync(cancelToken);
        }
    }
}

namespace Microsoft.Maui.Controls
{
    /// <summary>Android's sizes (sp) of the named font sizes (FontSize="Large" and the like).</summary>
    public class FontNamedSizeService : Internals.IFontNamedSizeService
    {
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Medium => 17,
            NamedSize.Large => 22,
            NamedSize.Header => 96,
            NamedSize.Title => 20,
            NamedSize.Subtitle => 16,
            NamedSize.Caption => 12,
            _ => 14,
        };
    }
}

namespace Microsoft.Maui.Controls.Compatibility.Platform.Android
{
    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Microsoft.Maui.Graphics.Color self)
        {
            self.ToRgba(out var r, out var g, out var b, out var a);
            return new global::Android.Graphics.Color(r, g, b, a);
        }
    }
}
