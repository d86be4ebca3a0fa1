// Stand-in for the AndroidX libraries the code calls: ContextCompat, ActivityCompat, AppCompat.
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static Permission CheckSelfPermission(Context? context, string permission) =>
            AndroidHost.CheckPermission(permission);

        public static int GetColor(Context? context, int id) => (context?.Resources ?? Android.Content.Res.Resources.System).GetColor(id);
    }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        /// <summary>False: the user never refused a permission here.</summary>
        public static bool ShouldShowRequestPermissionRationale(Activity activity, string permission) => false;

        /// <summary>
        /// The user answers on the main thread with what the host granted (all, unless it took one);
        /// while one is taken the request waits for the user to grant it (AndroidHost.SetPermissionGranted).
        /// </summary>
        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            void Answer() => activity.OnRequestPermissionsResult(requestCode, permissions, permissions.Select(AndroidHost.CheckPermission).ToArray());
            void Post()
            {
                if (Looper.MainLooper is { } main)
                    main.Post(Answer);
                else
                    Answer();
            }
            if (permissions.All(p => AndroidHost.CheckPermission(p) == Permission.Granted))
                Post();
            else
                AndroidHost.WaitForPermissions(permissions, Post);
        }
    }
}

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Activity
    {
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class AppCompatEditText : Android.Widget.EditText
    {
        public AppCompatEditText(Context? context) : base(context) { }

        public bool Focusable { get; set; } = true;

        public bool FocusableInTouchMode { get; set; } = true;
    }
}
