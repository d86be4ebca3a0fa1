/*
 * Builds and fills the configuration rows for an angle sensor: firmware version, identifier and
 * two output modes, with spacer rows between the groups. Init refreshes the firmware row from the
 * stored settings and the other rows from DeviceAngleParam, turning each output mode enum into
 * display text through a tag lookup.
 */
using BelleVan.Resources.Strings;
using JalroLio;
using JalroLio.DevicesParam;
using JalroLioPages;
using PrineraConsts;

namespace BelleVan.ViewModels.ItemBleDevices;

/// <summary>
/// Датчик угла наклона.
/// </summary>
class AMWLItemBle : LsItemBleBase
{
    private ConfigurationCellItem configurationCellVrFw =
        new(AGResources.StringFirmwareVersion, "0", 0, ConfigurationCellType.PARAM_VR_FW);

    private ConfigurationCellItem configurationCellBtId =
        new(AGResources.StringIdentifier, "-------", 0, ConfigurationCellType.PARAM_BT_ID);

    private ConfigurationCellItem configurationCellOutputMode1 =
        new(AGResourcesTkam.StringOutputMode1, "0", 0, ConfigurationCellType.PARAM_OUTPUT_MODE_1);

    private ConfigurationCellItem configurationCellOutputMode2 =
        new(AGResourcesTkam.StringOutputMode2, "0", 0, ConfigurationCellType.PARAM_OUTPUT_MODE_2);

    /// <summary>
    /// The order of the Add calls below fixes the display order, which Init never changes.
    /// </summary>
    internal AMWLItemBle()
    {
        PrefixFw = TypePrefixFw.AMWL;
        //Версия ПО
        listConfigurationCellItem.Add(configurationCellVrFw);
        listConfigurationCellItem.Add(new ConfigurationCellItem(string.Empty, string.Empty, 0, ConfigurationCellType.SPACE));
        //Индентификатор датчика
        listConfigurationCellItem.Add(configurationCellBtId);
        listConfigurationCellItem.Add(new ConfigurationCellItem(string.Empty, string.Empty, 0, ConfigurationCellType.SPACE));
        //Режим вывода
        listConfigurationCellItem.Add(configurationCellOutputMode1);
        listConfigurationCellItem.Add(configurationCellOutputMode2);
    }

    internal override void Init(IndividualSensorSettings individualSensorSettings, DeviceBaseParam deviceBaseParam)
    {
        // The firmware version comes from the per-sensor settings, not from the device parameters,
        // so it is refreshed even when the parameters are not DeviceAngleParam.
        configurationCellVrFw = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellVrFw, individualSensorSettings.GetStringNumberFW());
        if (deviceBaseParam is DeviceAngleParam d)
        {
            string btId = d.GetStringBtId();
            configurationCellBtId = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellBtId, btId.Length > 0 ? btId : "-------");

            // The OutputMode1 enum is cast to its integer value and used as the tag in
            // ArrayOutputsModeAmwl. OutputMode2 is looked up in the same table.
            configurationCellOutputMode1 = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellOutputMode1,
               PRINERAStringConst.SearchByTag(PRINERAStringConst.ArrayOutputsModeAmwl, (int)d.OutputMode1));

            configurationCellOutputMode2 = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellOutputMode2,
               PRINERAStringConst.SearchByTag(PRINERAStringConst.ArrayOutputsModeAmwl, (int)d.OutputMode2));
        }
    }
}
