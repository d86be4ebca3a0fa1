/*
 * Lets the user edit an integer between a minimum and maximum, through an entry and an optional
 * stepper. Init sets the range and value directly, without raising PropertyChanged, so no callback
 * fires during setup. Later changes go through SelectedQuantity. Its PropertyChanged is handled
 * here: the value is clamped by the stepper, copied into the entry and passed to the callbacks.
 * Page_Loaded can focus the entry once.
 */
using Microsoft.Maui.Devices;
using JalroLioPages;
using System.ComponentModel;

namespace JalroLioPages;

public partial class EditStepperPage : BaseEntryEditPage
{
	public Action<int> changeStepperItem;
	public Func<int, bool> changeStepperItemWithValidate;

	int selectedTag;
	/// <summary>
	/// The last value passed to the callbacks. A change is reported only when the clamped value
	/// differs from it.
	/// </summary>
	int oldSelectedTag;
	public int SelectedQuantity
	{
		get
		{
			return selectedTag;
		}
		set
		{
			if (selectedTag != value)
			{
				selectedTag = value;
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SelectedQuantity"));
			}
		}
	}

	bool IsFocusAppearing = false;

	private readonly CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
	public event PropertyChangedEventHandler? PropertyChanged;

	public EditStepperPage()
	{
		InitializeComponent();

		stepper.BindingContext = this;
		entry.BindingContext = this;

		PropertyChanged += EditStepperPage_PropertyChanged;
		lCaptionBottom.FontSize = 16;
	}

	public override void Dispose()
	{
		base.Dispose();
		_cancellationTokenSource.Cancel();
	}

	private void EditStepperPage_PropertyChanged(object? sender, PropertyChangedEventArgs e)
	{
		// Passing the value through the stepper clamps it to the stepper's range. With max 10,
		// setting 15 leaves 10. The field is written directly, so PropertyChanged is not raised
		// again.
		stepper.Value = selectedTag;
		selectedTag = (int)stepper.Value;
		entry.Text = selectedTag.ToString();
		if (oldSelectedTag != selectedTag)
		{
			oldSelectedTag = selectedTag;
			if (changeStepperItem != null)
				changeStepperItem(oldSelectedTag);
			// The validating callback's result makes the entry text white or red.
			if (changeStepperItemWithValidate != null)
				if (changeStepperItemWithValidate(oldSelectedTag))
					entry.TextColor = Color.FromArgb("#FFFFFF");
				else
					entry.TextColor = Colors.Red;
		}

	}


	public void Init(int tag, string title, int min, int max, string[] linesCaptionBottom, bool isFocusAppearing = false, bool showPlusMinus = false)
	{
		this.Init(tag, title, min, max,  LinesToLine(linesCaptionBottom), isFocusAppearing, showPlusMinus);
	}
	/// <summary>
	/// showPlusMinus shows the stepper's minus and plus buttons beside the entry; without them the value is typed.
	/// </summary>
	public void Init(int Tag, string Title, int min, int max,string captionBottom = "", bool IsFocusAppearing = false, bool showPlusMinus = false)
	{
		base.Title = Title;
		this.IsFocusAppearing = IsFocusAppearing;
		stepper.IsVisible = showPlusMinus;
		stepper.Minimum = min;
		stepper.Maximum = max;
		oldSelectedTag = Tag;
		selectedTag = Tag;
		entry.Text = selectedTag.ToString();
		stepper.Value = selectedTag;
		lCaptionBottom.Text = captionBottom;
	}

	private void Page_Loaded(object? sender, EventArgs e)
	{
		if (IsFocusAppearing)
		{
			// Cleared so that focusing happens only on the first load.
			IsFocusAppearing = false;
			if (DeviceInfo.Platform == DevicePlatform.iOS)
			{
				// On iOS, focusing waits one second on the UI context. Dispose cancels the token,
				// so a focus that has not run yet is skipped.
				Task.Delay(1000).ContinueWith(_r =>
				{
					EntryFocus(entry);
				}
				, _cancellationTokenSource.Token, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
			}
			else
				EntryFocus(entry);

		}
	}
}
