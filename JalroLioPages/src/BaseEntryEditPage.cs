/*
 * Focuses an Entry and puts the cursor after its text.
 */
namespace JalroLioPages;

public class BaseEntryEditPage : BaseEditPage
{
    protected void EntryFocus(Entry entry)
    {
        entry.Focus();
        entry.CursorPosition = entry.Text?.Length ?? 0;
    }
}
