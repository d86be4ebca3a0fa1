/*
 * Shows an Android alert dialog with two text fields, reads the text from whichever field is still
 * enabled, and passes it to a callback. The constructor inflates the layout and sets the labels,
 * length limits, input types and text colors from the parameter object. It connects both fields to
 * one shared change handler, then builds and shows the dialog. Typing into one field disables the
 * other until the first field is cleared. This is why the OK handler reports the first enabled
 * field along with its index. Dispose dismisses the dialog only if neither button has already
 * closed it.
 */
using System;
using Android.App;
using Android.Content;
using Android.Text;
using Android.Views;
using Android.Widget;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using Microsoft.Maui;


namespace MauiLibrary.Platforms.Android;


/// <summary>
/// Диалог который возвращает текст из 2 EditText'ов.
/// </summary>
internal class DialogMultiplyEntryDroid : DialogPasswordBase
{
	/// <summary>
	/// The dialog currently shown. Either button click sets it to null, so Dispose only dismisses a
	/// dialog that is still open.
	/// </summary>
	private AlertDialog? _adMultiplyEntry;

	/// <summary>
	/// Holds both fields, and a field's position here is the index reported in the result. It stays
	/// null when the activity or any layout view is missing.
	/// </summary>
	private EditText[]? _editTextElements;

    internal DialogMultiplyEntryDroid(Activity? activity, DialogMultiplyEntryParam param, Action<DialogMultiplyEntryResult>? onOk)
    {
        if (activity != null)
        {
            global::Android.Views.View view = LayoutInflater.From(activity)?.Inflate(Resource.Layout.multiplyEntryDialog, null);
            EditText editText = view?.FindViewById(Resource.Id.dialog_edit_text_0) as EditText;
            EditText editText2 = view?.FindViewById(Resource.Id.dialog_edit_text_1) as EditText;
            TextView textView = view?.FindViewById(Resource.Id.dialog_message0_tv) as TextView;
            TextView textView2 = view?.FindViewById(Resource.Id.dialog_message1_tv) as TextView;
            TextView tv = view?.FindViewById(Resource.Id.dialog_divider_tv) as TextView;
            // If any expected view is missing from the inflated layout, no dialog is built or
            // shown.
            if (textView != null && textView2 != null && tv != null && editText != null && editText2 != null)
            {
                SetVisibilityAndMessageToTextView(param.Message0, textView);
                SetVisibilityAndMessageToTextView(param.Message1, textView2);
                SetVisibilityAndMessageToTextView(param.DividerString, tv);

                SetMaxLenghtToEditText(param.MaxLengthText0, editText);
                SetMaxLenghtToEditText(param.MaxLengthText1, editText2);

                editText.InputType = GetAndroidInputType(param.InputTypeText0);
                editText2.InputType = GetAndroidInputType(param.InputTypeText1);

                editText.SetTextColor(global::Android.Content.Res.ColorStateList.ValueOf(param.ColorText0.ToAndroid()));
                editText2.SetTextColor(global::Android.Content.Res.ColorStateList.ValueOf(param.ColorText1.ToAndroid()));

                _editTextElements = new EditText[2] { editText, editText2 };
                for (int i = 0; i < _editTextElements.Length; i++)
                {
                    _editTextElements[i].TextChanged += OnEditTextChanged;
                }
                // Every builder call is null-conditional, so a null result anywhere in the chain
                // leaves _adMultiplyEntry null and nothing is shown.
                _adMultiplyEntry = new AlertDialog.Builder(activity)
                    .SetTitle(param.Title)
                    ?.SetView(view)
                    ?.SetNegativeButton(param.CancelText, delegate (object sender, DialogClickEventArgs e)
                    {
                        _adMultiplyEntry = null;
                        // Cancel always reports isOk false, empty text and index 0.
                        onOk?.Invoke(new DialogMultiplyEntryResult(isOk: false, string.Empty, 0));
                    })
                    ?.SetPositiveButton(param.OkText, delegate (object sender, DialogClickEventArgs e)
                    {
                        _adMultiplyEntry = null;
                        // Once one field holds text, only that field stays enabled, so the first
                        // enabled field is the filled one. Example: typing in field 1 disables
                        // field 0, so OK reports field 1's text with index 1. If both fields are
                        // empty, field 0 is reported with empty text.
                        for (int j = 0; j < _editTextElements.Length; j++)
                        {
                            EditText editText3 = _editTextElements[j];
                            if (((global::Android.Views.View)editText3).Enabled)
                            {
                                onOk?.Invoke(new DialogMultiplyEntryResult(isOk: true, editText3.Text, j));
                                break;
                            }
                        }
                    })
                    ?.Create();
                _adMultiplyEntry?.Show();
                AlertDialog adMultiplyEntry = _adMultiplyEntry;
                if (adMultiplyEntry != null)
                {
                   adMultiplyEntry.SetColorsAlertDialog(activity);
                }
            }
        }
    }

    private void SetVisibilityAndMessageToTextView(string message, TextView tv)
	{
		// An empty or null message hides the label completely instead of leaving a blank line.
		if (string.IsNullOrEmpty(message))
		{
            tv.Visibility = ViewStates.Gone;
			return;
		}
		tv.Text = message;
	}

	private void SetMaxLenghtToEditText(int lenght, EditText et)
	{
		// A zero or negative limit leaves the field's filters as they are. A positive limit
		// replaces them with a single length filter.
		if (lenght > 0)
		{
			et.SetFilters(new IInputFilter[1] { new InputFilterLengthFilter(lenght) });
		}
	}

	private void OnEditTextChanged(object sender, global::Android.Text.TextChangedEventArgs e)
	{
		EditText editText = sender as EditText;
		if (editText != null && _editTextElements != null)
		{
			// Non-empty text in the edited field disables every other field, and clearing that
			// text enables them again.
			bool enabled = string.IsNullOrEmpty(editText.Text);
			for (int i = 0; i < _editTextElements.Length; i++)
			{
				EditText editText2 = _editTextElements[i];
				if (editText != editText2)
				{
					((global::Android.Views.View)editText2).Enabled = enabled;
				}
			}
		}
	}

	/// <summary>
	/// Any value not listed here falls back to plain text input.
	/// </summary>
	private InputTypes GetAndroidInputType(DialogsInputType type)
	{
		return type switch
		{
			DialogsInputType.Number => InputTypes.ClassNumber, 
			DialogsInputType.NumericPassword => InputTypes.ClassNumber | InputTypes.NumberVariationPassword, 
			DialogsInputType.Password => InputTypes.ClassText | InputTypes.TextVariationPassword, 
			DialogsInputType.Default => InputTypes.ClassText, 
			DialogsInputType.Email => InputTypes.ClassText | InputTypes.TextVariationWebEmailAddress, 
			DialogsInputType.Name => InputTypes.ClassText | InputTypes.TextVariationPersonName, 
			DialogsInputType.DecimalNumber => InputTypes.ClassNumber | InputTypes.NumberFlagDecimal, 
			DialogsInputType.Phone => InputTypes.ClassPhone,
			DialogsInputType.Url => InputTypes.ClassText | InputTypes.TextVariationUri,
			_ => InputTypes.ClassText,
		};
	}

	public override void Dispose()
	{
		if (_adMultiplyEntry != null)
		{
			_adMultiplyEntry.Dismiss();
			_adMultiplyEntry = null;
		}
	}
}
