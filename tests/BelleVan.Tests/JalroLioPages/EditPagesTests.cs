/*
 * Builds each JalroLioPages edit page directly and calls Init. Each test then sets text or taps as
 * a user would and checks what the page keeps, how it colours it, or what it reports through its
 * callback.
 */
using System.Reflection;
using Microsoft.Maui.Controls.Internals;
using JalroLio;
using JalroLioPages;

namespace BelleVan.Tests.JalroLioPages;

// JalroLioPages' edit pages: the rules a user meets when editing one setting.
public class EditPagesTests
{
    /// <summary>
    /// Reuses Application.Current when there is one and creates one otherwise, so these resources
    /// are set on the application the pages see.
    /// </summary>
    static EditPagesTests()
    {
        // The pages' XAML takes these from the app's resources.
        var app = Application.Current ?? new Application();
        app.Resources["Roboto_Condensed"] = "RobotoCondensed";
        app.Resources["LabelMediumFontSize"] = 16d;
        // FontSize="Large" asks the platform for its named sizes, as the app's start registers them.
        DependencyService.Register<IFontNamedSizeService, FontNamedSizeService>();
    }

    private static T Find<T>(Element page, string name) where T : Element
    {
        // A missing name gives null; an element of another type throws InvalidCastException.
        return (T)page.FindByName(name);
    }

    [Theory]
    [InlineData(4, "123456", "1234")]
    [InlineData(-1, "123456", "123456")]
    public void EntryIsCutToItsLength(int characters, string typed, string kept)
    {
        var page = new EditEntryPage();
        page.Init("", Keyboard.Text, Colors.Gray, "", "Comments", characters: characters);
        var entry = Find<Entry>(page, "entry");

        entry.Text = typed;

        Assert.Equal(kept, entry.Text);
    }

    [Fact]
    public void EntryColoursWhatItsCheckRejects()
    {
        var asked = new List<string>();
        var page = new EditEntryPage();
        // The check records each text it is asked about and accepts only texts of four characters.
        page.changeEntryItem = text => { asked.Add(text); return text.Length == 4; };
        page.Init("1234", Keyboard.Text, Colors.Gray, "PIN", "PIN", "", "", "", false, 4, canCheckEmpty: true, isColonError: true);
        var entry = Find<Entry>(page, "entry");
        // The valid starting text "1234" shows in white.
        Assert.Equal(Colors.White, entry.TextColor);

        // A colon is an error before the check is asked.
        entry.Text = "12:4";
        Assert.Equal(Colors.Red, entry.TextColor);
        Assert.DoesNotContain("12:4", asked);

        // An empty entry that the check rejects shows its placeholder in red.
        entry.Text = "";
        Assert.Equal(Colors.Red, entry.PlaceholderColor);
        // A passing text restores both colours: white text and the Gray placeholder given to Init.
        entry.Text = "5678";
        Assert.Equal(Colors.White, entry.TextColor);
        Assert.Equal(Colors.Gray, entry.PlaceholderColor);
    }

    [Theory]
    [InlineData("15", 10)]
    [InlineData("0", 1)]
    [InlineData("7", 7)]
    public void StepperKeepsItsBounds(string typed, int expected)
    {
        // Typed values are clamped to Init's range of 1 to 10: 15 becomes 10, 0 becomes 1, and 7
        // stays. The entry shows the clamped value, and the callback gets it once.
        var reported = new List<int>();
        var page = new EditStepperPage();
        page.Init(5, "Address", 1, 10);
        // The callback is set after Init, so the starting 5 is not reported, only the edit.
        page.changeStepperItem = reported.Add;

        Find<Entry>(page, "entry").Text = typed;

        Assert.Equal(expected, page.SelectedQuantity);
        Assert.Equal(expected.ToString(), Find<Entry>(page, "entry").Text);
        Assert.Equal(new[] { expected }, reported);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void StepperShowsPlusMinusOnlyWhenAsked(bool showPlusMinus)
    {
        var page = new EditStepperPage();
        // 300 lies within 200 to 65535, so it is kept as given.
        page.Init(300, "Range", 200, 65535, "", showPlusMinus: showPlusMinus);

        Assert.Equal(300, page.SelectedQuantity);
        Assert.Equal(showPlusMinus, Find<Stepper>(page, "stepper").IsVisible);
    }

    [Fact]
    public void CheckListMovesTheSelection()
    {
        var items = new[] { new NameCheck("9600", false, 0), new NameCheck("19200", false, 1), new NameCheck("38400", false, 2) };
        var changed = new List<NameCheck>();
        var page = new EditCheckListPage();
        page.Init(items, 1, "Baud rate", "");
        page.changeCheckItem = changed.Add;
        Assert.Equal(new[] { false, true, false }, items.Select(i => i.IsCheck));

        // The second tap on the row already selected reports nothing, so changed holds items[2]
        // only once.
        Tap(page, 2);
        Tap(page, 2);

        Assert.Equal(new[] { items[2] }, changed);
        Assert.Equal(new[] { false, false, true }, items.Select(i => i.IsCheck));
    }

    // Taps the row's frame, as the user's finger does.
    private static void Tap(EditCheckListPage page, int index)
    {
        // Each child of slListRadioButton is one row's RadioButton, and its first Frame descendant
        // holds the tap recognizer.
        var radioButton = (RadioButton)Find<StackLayout>(page, "slListRadioButton").Children[index];
        var frame = radioButton.GetVisualTreeDescendants().OfType<Frame>().First();
        var tap = frame.GestureRecognizers.OfType<TapGestureRecognizer>().First();
        // SendTapped is looked up among public and non-public instance methods and invoked with
        // the frame as sender and a null parameter.
        typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)!
            .Invoke(tap, new object?[] { frame, null });
    }

    [Fact]
    public void HeaderRowsTakeTheHeaderCell()
    {
        var selector = new ConfigurationTemplateSelector();

        // A ConfigurationCellItem built from a name alone must select the header template.
        Assert.Same(selector.ConfigurationHeaderCellTemplate, selector.SelectTemplate(new ConfigurationCellItem("Section"), null));
    }
}
