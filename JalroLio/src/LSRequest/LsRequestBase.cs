/*
 * Maps each device family to the field codes it reads and to the parameter class that decodes the
 * reply. ConfigRequest and RequestMeasuringParam both build their frames through ReadRequest: the
 * config list is the common codes followed by the family's ConfigCodes, while the measuring list
 * is MeasuringCodes alone. ConfigRequest sets isConfigRequest, ParsParam hands that flag to the
 * family parser, and ResetFlags clears it, so for one reply these calls must come in that order.
 * Subclasses override only the code lists and ParsParam; all framing lives in the base.
 */
using System.Collections.Generic;
using System.Linq;
using JalroLio.DevicesParam;
using PrineraConsts;
using static PrineraConsts.DeviceBaseParam;

namespace JalroLio.LSRequest
{
    /// <summary>
    /// Builds the parameter read requests of one device family and parses their replies into that
    /// family's parameter class. The generic instance (numberFW = -1) serves until the first reply
    /// gives the firmware version.
    /// </summary>
    internal class LsRequestBase
    {
        /// <summary>Read the listed fields.</summary>
        internal const byte CMD_READ_PARAM = 0xFB;

        /// <summary>
        /// -1 marks the generic instance; the family constructors store the numberFW they are given
        /// here.
        /// </summary>
        internal int numberFW = -1;
        /// <summary>
        /// Family of the generic instance; each subclass constructor replaces it with its own
        /// prefix.
        /// </summary>
        internal TypePrefixFw prefixFW = TypePrefixFw.PRINERA;
        /// <summary>
        /// Read only by PRINERARequest.MeasuringCodes, which AGLS and LSWL inherit, to append debug
        /// codes.
        /// </summary>
        protected bool _isDebugModeSensor;
        /// <summary>
        /// True from ConfigRequest until ResetFlags; ParsParam passes it on to the parser.
        /// </summary>
        protected bool isConfigRequest;

        /// <summary>Common fields asked for with every configuration read.</summary>
        protected static readonly byte[] ConfigCommonCodes =
        {
            (byte)EParamCommonRespons.VersoinFW, (byte)EParamCommonRespons.GetSerial, (byte)EParamCommonRespons.Status,
            (byte)EParamCommonRespons.DevFlags, (byte)EParamCommonRespons.Temperature, (byte)EParamCommonWrite.GetSetAirMode,
            (byte)EParamCommonWrite.GetSetBtId, (byte)EParamCommonWrite.GetSetPin, (byte)EParamCommonWrite.OptionPRINERAMonitor,
        };

        /// <summary>
        /// Generic builder: it has no family config codes, so its config request asks only for the
        /// common fields, and its replies go to the common parser.
        /// </summary>
        internal LsRequestBase()
        {
        }

        protected LsRequestBase(TypePrefixFw prefixFW, int numberFW, bool isDebugModeSensor)
        {
            this.prefixFW = prefixFW;
            this.numberFW = numberFW;
            _isDebugModeSensor = isDebugModeSensor;
        }

        /// <summary>
        /// Uses the common parser only; each family overrides this with its own parser, passing the
        /// same flag.
        /// </summary>
        internal virtual DeviceBaseParam ParsParam(List<byte> buff, int offset, int len) =>
            DeviceBaseParam.ParsParamBase(buff, offset, len, isConfigRequest);

        /// <summary>
        /// Runs after each reply: the reply to a config request has been handled.
        /// </summary>
        internal void ResetFlags()
        {
            // Without this, the next measuring reply would still be parsed with the config flag
            // set to true.
            isConfigRequest = false;
        }

        internal byte[] ConfigRequest()
        {
            // The flag is set before the frame is built, so it is already true when the reply
            // reaches ParsParam.
            isConfigRequest = true;
            // The common codes come first, so they lead the reply's field order. For LSWL, 9
            // common plus 11 family codes make 20 codes and a 29-byte request.
            return ReadRequest(CMD_READ_PARAM, ConfigCommonCodes.Concat(ConfigCodes()).ToArray());
        }

        /// <summary>
        /// Leaves isConfigRequest as it is, so the reply is parsed with whatever the flag holds,
        /// which is false after ResetFlags.
        /// </summary>
        internal byte[] RequestMeasuringParam() => ReadRequest(CMD_READ_PARAM, MeasuringCodes());

        /// <summary>
        /// Empty by default, so a family with nothing to add sends only the common fields.
        /// </summary>
        protected virtual byte[] ConfigCodes() => [];

        /// <summary>
        /// Default measuring set: status and temperature only.
        /// </summary>
        protected virtual byte[] MeasuringCodes() => [(byte)EParamCommonRespons.Status, (byte)EParamCommonRespons.Temperature];

        /// <summary>
        /// Read request layout, little-endian:
        /// [0..1] total length incl. CRC, [2..5] time 0, [6] 0x82, [7] command, [8..] one code per field
        /// to read, [last] CRC_1wire of all bytes before it.
        /// The reply (type = command) holds code + value of each asked field the device has, in the
        /// asked order.
        /// </summary>
        internal static byte[] ReadRequest(byte command, params byte[] codes)
        {
            // Nine fixed bytes, eight before the codes plus the CRC; three codes give 12 bytes, so
            // bytes 0..1 become 12, 0.
            var request = new byte[9 + codes.Length];
            // The length is split into a low and a high byte; a frame of 256 bytes or more gives a
            // non-zero high byte.
            request[0] = (byte)(request.Length & 0xFF);
            request[1] = (byte)(request.Length >> 8);
            // Bytes 2..5 keep the array's default zero, which is the time field of 0.
            request[6] = 0x82;
            request[7] = command;
            codes.CopyTo(request, 8);
            // The CRC covers every byte before the last one; in a 12-byte frame, bytes 0..10 go
            // into byte 11.
            request[^1] = PRINERAConfigConst.CRC_1wire(request, 0, request.Length - 1);
            return request;
        }
    }

    /// <summary>
    /// Fuel level sensors with a wired output (PRINERA firmware).
    /// </summary>
    internal class PRINERARequest : LsRequestBase
    {
        /// <summary>
        /// Entry for the PRINERA family; the protected constructor lets AGLS and LSWL reuse these
        /// lists under their own prefix.
        /// </summary>
        internal PRINERARequest(int numberFW, bool isDebugModeSensor) : this(TypePrefixFw.PRINERA, numberFW, isDebugModeSensor)
        {
        }

        protected PRINERARequest(TypePrefixFw prefixFW, int numberFW, bool isDebugModeSensor) : base(prefixFW, numberFW, isDebugModeSensor)
        {
        }

        /// <summary>
        /// Replies from this family and its subclasses are decoded by DeviceLlsParam.
        /// </summary>
        internal override DeviceBaseParam ParsParam(List<byte> buff, int offset, int len) =>
            DeviceLlsParam.ParsParam(buff, offset, len, isConfigRequest);

        /// <summary>
        /// The wired-output settings (address, protocol, speed, output format) appear here but not
        /// in the LSWL list.
        /// </summary>
        protected override byte[] ConfigCodes() =>
        [
            Consts.CMD_RD_WR_ADDR, Consts.CMD_RD_WR_PROTOCOL, Consts.CMD_RD_WR_SPEED_BYTE, Consts.CMD_RD_WR_FULLTANK,
            Consts.CMD_RD_WR_EMPTY, Consts.CMD_RD_WR_TYPE_AVERAGING, Consts.CMD_RD_WR_AVERAGE_TIME, Consts.CMD_RD_WR_OUT_FORMAT,
            Consts.CMD_RD_WR_OUT_FREQ_MODE, Consts.CMD_RD_WR_RANGE_OUT, Consts.CMD_RD_WR_FLOAT_FULLTANK, Consts.CMD_RD_WR_FLOAT_EMPTY,
            Consts.CMD_RD_WR_AUTO_TARE_PARAMS, Consts.CMD_RD_WR_AUTO_TARE_START, Consts.CMD_RD_WR_AUTO_ISSUE, Consts.CMD_RD_WR_RANGE_MA,
            Consts.CMD_RD_STAT_COMP, Consts.CMD_RD_STAT_POWER_BT, Consts.CMD_RD_FREQ,
        ];

        protected override byte[] MeasuringCodes()
        {
            // Base list of 11 codes, sent whether or not debug mode is on.
            byte[] codes =
            [
                (byte)EParamCommonRespons.Status, (byte)EParamCommonRespons.Temperature, Consts.CMD_RD_LEVEL_TANK,
                Consts.CMD_RD_FREQ, Consts.CMD_RD_OUT_FREQ, Consts.CMD_RD_VOLTAGE, Consts.CMD_RD_ANGLE_VERT, Consts.CMD_RD_ROLL,
                Consts.CMD_RD_TANGAGE, Consts.CMD_RD_WR_AUTO_TARE_START, Consts.CMD_RD_WR_ERR,
            ];
            if (!_isDebugModeSensor) return codes;
            // Debug mode appends four codes after the base ones, giving 15, and the base fields
            // keep their order in the reply.
            return [.. codes, Consts.CMD_RD_FREQ_NOT_COMP, Consts.CMD_RD_FREQ_AVARAGE, Consts.CMD_RD_AUTO_TARE_PARAM_IMP, Consts.CMD_RD_WR_PERFORMANCE_PULSE];
        }
    }

    /// <summary>
    /// Same lists and parser as PRINERA; only the prefix differs.
    /// </summary>
    internal class AGLSRequest : PRINERARequest
    {
        internal AGLSRequest(int numberFW, bool isDebugModeSensor) : base(TypePrefixFw.AGLS, numberFW, isDebugModeSensor)
        {
        }
    }

    /// <summary>
    /// Wireless fuel level sensors: no wired output, but send/measure intervals and the
    /// accelerometer.
    /// </summary>
    internal class LSWLRequest : PRINERARequest
    {
        internal LSWLRequest(int numberFW, bool isDebugModeSensor) : base(TypePrefixFw.LSWL, numberFW, isDebugModeSensor)
        {
        }

        /// <summary>
        /// Overrides only the config list; the measuring codes, debug extras included, and the
        /// DeviceLlsParam parser come from PRINERARequest.
        /// </summary>
        protected override byte[] ConfigCodes() =>
        [
            Consts.CMD_RD_WR_FULLTANK, Consts.CMD_RD_WR_EMPTY, Consts.CMD_RD_WR_TYPE_AVERAGING, Consts.CMD_RD_WR_AVERAGE_TIME,
            Consts.CMD_RD_WR_RANGE_MA, Consts.CMD_RD_WR_AS_SEND_INTERVAL, Consts.CMD_RD_WR_AS_MEASUREMENT_INTERVAL,
            Consts.CMD_RD_WR_BM_ACTIVATE, Consts.CMD_RD_WR_AUTO_TARE_PARAMS, Consts.CMD_RD_WR_AUTO_TARE_START, Consts.CMD_RD_FREQ,
        ];
    }

    /// <summary>
    /// Derives from the base, not from PRINERARequest, so the debug flag adds no codes here.
    /// </summary>
    internal class AMWLRequest : LsRequestBase
    {
        internal AMWLRequest(int numberFW, bool isDebugModeSensor) : base(TypePrefixFw.AMWL, numberFW, isDebugModeSensor)
        {
        }

        /// <summary>
        /// Replies are decoded by DeviceAngleParam.
        /// </summary>
        internal override DeviceBaseParam ParsParam(List<byte> buff, int offset, int len) =>
            DeviceAngleParam.ParsParam(buff, offset, len, isConfigRequest);

        protected override byte[] ConfigCodes() =>
        [
            TKAMConfigConst.PARAM_OUTPUT_MODE_1, TKAMConfigConst.PARAM_OUTPUT_MODE_2,
            TKAMConfigConst.PARAM_LEVEL_UP_1, TKAMConfigConst.PARAM_LEVEL_UP_2, TKAMConfigConst.PARAM_LEVEL_DOWN_1, TKAMConfigConst.PARAM_LEVEL_DOWN_2,
            TKAMConfigConst.PARAM_DELAY_BEGIN_1, TKAMConfigConst.PARAM_DELAY_BEGIN_2, TKAMConfigConst.PARAM_DELAY_END_1, TKAMConfigConst.PARAM_DELAY_END_2,
            (byte)ETypeGosPassword.LEVEL_ZERO,
        ];

        protected override byte[] MeasuringCodes() =>
        [
            (byte)EParamCommonRespons.Status, (byte)EParamCommonRespons.Temperature, 30, 31, 56, 57, TKAMConfigConst.PARAM_VIBRATION, 27,
        ];
    }

    /// <summary>
    /// Marker family; like AMWL, it adds no debug codes.
    /// </summary>
    internal class MKWLRequest : LsRequestBase
    {
        internal MKWLRequest(int numberFW, bool isDebugModeSensor) : base(TypePrefixFw.MKWL, numberFW, isDebugModeSensor)
        {
        }

        /// <summary>
        /// Replies are decoded by DeviceMarkerParam.
        /// </summary>
        internal override DeviceBaseParam ParsParam(List<byte> buff, int offset, int len) =>
            DeviceMarkerParam.ParsParam(buff, offset, len, isConfigRequest);

        protected override byte[] ConfigCodes() =>
        [
            deviceMarkerParam.SEND_INTERVAL, deviceMarkerParam.GROUP, deviceMarkerParam.POWER, deviceMarkerParam.ADV_FORMAT,
            deviceMarkerParam.LEGACY_MODE, deviceMarkerParam.TURN_ACCELEROMETR, deviceMarkerParam.SEND_INTERVAL_MOVE,
            deviceMarkerParam.SEND_INTERVAL_OUTRANGE, deviceMarkerParam.AVERAGING_TIME, deviceMarkerParam.OUT_MODE,
            deviceMarkerParam.LEVEL_UP, deviceMarkerParam.LEVEL_DOWN, deviceMarkerParam.PARAM_LATITUDE, deviceMarkerParam.PARAM_LONGITUDE,
        ];

        /// <summary>
        /// A fixed list of four codes for each measuring read.
        /// </summary>
        protected override byte[] MeasuringCodes() =>
        [
            (byte)EParamCommonRespons.Status, (byte)EParamCommonRespons.Temperature, deviceMarkerParam.PARAM_VBAT_MV, deviceMarkerParam.PARAM_PITCH16,
        ];
    }

    /// <summary>
    /// Receiver family; its config list includes the COUNT_ and CURRENT_COUNT_ codes for LSWL, AMWL
    /// and MKWL.
    /// </summary>
    internal class RDWLRequest : LsRequestBase
    {
        internal RDWLRequest(int numberFW, bool isDebugModeSensor) : base(TypePrefixFw.RDWL, numberFW, isDebugModeSensor)
        {
        }

        /// <summary>
        /// Replies are decoded by DeviceReceiverParam.
        /// </summary>
        internal override DeviceBaseParam ParsParam(List<byte> buff, int offset, int len) =>
            DeviceReceiverParam.ParsParam(buff, offset, len, isConfigRequest);

        protected override byte[] ConfigCodes() =>
        [
            deviceReceiverParam.PARAM_BAUD, deviceReceiverParam.PROTOCOL, TKRDConfigConst.PARAM_BOOL_PARAM, TKRDConfigConst.PARAM_LED_SETTINGS,
            TKRDConfigConst.PARAM_MKWL_SETTINGS, TKRDConfigConst.PARAM_NET_ADDR_MKWL, TKRDConfigConst.PARAM_LOGIC_IN_SETTING,
            TKRDConfigConst.PARAM_LOGIC_OUT_SETTING, TKRDConfigConst.PARAM_LOGIC_OUT_MKWL_DEF_FIX_DELAY,
            deviceReceiverParam.COUNT_LSWL, deviceReceiverParam.CURRENT_COUNT_LSWL, deviceReceiverParam.COUNT_AMWL,
            deviceReceiverParam.CURRENT_COUNT_AMWL, deviceReceiverParam.COUNT_MKWL, deviceReceiverParam.CURRENT_COUNT_MKWL,
        ];

        /// <summary>
        /// Measuring reads repeat the three CURRENT_COUNT_ codes, so those values refresh without a
        /// full config read.
        /// </summary>
        protected override byte[] MeasuringCodes() =>
        [
            (byte)EParamCommonRespons.Status, (byte)EParamCommonRespons.Temperature, deviceReceiverParam.CURRENT_COUNT_LSWL,
            deviceReceiverParam.CURRENT_COUNT_AMWL, deviceReceiverParam.CURRENT_COUNT_MKWL,
        ];
    }
}
