/*
 * Holds the observable list of configuration rows for one selected device and the firmware prefix
 * that identifies its type. Subclasses fill the list in their constructors and refresh it in Init.
 * The helper methods add or remove single rows, each add skipping rows already present.
 */
using JalroLio;
using JalroLioPages;
using System;
using System.Collections.ObjectModel;
using PrineraConsts;

namespace BelleVan.ViewModels.ItemBleDevices;

/// <summary>
/// Содержит данные о параметрах одного выбранного устройства. Не сохраняется после перезапуска приложения.
/// Сами данные об устройстве сохраняются в IndividualSensorSettings.
/// </summary>
class LsItemBleBase
{
    /// <summary>
    /// Because it is an ObservableCollection, each Add, Insert and Remove raises a change
    /// notification for whatever is bound to it.
    /// </summary>
    public ObservableCollection<JalroLioPages.ConfigurationCellItem> listConfigurationCellItem
    { get; set; }

    internal TypePrefixFw PrefixFw;

    internal LsItemBleBase()
    {
        listConfigurationCellItem = new ObservableCollection<ConfigurationCellItem>();
    }
    internal virtual void Init(IndividualSensorSettings individualSensorSettings, DeviceBaseParam deviceBaseParam)
    {
    }
    internal virtual void InitIndividualSensorSettingsForTypeSensor(IndividualSensorSettings individualSensorSettings, DeviceBaseParam deviceBaseParam)
    {
    }
    /// <summary>
    /// The base default allows the password reset for every sensor. A subclass can override this to
    /// refuse it.
    /// </summary>
    internal virtual bool CheckEnableResetPassword(IndividualSensorSettings individualSensorSettings)
    {
        return true;
    }
    internal void CheckAndAddCellAfter(ConfigurationCellItem add, ConfigurationCellItem after)
    {
        if (!listConfigurationCellItem.Contains(add))
        {
            // If after is not in the list, IndexOf returns -1 and add is inserted at index 0.
            int indexAfter = listConfigurationCellItem.IndexOf(after);
            listConfigurationCellItem.Insert(indexAfter + 1, add);
        }
    }
    internal void CheckAndAddCell(ConfigurationCellItem add)
    {
        if (!listConfigurationCellItem.Contains(add))
        {
            listConfigurationCellItem.Add(add);
        }
    }
    /// <summary>
    /// Removing a row that is not in the list leaves the list unchanged.
    /// </summary>
    internal void RemoveCell(ConfigurationCellItem cell)
    {
        listConfigurationCellItem.Remove(cell);
    }
}
