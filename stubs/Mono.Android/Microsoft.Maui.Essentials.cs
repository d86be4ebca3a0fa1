// Stand-in for MAUI Essentials' Android implementations (e-mail, share, phone dialer, launcher, file picker, clipboard, vibration, device info): the portable build has none; these hand the work to the phone's apps as Android intents, kept in AndroidHost.StartedActivities.
using System.Reflection;
using System.Reflection.Emit;
using Android.App;
using Android.Content;
using Android.OS;
using Microsoft.Maui.ApplicationModel.Communication;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using AUri = Android.Net.Uri;

namespace Microsoft.Maui.ApplicationModel
{
    /// <summary>MAUI's defaults as its Android build has them; MauiApplication sets them at start.</summary>
    static class AndroidEssentials
    {
        internal static void SetDefaults()
        {
            Set(typeof(Email), "SetDefault", new EmailImplementation());
            Set(typeof(Share), "SetDefault", new ShareImplementation());
            Set(typeof(PhoneDialer), "SetDefault", new PhoneDialerImplementation());
            Set(typeof(Launcher), "SetDefault", new LauncherImplementation());
            Set(typeof(FilePicker), "SetDefault", new FilePickerImplementation());
            Set(typeof(Clipboard), "SetDefault", new ClipboardImplementation());
            Set(typeof(Vibration), "SetDefault", new VibrationImplementation());
            Set(typeof(DeviceInfo), "SetCurrent", new DeviceInfoImplementation());
        }

        // The setters are internal (meant for tests and platforms).
        static void Set(Type type, string name, object implementation) =>
            (type.GetMethod(name, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
                ?? throw new MissingMethodException(type.Name, name)).Invoke(null, new[] { implementation });

        /// <summary>Starts another app's activity in its own task, as Essentials does.</summary>
        internal static Task<bool> Start(Intent intent)
        {
            Application.Context.StartActivity(intent.AddFlags(ActivityFlags.NewTask));
            return Task.FromResult(true);
        }

        /// <summary>A file handed to another app, by its URI.</summary>
        internal static AUri FileUri(string path) => AUri.Parse(new Uri(path).AbsoluteUri)!;
    }

    /// <summary>The e-mail app's intent: recipients, subject, body and the attached files.</summary>
    sealed class EmailImplementation : IEmail
    {
        public bool IsComposeSupported => true;

        public Task ComposeAsync(EmailMessage? message)
        {
            var files = message?.Attachments?.Select(a => AndroidEssentials.FileUri(a.FullPath)).ToList() ?? new();
            var intent = new Intent(files.Count switch { 0 => Intent.ActionSendto, 1 => Intent.ActionSend, _ => Intent.ActionSendMultiple });
            if (files.Count == 0)
                intent.SetData(AUri.Parse("mailto:"));
            else
                intent.PutExtra(Intent.ExtraStream, files.Count == 1 ? files[0] : files);
            intent.PutExtra(Intent.ExtraEmail, message?.To?.ToArray())
                .PutExtra(Intent.ExtraSubject, message?.Subject)
                .PutExtra(Intent.ExtraText, message?.Body);
            return AndroidEssentials.Start(intent);
        }
    }

    /// <summary>The share sheet's intent with the text or files, and the title.</summary>
    sealed class ShareImplementation : IShare
    {
        public Task RequestAsync(ShareTextRequest request) =>
            Send(new Intent(Intent.ActionSend).PutExtra(Intent.ExtraText, string.Join(System.Environment.NewLine,
                new[] { request.Text, request.Uri }.Where(t => !string.IsNullOrEmpty(t)))), request.Title);

        public Task RequestAsync(ShareFileRequest request) =>
            Send(new Intent(Intent.ActionSend).PutExtra(Intent.ExtraStream, AndroidEssentials.FileUri(request.File!.FullPath)), request.Title);

        public Task RequestAsync(ShareMultipleFilesRequest request) =>
            Send(new Intent(Intent.ActionSendMultiple).PutExtra(Intent.ExtraStream,
                request.Files!.Select(f => AndroidEssentials.FileUri(f.FullPath)).ToList()), request.Title);

        static Task Send(Intent intent, string? title) => AndroidEssentials.Start(intent.PutExtra(Intent.ExtraTitle, title));
    }

    /// <summary>The dialer's intent with the number.</summary>
    sealed class PhoneDialerImplementation : IPhoneDialer
    {
        public bool IsSupported => true;

        public void Open(string number) => AndroidEssentials.Start(new Intent(Intent.ActionDial, AUri.Parse("tel:" + number)));
    }

    /// <summary>A view intent of the URI; the phone has an app for each.</summary>
    sealed class LauncherImplementation : ILauncher
    {
        public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);

        public Task<bool> OpenAsync(Uri uri) => AndroidEssentials.Start(new Intent(Intent.ActionView, AUri.Parse(uri.OriginalString)));

        public Task<bool> OpenAsync(OpenFileRequest request) =>
            AndroidEssentials.Start(new Intent(Intent.ActionView, AndroidEssentials.FileUri(request.File!.FullPath)));

        public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);
    }

    /// <summary>
    /// The document picker: the file the user picks there (AndroidHost.SetActivityResult with the
    /// file's URI as Data), or null when the user cancels.
    /// </summary>
    sealed class FilePickerImplementation : IFilePicker
    {
        public async Task<FileResult?> PickAsync(PickOptions? options = null)
        {
            var data = await AndroidHost.StartActivityForResult(new Intent(Intent.ActionOpenDocument));
            return data?.Data is { } uri ? PickedFile.Create(new Uri(uri.ToString()).LocalPath) : null;
        }

        public async Task<IEnumerable<FileResult>?> PickMultipleAsync(PickOptions? options = null) =>
            await PickAsync(options) is { } file ? new[] { file } : Array.Empty<FileResult>();
    }

    /// <summary>
    /// A picked file that opens for reading as on Android. The portable build's FileBase cannot open
    /// a file (its PlatformOpenReadAsync is internal and throws), so the subclass that overrides it is
    /// made at run time, in an assembly that may see Essentials' internals.
    /// </summary>
    public static class PickedFile
    {
        static readonly Lazy<Type> _type = new(Build);

        internal static FileResult Create(string path) => (FileResult)Activator.CreateInstance(_type.Value, path)!;

        public static Task<Stream> Open(FileBase file) => Task.FromResult<Stream>(File.OpenRead(new Java.IO.File(file.FullPath).AbsolutePath));

        static Type Build()
        {
            var assembly = AssemblyBuilder.DefineDynamicAssembly(new AssemblyName("AndroidPickedFile"), AssemblyBuilderAccess.Run);
            assembly.SetCustomAttribute(new CustomAttributeBuilder(
                typeof(System.Runtime.CompilerServices.IgnoresAccessChecksToAttribute).GetConstructor(new[] { typeof(string) })!,
                new object[] { typeof(FileBase).Assembly.GetName().Name! }));
            var type = assembly.DefineDynamicModule("AndroidPickedFile").DefineType("PickedFile", TypeAttributes.Public, typeof(FileResult));
            var il = type.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, new[] { typeof(string) }).GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Ldarg_1);
            il.Emit(OpCodes.Call, typeof(FileResult).GetConstructor(new[] { typeof(string) })!);
            il.Emit(OpCodes.Ret);
            var baseOpen = typeof(FileBase).GetMethod("PlatformOpenReadAsync", BindingFlags.Instance | BindingFlags.NonPublic)!;
            var open = type.DefineMethod(baseOpen.Name, MethodAttributes.Assembly | MethodAttributes.Virtual | MethodAttributes.HideBySig, typeof(Task<Stream>), Type.EmptyTypes);
            il = open.GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Call, typeof(PickedFile).GetMethod(nameof(Open))!);
            il.Emit(OpCodes.Ret);
            type.DefineMethodOverride(open, baseOpen);
            return type.CreateType();
        }
    }

    /// <summary>The clipboard: the text it holds.</summary>
    sealed class ClipboardImplementation : IClipboard
    {
        string? _text;

        public bool HasText => !string.IsNullOrEmpty(_text);

        public event EventHandler<EventArgs>? ClipboardContentChanged;

        public Task SetTextAsync(string? text)
        {
            _text = text;
            ClipboardContentChanged?.Invoke(this, EventArgs.Empty);
            return Task.CompletedTask;
        }

        public Task<string?> GetTextAsync() => Task.FromResult(_text);
    }

    /// <summary>The phone's vibrator service.</summary>
    sealed class VibrationImplementation : IVibration
    {
        static Vibrator Vibrator => (Vibrator)AndroidHost.GetSystemService(Context.VibratorService)!;

        public bool IsSupported => Vibrator.HasVibrator;

        public void Vibrate() => Vibrate(TimeSpan.FromMilliseconds(500));

        public void Vibrate(TimeSpan duration) => Vibrator.Vibrate((long)duration.TotalMilliseconds);

        public void Cancel() => Vibrator.Cancel();
    }

    /// <summary>The stand-in phone: Android, with Build's manufacturer, model and version.</summary>
    sealed class DeviceInfoImplementation : IDeviceInfo
    {
        public string Model => Build.Model ?? string.Empty;

        public string Manufacturer => Build.Manufacturer ?? string.Empty;

        public string Name => Model;

        public string VersionString => Build.VERSION.Release ?? string.Empty;

        public Version Version => Version.TryParse(VersionString, out var version) ? version
            : int.TryParse(VersionString, out var major) ? new Version(major, 0) : new Version();

        public DevicePlatform Platform => DevicePlatform.Android;

        public DeviceIdiom Idiom => DeviceIdiom.Phone;

        public DeviceType DeviceType => DeviceType.Physical;
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>Known to the runtime by its name: the assembly that carries it may see the named assembly's internals.</summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    sealed class IgnoresAccessChecksToAttribute(string assemblyName) : Attribute
    {
        public string AssemblyName { get; } = assemblyName;
    }
}
