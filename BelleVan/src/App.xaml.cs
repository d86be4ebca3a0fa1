/*
 * Sets up app-wide services, registers image resources and wires lifecycle events to a
 * screen-brightness manager. The static logger and service loader are created at type
 * initialization, before the constructor runs, so the constructor can hand them to their Init
 * calls. The constructor registers images in the application resources under string keys, then
 * sets the shell as the main page. It also hooks process-wide and task exception events so they
 * are logged as fatal. On start and resume the manager gets the stored settings value; on sleep it
 * gets true instead.
 */
using BelleVan.Classes;
using BelleVan.Classes.LoaderFws;
using MauiLibrary;
using MauiLibrary.Dependency;
using MauiLibrary.Logs;

namespace BelleVan;

public partial class App : Application
{
    public static ILoggingService LoggingService = new Logs.LoggingService("PRINERATool");
    internal static ServiceLoaderFw ServiceFw = new ServiceLoaderFw();
    private IManagerScreenBright _managerScreenBright=CrossPlatformWorker.CurrentManagerScreenBright("USP Tool Droid");

    public App()
    {
        InitializeComponent();
        LogUtility.Init(LoggingService);
        SoundManager.Init();
        PulseActivityIndicator.Init();
        RotationActivityIndicator.Init();
        ServiceFw.Init();

        // Current may be null; the null-conditional calls then skip every registration rather than
        // throw.
        var resources = Current?.Resources;

        // Add throws on a repeated key, so each key must be unique in the dictionary.
        resources?.Add("Stabilization", ImageSource.FromFile("tare_table_stable.png"));
        resources?.Add("NoStabilization", ImageSource.FromFile("tare_table_not_stable.png"));

        resources?.Add("StatusIconGreen", ImageSource.FromFile("status_icon_green.png"));
        resources?.Add("StatusIconRed", ImageSource.FromFile("status_icon_red.png"));

        resources?.Add("AirConnectable", ImageSource.FromFile("air_connectable.png"));
        resources?.Add("AirNotConnectable", ImageSource.FromFile("air_not_connectable.png"));

        resources?.Add("LswlError", ImageSource.FromFile("lswl_error.png"));
        resources?.Add("LswlOk", ImageSource.FromFile("lswl_ok.png"));

        resources?.Add("PrineraError", ImageSource.FromFile("prinera_error.png"));
        resources?.Add("PrineraOk", ImageSource.FromFile("prinera_ok.png"));

        resources?.Add("AmwlOk", ImageSource.FromFile("amwl_ok.png"));
        resources?.Add("AmwlError", ImageSource.FromFile("amwl_error.png"));

        resources?.Add("MkwlOk", ImageSource.FromFile("mkwl_ok.png"));
        resources?.Add("MkwlError", ImageSource.FromFile("mkwl_error.png"));

        resources?.Add("RdwlOk", ImageSource.FromFile("rdwl_ok.png"));
        resources?.Add("RdwlError", ImageSource.FromFile("rdwl_error.png"));

        // Assigned after the images are registered, so the keys already exist when the shell is
        // built.
        MainPage = new AppShell();

        AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;

    }

    private void TaskScheduler_UnobservedTaskException(object? sender, UnobservedTaskExceptionEventArgs e)
    {
        // The inner exception is the task's AggregateException; wrapping it tags which hook caught
        // it.
        var ex = new Exception("TaskScheduler_UnobservedTaskException", e.Exception);
        LoggingService.Fatal(ex, ex.Message);
    }
    
    private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        // ExceptionObject need not be an Exception; the cast then gives null and the wrapper still
        // logs, with no inner exception.
        var ex = new Exception("CurrentDomain_UnhandledException", e.ExceptionObject as Exception);
        LoggingService.Fatal(ex, ex.Message);
    }

    protected override void OnStart()
    {
        _managerScreenBright.SleepScreen(SettingsClass.GetScreenBrightControl());
        var managerVersion = CrossPlatformWorker.CurrentManagerVersion;
        LoggingService.Info($"Start app {managerVersion.Version}");
    }
    
    protected override void OnSleep()
    {
        // Passes true regardless of the stored setting; OnResume reapplies the setting.
        _managerScreenBright.SleepScreen(true);
    }

    protected override void OnResume()
    {
        _managerScreenBright.SleepScreen(SettingsClass.GetScreenBrightControl());
    }
    
}
