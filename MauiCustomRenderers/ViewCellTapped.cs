/*
 * Turns a row tap into a command call: base.OnTapped raises the cell's usual tap first, then the
 * bound command runs.
 */
using System.Windows.Input;

namespace MauiCustomRenderers;

/// <summary>
/// ViewCell that runs its Command when the row is tapped.
/// </summary>
public class ViewCellTapped : ViewCell
{
    public static readonly BindableProperty CommandProperty =
        BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(ViewCellTapped), null);

    public ICommand Command
    {
        get => (ICommand)GetValue(CommandProperty);
        set => SetValue(CommandProperty, value);
    }

    protected override void OnTapped()
    {
        base.OnTapped();
        // Both calls pass null, so a command that refuses null does nothing.
        if (Command != null && Command.CanExecute(null))
        {
            Command.Execute(null);
        }
    }
}
