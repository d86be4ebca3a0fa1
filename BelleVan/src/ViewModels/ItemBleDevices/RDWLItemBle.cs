/*
 * Fills the configuration cells shown for an RDWL receiver found over BLE. The constructor lays
 * out a fixed set of cells separated by SPACE gaps. Init writes the firmware text from the
 * individual settings and the receiver parameters into those cells, and unlike the MKWL item it
 * never adds or removes cells. InitIndividualSensorSettingsForTypeSensor goes the other way,
 * copying the receiver's address markers into the individual settings. Each field is reassigned
 * from UpdateValueCell, so it keeps referring to the cell that call returns.
 */
using JalroLio.DevicesParam;
using JalroLio;
using JalroLioPages;
using BelleVan.Classes;
using PrineraConsts;

using BelleVan.Resources.Strings;

namespace BelleVan.ViewModels.ItemBleDevices
{
    internal class RDWLItemBle : LsItemBleBase
    {
        private ConfigurationCellItem configurationCellVrFw = new(AGResources.StringFirmwareVersion, "0", ConfigurationCellItem.EMPTY_PREFIX, ConfigurationCellType.PARAM_VR_FW);
        private ConfigurationCellItem configurationCellBtId = new(AGResourcesTklb.StringDeviceName, "-------", ConfigurationCellItem.EMPTY_PREFIX, ConfigurationCellType.PARAM_BT_ID);
        private ConfigurationCellItem configurationCellBaudRate = new(AGResources.StringBaudRate, "0", ConfigurationCellItem.EMPTY_PREFIX, ConfigurationCellType.PARAM_BAUDRATE);
        private ConfigurationCellItem configurationCellProtocol = new(AGResources.StringFormatModbus, "-", ConfigurationCellItem.EMPTY_PREFIX, ConfigurationCellType.PARAM_PROTOCOL);

        /// <summary>
        /// These are the input and output logic cells. The Using and Control cells show the logic
        /// device type, and the active state cells show the active level, each with placeholder
        /// text until Init runs.
        /// </summary>
        private ConfigurationCellItem _configurationCellActiveStateLogicIn = new(AGResourcesTkrd.StringActiveInputState, "-", ConfigurationCellItem.EMPTY_PREFIX, ConfigurationCellType.PARAM_RD_ACTIVE_STATE_LOGIC_IN);
        private ConfigurationCellItem _configurationCellTypeDeviceLogicIn = new(AGResourcesTkrd.StringInputUsing, AGResources.StringNo, ConfigurationCellItem.EMPTY_PREFIX, ConfigurationCellType.PARAM_RD_TYPE_DEVICE_LOGIC_IN);

        private ConfigurationCellItem _configurationCellActiveStateLogicOut = new(AGResourcesTkrd.StringActiveOutputState, "-", ConfigurationCellItem.EMPTY_PREFIX, ConfigurationCellType.PARAM_RD_ACTIVE_STATE_LOGIC_OUT);
        private ConfigurationCellItem _configurationCellTypeDeviceLogicOut = new(AGResourcesTkrd.StringOutputControl, AGResources.StringNo, ConfigurationCellItem.EMPTY_PREFIX, ConfigurationCellType.PARAM_RD_TYPE_DEVICE_LOGIC_OUT);

        /// <summary>
        /// The Add order is the display order: firmware, name, baud rate, Modbus format, then the
        /// input pair and the output pair, each group after a SPACE gap. Within each pair the type
        /// cell comes before the active state cell, although the fields are declared the other way
        /// round.
        /// </summary>
        internal RDWLItemBle()
        {
            PrefixFw = TypePrefixFw.RDWL;

            listConfigurationCellItem.Add(configurationCellVrFw);
            listConfigurationCellItem.Add(new (string.Empty, string.Empty, 0, ConfigurationCellType.SPACE));
            listConfigurationCellItem.Add(configurationCellBtId);
            listConfigurationCellItem.Add(new(string.Empty, string.Empty, 0, ConfigurationCellType.SPACE));

            listConfigurationCellItem.Add(configurationCellBaudRate);
            listConfigurationCellItem.Add(new(string.Empty, string.Empty, 0, ConfigurationCellType.SPACE));
            listConfigurationCellItem.Add(configurationCellProtocol);

            listConfigurationCellItem.Add(new(string.Empty, string.Empty, 0, ConfigurationCellType.SPACE));
            listConfigurationCellItem.Add(_configurationCellTypeDeviceLogicIn);
            listConfigurationCellItem.Add(_configurationCellActiveStateLogicIn);

            listConfigurationCellItem.Add(new(string.Empty, string.Empty, 0, ConfigurationCellType.SPACE));
            listConfigurationCellItem.Add(_configurationCellTypeDeviceLogicOut);
            listConfigurationCellItem.Add(_configurationCellActiveStateLogicOut);
        }

        /// <summary>
        /// The firmware text updates on every call. The other cells change only when
        /// deviceBaseParam is a DeviceReceiverParam and otherwise keep their earlier or default
        /// text. The settings argument must not be null, since it is dereferenced with the
        /// null-forgiving operator.
        /// </summary>
        internal override void Init(IndividualSensorSettings? individualSensorSettings, DeviceBaseParam? deviceBaseParam)
        {
            DeviceReceiverParam? receiverParam = deviceBaseParam as DeviceReceiverParam;

            configurationCellVrFw = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem,
                configurationCellVrFw,
                individualSensorSettings!.GetStringNumberFW());

            if (receiverParam != null)
            {
                // An empty name shows the placeholder "-------", the same text the cell starts
                // with.
                string btId = receiverParam.GetStringBtId();
                configurationCellBtId = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem,
                    configurationCellBtId,
                    btId.Length > 0 ? btId : "-------");

                configurationCellBaudRate = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellBaudRate, receiverParam.BaudRate.ToString());
                // The Protocol and logic device type enums are cast to int and used as tags into
                // their matching tables. The two active levels are booleans, turned into text by
                // BoolToIntString.
                configurationCellProtocol = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellProtocol, PRINERAStringConst.SearchByTag(PRINERAStringConst.ArrayFormatModbus_1_60, (int)receiverParam.Protocol));

                _configurationCellTypeDeviceLogicIn = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, _configurationCellTypeDeviceLogicIn, PRINERAStringConst.SearchByTag(PRINERAStringConst.ArrayTypeDeviceLogicInRd, (int)receiverParam.TypeDeviceLogicIn));
                _configurationCellActiveStateLogicIn = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, _configurationCellActiveStateLogicIn, PrineraUtility.BoolToIntString(receiverParam.ActiveLevelLogicIn));

                _configurationCellTypeDeviceLogicOut = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, _configurationCellTypeDeviceLogicOut, PRINERAStringConst.SearchByTag(PRINERAStringConst.ArrayTypeDeviceLogicOutRd, (int)receiverParam.TypeDeviceLogicOut));
                _configurationCellActiveStateLogicOut = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, _configurationCellActiveStateLogicOut, PrineraUtility.BoolToIntString(receiverParam.ActiveLevelLogicOut));
            }
        }

        /// <summary>
        /// Only a DeviceReceiverParam supplies address markers, so for null or any other parameter
        /// type the settings stay unchanged. When a receiver is given, individualSensorSettings is
        /// dereferenced with the null-forgiving operator and must be non-null.
        /// </summary>
        internal override void InitIndividualSensorSettingsForTypeSensor(IndividualSensorSettings? individualSensorSettings, DeviceBaseParam? deviceBaseParam)
        {
            DeviceReceiverParam? receiverParam = deviceBaseParam as DeviceReceiverParam;

            if (receiverParam != null)
            {
                individualSensorSettings!.ReceiverAddressMarkers = receiverParam.AddressMarkers;
            }
        }
    }
}
