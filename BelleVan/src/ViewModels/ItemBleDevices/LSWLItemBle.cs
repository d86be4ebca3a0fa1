/*
 * Builds and fills the configuration rows for a liquid-level sensor with a smaller set of
 * parameters: firmware, identifier, full and empty tank calibration, averaging, and output range.
 * Unlike the larger level-sensor view, its row set is fixed: Init only updates values and never
 * inserts or removes rows. Each field is replaced by the cell that
 * ConfigurationCellItem.UpdateValueCell returns, so the field keeps pointing at the instance used
 * in the shared list.
 */
using BelleVan.Resources.Strings;
using JalroLio;
using JalroLio.DevicesParam;
using JalroLioPages;
using PrineraConsts;

namespace BelleVan.ViewModels.ItemBleDevices;

/// <summary>
/// Датчик Уровня жидкости.
/// </summary>
class LSWLItemBle : LsItemBleBase
{
    private ConfigurationCellItem configurationCellVrFw =
        new(AGResources.StringFirmwareVersion, "0", 0, ConfigurationCellType.PARAM_VR_FW);

    private ConfigurationCellItem configurationCellBtId =
        new(AGResources.StringIdentifier, "-------", 0, ConfigurationCellType.PARAM_BT_ID);

    private ConfigurationCellItem configurationCellFullTank =
        new(AGResources.StringFullTank, "0", 0, ConfigurationCellType.PARAM_FULL_TANK);
    private ConfigurationCellItem configurationCellEmptyTank =
        new(AGResources.StringEmptyTank, "0", 0, ConfigurationCellType.PARAM_EMPTY_TANK);

    private ConfigurationCellItem configurationCellIntervalAveraging =
        new(AGResources.StringAveragingInterval, "0", 0, ConfigurationCellType.PARAM_TIME_AVERAGING);

    private ConfigurationCellItem configurationCellMinLevel =
        new(AGResources.StringMinLevel, "0", 0, ConfigurationCellType.PARAM_RANGE_OUT_FULL_MIN);
    private ConfigurationCellItem configurationCellMaxLevel =
        new(AGResources.StringMaxLevel, "0", 0, ConfigurationCellType.PARAM_RANGE_OUT_FULL_MAX);

    /// <summary>
    /// The order of the Add calls below, with spacer rows between groups, is the display order.
    /// </summary>
    internal LSWLItemBle()
    {
        PrefixFw = TypePrefixFw.LSWL;
        //Версия ПО
        listConfigurationCellItem.Add(configurationCellVrFw);
        listConfigurationCellItem.Add(new ConfigurationCellItem(string.Empty, string.Empty, 0, ConfigurationCellType.SPACE));
        //Индентификатор датчика
        listConfigurationCellItem.Add(configurationCellBtId);
        listConfigurationCellItem.Add(new ConfigurationCellItem(string.Empty, string.Empty, 0, ConfigurationCellType.SPACE));
        //Калибровочные Параметры
        listConfigurationCellItem.Add(configurationCellFullTank);
        listConfigurationCellItem.Add(configurationCellEmptyTank);
        listConfigurationCellItem.Add(new ConfigurationCellItem(string.Empty, string.Empty, 0, ConfigurationCellType.SPACE));
        //Интервал усреднения измерений уровня
        listConfigurationCellItem.Add(configurationCellIntervalAveraging);
        listConfigurationCellItem.Add(new ConfigurationCellItem(string.Empty, string.Empty, 0, ConfigurationCellType.SPACE));
        //Диапазон выходного сигнала
        listConfigurationCellItem.Add(configurationCellMinLevel);
        listConfigurationCellItem.Add(configurationCellMaxLevel);
    }

    /// <summary>
    /// All updates, including the firmware version taken from the settings, happen only when the
    /// parameters are DeviceLlsParam. Otherwise the rows keep their previous values.
    /// </summary>
    internal override void Init(IndividualSensorSettings individualSensorSettings, DeviceBaseParam deviceBaseParam)
    {
        if (deviceBaseParam is DeviceLlsParam d)
        {
            configurationCellVrFw = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellVrFw, individualSensorSettings.GetStringNumberFW());

            configurationCellFullTank = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellFullTank, d.fullTank.ToString());
            configurationCellEmptyTank = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellEmptyTank, d.emptyTank.ToString());

            string btId = d.GetStringBtId();
            // An empty identifier string is shown as the "-------" placeholder, the same text as
            // the initial value.
            configurationCellBtId = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellBtId, btId.Length > 0 ? btId : "-------");

            // The minimum row shows the output value for an empty tank, and the maximum row shows
            // the value for a full tank.
            configurationCellMinLevel = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellMinLevel, d.rangeOutEmpty.ToString());
            configurationCellMaxLevel = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellMaxLevel, d.rangeOutFull.ToString());

            // The label is chosen before the value is written. A typeAveraging of 0 gives the
            // averaging-interval label, and any other value gives the weight-factor label, while
            // the same AveragingTime number fills the row.
            configurationCellIntervalAveraging.NameCell =
                d.typeAveraging == 0 ? AGResources.StringAveragingInterval : AGResources.StringWeightFactorPr;
            configurationCellIntervalAveraging = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellIntervalAveraging, d.AveragingTime.ToString());
        }

    }
}
