/*
 * Checks two custom controls: a tapped row cell runs its Command once, and a list keeps a set
 * SelectedItem only when EnableSelection is true and otherwise reads back null.
 */
using System.Reflection;
using Android.App;
using MauiCustomRenderers;

namespace BelleVan.Tests.MauiCustomRenderers;

public class ControlsTests
{
    [Fact]
    public void TappedRowRunsItsCommand()
    {
        int runs = 0;
        var cell = new ViewCellTapped { View = new Label { Text = "support" }, Command = new Command(() => runs++) };

        // What the table does when the user taps the row.
        typeof(Cell).GetMethod("OnTapped", BindingFlags.Instance | BindingFlags.NonPublic)!.Invoke(cell, null);

        Assert.Equal(1, runs);
    }

    [Theory]
    [InlineData(true, "b")]
    [InlineData(false, null)]
    public async Task RowsAreSelectedOnlyWhenSelectionIsOn(bool enableSelection, string? selected)
    {
        // A list finds its dispatcher on the main loop.
        AndroidHost.StartMainLoop();
        await AndroidHost.InvokeOnMainThreadAsync(() =>
        {
            var list = new ListViewExtended { ItemsSource = new[] { "a", "b" }, EnableSelection = enableSelection };

            // With EnableSelection false the setter is expected to leave the selection empty, so
            // the second case expects null rather than "b".
            list.SelectedItem = "b";

            Assert.Equal(selected, list.SelectedItem);
        });
    }
}
