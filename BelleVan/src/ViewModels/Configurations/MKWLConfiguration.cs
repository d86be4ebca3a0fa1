/*
 * Drives the settings screen for an MKWL marker device. The constructor lays out the list of cells
 * from the firmware level and device flags, and Update copies a freshly read DeviceMarkerParam
 * into those cells. ItemTapped opens an edit page whose callback writes the new value into that
 * same parameter object, flags it for writing and refreshes the cell; Write then hands the edited
 * object on after a threshold check. Two sub-pages, one for output settings and one for
 * coordinates, follow the same pattern on their own cell lists. Update must have received a
 * DeviceMarkerParam before any page is opened, since every page and callback reads
 * _deviceMarkerParam.
 */
using BelleVan.Classes;
using BelleVan.Resources.Strings;
using JalroLio;
using JalroLio.Devices;
using JalroLio.DevicesParam;
using JalroLioPages;
using System.Globalization;
using System.Text;
using PrineraConsts;
using ConfigurationCell = JalroLioPages.ConfigurationCellItem;

namespace BelleVan.ViewModels.Configurations
{
    /// <summary>
    /// listConfigurationCellItem, _individualSensorSettings, CheckValidPassword and
    /// CreateItemTappedResult are used here but not declared here, so they come through
    /// LsConfigurationBase.
    /// </summary>
    internal class MKWLConfiguration : LsConfigurationBase
    {        
		/// <summary>
		/// Assigned only in Update; edit callbacks mutate this instance in place and Write returns
		/// it, so edits build up on it until the next Update replaces it.
		/// </summary>
		private DeviceMarkerParam _deviceMarkerParam;   

		/// <summary>
		/// Each cell takes a caption, the text shown until Update fills it, a write code (from
		/// EParamCommonWrite or the deviceMarkerParam constants) and the cell type that ItemTapped
		/// switches on. The fields are reassigned from whatever UpdateValueCell returns, so later
		/// refreshes start from that returned cell.
		/// </summary>
		private ConfigurationCell configurationCellBtId = new(AGResourcesTklb.StringDeviceName, "-------", (byte)EParamCommonWrite.GetSetBtId, ConfigurationCellType.PARAM_BT_ID);
        /// <summary>
        /// Starts empty and is never given a value, so the password is not displayed in the list.
        /// </summary>
        private ConfigurationCell configurationCellPassword = new(AGResources.StringPassword, string.Empty, (byte)EParamCommonWrite.GetSetPass, ConfigurationCellType.PARAM_PASS_BT);
        private ConfigurationCell configurationCellDistributionInterval = new(AGResourcesTklb.StringDistributionInterval, "0", DeviceBaseParam.deviceMarkerParam.SEND_INTERVAL, ConfigurationCellType.PARAM_SEND_INTERVAL);
        private ConfigurationCell configurationCellSignalPower = new(AGResourcesTklb.StringSignalPower, "0", DeviceBaseParam.deviceMarkerParam.POWER, ConfigurationCellType.PARAM_POWER);
        private ConfigurationCell configurationCellGroupMarkers = new(AGResourcesTklb.StringGroupMarkers, AGResourcesTklb.StringWithoutGroup, DeviceBaseParam.deviceMarkerParam.GROUP, ConfigurationCellType.PARAM_GROUP);
        private ConfigurationCell configurationCellLegacyMode = new(AGResourcesTklb.StringWorkingWithJalvonorGsm, AGResources.StringNo, DeviceBaseParam.deviceMarkerParam.LEGACY_MODE, ConfigurationCellType.PARAM_LEGACY_COMPATIBILITY_MODE);
        private ConfigurationCell configurationCellTurnAccelerometer = new(AGResourcesTklb.StringTurnOnAccelerometer, AGResources.StringNo, DeviceBaseParam.deviceMarkerParam.TURN_ACCELEROMETR, ConfigurationCellType.PARAM_TURN_ACCELEROMETER);
        private ConfigurationCell configurationCellSendIntervalMove = new(AGResourcesTklb.StringSendIntervalInMotion, "0", DeviceBaseParam.deviceMarkerParam.SEND_INTERVAL_MOVE, ConfigurationCellType.PARAM_SEND_INTERVAL_MOVE);
        private ConfigurationCell configurationCellIntervalAveraging = new(AGResources.StringAveragingInterval, "0", DeviceBaseParam.deviceMarkerParam.AVERAGING_TIME, ConfigurationCellType.PARAM_TIME_AVERAGING);
        private ConfigurationCell configurationCellOutputMode = new(AGResourcesTkam.StringOperationMode, "0", DeviceBaseParam.deviceMarkerParam.OUT_MODE, ConfigurationCellType.PARAM_OUTPUT_MODE_1);
        /// <summary>
        /// Write code 0 because this cell only opens the output settings sub-page and stores no
        /// value of its own.
        /// </summary>
        private ConfigurationCell configurationCellSettingsOutputMode = new(AGResourcesTkam.StringOperationModeSettings, string.Empty, 0, ConfigurationCellType.PARAM_SETTINGS_OUTPUT_MODE_1);
        /// <summary>
        /// Uses the same caption as the output mode cell but a different cell type, so ItemTapped
        /// opens a different page for it.
        /// </summary>
        private ConfigurationCell configurationCellAdvertisingBroadcastMode = new(AGResourcesTkam.StringOperationMode, "-", DeviceBaseParam.deviceMarkerParam.ADV_FORMAT, ConfigurationCellType.PARAM_ADV_FORMAT);
        /// <summary>
        /// Shares the OUT_MODE write code with the output mode cell, so editing either flags the
        /// same code.
        /// </summary>
        private ConfigurationCell configurationCellActiveStateOutput = new(AGResourcesTkam.StringActiveStateOutput, "0", DeviceBaseParam.deviceMarkerParam.OUT_MODE, ConfigurationCellType.PARAM_ACTIVE_STATE_OUTPUT);
        private ConfigurationCell configurationCellLevelUp = new(AGResourcesTkam.StringUpperThreshold, "0", DeviceBaseParam.deviceMarkerParam.LEVEL_UP, ConfigurationCellType.PARAM_OUT_RANGE_LEVEL_UP);
        private ConfigurationCell configurationCellLevelDown = new(AGResourcesTkam.StringLowerThreshold, "0", DeviceBaseParam.deviceMarkerParam.LEVEL_DOWN, ConfigurationCellType.PARAM_OUT_RANGE_LEVEL_DOWN);
        private ConfigurationCell configurationCellSendIntervalOutRange = new(AGResourcesTklb.StringSendInternvalInOutOfRange, "0", DeviceBaseParam.deviceMarkerParam.SEND_INTERVAL_OUTRANGE, ConfigurationCellType.PARAM_SEND_INTERVAL_OUT_RANGE);
        /// <summary>
        /// Write code 0; this cell only opens the coordinates sub-page, and the latitude and
        /// longitude cells below carry the real codes.
        /// </summary>
        private ConfigurationCell configurationCellInputCoordinates = new(AGResourcesTklb.StringInputCoordinates, string.Empty, 0, ConfigurationCellType.PARAM_MARKER_INPUT_COORDINATES);
        private ConfigurationCell configurationCellLat = new(AGResourcesTklb.StringLatitude, "0", DeviceBaseParam.deviceMarkerParam.PARAM_LATITUDE, ConfigurationCellType.PARAM_LAT);
        private ConfigurationCell configurationCellLng = new(AGResourcesTklb.StringLongitude, "0", DeviceBaseParam.deviceMarkerParam.PARAM_LONGITUDE, ConfigurationCellType.PARAM_LNG);
		/// <summary>
		/// Lives under the common write codes, like the BT id and password cells.
		/// </summary>
		private ConfigurationCell configurationCellPin = new(AGResources.StringPIN, "0", (byte)EParamCommonWrite.GetSetPin, ConfigurationCellType.PARAM_PIN_BT_PIN);

        /// <summary>
        /// The order of Add calls is the display order. Cells built from a single uppercased
        /// caption are section headers.
        /// </summary>
        internal MKWLConfiguration(IndividualSensorSettings individualSensorSettings) : base(individualSensorSettings)
        {
			#region Generate Layout         

			listConfigurationCellItem.Add(new ConfigurationCell(AGResources.StringGeneralSettings.ToUpper()));
			listConfigurationCellItem.Add(configurationCellBtId);
			listConfigurationCellItem.Add(configurationCellDistributionInterval);
            listConfigurationCellItem.Add(configurationCellSignalPower);
            listConfigurationCellItem.Add(configurationCellGroupMarkers);
			// The same level-114 test is repeated in Update and in the send interval page, so the
			// cells refreshed there match the ones added here. Passing adds the advertising mode,
			// the optional accelerometer and output blocks and the coordinates block; failing adds
			// only the legacy compatibility cell.
			if (individualSensorSettings.CheckFW(TypePrefixFw.MKWL, 114))
			{
				listConfigurationCellItem.Add(configurationCellAdvertisingBroadcastMode);

                // A null DeviceFlags counts as "no accelerometer", so the accelerometer and output
                // sections are left out rather than failing.
                var deviceFlagsMkwl = individualSensorSettings.DeviceFlags;
                if (deviceFlagsMkwl != null && deviceFlagsMkwl.IsAccelerometer)
                {
					listConfigurationCellItem.Add(new ConfigurationCell(AGResourcesTklb.StringAccelerometer.ToUpper()));
					listConfigurationCellItem.Add(configurationCellTurnAccelerometer);
					listConfigurationCellItem.Add(configurationCellIntervalAveraging);
					listConfigurationCellItem.Add(configurationCellSendIntervalMove);
					listConfigurationCellItem.Add(new ConfigurationCell(AGResourcesTklb.StringOutputSettings.ToUpper()));
					listConfigurationCellItem.Add(configurationCellOutputMode);
					// Carries no value; tapping it builds the output settings sub-page from the
					// current OutputMode.
					listConfigurationCellItem.Add(configurationCellSettingsOutputMode);
				}
				listConfigurationCellItem.Add(new ConfigurationCell(AGResourcesTklb.StringCoordinates.ToUpper()));
				listConfigurationCellItem.Add(configurationCellInputCoordinates);
			}
			else
			{
				//настройки легаси
				listConfigurationCellItem.Add(configurationCellLegacyMode);
			}
            // Checked separately from level 114, so the PIN section depends only on this test.
            if (individualSensorSettings.CheckFW(TypePrefixFw.MKWL, 118))
            {
                listConfigurationCellItem.Add(new ConfigurationCell(AGResources.StringPRINERAMonitorSettings.ToUpper()));
                listConfigurationCellItem.Add(configurationCellPin);
            }

			// The protection section with the password is added in every case and is always last.
			listConfigurationCellItem.Add(new ConfigurationCell(AGResources.StringProtection.ToUpper()));
			listConfigurationCellItem.Add(configurationCellPassword);


			#endregion
		}

        /// <summary>
        /// Each refresh passes the list, the current cell field and the new text to UpdateValueCell
        /// and stores the returned cell back into the field. Threshold, active state, out-of-range
        /// interval and coordinate cells are not refreshed here; their sub-pages re-read the
        /// parameter each time they open.
        /// </summary>
        internal override void Update(DeviceBaseParam deviceBaseParam)
        {
			// Any other parameter type yields null here, so the cells keep their earlier text and
			// Write reports an error instead of writing.
			this._deviceMarkerParam = deviceBaseParam as DeviceMarkerParam;         
            if (_deviceMarkerParam != null)
            {
                string stringBtId = _deviceMarkerParam.GetStringBtId();
                // An empty id is shown as seven dashes, the same text as the initial placeholder,
                // one dash per byte of the id.
                configurationCellBtId = ConfigurationCell.UpdateValueCell(listConfigurationCellItem, configurationCellBtId, stringBtId.Length > 0 ? stringBtId : "-------");            
                configurationCellDistributionInterval = ConfigurationCell.UpdateValueCell(listConfigurationCellItem, configurationCellDistributionInterval, _deviceMarkerParam.SendIntervalToString());
                configurationCellSignalPower = ConfigurationCell.UpdateValueCell(listConfigurationCellItem, configurationCellSignalPower, _deviceMarkerParam.Power.ToString());
                configurationCellGroupMarkers = ConfigurationCell.UpdateValueCell(listConfigurationCellItem, configurationCellGroupMarkers, _deviceMarkerParam.GroupToString());
                // Mirrors the constructor's firmware branches, so a cell that was never added (for
                // example the legacy cell on a device that passes the check) is never touched.
                if (_individualSensorSettings.CheckFW(TypePrefixFw.MKWL, 114))
                {
                    configurationCellAdvertisingBroadcastMode = ConfigurationCell.UpdateValueCell(listConfigurationCellItem,
                        configurationCellAdvertisingBroadcastMode, 
                        PRINERAStringConst.SearchByTag(PRINERAStringConst.ArrayMkwlAdvertisingBroadcastMode, (int)_deviceMarkerParam.AdvertisingBroadcastMode));
                    var deviceFlagsMkwl = _individualSensorSettings.DeviceFlags;
                    if (deviceFlagsMkwl != null && deviceFlagsMkwl.IsAccelerometer)
                    {
                        configurationCellTurnAccelerometer = ConfigurationCell.UpdateValueCell(listConfigurationCellItem, configurationCellTurnAccelerometer, _deviceMarkerParam.TurnAccelerometer ? AGResources.StringYes : AGResources.StringNo);
                        configurationCellSendIntervalMove = ConfigurationCell.UpdateValueCell(listConfigurationCellItem, configurationCellSendIntervalMove, _deviceMarkerParam.SendIntervalMoveToString());
                        configurationCellIntervalAveraging = ConfigurationCell.UpdateValueCell(listConfigurationCellItem, configurationCellIntervalAveraging, _deviceMarkerParam.AveragingTimeToString());
                        // This looked-up text also becomes the title of the output settings
                        // sub-page when it is opened.
                        configurationCellOutputMode = ConfigurationCell.UpdateValueCell(listConfigurationCellItem, configurationCellOutputMode, PRINERAStringConst.SearchByTag(PRINERAStringConst.ArrayOutputsModeMkwl, (int)_deviceMarkerParam.OutputMode));
                    }
                }
                else
                {
                    // The legacy flag is shown as the localized Yes or No.
                    configurationCellLegacyMode = ConfigurationCell.UpdateValueCell(listConfigurationCellItem, configurationCellLegacyMode, _deviceMarkerParam.LegacyMode ? AGResources.StringYes : AGResources.StringNo);
                }
                if (_individualSensorSettings.CheckFW(TypePrefixFw.MKWL, 118))
                {
                    string str = _deviceMarkerParam.GetStringBtPin();
                    // An empty PIN is shown as four dashes, one per PIN character.
                    configurationCellPin = ConfigurationCell.UpdateValueCell(listConfigurationCellItem, configurationCellPin, str.Length > 0 ? str : "----");
                }
            }                        
        }

		#region ItemTapped
		/// <summary>
		/// Each tap builds at most one edit page, wires its callback to _deviceMarkerParam and the
		/// tapped cell, and returns it through CreateItemTappedResult. Every accepting callback
		/// calls NeedUpdateAdd with the cell's bUpdate code before storing the value, so the
		/// parameter knows which settings to write.
		/// </summary>
		internal override BaseEditPage ItemTapped(ConfigurationCell configurationCell, BaseDeviceBle deviceLls)
		{
			// Placeholder color from the application's resource dictionary, passed to entry pages
			// and sub-pages.
			Color cTextPlaceholderColor = (Color)Microsoft.Maui.Controls.Application.Current.Resources["TextPlaceholderColor"];
			// Only the page variable set by the matching case is non-null; a cell type with no
			// case leaves all four null.
			EditCheckListPage listPage = null;
			EditEntryPage entryPage = null;
			EditStepperPage stepPage = null;
			ConfigurationSubPage subPage = null;
			switch (configurationCell.configurationCellType)
			{
				case ConfigurationCellType.PARAM_BT_ID:
					entryPage = new EditEntryPage();
					// Returning true accepts the entry and false rejects it. Text of 1 to 7
					// characters must give as many UTF-8 bytes as characters, so "Truck01" (7
					// characters, 7 bytes) is accepted and "Trück" (5 characters, 6 bytes) is
					// rejected. Empty text clears the id.
					entryPage.changeEntryItem = delegate (string newTag)
					{
                        if (newTag.Length < 8)
						{
							if (newTag.Length > 0)
							{
								// Comparing the byte count with the character count rejects any
								// character that needs more than one UTF-8 byte.
								byte[] arrayBtId = System.Text.Encoding.UTF8.GetBytes(newTag);
								if (arrayBtId.Length == newTag.Length)
								{
									_deviceMarkerParam.NeedUpdateAdd(configurationCell.bUpdate);
									// A fresh seven-byte array is zero-padded, so "AB" is stored
									// as 'A', 'B' and five zero bytes, with no leftovers from a
									// longer earlier id.
									_deviceMarkerParam.arrayBtId = new byte[7];
									System.Array.Copy(arrayBtId, _deviceMarkerParam.arrayBtId, arrayBtId.Length);
									configurationCellBtId = ConfigurationCell.UpdateValueCell(listConfigurationCellItem, configurationCell, newTag);
									return true;
								}
							}
							else
							{
								_deviceMarkerParam.NeedUpdateAdd(configurationCell.bUpdate);
								_deviceMarkerParam.arrayBtId = new byte[7];
								configurationCellBtId = ConfigurationCell.UpdateValueCell(listConfigurationCellItem, configurationCell, "-------");
								return true;
							}
						}
						// Reached for eight or more characters or multi-byte text; nothing is
						// flagged or changed.
						return false;
					};
					// Opens with the current id. The limit 7 matches the seven-byte id array.
					entryPage.Init(
						 _deviceMarkerParam.GetStringBtId(),
						Keyboard.Text,
						cTextPlaceholderColor,
						AGResources.StringIdentifier,
						configurationCell.NameCell,
						string.Empty,
						string.Empty,
						AGResources.StringDescIdentifier,
						false,
						7,
						null,
						true);
					break;
				case ConfigurationCellType.PARAM_PASS_BT:
					//пароль
					entryPage = new EditEntryPage();
					// The password must pass CheckValidPassword, which also receives the device
					// serial number, and must encode to exactly 8 UTF-8 bytes. Eight ASCII
					// characters pass; seven ASCII characters plus one two-byte character give 9
					// bytes and fail.
					entryPage.changeEntryItem = delegate (string newTag)
					{
						if (CheckValidPassword(newTag, deviceLls.SerialNumberLLS))
						{
							try
							{
								// An exception from encoding is swallowed by the empty catch and
								// handled as a rejection below.
								byte[] bPass = System.Text.Encoding.UTF8.GetBytes(newTag);
								if (bPass.Length == 8)
								{
									_deviceMarkerParam.NeedUpdateAdd(configurationCell.bUpdate);
									_deviceMarkerParam.NewPassArray = bPass;
									return true;
								}
							}
							catch
							{
							}
						}
						// Any rejection removes the pending password write, so an earlier accepted
						// password from this session is not sent.
						_deviceMarkerParam.NeedUpdateRemove(configurationCell.bUpdate);
						return false;
					};
					// Starts empty, so the current password is never shown. The limit 8 matches
					// the required byte count.
					entryPage.Init(
						string.Empty,
						Keyboard.Text,
						cTextPlaceholderColor,
						AGResources.StringPassword,
						configurationCell.NameCell,
						string.Empty,
						string.Empty,
						AGResources.StringPasswordDesc,
						false,
						8,
						null,
						true);
					break;
				case ConfigurationCellType.PARAM_SEND_INTERVAL:
					//шаг интервал отправки					
					stepPage = new EditStepperPage();
					// The allowed range and help text depend on the same firmware test as the
					// layout.
					int MeasureMinValue; int MeasureMaxValue; string[] info;
					// With level 114 the interval runs from 0 to 28800; otherwise from 1 to 20
					// with a one-line description.
					if (_individualSensorSettings.CheckFW(TypePrefixFw.MKWL, 114))
					{
						MeasureMinValue = 0; MeasureMaxValue = 28800; info = new string[]
                        {
                            AGResourcesTklb.StringPeriodDistributionIdentifierMarkerDscLine0,
                            AGResourcesTklb.StringPeriodDistributionIdentifierMarkerDscLine1,
                            PrineraUtility.SPACE_STR,
                            AGResourcesTklb.StringPeriodDistributionIdentifierMarkerDscLine2
                        };					
					}
					else
                    {
                        MeasureMinValue = 1; MeasureMaxValue = 20; info = new string[] { AGResourcesTklb.StringPeriodDistributionIdentifierMarkerDsc };                        
                    }
					// Unlike the entry pages, Init runs before the callback is assigned; both are
					// set before the page is returned, so the order has no effect.
					stepPage.Init(_deviceMarkerParam.SendInterval, configurationCell.NameCell, MeasureMinValue, MeasureMaxValue, info);
					stepPage.changeStepperItem = (int newTag) =>
					{
						_deviceMarkerParam.NeedUpdateAdd(configurationCell.bUpdate);
						// The stepper bounds (at most 28800) keep the ushort cast lossless.
						_deviceMarkerParam.SendInterval = (ushort)newTag;
						configurationCellDistributionInterval = ConfigurationCell.UpdateValueCell(listConfigurationCellItem, configurationCell, _deviceMarkerParam.SendIntervalToString());
					};
					
					break;
				case ConfigurationCellType.PARAM_POWER:
					//выбор мощности сигнала
					listPage = new EditCheckListPage();
					// The current Power picks the initially checked item; the chosen item's tag
					// becomes the new power.
					listPage.Init(PRINERAStringConst.ArraySignalStrength, _deviceMarkerParam.Power, configurationCell.NameCell, AGResourcesTklb.StringSelectSignalStrength);
					listPage.changeCheckItem = delegate (NameCheck nameCheck)
					{
						_deviceMarkerParam.NeedUpdateAdd(configurationCell.bUpdate);
						_deviceMarkerParam.Power = (byte)nameCheck.Tag;
						// The cell shows the raw power number, not the name of the chosen list
						// item.
						configurationCellSignalPower = ConfigurationCell.UpdateValueCell(listConfigurationCellItem, configurationCell, _deviceMarkerParam.Power.ToString());
					};
					break;
				case ConfigurationCellType.PARAM_GROUP:
					//шаг - Группа маркеров
					stepPage = new EditStepperPage();
					string[] infoGroupMarkers = new string[]
					{
						AGResourcesTklb.StringGroupMarkersDscLine0,
						PrineraUtility.SPACE_STR,
						AGResourcesTklb.StringGroupMarkersDscLine1,
						PrineraUtility.SPACE_STR,
						AGResourcesTklb.StringGroupMarkersDscLine2,
					};
					// The range 0 to byte.MaxValue (255) keeps the byte cast in the callback
					// lossless.
					stepPage.Init(_deviceMarkerParam.Group, configurationCell.NameCell, 0, byte.MaxValue, infoGroupMarkers);
					stepPage.changeStepperItem = (int newTag) =>
					{
						_deviceMarkerParam.NeedUpdateAdd(configurationCell.bUpdate);
						_deviceMarkerParam.Group = (byte)newTag;
						configurationCellGroupMarkers = ConfigurationCell.UpdateValueCell(listConfigurationCellItem, configurationCell, _deviceMarkerParam.GroupToString());
					};
					break;
				case ConfigurationCellType.PARAM_LEGACY_COMPATIBILITY_MODE:
					//выбор Работа с JALVONOR GSM
					listPage = new EditCheckListPage();
					// Yes/No list; TagBoolean of the chosen item becomes the legacy flag.
					listPage.InitYesNo(_deviceMarkerParam.LegacyMode, configurationCell.NameCell, AGResourcesTklb.StringWorkingWithJalvonorGsmDsc);
					listPage.changeCheckItem = delegate (NameCheck nameCheck)
					{
						_deviceMarkerParam.NeedUpdateAdd(configurationCell.bUpdate);
						_deviceMarkerParam.LegacyMode = nameCheck.TagBoolean;
						configurationCellLegacyMode = ConfigurationCell.UpdateValueCell(listConfigurationCellItem, configurationCell, _deviceMarkerParam.LegacyMode ? AGResources.StringYes : AGResources.StringNo);
					};
					break;
				case ConfigurationCellType.PARAM_TURN_ACCELEROMETER:
					//выбор Включить акселерометр					
					listPage = new EditCheckListPage();
					// Same Yes/No pattern as legacy mode, with no description text.
					listPage.InitYesNo(_deviceMarkerParam.TurnAccelerometer, configurationCell.NameCell, string.Empty);
					listPage.changeCheckItem = delegate (NameCheck nameCheck)
					{
						_deviceMarkerParam.NeedUpdateAdd(configurationCell.bUpdate);
						_deviceMarkerParam.TurnAccelerometer = nameCheck.TagBoolean;
						configurationCellTurnAccelerometer = ConfigurationCell.UpdateValueCell(listConfigurationCellItem, configurationCell, _deviceMarkerParam.TurnAccelerometer ? AGResources.StringYes : AGResources.StringNo);
					};
					break;
				case ConfigurationCellType.PARAM_SEND_INTERVAL_MOVE:
					//шаг Интервал отправки в движении
					stepPage = new EditStepperPage();
					string[] infoSendInergal3600 = new string[]
					{
						AGResourcesTklb.StringSendIntervalInMotionDescLine0,
						AGResourcesTklb.StringSendIntervalInMotionDescLine1,
						PrineraUtility.SPACE_STR,
						AGResourcesTklb.String3600SendTimeMkwl,
						PrineraUtility.SPACE_STR,
						AGResourcesTklb.StringSendIntervalInMotionDescLine2
					};
					// Interval in motion runs from 0 to 3600, well within ushort.
					stepPage.Init(_deviceMarkerParam.SendIntervalMove, configurationCell.NameCell, 0, 3600, infoSendInergal3600);
					stepPage.changeStepperItem = (int newTag) =>
					{
						_deviceMarkerParam.NeedUpdateAdd(configurationCell.bUpdate);
						_deviceMarkerParam.SendIntervalMove = (ushort)newTag;
						configurationCellSendIntervalMove = ConfigurationCell.UpdateValueCell(listConfigurationCellItem, configurationCell, _deviceMarkerParam.SendIntervalMoveToString());
					};
					break;
				case ConfigurationCellType.PARAM_TIME_AVERAGING:
                    //шаг Интервал усреднения
                    stepPage = new EditStepperPage();
                    string[] infoAveraging = new string[]
                    {
                        AGResourcesTklb.StringTimeAveragingDescLine0,
                        AGResourcesTklb.StringTimeAveragingDescLine1,
                        PrineraUtility.SPACE_STR,
                        AGResourcesTklb.StringTimeAveragingDescLine2
                    };
                    // Averaging time runs from 0 to 60.
                    stepPage.Init(_deviceMarkerParam.AveragingTime, configurationCell.NameCell, 0, 60, infoAveraging);
                    stepPage.changeStepperItem = (int newTag) =>
                    {
                        _deviceMarkerParam.NeedUpdateAdd(configurationCell.bUpdate);
                        _deviceMarkerParam.AveragingTime = (ushort)newTag;
                        configurationCellIntervalAveraging = ConfigurationCell.UpdateValueCell(listConfigurationCellItem, configurationCell, _deviceMarkerParam.AveragingTimeToString());
                    };
                    break;
				case ConfigurationCellType.PARAM_OUTPUT_MODE_1:
                    //выбор Задействованный выход					
					listPage = new EditCheckListPage();
					// The enum value is passed as an int so that the item with the matching tag
					// starts checked.
					listPage.Init(PRINERAStringConst.ArrayOutputsModeMkwl, (int)_deviceMarkerParam.OutputMode, configurationCell.NameCell, string.Empty);
					listPage.changeCheckItem = delegate (NameCheck nameCheck)
					{
						_deviceMarkerParam.NeedUpdateAdd(configurationCell.bUpdate);
						// The tag is narrowed to byte before the enum cast, so tags above 255
						// would wrap.
						_deviceMarkerParam.OutputMode = (DeviceAngleOutputMode)(byte)nameCheck.Tag;
						// Shows the chosen item's name, which is also the title the output
						// settings sub-page uses next time it opens.
						configurationCellOutputMode = ConfigurationCell.UpdateValueCell(listConfigurationCellItem, configurationCell, nameCheck.Name);						
					};
					break;
				case ConfigurationCellType.PARAM_SETTINGS_OUTPUT_MODE_1:
					//страница с Настройки выхода выполнена как субстраница
					subPage = OpenSettingsOutputMode(configurationCellOutputMode.ValueCell, cTextPlaceholderColor, _deviceMarkerParam.OutputMode);
					break;
				case ConfigurationCellType.PARAM_MARKER_INPUT_COORDINATES:
					//страница ввода координат точки на карте
					subPage = OpenMarkerInputCoordinates(configurationCellInputCoordinates.NameCell, cTextPlaceholderColor);
					break;
                case ConfigurationCellType.PARAM_ADV_FORMAT:
                    //выбор Режима работы сенсора   
                    listPage = new EditCheckListPage();
                    string[] infoAdvertisingBroadcastMode = new string[]
                    {
                        AGResourcesTklb.StringWorkModeMainDescLine0,
                        AGResourcesTklb.StringWorkModeMainDescLine1,
                        PrineraUtility.SPACE_STR,
                        AGResourcesTklb.StringWorkModeCoordinatesDescLine0,
                        AGResourcesTklb.StringWorkModeCoordinatesDescLine1,
                        PrineraUtility.SPACE_STR,
                        AGResourcesTklb.StringWorkModeGsmDescLine0,
                        AGResourcesTklb.StringWorkModeGsmDescLine1
                    };
                    // This overload takes a null description plus extra help lines covering the
                    // individual modes.
                    listPage.Init(PRINERAStringConst.ArrayMkwlAdvertisingBroadcastMode, (int)_deviceMarkerParam.AdvertisingBroadcastMode, configurationCell.NameCell, null, infoAdvertisingBroadcastMode);
                    listPage.changeCheckItem = delegate (NameCheck nameCheck)
                    {
                        _deviceMarkerParam.NeedUpdateAdd(configurationCell.bUpdate);
                        // The tag is cast straight to the enum, and the cell text is looked up
                        // again by that value.
                        _deviceMarkerParam.AdvertisingBroadcastMode = (MarkerAdvertisingBroadcastMode)nameCheck.Tag;
                        configurationCellAdvertisingBroadcastMode = ConfigurationCell.UpdateValueCell(listConfigurationCellItem, configurationCell, PRINERAStringConst.SearchByTag(PRINERAStringConst.ArrayMkwlAdvertisingBroadcastMode, (int)_deviceMarkerParam.AdvertisingBroadcastMode));
                    };
                    break;
                case ConfigurationCellType.PARAM_PIN_BT_PIN:
                    // пин код
                    entryPage = new EditEntryPage();
                    entryPage.changeEntryItem = delegate (string newTag)
                    {
                        // The PIN must pass CheckPin and then be exactly four single-byte
                        // characters, so "1234" is accepted.
                        if (PRINERAConfigConst.CheckPin(newTag))
                        {
                            byte[] pin = System.Text.Encoding.UTF8.GetBytes(newTag);
                            // Requiring the byte count to equal both the character count and 4
                            // rejects multi-byte characters even when CheckPin passes.
                            if (pin.Length == newTag.Length && pin.Length == 4)
                            {
                                _deviceMarkerParam.NeedUpdateAdd(configurationCell.bUpdate);
                                // Copied into a fresh four-byte array owned by the parameter.
                                _deviceMarkerParam.pin = new byte[4];
                                System.Array.Copy(pin, _deviceMarkerParam.pin, pin.Length);
                                configurationCellPin = ConfigurationCell.UpdateValueCell(listConfigurationCellItem, configurationCell, newTag);
                                return true;
                            }
                        }
                        // Unlike the password case, a rejection does not remove an earlier pending
                        // PIN write.
                        return false;
                    };
                    entryPage.Init(
                         _deviceMarkerParam.GetStringBtPin(),
                        Keyboard.Text,
                        cTextPlaceholderColor,
                        AGResources.StringPIN,
                        configurationCell.NameCell,
                        string.Empty,
                        string.Empty,
                        string.Empty,
                        false,                        
                        4,
                        null,
                        true);                    
                    break;
			}
			// Receives the one page built for this tap and nulls for the rest.
			return CreateItemTappedResult(listPage, entryPage, stepPage, subPage);
		}
		#endregion
		/// <summary>
		/// Returns the edited parameter for writing, or an object that carries only an error
		/// message. Nothing is thrown in either case.
		/// </summary>
		internal override BelleVan.Classes.DeviceBaseParamForWrite Write()
        {
            if (_deviceMarkerParam != null)
            {
                // Checked only in OutRange mode: upper 30 with lower 30 is refused, upper 40 with
                // lower 30 passes. Each threshold entry checks only its own 0 to 180 range, so
                // their order is enforced here.
                if (_deviceMarkerParam.OutputMode == DeviceAngleOutputMode.OutRange && _deviceMarkerParam.LevelUp <= _deviceMarkerParam.LevelDown) {
                    return new BelleVan.Classes.DeviceBaseParamForWrite(string.Format("{0} {1}", AGResourcesTklb.StringIncorrectSettingsOutput, AGResourcesTkam.StringLowerThresholdMustNotExceedUpperThreshold));
                } else {
                    return new BelleVan.Classes.DeviceBaseParamForWrite(_deviceMarkerParam);
                }
            }
			// Reached when Update never received a DeviceMarkerParam.
			return new BelleVan.Classes.DeviceBaseParamForWrite("deviceMarkerParam NULL");
		}

        #region OperationMode
		/// <summary>
		/// Builds a sub-page whose cells depend on outputMode at open time. NotUse shows only the
		/// active state; any other mode also shows both thresholds and the out-of-range interval.
		/// Its tap handler pushes edit pages onto the sub-page's own navigation, not through
		/// CreateItemTappedResult.
		/// </summary>
		private ConfigurationSubPage OpenSettingsOutputMode(string title, Color cTextPlaceholderColor, DeviceAngleOutputMode outputMode)
        {
            var subPage = new ConfigurationSubPage();
            // The closure captures subPage, so each callback refreshes cells in this sub-page's
            // list through subPage.UpdateValueCell.
            subPage.ItemTapped = cell =>
            {
                EditCheckListPage listPage = null;
                EditEntryPage entryAnglePage = null;
                EditStepperPage stepPage = null;
                switch (cell.configurationCellType)
                {
					case ConfigurationCellType.PARAM_ACTIVE_STATE_OUTPUT:
						//выбор Активное состояние выхода
						listPage = new EditCheckListPage();
						// The current active state picks the initially checked item; TagBoolean of
						// the chosen item becomes the new state.
						listPage.Init(PRINERAStringConst.ArrayActiveStateOutput, _deviceMarkerParam.ActiveStateOutput, cell.NameCell, string.Empty);
						listPage.changeCheckItem = delegate (NameCheck nameCheck)
						{
							_deviceMarkerParam.NeedUpdateAdd(cell.bUpdate);
							_deviceMarkerParam.ActiveStateOutput = nameCheck.TagBoolean;
							// Shows the numeric tag, matching the 0 or 1 text the cell is rebuilt
							// with when the sub-page opens.
							configurationCellActiveStateOutput = subPage.UpdateValueCell(cell, nameCheck.Tag.ToString());
						};
						break;
					case ConfigurationCellType.PARAM_OUT_RANGE_LEVEL_UP:
						//выбор Верхний порог						
						entryAnglePage = new EditEntryPage();
						entryAnglePage.changeEntryItem = delegate (string newTag)
						{
							// Text that does not parse as a short, or falls outside 0 to 180, is
							// rejected: "200" and "-5" fail, "90" passes.
							if (short.TryParse(newTag, out short level))
							{
								// Same 0 to 180 range as the lower threshold below.
								if (0 <= level && level <= 180)
								{
									_deviceMarkerParam.NeedUpdateAdd(cell.bUpdate);
									_deviceMarkerParam.LevelUp = level;
									configurationCellLevelUp = subPage.UpdateValueCell(cell, _deviceMarkerParam.LevelUp.ToString());
									return true;
								}
								else
								{
									return false;
								}
							}
							else
							{
								return false;
							}
						};
                        string[] info = new string[] { AGResourcesTkam.StringOutRangeUpperThresholdDesc, PrineraUtility.SPACE_STR, AGResourcesTkam.StringThresholdValueDesc};
                        // The limit 3 fits the longest valid value, "180".
                        entryAnglePage.Init(
							_deviceMarkerParam.LevelUp.ToString(),
							Keyboard.Numeric,
							cTextPlaceholderColor,
							string.Empty,
							cell.NameCell,
							null,
							string.Empty,
                            info,
							false,
							3);
						break;
					case ConfigurationCellType.PARAM_OUT_RANGE_LEVEL_DOWN:
						//выбор Нижний порог
						entryAnglePage = new EditEntryPage();
						entryAnglePage.changeEntryItem = delegate (string newTag)
						{
							if (short.TryParse(newTag, out short level))
							{
								if (0 <= level && level <= 180)
								{
									_deviceMarkerParam.NeedUpdateAdd(cell.bUpdate);
									_deviceMarkerParam.LevelDown = level;
									configurationCellLevelDown = subPage.UpdateValueCell(cell, _deviceMarkerParam.LevelDown.ToString());
									return true;
								}
								else
								{
									return false;
								}
							}
							else
							{
								return false;
							}
						};
                        entryAnglePage.Init(
                            _deviceMarkerParam.LevelDown.ToString(),
                            Keyboard.Numeric,
                            cTextPlaceholderColor,
                            string.Empty,
                            cell.NameCell,
                            null,
                            string.Empty,
                            new string[] { AGResourcesTkam.StringOutRangeLowerThresholdDesc, PrineraUtility.SPACE_STR, AGResourcesTkam.StringThresholdValueDesc },
                            false,
                            3);
                        break;
					case ConfigurationCellType.PARAM_SEND_INTERVAL_OUT_RANGE:
						//выбор Интервал отправки за пределами диапазона					
						stepPage = new EditStepperPage();
						string[] infoSendIntergal3600 = new string[]
						{
							AGResourcesTklb.StringSendIntervalOutOfRangeDescLine0,
							AGResourcesTklb.StringSendIntervalOutOfRangeDescLine1,
							PrineraUtility.SPACE_STR,
							AGResourcesTklb.String3600SendTimeMkwl,
							PrineraUtility.SPACE_STR,
							AGResourcesTklb.StringSendIntervalOutOfRangeDescLine2
						};
						// Out-of-range interval runs from 0 to 3600; the stepper keeps the ushort
						// cast lossless.
						stepPage.Init(_deviceMarkerParam.SendIntervalOutRange, cell.NameCell, 0, 3600, infoSendIntergal3600);
						stepPage.changeStepperItem = (int newTag) =>
						{
							_deviceMarkerParam.NeedUpdateAdd(cell.bUpdate);
							_deviceMarkerParam.SendIntervalOutRange = (ushort)newTag;
							configurationCellSendIntervalOutRange = subPage.UpdateValueCell(cell, _deviceMarkerParam.SendIntervalOutRange.ToString());
						};
						break;
				}
				// At most one page is set; a tap on any other cell type pushes nothing.
				if (listPage != null)
				{
					subPage.NavigationPushAsync(listPage);
				}
				else if (entryAnglePage != null)
				{
					subPage.NavigationPushAsync(entryAnglePage);
				}
				else if (stepPage != null)
				{
					subPage.NavigationPushAsync(stepPage);
				}
			};
			// Rebuilt from the current value on every open; Convert.ToInt32 turns true into "1"
			// and false into "0".
			configurationCellActiveStateOutput = new ConfigurationCell(configurationCellActiveStateOutput, Convert.ToInt32(_deviceMarkerParam.ActiveStateOutput).ToString());
			var listConfiguartion = new List<ConfigurationCell>();
			#region Operation Mode
			// Only NotUse hides the threshold and interval cells.
			if (outputMode == DeviceAngleOutputMode.NotUse)
			{
				listConfiguartion.Add(configurationCellActiveStateOutput);
			}
			else
			{
				// Update does not refresh these cells, so they are rebuilt here from the parameter
				// on every open.
				configurationCellLevelUp = new ConfigurationCell(configurationCellLevelUp, _deviceMarkerParam.LevelUp.ToString());
				configurationCellLevelDown = new ConfigurationCell(configurationCellLevelDown, _deviceMarkerParam.LevelDown.ToString());
				configurationCellSendIntervalOutRange = new ConfigurationCell(configurationCellSendIntervalOutRange, _deviceMarkerParam.SendIntervalOutRange.ToString());

                listConfiguartion.Add(configurationCellLevelUp);
				listConfiguartion.Add(configurationCellLevelDown);
				listConfiguartion.Add(configurationCellActiveStateOutput);
				listConfiguartion.Add(configurationCellSendIntervalOutRange);
			}
			#endregion
			// The list order sets the display order: upper, lower, active state, interval.
			subPage.Init(title, listConfiguartion);
			return subPage;
		}

        #endregion
        #region MarkerInputCoordinates
		/// <summary>
		/// Manual entry parses in the current culture with its decimal separator. The paste button
		/// expects "latitude, longitude" in the invariant culture. Values are always shown with six
		/// decimals in the current culture.
		/// </summary>
		private ConfigurationSubPage OpenMarkerInputCoordinates(string title, Color cTextPlaceholderColor)
		{
			// "f6" shows 55.7558 as "55.755800", or "55,755800" where the culture uses a comma.
			string floatFormat = "f6";
			CultureInfo fpForUI = System.Globalization.CultureInfo.CurrentCulture;
			// Used only for clipboard text, so pasted numbers need a dot as the decimal mark
			// regardless of the device language.
			CultureInfo fpParseFromClipboard = System.Globalization.CultureInfo.InvariantCulture;
			System.Globalization.NumberStyles stylesDecimal = System.Globalization.NumberStyles.Number;
			// Typed text is passed through ReplaceSeparator with this separator before parsing
			// with the UI culture.
			string separator = fpForUI.NumberFormat.NumberDecimalSeparator;

			var subPage = new ConfigurationSubPage();
			subPage.ItemTapped = cell =>
			{
				EditEntryPage entryCorePage = null;
				switch (cell.configurationCellType)
				{
					case ConfigurationCellType.PARAM_LAT:
						//ввод координат точки
						entryCorePage = new EditEntryPage();
						entryCorePage.changeEntryItem = delegate (string newTag)
						{
							newTag = newTag.ReplaceSeparator(separator);
							if (double.TryParse(newTag, stylesDecimal, fpForUI, out double lat))
							{
								// Latitude bounds are exclusive, so 90 and -90 are rejected and
								// 89.999999 is accepted.
								if (-90 < lat && lat < 90)
								{
									_deviceMarkerParam.NeedUpdateAdd(cell.bUpdate);
									_deviceMarkerParam.Lat = lat;
									configurationCellLat = subPage.UpdateValueCell(cell, _deviceMarkerParam.Lat.ToString(floatFormat, fpForUI));
									return true;
								}
								else
								{
									return false;
								}
							}
							else
							{
								return false;
							}
						};
						string[] info = new string[] { AGResourcesTklb.StringLatLonInputDesc, PrineraUtility.SPACE_STR, AGResourcesTklb.StringLatitudeDescLine0 };
						// The limit 11 fits a six-decimal value such as "-89.123456" (10
						// characters).
						entryCorePage.Init(
							_deviceMarkerParam.Lat.ToString(floatFormat, fpForUI),
							Keyboard.Numeric,
							cTextPlaceholderColor,
							string.Empty,
							cell.NameCell,
							null,
							string.Empty,
							info,
							false,
							11);
						break;
					case ConfigurationCellType.PARAM_LNG:
						//ввод долготы точки
						entryCorePage = new EditEntryPage();
						entryCorePage.changeEntryItem = delegate (string newTag)
						{
							newTag = newTag.ReplaceSeparator(separator);
							if (double.TryParse(newTag, stylesDecimal, fpForUI, out double lng))
							{
								// Longitude bounds are inclusive, so 180 and -180 are accepted;
								// "-179.123456" is 11 characters and fits the limit.
								if (-180 <= lng && lng <= 180)
								{
									_deviceMarkerParam.NeedUpdateAdd(cell.bUpdate);
									_deviceMarkerParam.Lng = lng;
									configurationCellLng = subPage.UpdateValueCell(cell, _deviceMarkerParam.Lng.ToString(floatFormat, fpForUI));
									return true;
								}
								else
								{
									return false;
								}
							}
							else
							{
								return false;
							}
						};
						string[] infoLng = new string[] { AGResourcesTklb.StringLatLonInputDesc, PrineraUtility.SPACE_STR, AGResourcesTklb.StringLongitudeDescLine0 };
						entryCorePage.Init(
							_deviceMarkerParam.Lng.ToString(floatFormat, fpForUI),
							Keyboard.Numeric,
							cTextPlaceholderColor,
							string.Empty,
							cell.NameCell,
							null,
							string.Empty,
							infoLng,
							false,
							11);
						break;
				}
				if (entryCorePage != null)
				{
					subPage.NavigationPushAsync(entryCorePage);
				}
			};
			// Both cells are rebuilt from the parameter each time the sub-page opens, since Update
			// does not refresh them.
			configurationCellLat = new ConfigurationCell(configurationCellLat, _deviceMarkerParam.Lat.ToString(floatFormat, fpForUI));
			configurationCellLng = new ConfigurationCell(configurationCellLng, _deviceMarkerParam.Lng.ToString(floatFormat, fpForUI));
			var listConfiguartion = new List<ConfigurationCell> { configurationCellLat, configurationCellLng };
			// Adds a paste button; its handler reads the clipboard asynchronously.
			subPage.Init(title, listConfiguartion, AGResourcesTklb.StringPasteFromClipboard.ToUpper(), delegate (BaseEditPage page)
			{
				// The continuation runs on the synchronization context current when the button
				// handler runs, so the cell updates and alerts happen there.
				Clipboard.GetTextAsync().ContinueWith((Task<string> res) =>
				{
					try
					{
						// Result rethrows a failed clipboard read as an exception, which the catch
						// below shows as an alert.
						string text = res.Result;
						if (!string.IsNullOrEmpty(text))
						{
							System.Diagnostics.Trace.WriteLine(text);
							// Exactly one comma is required, so "55.7558, 37.6173" splits into two
							// parts; "55,7558, 37,6173" splits into four and is refused.
							string[] data = text.Split(',');
							if (data != null && data.Length == 2)
							{
								// Both numbers must parse before either value is stored, so a bad
								// second number leaves the latitude unchanged.
								if (double.TryParse(data[0].Trim(), stylesDecimal, fpParseFromClipboard, out double lat) && double.TryParse(data[1].Trim(), stylesDecimal, fpParseFromClipboard, out double lng))
								{
									// Unlike manual entry, pasted values are stored without the
									// range tests; both write codes are flagged and both cells
									// refreshed.
									_deviceMarkerParam.NeedUpdateAdd(configurationCellLat.bUpdate);
									_deviceMarkerParam.Lat = lat;
									configurationCellLat = subPage.UpdateValueCell(configurationCellLat, _deviceMarkerParam.Lat.ToString(floatFormat, fpForUI));
									_deviceMarkerParam.NeedUpdateAdd(configurationCellLng.bUpdate);
									_deviceMarkerParam.Lng = lng;
									configurationCellLng = subPage.UpdateValueCell(configurationCellLng, _deviceMarkerParam.Lng.ToString(floatFormat, fpForUI));
								}
								else
								{
									// The same alert covers a parse failure, a wrong part count
									// and empty clipboard text.
									subPage.ShowAlertDialog(AGResourcesTklb.StringErrorPasteFromClipboard, AGResources.StringError);
								}
							}
							else
							{
								subPage.ShowAlertDialog(AGResourcesTklb.StringErrorPasteFromClipboard, AGResources.StringError);
							}
						}
						else
						{
							subPage.ShowAlertDialog(AGResourcesTklb.StringErrorPasteFromClipboard, AGResources.StringError);
						}
					}
					catch (Exception exc)
					{
						// Any exception, including a failed clipboard read, shows its message in
						// an error alert.
						subPage.ShowAlertDialog(exc.Message, AGResources.StringError);
					}
				}, TaskScheduler.FromCurrentSynchronizationContext());
			});
			// The paste runs asynchronously, so the sub-page is returned before any pasted values
			// arrive.
			return subPage;
		}
		#endregion
	}
}
