/*
 * Base page for edit screens, with empty virtual Dispose and UpdateConnect hooks that subclasses
 * can override and a helper that joins text lines.
 */
namespace JalroLioPages;

public class BaseEditPage : ContentPage, IDisposable
{
    protected const double FONT_SIZE_COMMENT = 16d;

    public virtual void Dispose() { }

    public virtual void UpdateConnect(bool isConnect) { }

    /// <summary>
    /// Joins the non-empty entries with Environment.NewLine and skips null or empty ones, so {"a",
    /// "", "b"} gives "a", a newline, then "b"; a null or empty array gives an empty string.
    /// </summary>
    protected string LinesToLine(string[] lines)
    {
        string str = string.Empty;
        if (lines != null && lines.Length != 0)
        {
            for (int index = 0; index < lines.Length; ++index)
            {
                string line = lines[index];
                if (!string.IsNullOrEmpty(line))
                    str = str.Length <= 0 ? line : str + Environment.NewLine + line;
            }
        }
        return str;
    }
}
