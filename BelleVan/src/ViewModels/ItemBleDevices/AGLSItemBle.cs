/*
 * Builds the list of configuration rows shown for a liquid-level sensor and fills them from the
 * device's level parameters. The constructor sets the row order once, with unnamed SPACE rows
 * between groups. Init then assigns each field the cell returned by
 * ConfigurationCellItem.UpdateValueCell, so later Contains and IndexOf checks in Init use the
 * returned instances. The automatic-transfer rows are inserted or removed on every Init according
 * to the reported mode, so the list can change length between calls.
 * InitIndividualSensorSettingsForTypeSensor copies the output frequency mode back into the
 * per-sensor settings.
 */
using System.Xml.Linq;
using BelleVan.Resources.Strings;
using JalroLio;
using JalroLio.DevicesParam;
using JalroLioPages;
using PrineraConsts;

namespace BelleVan.ViewModels.ItemBleDevices;

/// <summary>
/// Датчик Уровня жидкости.
/// </summary>
class AGLSItemBle : LsItemBleBase
{
    /// <summary>
    /// Each cell is built from a display label, an initial value text of "0", a zero and the
    /// parameter type that identifies the row.
    /// </summary>
    private ConfigurationCellItem configurationCellVrFw =
        new(AGResources.StringFirmwareVersion, "0", 0, ConfigurationCellType.PARAM_VR_FW);

    private ConfigurationCellItem configurationCellAddr =
        new(AGResources.StringNetworkAddress, "0", 0, ConfigurationCellType.PARAM_ADDRESS_LLS);

    private ConfigurationCellItem configurationCellBaudRate =
        new(AGResources.StringBaudRate, "0", 0, ConfigurationCellType.PARAM_BAUDRATE);

    private ConfigurationCellItem configurationCellIntervalAveraging =
        new(AGResources.StringAveragingInterval, "0", 0, ConfigurationCellType.PARAM_TIME_AVERAGING);

    private ConfigurationCellItem configurationCellProtocol =
        new(AGResources.StringFormatModbus, "0", 0, ConfigurationCellType.PARAM_PROTOCOL);

    private ConfigurationCellItem configurationCellFullTank =
        new(AGResources.StringFullTank, "0", 0, ConfigurationCellType.PARAM_FULL_TANK);

    private ConfigurationCellItem configurationCellEmptyTank =
        new(AGResources.StringEmptyTank, "0", 0, ConfigurationCellType.PARAM_EMPTY_TANK);

    private ConfigurationCellItem configurationCellFormatIndications =
        new(AGResources.StringReadingsFormat, "0", 0, ConfigurationCellType.PARAM_OUT_FORMAT);

    private ConfigurationCellItem configurationCellTypeOutputSignal =
        new(AGResources.StringOutputSignalType, "0", 0, ConfigurationCellType.PARAM_TYPE_OUT_FREQ_MODE);

    private ConfigurationCellItem configurationCellFrequencyFullTank =
        new(AGResources.StringFullTankFrequency, "0", 0, ConfigurationCellType.PARAM_FREQ_FULL_TANK);

    private ConfigurationCellItem configurationCellFrequencyEmptyTank =
        new(AGResources.StringEmptyTankFrequency, "0", 0, ConfigurationCellType.PARAM_FREQ_EMPTY_TANK);

    /// <summary>
    /// The "-------" placeholder is the same text Init writes when the device reports an empty
    /// identifier, so the row looks unchanged before and after a read.
    /// </summary>
    private ConfigurationCellItem configurationCellBtId =
        new(AGResources.StringIdentifier, "-------", 0, ConfigurationCellType.PARAM_BT_ID);

    private ConfigurationCellItem configurationCellAutomaticDataTransfer =
        new(AGResources.StringAutomaticDataTransfer, "0", 0, ConfigurationCellType.PARAM_AUTO_ISSUE_MODE);

    private ConfigurationCellItem configurationCellAutoTransferInterval =
        new(AGResources.StringAutoTransferInterval, "0", 0, ConfigurationCellType.PARAM_AUTO_ISSUE_INTERVAL);

    /// <summary>
    /// Unlike the anonymous SPACE rows, this blank spacer is kept in a field so Init can re-insert
    /// it together with the automatic-transfer row.
    /// </summary>
    private ConfigurationCellItem configurationCellAutoTransferSpace =
        new(string.Empty, string.Empty, 0, ConfigurationCellType.PARAM_AUTO_ISSUE_SPACE);

    private ConfigurationCellItem configurationCellMinLevel =
        new(AGResources.StringMinLevel, "0", 0, ConfigurationCellType.PARAM_RANGE_OUT_FULL_MIN);
    
    private ConfigurationCellItem configurationCellMaxLevel =
        new(AGResources.StringMaxLevel, "0", 0, ConfigurationCellType.PARAM_RANGE_OUT_FULL_MAX);

    /// <summary>
    /// The order of the Add calls below is the display order. The indices are VrFw 0, BtId 2,
    /// FullTank 4, EmptyTank 5, Addr 7, BaudRate 8, AutoTransferSpace 9, AutomaticDataTransfer 10
    /// and AutoTransferInterval 11.
    /// </summary>
    internal AGLSItemBle()
    {
        PrefixFw = TypePrefixFw.AGLS;
        //Версия ПО
        listConfigurationCellItem.Add(configurationCellVrFw);
        // Anonymous spacer rows are created inline and never referenced again, so Init cannot find
        // or move them.
        listConfigurationCellItem.Add(new ConfigurationCellItem(string.Empty, string.Empty, 0, ConfigurationCellType.SPACE));
        //Индентификатор датчика
        listConfigurationCellItem.Add(configurationCellBtId);
        listConfigurationCellItem.Add(new ConfigurationCellItem(string.Empty, string.Empty, 0, ConfigurationCellType.SPACE));
        //Калибровочные Параметры
        listConfigurationCellItem.Add(configurationCellFullTank);
        listConfigurationCellItem.Add(configurationCellEmptyTank);
        listConfigurationCellItem.Add(new ConfigurationCellItem(string.Empty, string.Empty, 0, ConfigurationCellType.SPACE));
        //Адрес сети
        listConfigurationCellItem.Add(configurationCellAddr);
        //Скорость BaudRate
        listConfigurationCellItem.Add(configurationCellBaudRate);
        //Автоматическая передача данных
        listConfigurationCellItem.Add(configurationCellAutoTransferSpace);
        // The interval row is added here even though Init removes it when the device reports
        // automatic transfer off.
        listConfigurationCellItem.Add(configurationCellAutomaticDataTransfer);
        listConfigurationCellItem.Add(configurationCellAutoTransferInterval);
        listConfigurationCellItem.Add(new ConfigurationCellItem(string.Empty, string.Empty, 0, ConfigurationCellType.SPACE));
        //Интервал усреднения измерений уровня
        listConfigurationCellItem.Add(configurationCellIntervalAveraging);
        listConfigurationCellItem.Add(new ConfigurationCellItem(string.Empty, string.Empty, 0, ConfigurationCellType.SPACE));
        //Диапазон выходного сигнала
        listConfigurationCellItem.Add(configurationCellMinLevel);
        listConfigurationCellItem.Add(configurationCellMaxLevel);
        listConfigurationCellItem.Add(new ConfigurationCellItem(string.Empty, string.Empty, 0, ConfigurationCellType.SPACE));
        //Формат индикации
        listConfigurationCellItem.Add(configurationCellFormatIndications);
        //Формат Протокола
        listConfigurationCellItem.Add(configurationCellProtocol);
        listConfigurationCellItem.Add(new ConfigurationCellItem(string.Empty, string.Empty, 0, ConfigurationCellType.SPACE));
        //Тип выходного сигнала
        listConfigurationCellItem.Add(configurationCellTypeOutputSignal);
        //Частота выходного сигнала
        listConfigurationCellItem.Add(configurationCellFrequencyFullTank);
        listConfigurationCellItem.Add(configurationCellFrequencyEmptyTank);
    }

    /// <summary>
    /// Does nothing unless the parameters are DeviceLlsParam, so the rows keep their previous
    /// values. Numeric fields are written with ToString, and coded fields are turned into text with
    /// PRINERAStringConst.SearchByTag and its tables.
    /// </summary>
    internal override void Init(IndividualSensorSettings individualSensorSettings, DeviceBaseParam deviceBaseParam)
    {
        if (deviceBaseParam is DeviceLlsParam d)
        {
            configurationCellVrFw = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellVrFw, individualSensorSettings.GetStringNumberFW());
            configurationCellFullTank = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellFullTank, d.fullTank.ToString());
            configurationCellEmptyTank = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellEmptyTank, d.emptyTank.ToString());

            configurationCellAddr = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellAddr, d.addr.ToString());
            configurationCellBaudRate = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellBaudRate, d.baudRate.ToString());

            // The label is set on the current instance before the update. A typeAveraging of 0
            // gives the averaging-interval label, and any other value gives the weight-factor
            // label. The same number goes into the row either way.
            configurationCellIntervalAveraging.NameCell =
                d.typeAveraging == 0 ? AGResources.StringAveragingInterval : AGResources.StringWeightFactorPr;
            configurationCellIntervalAveraging = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellIntervalAveraging, d.AveragingTime.ToString());

            // The protocol code d.protocol is looked up by tag in ArrayFormatModbus_1_60, and the
            // row shows the text found.
            configurationCellProtocol = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellProtocol,
               PRINERAStringConst.SearchByTag(PRINERAStringConst.ArrayFormatModbus_1_60, d.protocol));

            configurationCellFormatIndications = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellFormatIndications,
               PRINERAStringConst.SearchByTag(PRINERAStringConst.ArrayFormatIndications, d.outFormat));

            configurationCellTypeOutputSignal = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellTypeOutputSignal,
               PRINERAStringConst.SearchByTag(PRINERAStringConst.ArrayTypeOutputSignal, d.outFreqMode));
            configurationCellFrequencyFullTank = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellFrequencyFullTank, d.freqFullTank.ToString());
            configurationCellFrequencyEmptyTank = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellFrequencyEmptyTank, d.freqEmptyTank.ToString());

            string btId = d.GetStringBtId();
            // An empty identifier string falls back to the "-------" placeholder used at
            // construction.
            configurationCellBtId = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellBtId, btId.Length > 0 ? btId : "-------");
            
            //Автоматическая передача данных
            if (!listConfigurationCellItem.Contains(configurationCellAutomaticDataTransfer))
            {
                // Re-inserts the transfer pair after the baud-rate row. Both Inserts use the same
                // index, so the second one pushes the first down. With baud rate at 8, the
                // transfer row goes to 9, then the spacer goes to 9 and the transfer row moves to
                // 10, matching the constructor's order.
                int indexAfter = listConfigurationCellItem.IndexOf(configurationCellBaudRate) + 1;
                listConfigurationCellItem.Insert(indexAfter, configurationCellAutomaticDataTransfer);
                listConfigurationCellItem.Insert(indexAfter, configurationCellAutoTransferSpace);
            }
            configurationCellAutomaticDataTransfer = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellAutomaticDataTransfer,
                PRINERAStringConst.SearchByTag(PRINERAStringConst.ArrayModeAutoIssue, d.modeAutoIssue));
            // Any nonzero mode counts as automatic transfer on. Only then is the interval row
            // shown and refreshed.
            if (d.modeAutoIssue != 0)
            {
                if (!listConfigurationCellItem.Contains(configurationCellAutoTransferInterval))
                {
                    // The interval row goes directly after the transfer row, the place the
                    // constructor gives it.
                    int indexAfter = listConfigurationCellItem.IndexOf(configurationCellAutomaticDataTransfer) + 1;
                    listConfigurationCellItem.Insert(indexAfter, configurationCellAutoTransferInterval);
                }

                // The interval is only written while the row is present. With the mode at 0 the
                // field keeps its last value for the next time it is re-inserted.
                configurationCellAutoTransferInterval = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellAutoTransferInterval, d.intervalIssue.ToString());
            }
            else
            {
                //если есть - удаляем ячейку
                listConfigurationCellItem.Remove(configurationCellAutoTransferInterval);
            }
            // The minimum row takes the output value for an empty tank, and the maximum row takes
            // the value for a full tank.
            int min = d.rangeOutEmpty;
            int max = d.rangeOutFull;
            configurationCellMinLevel = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellMinLevel, min.ToString());
            configurationCellMaxLevel = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellMaxLevel, max.ToString());

        }

    }
    /// <summary>
    /// Copies only outFreqMode into the stored per-sensor settings. Other parameter types leave the
    /// settings untouched.
    /// </summary>
    internal override void InitIndividualSensorSettingsForTypeSensor(IndividualSensorSettings individualSensorSettings, DeviceBaseParam deviceBaseParam)
    {
        if (deviceBaseParam is DeviceLlsParam d)
        {
            individualSensorSettings.outFreqMode = d.outFreqMode;
        }
    }
}
