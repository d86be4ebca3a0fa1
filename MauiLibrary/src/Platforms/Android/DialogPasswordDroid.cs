/*
 * Shows a password prompt as an AlertDialog around the editTextLayout view. The constructor
 * inflates the layout, wires the show/hide toggle and the optional forgot-password button, then
 * builds and shows the dialog, with results going back through onOk as a flag plus the entered
 * text. _adPassword holds the open dialog so Dispose can dismiss it.
 */
#nullable disable
using Android;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using System;

namespace MauiLibrary.Platforms.Android
{
    class DialogPasswordDroid : DialogPasswordBase
    {
        global::Android.App.AlertDialog _adPassword;

        internal DialogPasswordDroid(Activity activity, DialogPasswordParam param, Action<bool, string> onOk
            , Action onForgot, Action<bool> changeShowPassword)
        {
            // With a null activity no dialog is shown and no callback ever runs.
            if(activity != null)
            {
                var view = global::Android.Views.LayoutInflater.From(activity)
                    ?.Inflate(Resource.Layout.editTextLayout, null);

                // If the layout or its edit field cannot be found, the constructor returns
                // silently, again without a dialog or callback.
                if(!(view?.FindViewById(Resource.Id.dialog_edittext) is EditText passwordText))
                    return;

                passwordText.Text = param.Text;
                if (param.MaxLength > 0)
                    passwordText.SetFilters(new IInputFilter[] {
                        new InputFilterLengthFilter(param.MaxLength)});
           
                if (view.FindViewById(Resource.Id.show_pass_btn) is ImageView showPassBtn)
                {
                    // The visible state lives in this captured local, starting from
                    // param.ShowPassword; each click flips it, updates the icon and masking, and
                    // reports the new value through changeShowPassword.
                    bool showPassword = param.ShowPassword;
                    ShowHidePassword(showPassword, passwordText, showPassBtn);
                    showPassBtn.Click += (sender, args) =>
                    {
                        showPassword = !showPassword;
                        ShowHidePassword(showPassword, passwordText, showPassBtn);
                        changeShowPassword?.Invoke(showPassword);
                        // Puts the cursor back at the end of the text after the masking change.
                        passwordText.SetSelection(passwordText.Text != null ? passwordText.Text.Length : 0);
                    };
                }

                if (view.FindViewById(Resource.Id.dialog_buttonforgotpassword) is global::Android.Widget.Button dialogButtonForgotPassword)
                {
                    var titleForgotPassword = param.ForgotPassword;
                    // The button is hidden unless both a title and a callback are supplied.
                    if (string.IsNullOrEmpty(titleForgotPassword) || onForgot == null)
                    {
                        dialogButtonForgotPassword.Visibility = ViewStates.Gone;
                    }
                    else
                    {
                        dialogButtonForgotPassword.Visibility = ViewStates.Visible;
                        dialogButtonForgotPassword.Text = titleForgotPassword;
                        dialogButtonForgotPassword.Click += (object sender, EventArgs e) =>
                        {
                            // The dialog is dismissed before onForgot runs, and onOk is not called
                            // on this path.
                            Dispose();
                            onForgot?.Invoke();
                        };
                    }
                }

                var builder = new global::Android.App.AlertDialog.Builder(activity);
                _adPassword = builder.SetTitle(param.Title)?.SetView(view)?.SetCancelable(param.Cancelable)
                    ?.SetNegativeButton(param.CancelText, (sender, e) => 
                    {
                        // Clearing the field before onOk keeps a later Dispose from dismissing a
                        // dialog that its own button has already closed.
                        _adPassword = null;
                        onOk?.Invoke(false, passwordText.Text);
                    })
                    ?.SetPositiveButton(param.OkText, (sender, e) =>
                    {
                        _adPassword = null;
                        onOk?.Invoke(true, passwordText.Text);
                    })
                    ?.Create();
                _adPassword?.Show();
                // Colours are applied after Show because GetButton has no buttons to return before
                // the dialog is shown.
                _adPassword?.SetColorsAlertDialog(activity);
            }
        }

        public override void Dispose()
        {
            if (_adPassword != null)
            {
                _adPassword.Dismiss();
                _adPassword = null;
            }
        }

        void ShowHidePassword(bool show, EditText passwordText, ImageView show_pass_btn)
        {
            if (show)
            {
                show_pass_btn.SetImageResource(Resource.Drawable.hide_pass);
                passwordText.TransformationMethod = HideReturnsTransformationMethod.Instance;
            }
            else
            {
                show_pass_btn.SetImageResource(Resource.Drawable.view_pass);
                passwordText.TransformationMethod = PasswordTransformationMethod.Instance;
            }
        }
    }
}
