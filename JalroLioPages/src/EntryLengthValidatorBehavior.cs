/*
 * Truncates an Entry's text to MaxLength characters on every change, listening to TextChanged only
 * while attached; a MaxLength of -1 turns the check off.
 */
namespace JalroLioPages;

public class EntryLengthValidatorBehavior : Behavior<Entry>
{
    protected override void OnAttachedTo(Entry bindable)
    {
        base.OnAttachedTo(bindable);
        bindable.TextChanged += OnEntryTextChanged;
    }

    protected override void OnDetachingFrom(Entry bindable)
    {
        base.OnDetachingFrom(bindable);
        bindable.TextChanged -= OnEntryTextChanged;
    }

    public int MaxLength { get; set; }

    void OnEntryTextChanged(object? sender, TextChangedEventArgs e)
    {
        if (MaxLength != -1)
        {
            if(sender is Entry entry)
            {
                if(entry.Text != null && entry.Text.Length > MaxLength)
                {
                    var entryText = entry.Text;
                    // This keeps the first MaxLength characters, so with MaxLength 3, "abcde"
                    // becomes "abc".
                    entryText = entryText.Remove(MaxLength);

                    // The handler is unhooked while Text is written so the assignment does not
                    // re-enter it.
                    entry.TextChanged -= OnEntryTextChanged;
                    entry.Text = entryText;
                    entry.TextChanged += OnEntryTextChanged;
                }
            }
        }
    }
}
