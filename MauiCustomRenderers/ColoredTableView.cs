namespace MauiCustomRenderers;

/// <summary>
/// TableView whose section headers use a given font family and whose row separators use a given colour.
/// </summary>
public class ColoredTableView : TableView
{
    public static readonly BindableProperty TableSectionFontFamilyProperty =
        BindableProperty.Create(nameof(TableSectionFontFamily), typeof(string), typeof(ColoredTableView), null);

    public static readonly BindableProperty SeparatorColorProperty =
        BindableProperty.Create(nameof(SeparatorColor), typeof(Color), typeof(ColoredTableView), null);

    public string TableSectionFontFamily
    {
        get => (string)GetValue(TableSectionFontFamilyProperty);
        set => SetValue(TableSectionFontFamilyProperty, value);
    }

    public Color SeparatorColor
    {
        get => (Color)GetValue(SeparatorColorProperty);
        set => SetValue(SeparatorColorProperty, value);
    }
}
