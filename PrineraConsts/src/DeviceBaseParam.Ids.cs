/*
 * These are byte ids and field codes kept on DeviceBaseParam: a flat list of event log parameter
 * ids, a Masks enum, and nested code tables for markers and receivers. Some entries are copies of
 * constants from EParamCommonWrite, TKMKConfigConst and TKRDConfigConst rather than literals, so
 * they follow any change in those sources. Many of the numbers also occur among the Consts codes,
 * such as IdTypeAveraging 0x0E and CMD_RD_WR_TYPE_AVERAGING.
 */
namespace PrineraConsts
{
    public partial class DeviceBaseParam
    {
        // Parameter ids of the device event log records.
        public const byte IdParamSerial = 0x00;
        public const byte IdProtocol = 0x01;
        public const byte IdDensity = 0x02;
        public const byte IdTemperature = 0x03;
        public const byte IdPressure = 0x04;
        public const byte IdElectronicAveraging = 0x05;
        public const byte IdValueFilter = 0x06;
        public const byte IdTypeAveraging = 0x0E;
        public const byte IdAdditionalSetting1 = 0x10;
        public const byte IdAdditionalSetting2 = 0x11;
        /// <summary>
        /// 0x12 is 18, the same number as EParamCommonWrite.GetSetPass.
        /// </summary>
        public const byte IdSaveParams = 0x12;
        /// <summary>
        /// These are decimal literals: 23 and 24 are 0x17 and 0x18, the numbers of
        /// CMD_RD_STAT_POWER_BT and CMD_RD_STAT_COMP.
        /// </summary>
        public const byte IdBtPower = 23;
        public const byte IdTemperatureCompensation = 24;
        public const byte IdFormatIndications = 0x1A;
        public const byte IdSetStatic = 0x21;
        public const byte IdManalTransmissionData = 0x22;
        public const byte IdBaudrate = 0x23;
        public const byte IdModeAutoIssue = 0x29;
        public const byte IdConstantError = 0x2A;
        public const byte IdVleocityError = 0x2B;
        public const byte IdIdBt = 0x2C;
        public const byte IdSetSerialNumber = 0x2E;
        public const byte IdParamsSendingAdvertising = 0x30;
        public const byte IdParamsSendingAdvertising2 = 0x35;
        public const byte IdPeriodicSendingAdvertising = 0x36;
        public const byte IdTimePeriodSendingAdvertising = 0x37;
        public const byte IdMode = 0x3A;

        /// <summary>
        /// Masks is a byte enum, so each member needs a cast to byte when compared with a raw field
        /// byte.
        /// </summary>
        public enum Masks : byte
        {
            /// <summary>
            /// This takes the value of EParamCommonWrite.GetSetAirMode, 43, so the mask and the
            /// common air-mode field code always stay equal.
            /// </summary>
            STATE_AIR_SENSOR = EParamCommonWrite.GetSetAirMode,
        }

        /// <summary>
        /// Field codes of the markers (MKWL).
        /// </summary>
        public static class deviceMarkerParam
        {
            /// <summary>
            /// These are the marker codes written as literals; the rest of the class copies
            /// TKMKConfigConst. 56 and 57 have the same numbers as CMD_RD_VOLTAGE and
            /// CMD_RD_ANGLE_VERT, and 54 is 0x36, the number of IdPeriodicSendingAdvertising.
            /// </summary>
            public const byte AVERAGING_TIME = 5;
            public const byte OUT_MODE = 32;
            public const byte LEVEL_UP = 34;
            public const byte LEVEL_DOWN = 36;
            public const byte SEND_INTERVAL = 54;
            public const byte PARAM_VBAT_MV = 56;
            public const byte PARAM_PITCH16 = 57;
            /// <summary>
            /// Each of these equals a TKMKConfigConst constant, so changing a code there changes it
            /// here as well.
            /// </summary>
            public const byte TURN_ACCELEROMETR = TKMKConfigConst.PARAM_TURN_ACCELEROMETER;
            public const byte GROUP = TKMKConfigConst.PARAM_GROUP;
            public const byte POWER = TKMKConfigConst.PARAM_POWER;
            public const byte ADV_FORMAT = TKMKConfigConst.PARAM_ADV_FORMAT;
            public const byte LEGACY_MODE = TKMKConfigConst.PARAM_LEGACY_COMPATIBILITY_MODE;
            public const byte SEND_INTERVAL_MOVE = TKMKConfigConst.PARAM_SEND_INTERVAL_MOVE;
            public const byte SEND_INTERVAL_OUTRANGE = TKMKConfigConst.PARAM_SEND_INTERVAL_OUT_RANGE;
            public const byte PARAM_LATITUDE = TKMKConfigConst.PARAM_LAT;
            public const byte PARAM_LONGITUDE = TKMKConfigConst.PARAM_LNG;
        }

        /// <summary>
        /// Field codes of the receivers (RDWL).
        /// </summary>
        public static class deviceReceiverParam
        {
            /// <summary>
            /// 1 and 2 have the same numbers as CMD_RD_WR_PROTOCOL and CMD_RD_WR_SPEED_BYTE.
            /// </summary>
            public const byte PROTOCOL = 1;
            public const byte PARAM_BAUD = 2;
            /// <summary>
            /// There is a count and a current number for each of the LSWL, AMWL and MKWL families,
            /// and all six are taken from TKRDConfigConst.
            /// </summary>
            public const byte COUNT_LSWL = TKRDConfigConst.PARAM_LSWL_COUNT;
            public const byte CURRENT_COUNT_LSWL = TKRDConfigConst.PARAM_LSWL_CURRENT_NUM;
            public const byte COUNT_AMWL = TKRDConfigConst.PARAM_AMWL_COUNT;
            public const byte CURRENT_COUNT_AMWL = TKRDConfigConst.PARAM_AMWL_CURRENT_NUM;
            public const byte COUNT_MKWL = TKRDConfigConst.PARAM_MKWL_COUNT;
            public const byte CURRENT_COUNT_MKWL = TKRDConfigConst.PARAM_MKWL_CURRENT_NUM;
        }
    }
}
