/*
 * Android Entry handler that, once connected to the native AppCompatEditText, switches its
 * focusability off and back on, and centers the text horizontally when the view's alignment is
 * Center.
 */
using Android.Content;
using Android.Views;
using Android.Content.Res;
using AndroidX.AppCompat.Widget;
using Microsoft.Maui.Handlers;
using static Android.Views.View;

namespace JalroLioPages.Platforms.Android;

public class ExtendedEntryRenderer : EntryHandler
{
	protected override void ConnectHandler(AppCompatEditText platformView)
	{
		base.ConnectHandler(platformView);

		if (VirtualView is Entry entry)
		{
            platformView.Focusable = false;
            platformView.FocusableInTouchMode = false;
            platformView.Focusable = true;
            platformView.FocusableInTouchMode = true;

            // Any other alignment leaves the base handler's gravity untouched.
            if(entry.HorizontalTextAlignment == Microsoft.Maui.TextAlignment.Center)
            {
                platformView.Gravity = GravityFlags.CenterHorizontal;
            }
        }
	}
}
