/*
 * Drives the password and two-entry dialogs built by ManagerUserDialogs as a user would: it finds
 * their views by resource id, types into edit fields, clicks buttons and presses dialog buttons,
 * then checks what reached the callbacks. Each test gives its dialog its own title so Shown can
 * pick it out from the dialogs shown so far. The tests share one host collection, so the
 * constructor launches an activity only once.
 */
using Android.App;
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using MauiLibrary;
using AndroidView = Android.Views.View;

namespace BelleVan.Tests.MauiLibrary;

// Inside the namespace: BelleVan.Resource (the app's) would hide an alias declared above it.
using Resource = global::MauiLibrary.Resource;

// The Android password and two-entry dialogs of ManagerUserDialogs, on the Android stand-in's
// inflated layouts, pressed as a user would.
[Collection("Android host")]
public class AndroidDialogsTests
{
    /// <summary>
    /// The tests share one host, so a new Activity is launched only while no activity is current;
    /// later tests reuse it.
    /// </summary>
    public AndroidDialogsTests()
    {
        if (Microsoft.Maui.ApplicationModel.Platform.CurrentActivity == null)
            AndroidHost.LaunchActivity(new Activity());
    }

    /// <summary>
    /// Last picks the newest dialog with this title and throws if none has been shown.
    /// </summary>
    private static AlertDialog Shown(string title) => AlertDialog.ShownDialogs.Last(d => d.Title == title);

    /// <summary>
    /// Fails the test unless a view with this id exists and is a T, and returns it already cast.
    /// </summary>
    private static T Find<T>(AlertDialog dialog, int id) where T : AndroidView =>
        Assert.IsAssignableFrom<T>(dialog.View!.FindViewById(id));

    [Fact]
    public void PasswordDialog_ShowHideTogglesTheText_AndOkPassesTheTypedText()
    {
        (bool ok, string text)? result = null;
        var shows = new List<bool>();
        var param = new DialogPasswordParam { Title = "pwd-ok", OkText = "OK", CancelText = "Cancel", Text = "old", MaxLength = 8 };
        ManagerUserDialogs.GetPromptConfigPassword(param, (ok, text) => result = (ok, text), null!, shows.Add);

        var dialog = Shown("pwd-ok");
        var edit = Find<EditText>(dialog, Resource.Id.dialog_edittext);
        var eye = Find<ImageView>(dialog, Resource.Id.show_pass_btn);
        // The preset text "old" starts masked as three bullets, one per character, with the show
        // icon.
        Assert.Equal("\u2022\u2022\u2022", edit.DisplayedText);
        Assert.Equal(Resource.Drawable.view_pass, eye.ImageResourceId);

        eye.PerformClick();
        Assert.Equal("old", edit.DisplayedText);
        Assert.Equal(Resource.Drawable.hide_pass, eye.ImageResourceId);
        eye.PerformClick();
        // Each toggle reports the new visibility to the last argument: true after the first click,
        // false after the second.
        Assert.Equal(new[] { true, false }, shows);
        Assert.Equal("\u2022\u2022\u2022", edit.DisplayedText);

        // Nine digits against MaxLength 8: the OK result below gets only the first eight,
        // "12345678".
        edit.Text = "123456789";
        // No ForgotPassword text was set, so the forgot button is hidden.
        Assert.Equal(ViewStates.Gone, Find<Android.Widget.Button>(dialog, Resource.Id.dialog_buttonforgotpassword).Visibility);
        dialog.Press(DialogButtonType.Positive);

        Assert.Equal((true, "12345678"), result);
        Assert.False(dialog.IsShowing);
    }

    [Fact]
    public void PasswordDialog_ForgotButton_ClosesTheDialogAndRunsItsHandler_CancelReportsFalse()
    {
        var forgot = false;
        (bool ok, string text)? result = null;
        var param = new DialogPasswordParam { Title = "pwd-forgot", OkText = "OK", CancelText = "Cancel", ForgotPassword = "Forgot?" };
        ManagerUserDialogs.GetPromptConfigPassword(param, (ok, text) => result = (ok, text), () => forgot = true, _ => { });
        var first = Shown("pwd-forgot");
        var button = Find<Android.Widget.Button>(first, Resource.Id.dialog_buttonforgotpassword);
        Assert.Equal((ViewStates.Visible, "Forgot?"), (button.Visibility, button.Text));
        button.PerformClick();
        Assert.True(forgot);
        // Forgot closes the dialog without calling the OK/Cancel callback, so result stays null.
        Assert.False(first.IsShowing);
        Assert.Null(result);

        param.Title = "pwd-cancel";
        ManagerUserDialogs.GetPromptConfigPassword(param, (ok, text) => result = (ok, text), () => { }, _ => { });
        var second = Shown("pwd-cancel");
        Find<EditText>(second, Resource.Id.dialog_edittext).Text = "typed";
        // Cancel still passes the typed text, together with false.
        second.Press(DialogButtonType.Negative);
        Assert.Equal((false, "typed"), result);
    }

    [Theory]
    [InlineData(0, "123", "12", 0)]
    [InlineData(1, "345", "345", 1)]
    [InlineData(-1, "", "", 0)]
    public void TwoEntryDialog_TextInOneFieldDisablesTheOther_AndOkReturnsTheEnabledField(int field, string typed, string text, int index)
    {
        DialogMultiplyEntryResult? result = null;
        var param = new DialogMultiplyEntryParam
        {
            Title = "two-" + field, Message0 = "serial", Message1 = string.Empty, DividerString = "or",
            OkText = "OK", CancelText = "Cancel", MaxLengthText0 = 2,
            InputTypeText0 = DialogsInputType.Number, InputTypeText1 = DialogsInputType.Default,
        };
        ManagerUserDialogs.GetDialogMultiplyEntry(param, r => result = r);
        var dialog = Shown("two-" + field);
        var edits = new[] { Find<EditText>(dialog, Resource.Id.dialog_edit_text_0), Find<EditText>(dialog, Resource.Id.dialog_edit_text_1) };
        Assert.Equal((InputTypes.ClassNumber, InputTypes.ClassText), (edits[0].InputType, edits[1].InputType));
        Assert.Equal(ViewStates.Gone, Find<TextView>(dialog, Resource.Id.dialog_message1_tv).Visibility);
        Assert.Equal("serial", Find<TextView>(dialog, Resource.Id.dialog_message0_tv).Text);

        // Field -1 types nothing, so OK returns an empty text from field 0. For field 0, "123" is
        // cut to "12" by MaxLengthText0 = 2 with index 0. For field 1, "345" comes back whole with
        // index 1.
        if (field >= 0)
        {
            edits[field].Text = typed;
            // 1 - field picks the other entry, which stays disabled while this one has text.
            Assert.False(edits[1 - field].Enabled);
        }
        dialog.Press(DialogButtonType.Positive);

        Assert.NotNull(result);
        Assert.Equal((true, text, index), (result!.IsOk, result.Text, result.Index));
    }

    [Fact]
    public void TwoEntryDialog_ClearingAFieldEnablesTheOther_AndCancelReportsFalse()
    {
        DialogMultiplyEntryResult? result = null;
        ManagerUserDialogs.GetDialogMultiplyEntry(new DialogMultiplyEntryParam { Title = "two-cancel" }, r => result = r);
        var dialog = Shown("two-cancel");
        var first = Find<EditText>(dialog, Resource.Id.dialog_edit_text_0);
        var second = Find<EditText>(dialog, Resource.Id.dialog_edit_text_1);

        // Typing into the second field disables the first, and emptying it enables the first
        // again.
        second.Text = "5";
        Assert.False(first.Enabled);
        second.Text = string.Empty;
        Assert.True(first.Enabled);
        dialog.Press(DialogButtonType.Negative);

        // Cancel with nothing left typed reports false, an empty text and index 0.
        Assert.Equal((false, string.Empty, 0), (result!.IsOk, result.Text, result.Index));
    }
}
