/*
 * Builds and refreshes the list of configuration cells shown for an MKWL marker found over BLE.
 * The constructor sets the starting order of cells in the inherited listConfigurationCellItem, and
 * Init later writes values from the individual sensor settings and the marker parameters into
 * them. Which cells appear depends on firmware. Builds that pass the CheckFW test get the
 * advertising mode cell, plus five accelerometer-related cells when the device flags report an
 * accelerometer. Other builds get the legacy mode cell instead. Each field is reassigned from
 * UpdateValueCell, so it keeps referring to the cell that later add and remove calls receive.
 */
using BelleVan.Classes;
using BelleVan.Resources.Strings;
using JalroLio;
using JalroLio.DeviceFlags;
using JalroLio.DevicesParam;
using JalroLioPages;
using PrineraConsts;

namespace BelleVan.ViewModels.ItemBleDevices
{
    /// <summary>
    /// Класс элемента для вывода поисковых / обновленных параметров метки
    /// </summary>
    internal class MKWLItemBle : LsItemBleBase
    {
        /// <summary>
        /// Cells for values every marker supplies. The second argument is the text shown until Init
        /// writes a real value, and "-------" is reused when the marker reports an empty name.
        /// </summary>
        private ConfigurationCellItem configurationCellVrFw = new(AGResources.StringFirmwareVersion, "0", ConfigurationCellItem.EMPTY_PREFIX, ConfigurationCellType.PARAM_VR_FW);
        private ConfigurationCellItem configurationCellBtId = new(AGResourcesTklb.StringDeviceName, "-------", ConfigurationCellItem.EMPTY_PREFIX, ConfigurationCellType.PARAM_BT_ID);
        private ConfigurationCellItem configurationCellDistributionInterval = new(AGResourcesTklb.StringDistributionInterval, "0", ConfigurationCellItem.EMPTY_PREFIX, ConfigurationCellType.PARAM_SEND_INTERVAL);
        private ConfigurationCellItem configurationCellSignalPower = new(AGResourcesTklb.StringSignalPower, "0", ConfigurationCellItem.EMPTY_PREFIX, ConfigurationCellType.PARAM_POWER);
        private ConfigurationCellItem configurationCellGroupMarkers = new(AGResourcesTklb.StringGroupMarkers, AGResourcesTklb.StringWithoutGroup, ConfigurationCellItem.EMPTY_PREFIX, ConfigurationCellType.PARAM_GROUP);
        private ConfigurationCellItem configurationCellLegacyMode = new(AGResourcesTklb.StringWorkingWithJalvonorGsm, AGResources.StringNo, ConfigurationCellItem.EMPTY_PREFIX, ConfigurationCellType.PARAM_LEGACY_COMPATIBILITY_MODE);
        private ConfigurationCellItem configurationCellAveragingTime = new(AGResources.StringAveragingInterval, "0", ConfigurationCellItem.EMPTY_PREFIX, ConfigurationCellType.PARAM_TIME_AVERAGING);

        /// <summary>
        /// These four cells take their prefix argument from the marker parameter constants rather
        /// than EMPTY_PREFIX. Together with the averaging time cell, they are shown only while
        /// SetAngleView is given a marker and are removed otherwise.
        /// </summary>
        private ConfigurationCellItem configurationCellTurnAccelerometer = new(AGResourcesTklb.StringTurnOnAccelerometer, AGResources.StringNo, DeviceBaseParam.deviceMarkerParam.TURN_ACCELEROMETR, ConfigurationCellType.PARAM_TURN_ACCELEROMETER);
        private ConfigurationCellItem configurationCellOutputMode = new(AGResourcesTkam.StringOperationMode, "0", DeviceBaseParam.deviceMarkerParam.OUT_MODE, ConfigurationCellType.PARAM_OUTPUT_MODE_1);
        private ConfigurationCellItem configurationCellSendIntervalMove = new(AGResourcesTklb.StringSendIntervalInMotion, "0", DeviceBaseParam.deviceMarkerParam.SEND_INTERVAL_MOVE, ConfigurationCellType.PARAM_SEND_INTERVAL_MOVE);
        private ConfigurationCellItem configurationCellSendIntervalOutRange = new(AGResourcesTklb.StringSendInternvalInOutOfRange, "0", DeviceBaseParam.deviceMarkerParam.SEND_INTERVAL_OUTRANGE, ConfigurationCellType.PARAM_SEND_INTERVAL_OUT_RANGE);

        /// <summary>
        /// The constructor does not place this cell in the list. Init inserts it after the group
        /// cell only on firmware that passes the CheckFW test, where it takes the place of the
        /// legacy mode cell.
        /// </summary>
        private ConfigurationCellItem configurationCellAdvertisingBroadcastMode = new(AGResourcesTkam.StringOperationMode, "-", ConfigurationCellItem.EMPTY_PREFIX, ConfigurationCellType.PARAM_ADV_FORMAT);

        /// <summary>
        /// The order of Add calls is the display order, and the empty SPACE cells form gaps between
        /// groups. A fresh item lists the legacy mode cell and all accelerometer cells until Init
        /// adjusts the set.
        /// </summary>
        internal MKWLItemBle()
        {
            PrefixFw = TypePrefixFw.MKWL;

            listConfigurationCellItem.Add(configurationCellVrFw);                               //3
            listConfigurationCellItem.Add(new(string.Empty, string.Empty, 0, ConfigurationCellType.SPACE));//2
            listConfigurationCellItem.Add(configurationCellBtId);                               //17
            listConfigurationCellItem.Add(new(string.Empty, string.Empty, 0, ConfigurationCellType.SPACE));//2

            listConfigurationCellItem.Add(configurationCellDistributionInterval);               //27
            listConfigurationCellItem.Add(configurationCellSignalPower);                        //41
            listConfigurationCellItem.Add(configurationCellGroupMarkers);                       //42
            listConfigurationCellItem.Add(configurationCellLegacyMode);                         //43

            listConfigurationCellItem.Add(new(string.Empty, string.Empty, 0, ConfigurationCellType.SPACE));
            listConfigurationCellItem.Add(configurationCellTurnAccelerometer);                  //44
            listConfigurationCellItem.Add(configurationCellAveragingTime);                      //10
            listConfigurationCellItem.Add(configurationCellSendIntervalMove);                   //45
            listConfigurationCellItem.Add(configurationCellOutputMode);                         //31
            listConfigurationCellItem.Add(configurationCellSendIntervalOutRange);               //46
        }

        /// <summary>
        /// The firmware text is written on every call. The remaining cells change only when
        /// deviceBaseParam is a DeviceMarkerParam, so null or any other parameter type leaves them
        /// with their earlier or default text. The settings argument is dereferenced with the
        /// null-forgiving operator and must not be null.
        /// </summary>
        internal override void Init(IndividualSensorSettings? individualSensorSettings, DeviceBaseParam? deviceBaseParam)
        {
            DeviceMarkerParam? markerParam = deviceBaseParam as DeviceMarkerParam;

            configurationCellVrFw = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem,
                configurationCellVrFw,
                individualSensorSettings!.GetStringNumberFW());

            if (markerParam != null)
            {
                // An empty name falls back to the placeholder the cell starts with, so "" is shown
                // as "-------".
                string btId = markerParam.GetStringBtId();
                configurationCellBtId = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem,
                    configurationCellBtId,
                    btId.Length > 0 ? btId : "-------");

                configurationCellDistributionInterval = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem,
                    configurationCellDistributionInterval,
                    markerParam.SendIntervalToString());

                configurationCellSignalPower = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem,
                    configurationCellSignalPower, markerParam.Power.ToString());

                configurationCellGroupMarkers = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem,
                    configurationCellGroupMarkers,markerParam.GroupToString());

                if (individualSensorSettings.CheckFW(TypePrefixFw.MKWL, 114))//Прошивка та, которая поддерживает вкладку BLE и акселерометр
                {
                    // With the accelerometer flag set, the five accelerometer cells are shown and
                    // filled. With no flags or the flag clear, they are removed.
                    DeviceFlagsBase? flags = individualSensorSettings.DeviceFlags;

                    if (flags != null && flags.IsAccelerometer)
                    {
                        SetAngleView(markerParam);
                    }
                    else
                    {
                        SetAngleView(null);
                    }

                    // The legacy cell is removed, and the advertising cell is requested after the
                    // group cell, the position the legacy cell holds in the constructor's order.
                    // The advertising mode enum is cast to int and looked up as a tag in the MKWL
                    // advertising mode table.
                    RemoveCell(configurationCellLegacyMode);
                    CheckAndAddCellAfter(configurationCellAdvertisingBroadcastMode, configurationCellGroupMarkers);
                    configurationCellAdvertisingBroadcastMode = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem,
                        configurationCellAdvertisingBroadcastMode, PRINERAStringConst.SearchByTag(PRINERAStringConst.ArrayMkwlAdvertisingBroadcastMode, (int)markerParam.AdvertisingBroadcastMode));
                }
                else
                {
                    // On firmware that fails the check, the accelerometer cells are hidden
                    // whatever the flags say. The legacy cell returns after the group cell in
                    // place of the advertising cell, and LegacyMode true shows Yes while false
                    // shows No.
                    SetAngleView(null);
                    RemoveCell(configurationCellAdvertisingBroadcastMode);
                    CheckAndAddCellAfter(configurationCellLegacyMode, configurationCellGroupMarkers);
                    configurationCellLegacyMode = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem,
                        configurationCellLegacyMode,
                        markerParam.LegacyMode ? AGResources.StringYes : AGResources.StringNo);
                }

            }
        }

        /// <summary>
        /// This override copies nothing into the settings for this device type.
        /// </summary>
        internal override void InitIndividualSensorSettingsForTypeSensor(IndividualSensorSettings? individualSensorSettings, DeviceBaseParam? deviceBaseParam)
        {

        }
        /// <summary>
        /// Shows or hides the five accelerometer-related cells as a group. A marker runs
        /// CheckAndAddCell for every cell before any value is written and then fills each from the
        /// marker. Null removes all five, which is how Init hides them.
        /// </summary>
        private void SetAngleView(DeviceMarkerParam? deviceMarkerParam)
        {
            if (deviceMarkerParam != null)
            {
                CheckAndAddCell(configurationCellTurnAccelerometer);
                CheckAndAddCell(configurationCellAveragingTime);
                CheckAndAddCell(configurationCellSendIntervalMove);//0X3F   
                CheckAndAddCell(configurationCellOutputMode);//0X20
                CheckAndAddCell(configurationCellSendIntervalOutRange);

                configurationCellTurnAccelerometer = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem,
                    configurationCellTurnAccelerometer,
                    deviceMarkerParam.TurnAccelerometer ? AGResources.StringYes : AGResources.StringNo);
                configurationCellAveragingTime = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem,
                    configurationCellAveragingTime,
                    deviceMarkerParam.AveragingTimeToString());
                configurationCellSendIntervalMove = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellSendIntervalMove, deviceMarkerParam.SendIntervalMoveToString());
                // The output mode enum is cast to int and used as the tag into the MKWL output
                // mode table. The out-of-range send interval is shown as plain ToString text,
                // unlike the other intervals, which use formatting methods of the parameter.
                configurationCellOutputMode = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellOutputMode, PRINERAStringConst.SearchByTag(PRINERAStringConst.ArrayOutputsModeMkwl, (int)deviceMarkerParam.OutputMode));
                configurationCellSendIntervalOutRange = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, configurationCellSendIntervalOutRange, deviceMarkerParam.SendIntervalOutRange.ToString());
            }
            else
            {
                RemoveCell(configurationCellTurnAccelerometer);
                RemoveCell(configurationCellAveragingTime);
                RemoveCell(configurationCellSendIntervalMove);//0X3F   
                RemoveCell(configurationCellOutputMode);//0X20
                RemoveCell(configurationCellSendIntervalOutRange);
            }
        }
    }
}
