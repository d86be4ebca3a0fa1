/*
 * A list cell whose XAML label shows the bindable Text property, with a text colour that other
 * library code can set directly.
 */
using Microsoft.Maui.Controls.Xaml;
namespace MauiLibrary;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class PopUpCell : ViewCell
{
    /// <summary>
    /// Defaults to an empty string and binds two-way, and each change is pushed to the label by
    /// OnTextChanged.
    /// </summary>
    public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(PopUpCell), string.Empty, BindingMode.TwoWay, propertyChanged: OnTextChanged);
    public PopUpCell()
    {
        InitializeComponent();
    }

    internal void SetTextColor(Microsoft.Maui.Graphics.Color TextColor)
    {
        label.TextColor = TextColor;
    }

    static void OnTextChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var control = bindable as PopUpCell;
        if (control != null)
        {
            // Copies the new value into the label, so it follows bindings as well as direct Text
            // assignments.
            control.label.Text = (string)newValue;
        }
    }

    public string Text
    {
        get
        {
            return (string)GetValue(PopUpCell.TextProperty);
        }
        set
        {
            SetValue(PopUpCell.TextProperty, value);
        }
    }
}
