/*
 * Shows a list of NameCheck choices as radio buttons, with optional caption text above and below
 * them. Each Init overload turns a bool tag into 0 or 1, joins string arrays with LinesToLine, and
 * uses an empty bottom comment when none is given, then calls the five-argument Init. That Init
 * checks the items whose Tag equals the tag and adds one button per item. Tapping a button's frame
 * reports the item through tappedItem; if the button was unchecked, the handler also checks it,
 * reports it through changeCheckItem and updates the check state of the stored items.
 */
using JalroLio;

namespace JalroLioPages
{
  public partial class EditCheckListPage : BaseEditPage
  {
    public delegate void ChangeCheckItem(NameCheck nameCheck);
    /// <summary>
    /// Raised only when a tap moves the selection to a previously unchecked button.
    /// </summary>
    public ChangeCheckItem? changeCheckItem;
    /// <summary>
    /// Raised on every handled tap, even when the tapped button is already checked.
    /// </summary>
    public ChangeCheckItem? tappedItem;

    #region Init
    /// <summary>
    /// Stored so the tap handler can update the check state of every item, not just the tapped one.
    /// </summary>
    NameCheck[]? _itemsSource;
    //----------------------------------------------------
    public EditCheckListPage()
    {
      InitializeComponent();

      lCaption1.FontSize = 16;
      lCaption2.FontSize = 16;
    }
    //----------------------------------------------------
    public void InitYesNo(bool tag, string title, string[] linesComment)
    {
      // Convert.ToInt32 maps true to 1 and false to 0, so the ArrayYesNo item whose Tag is that
      // number starts checked.
      Init(PRINERAStringConst.ArrayYesNo, Convert.ToInt32(tag), title, LinesToLine(linesComment), string.Empty);
    }
    //----------------------------------------------------
    public void InitYesNo(bool tag, string title, string[] linesCommentTop, string[] linesCommentBottom)
    {
      Init(PRINERAStringConst.ArrayYesNo, Convert.ToInt32(tag), title, LinesToLine(linesCommentTop), LinesToLine(linesCommentBottom));
    }
    //---------------------------------------------------
    public void InitYesNo(bool tag, string title, string comment)
    {
      Init(PRINERAStringConst.ArrayYesNo, Convert.ToInt32(tag), title, comment, string.Empty);
    }
    //---------------------------------------------------
    public void Init(NameCheck[] itemsSource, bool tag, string title, string[] linesComment)
    {
      Init(itemsSource, Convert.ToInt32(tag), title, LinesToLine(linesComment), string.Empty);
    }
    //---------------------------------------------------
    public void Init(NameCheck[] itemsSource, bool tag, string title, string[] linesCommentTop, string[] linesCommentBottom)
    {
      Init(itemsSource, Convert.ToInt32(tag), title, LinesToLine(linesCommentTop), LinesToLine(linesCommentBottom));
    }
    //---------------------------------------------------
    public void Init(NameCheck[] itemsSource, bool tag, string title, string comment)
    {
      Init(itemsSource, Convert.ToInt32(tag), title, comment, string.Empty);
    }
    //---------------------------------------------------
    public void Init(NameCheck[] itemsSource, int tag, string title, string[] linesComment)
    {
      Init(itemsSource, tag, title, LinesToLine(linesComment), string.Empty);
    }
    //-------------------------------------------------
    public void Init(NameCheck[] itemsSource, int tag, string title, string[] linesCommentTop, string[] linesCommentBottom)
    {
      Init(itemsSource, tag, title, LinesToLine(linesCommentTop), LinesToLine(linesCommentBottom));
    }
    //-------------------------------------------------
    public void Init(NameCheck[] itemsSource, int tag, string title, string commentTop)
    {
      Init(itemsSource, tag, title, commentTop, string.Empty);
    }
    //---------------------------------------------------
    public void Init(NameCheck[] itemsSource, int tag, string title, string commentTop, string commentBottom)
    {
      Title = title;

      _itemsSource = itemsSource;

      // When Application.Current is null both values are null, and the labels keep their default
      // font family and size.
      var rFont = (string?)Application.Current?.Resources["Roboto_Condensed"];
      var label_font_size = (double?)Application.Current?.Resources["LabelMediumFontSize"];

      for (int i = 0; i < itemsSource.Length; ++i)
      {
        var nameCheck = itemsSource[i];

        // For example, with tag 1 and items tagged 0, 1 and 2, only the second starts checked. If
        // no Tag matches, none is checked. If several match, all of them are.
        nameCheck.SetCheck(nameCheck.Tag == tag);

        var iButton = new RadioButton
        {
          Value = nameCheck
        };

        var label = new Label();
        label.Text = nameCheck.Name;
        label.TextColor = Colors.White;
        if (rFont != null) label.FontFamily = rFont;

        if (label_font_size != null) label.FontSize = label_font_size.Value;

        iButton.Content = label;

        iButton.IsChecked = nameCheck.IsCheck;
        iButton.IsVisible = nameCheck.IsVisible;
        slListRadioButton.Children.Add(iButton);
      }

      // An empty or null caption collapses its grid row to zero height, so it takes no space.
      if (String.IsNullOrEmpty(commentTop))
      {
        lCaption1.Text = string.Empty;
        rowTop.Height = new GridLength(0);
      }
      else
      {
        lCaption1.Text = commentTop;
      }

      if (String.IsNullOrEmpty(commentBottom))
      {
        lCaption2.Text = string.Empty;
        rowBottom.Height = new GridLength(0);
      }
      else
      {
        lCaption2.Text = commentBottom;
      }
    }
    #endregion 
    //---------------------------------------------------
   
    private void TapGestureRecognizer_Tapped(object sender, TappedEventArgs e)
    {
      // Acts only when the sender is a Frame whose parent is a RadioButton holding a NameCheck.
      // Any other sender is ignored.
      if (((sender as Frame)?.Parent is RadioButton radioButton) && (radioButton.Value is NameCheck nameCheck))
      {
        if (tappedItem != null) tappedItem.Invoke(nameCheck);

        if (radioButton.IsChecked == false)
        {
          radioButton.IsChecked = true;
          if (changeCheckItem != null) changeCheckItem.Invoke(nameCheck);

          if (_itemsSource != null)
          {
            for (int i = 0; i < _itemsSource!.Length; ++i)
            {
              var item = _itemsSource[i];
              // Afterwards the tapped item is checked and all other items are unchecked, matching
              // the radio group.
              item.SetCheck(item == nameCheck);
            }
          }
        }
      }
    }
  }
}
