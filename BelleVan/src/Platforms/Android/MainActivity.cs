using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;
using BelleVan.Dependency;
using BelleVan.Platforms;
using JalroLio.Platforms.Android;
using MauiLibrary.Platforms.Android.Dependency;
using MauiLibraryNfc.Platforms.Android;

namespace BelleVan;

/// <summary>
/// The activity that shows the app. It registers the platform services, and hands new intents
/// (a tapped NFC tag), the user's answer to a permission request, its lifecycle, configuration changes and the volume keys on to the app.
/// </summary>
public class MainActivity : MauiAppCompatActivity
{
    protected override void OnCreate(Bundle? savedInstanceState)
    {
        DroidManagerKeyboardScale.InitDependency(this);
        DroidManagerLocation.InitDependency(this);
        DroidManagerSupportedOrientations.InitDependency(this);
        DroidNetworkParameters.InitDependency(this);
        DroidManagerVisualElement.InitDependency();
        DroidManagerVolumeUpDownButtons.InitDependency();
        DroidPingManager.InitDependency();
        DeviceOrientationImplementation.InitDependency();
        DependencyService.Register<IBasePlatformPrinera, PlatformPrinera>();

        base.OnCreate(savedInstanceState);
    }

    protected override void OnNewIntent(Intent? intent)
    {
        base.OnNewIntent(intent);
        if (intent != null)
            PlatformDroidNfc.OnNewIntent(intent);
    }

    protected override void OnResume()
    {
        base.OnResume();
        PlatformDroidNfc.OnResume();
    }

    protected override void OnPause()
    {
        PlatformDroidNfc.OnPause();
        base.OnPause();
    }

    protected override void OnDestroy()
    {
        PlatformDroidNfc.Destroy();
        base.OnDestroy();
    }

    public override void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
    {
        base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        PlatformDroidPrinera.OnRequestPermissionsResult(requestCode, permissions, grantResults);
    }

    public override void OnConfigurationChanged(Configuration newConfig)
    {
        base.OnConfigurationChanged(newConfig);
        DeviceOrientationImplementation.NotifyOrientationChange(newConfig);
    }

    // The volume keys go to the app's subscribers; with none, Android handles them as usual.
    public override bool OnKeyDown(Keycode keyCode, KeyEvent? e) =>
        DroidManagerVolumeUpDownButtons.OnKeyDown(keyCode, e) || base.OnKeyDown(keyCode, e);

    public override bool OnKeyUp(Keycode keyCode, KeyEvent? e) =>
        DroidManagerVolumeUpDownButtons.OnKeyUp(keyCode, e) || base.OnKeyUp(keyCode, e);
}
