namespace BelleVan.Host;

/// <summary>
/// What a page shows: its title, the texts of the labels that are visible outside lists, and
/// for each row of a visible list the texts of its labels, in reading order.
/// </summary>
public sealed record Screen(string Title, IReadOnlyList<string> Texts, IReadOnlyList<string> Rows)
{
    /// <summary>Reads a page; call it on the main thread.</summary>
    public static Screen Read(Page page)
    {
        var texts = new List<string>();
        var rows = new List<string>();
        Walk(page, texts, rows);
        return new Screen(page.Title ?? "", texts, rows);
    }

    static void Walk(IVisualTreeElement element, List<string> texts, List<string> rows)
    {
        if (element is VisualElement { IsVisible: false })
            return;
        if (element is Label label && (label.FormattedText?.ToString() ?? label.Text) is { Length: > 0 } text)
            texts.Add(text);
        if (element is ListView list)
        {
            foreach (var cell in ((ITemplatedItemsView<Cell>)list).TemplatedItems)
                if (cell is ViewCell { View: { } view })
                {
                    var cellTexts = new List<string>();
                    Walk(view, cellTexts, rows);
                    rows.Add(string.Join(" ", cellTexts));
                }
            return;
        }
        var children = element.GetVisualChildren();
        // Grid children are read row by row, then column by column.
        if (element is Grid)
            children = children.OrderBy(c => c is BindableObject b ? Grid.GetRow(b) : 0)
                .ThenBy(c => c is BindableObject b ? Grid.GetColumn(b) : 0).ToList();
        foreach (var child in children)
            Walk(child, texts, rows);
    }

    public override string ToString() =>
        string.Join(Environment.NewLine, new[] { Title }.Concat(Texts.Select(t => "  " + t)).Concat(Rows.Select(r => "  - " + r)));
}
