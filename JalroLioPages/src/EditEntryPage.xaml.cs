/*
 * Page for editing one text value in an entry, with optional captions above and below it, a button
 * that fills in a stored value, and an extra view. Init sets up the entry and layout, and
 * changeEntryItem must be set before Init for the first check to run. Each text change is checked
 * and colours the text white or red. Page_Loaded can focus the entry once, after a delay on iOS
 * that Dispose cancels.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using MauiLibrary;
using System.Threading;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Color = Microsoft.Maui.Graphics.Color;

namespace JalroLioPages;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class EditEntryPage : BaseEntryEditPage
{
    #region [Variables]
    string topValue = string.Empty;
    /// <summary>
    /// Decides whether a text is acceptable; while it is null, CheckText changes no colours.
    /// </summary>
    public ChangeEntryItem? changeEntryItem;

    private EntryLengthValidatorBehavior behaviorMaxLength;

    bool IsFocusAppearing = false;   //Признак, нужно ли делать фокус для Entry после появлениия окна. В IOS это почему-то необходимо.
    CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
    #endregion [Variables]

    public EditEntryPage()
    {
        InitializeComponent();
        this.writeTopValue.ImageButton = ImageSource.FromResource("JalroLioPages.Resources.Images.copy_data.png");

        behaviorMaxLength = new EntryLengthValidatorBehavior();
        // This limit only lasts until Init, which always overwrites it with its MaxLength
        // argument, -1 if none is given.
        behaviorMaxLength.MaxLength = 8;

        this.entry.TextChanged += entry_TextChanged;
        this.entry.Behaviors.Add(behaviorMaxLength);
        // Copies the value last passed to UpdateValue, which is an empty string until then.
        writeTopValue.callback = () =>
        {
            entry.Text = topValue;
        };

        this.lCaption1.FontSize = 16;
        this.lCaption2.FontSize = 16;
    }

    public override void Dispose()
    {
        base.Dispose();
        // Stops a pending iOS focus continuation from Page_Loaded from running after the page is
        // gone.
        _cancellationTokenSource.Cancel();
    }

    /// <summary>
    /// Returns true when the value is acceptable.
    /// </summary>
    public delegate bool ChangeEntryItem(string value);

    /// <summary>
    /// Set by Init: a ':' in the text is an error before changeEntryItem is asked; an empty entry
    /// that changeEntryItem rejects shows its placeholder in red.
    /// </summary>
    bool _isColonError;
    bool _canCheckEmpty;
    Color? _placeholderColor;

    /// <summary>
    /// Short form: the entry alone, at most characters long (-1: no limit).
    /// </summary>
    public void Init(string tag, Keyboard keyboard, Color placeholderColor, string placeholder, string title, int characters = -1)
    {
        // Empty captions and a false isButtom collapse both caption rows and hide the copy button,
        // leaving only the entry.
        Init(tag, keyboard, placeholderColor, placeholder, title, string.Empty, string.Empty, string.Empty, false, characters);
    }

    public void Init(
        string tag,
        Keyboard keyboard,
        Color placeholderColor,
        string placeholder,
        string title,
        string[] linesLabelTop,
        string topValue,
        string[] linesLabelBottom,
        bool isButtom = false,
        int maxLength = -1,
        View? extView = null,
        bool isFocusAppearing = false,
        bool canCheckEmpty = false,
        bool isColonError = false)
    {
        // Turns each line array into one caption string, then hands off to the string overload,
        // which does all the work.
        string s1 = LinesToLine(linesLabelTop);
        string s2 = LinesToLine(linesLabelBottom);
        Init(tag, keyboard, placeholderColor, placeholder, title, s1, topValue, s2, isButtom, maxLength, extView, isFocusAppearing, canCheckEmpty, isColonError);
    }


    public void Init(
         string Tag,
         Keyboard keyboard,
         Color PlaceholderColor,
         string placeholder,
         string Title,
         string labelTop,
         string topValue,
         string LabelBottom,
         bool IsButtom = false,
         int MaxLength = -1,
         View? extView = null,
         bool IsFocusAppearing = false,
         bool canCheckEmpty = false,
         bool isColonError = false)
    {
        this.Title = Title;
        // The flags are stored before entry.Text is set, because a TextChanged raised by that
        // assignment runs CheckText with them.
        _canCheckEmpty = canCheckEmpty;
        _isColonError = isColonError;
        _placeholderColor = PlaceholderColor;
        this.IsFocusAppearing = IsFocusAppearing;
        this.behaviorMaxLength.MaxLength = MaxLength;
        this.entry.Text = Tag;
        this.entry.Keyboard = keyboard;
        this.entry.Placeholder = placeholder;
        this.entry.PlaceholderColor = PlaceholderColor;

        // Checks the initial text even if setting it raised no TextChanged.
        CheckText(this.entry.Text);

        if (String.IsNullOrEmpty(labelTop))
        {
            // A zero Absolute height hides the row, and any older caption text in it stays unseen.
            rowTop.Height = new GridLength(0, GridUnitType.Absolute);
        }
        else
        {
            rowTop.Height = new GridLength(0, GridUnitType.Auto);
            lCaption1.Text = labelTop;
        }

        if (String.IsNullOrEmpty(LabelBottom))
        {
            rowBottom.Height = new GridLength(0, GridUnitType.Absolute);
        }
        else
        {
            rowBottom.Height = new GridLength(0, GridUnitType.Auto);
            lCaption2.Text = LabelBottom;
        }

        if (IsButtom)
        {
            gridEntry.ColumnSpacing = 6;
            writeTopValue.IsVisible = true;
            columnWriteTopValue.Width = new GridLength(writeTopValue.WidthRequest, GridUnitType.Auto);
        }
        else
        {
            gridEntry.ColumnSpacing = 0;
            writeTopValue.IsVisible = false;
            columnWriteTopValue.Width = new GridLength(0, GridUnitType.Absolute);
        }

        if (extView != null)
        {
            rowExtCtrl.Height = new GridLength(0, GridUnitType.Auto);
            // Added at column 0, row 3 of baseGrid.
            baseGrid.Add(extView, 0, 3);
        }
        else
        {
            rowExtCtrl.Height = new GridLength(0, GridUnitType.Absolute);
        }
    }

    public void UpdateValue(string topValue)
    {
        this.topValue = topValue;
    }

    private void entry_TextChanged(object sender, TextChangedEventArgs e)
    {
        CheckText(e.NewTextValue);
    }

    private void CheckText(string text)
    {
        //Если условие выполняется - ок, если нет - текст - красный
        if (changeEntryItem != null)
        {
            // With _isColonError set, "12:30" fails at once and changeEntryItem is not called. A
            // null text skips the colon test and goes to the delegate.
            bool isOk = !(_isColonError && text != null && text.Contains(':')) && changeEntryItem(text);
            entry.TextColor = isOk ? Color.FromArgb("#FFFFFF") : Colors.Red;
            if (_canCheckEmpty)
            {
                // The placeholder turns red only when the entry is empty and rejected; otherwise
                // it goes back to the colour given to Init.
                entry.PlaceholderColor = string.IsNullOrEmpty(text) && !isOk ? Colors.Red : _placeholderColor;
            }
        }
    }


    private void Page_Loaded(object sender, EventArgs e)
    {
        if (IsFocusAppearing)
        {
            // Cleared first so that later Loaded events don't focus the entry again.
            IsFocusAppearing = false;    //Сделать фокус можно только 1 раз
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                // After 1000 ms the focus runs on the UI synchronization context, unless Dispose
                // cancelled the token first.
                Task.Delay(1000).ContinueWith((r) => EntryFocus(entry), _cancellationTokenSource.Token, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
            }
            else
            {
                EntryFocus(entry);
            }
        }
    }
}
