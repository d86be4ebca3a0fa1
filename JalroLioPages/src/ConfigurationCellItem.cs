/*
 * Holds one configuration row: a name, a value, a text color, the byte bUpdate and a cell type.
 * The public constructors chain into the five-argument one, which picks the color from the type
 * and validity. The static update helpers change the passed item, copy it, and put the copy into
 * the collection at the item's index. Replacing the entry makes the ObservableCollection raise a
 * replace change, since this class sends no property-change notification of its own.
 */
using System.Collections.ObjectModel;

namespace JalroLioPages;

public class ConfigurationCellItem
{
    /// <summary>bUpdate of a cell that writes no parameter.</summary>
    public const byte EMPTY_PREFIX = 0;
    public byte bUpdate = 0;
    public ConfigurationCellType configurationCellType = ConfigurationCellType.HANDLE;

    /// <summary>
    /// Single-value row: empty name, valid value, bUpdate 0 and type HANDLE, so the text is gold.
    /// </summary>
    public ConfigurationCellItem(string ValueCell)
        : this(string.Empty, ValueCell, true, (byte)0, ConfigurationCellType.HANDLE)
    { }
    public ConfigurationCellItem(string NameCell, string ValueCell, byte bUpdate, ConfigurationCellType configurationCellType)
        : this(NameCell, ValueCell, true, bUpdate, configurationCellType)
    { }
    public ConfigurationCellItem(string nameCell, string valueCell, bool validValue, byte bUpdate, ConfigurationCellType configurationCellType)
    {
        this.bUpdate = bUpdate;
        NameCell = nameCell;
        ValueCell = valueCell;
        this.configurationCellType = configurationCellType;

        // Runs after configurationCellType is assigned because SetTextColor reads it; called
        // earlier, it would see the default HANDLE and always pick gold.
        SetTextColor(validValue);
    }

    /// <summary>
    /// Takes bUpdate and the type from the template item and treats the new value as valid.
    /// </summary>
    public ConfigurationCellItem(ConfigurationCellItem configurationCellItem, string nameCell, string valueCell)
        : this(nameCell, valueCell, true, configurationCellItem.bUpdate, configurationCellItem.configurationCellType)
    { }
    public ConfigurationCellItem(ConfigurationCellItem configurationCellItem, string valueCell)
        : this(configurationCellItem.NameCell, valueCell, true, configurationCellItem.bUpdate, configurationCellItem.configurationCellType)
    { }
    public ConfigurationCellItem(ConfigurationCellItem configurationCellItem, string nameCell, string valueCell, bool validValue)
        : this(nameCell, valueCell, validValue, configurationCellItem.bUpdate, configurationCellItem.configurationCellType)
    { }
    /// <summary>
    /// Copies TextColor as it is instead of recomputing it, so a red color from an invalid value
    /// survives the copy.
    /// </summary>
    internal ConfigurationCellItem(ConfigurationCellItem configurationCellItem)
    {
        NameCell = configurationCellItem.NameCell;
        ValueCell = configurationCellItem.ValueCell;
        TextColor = configurationCellItem.TextColor;
        bUpdate = configurationCellItem.bUpdate;
        configurationCellType = configurationCellItem.configurationCellType;
    }

    void SetTextColor(bool validValue)
    {
        // HANDLE rows are gold whatever validValue is; other types are gray when valid and red
        // when not.
        if (configurationCellType == ConfigurationCellType.HANDLE)
            TextColor = Color.FromArgb("#FFCB02"); //gold
        else
        {
            TextColor = validValue ? Colors.Gray : Colors.Red;
        }
    }

    public string NameCell { get; set; }
    public string ValueCell { get; set; }
    public Color TextColor { get; set; }

    public override bool Equals(object obj)
    {
        // Two items are equal whenever their configurationCellType matches, even if their names
        // and values differ. IndexOf therefore returns the first item in the list with the same
        // type, so the update helpers look for the same instance first.
        return (obj is ConfigurationCellItem ccobj) && ccobj.configurationCellType == this.configurationCellType;
    }

    /// <summary>
    /// Looks for the exact instance first; only if it is absent does IndexOf run, which uses the
    /// type-only Equals and gives the first row of that type, or -1.
    /// </summary>
    private static int IndexOfItem(ObservableCollection<ConfigurationCellItem> list, ConfigurationCellItem item)
    {
        for (int i = 0; i < list.Count; i++)
            if (ReferenceEquals(list[i], item))
                return i;
        return list.IndexOf(item);
    }

    public static ConfigurationCellItem UpdateValueCell(ObservableCollection<ConfigurationCellItem> listConfigurationCellItem,
                                                        ConfigurationCellItem configurationCell, string ValueCell)
    {
        // The caller's item is changed first, then copied, and the copy takes its place in the
        // list.
        configurationCell.ValueCell = ValueCell;

        int idx = IndexOfItem(listConfigurationCellItem, configurationCell);
        ConfigurationCellItem newConfigurationCell = new ConfigurationCellItem(configurationCell);
        // If no row matches by instance or type, idx is -1 and the indexer throws
        // ArgumentOutOfRangeException.
        listConfigurationCellItem[idx] = newConfigurationCell;
        // The passed item is no longer in the list, so later updates should pass this copy;
        // otherwise the lookup falls back to matching by type and may hit another row.
        return newConfigurationCell;
    }

    public static ConfigurationCellItem UpdateValueCell(ObservableCollection<ConfigurationCellItem> listConfigurationCellItem,
                                                        ConfigurationCellItem configurationCell, string ValueCell, bool IsValid)
    {
        configurationCell.ValueCell = ValueCell;
        // The color is recomputed from the type and IsValid before copying, because the copy
        // constructor keeps TextColor unchanged.
        configurationCell.SetTextColor(IsValid);

        int idx = IndexOfItem(listConfigurationCellItem, configurationCell);
        ConfigurationCellItem newConfigurationCell = new ConfigurationCellItem(configurationCell);
        listConfigurationCellItem[idx] = newConfigurationCell;
        return newConfigurationCell;
    }

    public static ConfigurationCellItem UpdateNameCell(ObservableCollection<ConfigurationCellItem> listConfigurationCellItem,
                                                        ConfigurationCellItem configurationCell, string nameCell)
    {
        // Follows the same replace-by-copy path as UpdateValueCell and leaves the color unchanged.
        configurationCell.NameCell = nameCell;

        int idx = IndexOfItem(listConfigurationCellItem, configurationCell);
        ConfigurationCellItem newConfigurationCell = new ConfigurationCellItem(configurationCell);
        listConfigurationCellItem[idx] = newConfigurationCell;
        return newConfigurationCell;
    }
}
