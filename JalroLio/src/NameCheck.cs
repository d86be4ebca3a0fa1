/*
 * A named, checkable list entry with an integer tag and a visibility flag.
 */
namespace JalroLio;

public class NameCheck
{
	public bool IsCheck;

	/// <summary>
	/// Entries built this way are visible.
	/// </summary>
	public NameCheck(string name, bool isCheck, int tag) : this(name, isCheck, tag, true)
	{

	}

	public NameCheck(string name, bool isCheck, int tag, bool isVisible)
	{
		Name = name;
		Tag = tag;
		IsCheck = isCheck;
		IsVisible = isVisible;
	}

	public string Name { get; set; }

	public int Tag { get; private set; }

	public bool IsVisible { get; private set; }

	/// <summary>
	/// Any nonzero Tag gives true.
	/// </summary>
	public bool TagBoolean => Convert.ToBoolean(Tag);

	public void SetCheck(bool isCheck)
    {
        IsCheck = isCheck;
    }
}
