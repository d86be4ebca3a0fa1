/*
 * Models a level sensor's settings and live readings, and converts them to and from a byte stream
 * of records, each a one-byte code followed by a value stored least significant byte first.
 * ParsParam builds a fresh instance from a received buffer and notes every code it met.
 * WriteParamExt sends only the codes listed in the inherited _bytesNeedUpdate list, and
 * SetBlockSizeExt sizes the buffer for that same set beforehand, so the two must agree code for
 * code. CheckPacket then walks the device's echo and succeeds only when every pending code came
 * back with the value held here. The SetOnly methods narrow the pending list to a single record,
 * while EqualsParam and CloneParam compare and copy the whole field set on top of the base class.
 */
using PrineraConsts;
using System.Collections.Generic;
using System;
namespace JalroLio.DevicesParam
{
    /// <summary>
    /// The members take the implicit values 0 to 4. That number is the byte sent and echoed for the
    /// auto-tare state record: WriteParamExt casts to it, CheckPacket compares with it and
    /// ParsParam casts back from it. Reordering or inserting members therefore changes what goes
    /// over the wire.
    /// </summary>
    public enum StateAutotareEnum
    {
        /// <summary>
        /// Пользователем не выбран автоадаптивный процесс, понадобится выполнить ручную таракировку
        /// </summary> 
        NONE,
        /// <summary>
        /// Запущенный автоадаптивный процесс
        /// </summary> 
        IN_PROGRESS,
        /// <summary>
        /// Сведение в ноль 
        /// </summary>
        MOVE_TO_ZERO,
        /// <summary>
        /// Фиксация значения в полном баке
        /// </summary>
        FIXED_VALUE_FULL_TANK,
        /// <summary>
        /// Фиксация значения в пустом баке
        /// </summary>         
        FIXED_VALUE_EMPTY_TANK,
    };

    /// <summary>
    /// модель параметров для Lls
    /// </summary>
    public class DeviceLlsParam : DeviceBaseParam
    {
        /// <summary>
        /// Codes of the wireless sensor's settings cells: each is the code of the field it writes.
        /// </summary>
        public enum IndexLLSParameters : byte
        {
            /// <summary>
            /// Each member reuses a record code, so a cell value can stand wherever a record code
            /// byte is expected. Every referenced constant has to fit in a byte for the enum's byte
            /// base type to accept it.
            /// </summary>
            FULL_TANK_OFFSET = Consts.CMD_RD_WR_FULLTANK,
            EMPTY_TANK_OFFSET = Consts.CMD_RD_WR_EMPTY,
            AVERAGING_OFFSET = Consts.CMD_RD_WR_AVERAGE_TIME,
            RANGE_OFFSET = Consts.CMD_RD_WR_RANGE_MA,
            ACC_ACTIVATE_OFFSET = Consts.CMD_RD_WR_BM_ACTIVATE,
            /// <summary>
            /// The last four members take their values from EParamCommonWrite instead of the sensor
            /// record constants, so they follow whatever that type defines.
            /// </summary>
            PASSWORD_OFFSET = EParamCommonWrite.GetSetPass,
            BTID_OFFSET = EParamCommonWrite.GetSetBtId,
            PIN_OFFSET = EParamCommonWrite.GetSetPin,
            PIN_ENABLED_OFFSET = EParamCommonWrite.OptionPRINERAMonitor,
        }

        // Параметры автоадаптивного алгоритма
        private AutoTareParam autoTareParam;

        public uint fullTank;                 // Частота в полном баке
        /// <summary>
        /// Starts at 0xFF, so an instance built from a buffer with no address record keeps 0xFF,
        /// and EqualsParam and CheckPacket compare against that value.
        /// </summary>
        public byte addr = 0XFF;              // Адрес устройства
        public byte statTermComp;             // Статус тремокоррекции
        public byte outFormat;                // Формат выходных данных
        public byte statPowerBt;              // Статус автовыключения Bt
        public byte protocol;                 // Номер протокола
        public byte outFreqMode;              // Режим формирования выходной частоты
        public uint baudRate;                 // Скорость RS
        public uint emptyTank;                // Пустой бак
        public short tangage;                 // Тангаж
        public short roll;                    // Крен
        public short AngleVert;               // Угол от вертикали            
        public ushort AveragingTime;            // Время усреднения
        public uint rawFreq;                  // Сырая частота
        public byte rangeOut;                 // Диапазон выходного сигнала
        public int levelTank;                 // Уровени в баке
        public int outFreq;                   // Частота выходного сигнала
        public byte typeAveraging;            // Тип частотного усреднения
        public int freqFullTank;              // Параметрвы NormFreqFloat
        public int freqEmptyTank;             // Параметрвы NormFreqFloat
        public uint rawFreqNotComp;           // Частота без термокомпенсации для проверки тремо в Левл 6
        public uint rawFreqAver;              // Частота без термокомпенсации для проверки тремо в Левл 6       
        /// <summary>
        /// ParsParam casts the raw byte without a range check, so a byte above 4 is kept as an
        /// unnamed enum value.
        /// </summary>
        public StateAutotareEnum stateAutotareEnum;   // Состояние АТ      
        /// <summary>
        /// ParsParam sets this only when the third byte after the state code is exactly 1; any
        /// other value reads as false.
        /// </summary>
        public bool IsPump;                   // Фиксация если на насосе Statf.F_Job
        public byte CountPointsPassed;        // Используется для отладки                      
        public uint countImp;                 // Используется только для чтения                  
        public uint perfomancePulse;          // Импл/лит, пересчитываем по объему бака
        public byte modeAutoIssue;            // Режим автовыдачи
        /// <summary>
        /// Only three bytes carry this on the wire, so values from 0 to 0xFFFFFF round-trip through
        /// WriteParamExt and ParsParam; higher bits are dropped when writing.
        /// </summary>
        public int intervalIssue;             // Интервал автовыдачи
        /// <summary>
        /// In the range record this value takes bytes 3–4, after rangeOutFull in bytes 1–2.
        /// </summary>
        public ushort rangeOutEmpty;          // Диапазон выходного сигнала (мА)
        public ushort rangeOutFull;           // Диапазон выходного сигнала (мА)

        /// <summary>
        /// Two-byte little-endian value under the send-interval record, read, written and verified
        /// like the other 16-bit settings.
        /// </summary>
        public ushort SendIntervalGaltevio;
        public ushort MeasureIntervalGaltevio;
        /// <summary>
        /// Filled only by ParsParam from the voltage record; neither WriteParamExt nor CheckPacket
        /// has a case for that code.
        /// </summary>
        public ushort VbatMv;
        /// <summary>
        /// Sent as 1 or 0. It is read back with Convert.ToBoolean, so any nonzero byte counts as
        /// true.
        /// </summary>
        public bool AccActivate;

        /// <summary>
        /// Bit field read from the error record. The three properties below test bits 0, 1 and 2,
        /// and nothing here writes the field back to the device.
        /// </summary>
        public uint ErrCodes;

        /// <summary>
        /// Example: ErrCodes 5 (binary 101) makes IsFlashErr and IsNfcErr true and IsAccErr false.
        /// </summary>
        public bool IsFlashErr => (ErrCodes & 1) != 0;
        public bool IsAccErr => (ErrCodes & 2) != 0;
        public bool IsNfcErr => (ErrCodes & 4) != 0;

        /// <summary>
        /// Tests bits 4 and 5 of the base status word. Status 0x20 gives (0x20 &gt;&gt; 4) &amp; 3
        /// = 2, so the result is true; status 0x0F gives 0, so it is false.
        /// </summary>
        public bool IsStableStatus => ((status >> 4) & 3) != 0;    // если 0, мигает по сырым
        /// <summary>
        /// Shift binds tighter than &amp;, so this takes bits 16–23 and reinterprets them as a
        /// signed byte. Status 0x00FF0000 gives -1, and 0x00050000 gives 5.
        /// </summary>
        public sbyte DeviceError => (sbyte)(status >> 16 & 0xFF);    // Ошибка
        /// <summary>
        /// Bit 1 (mask 2) and, below, bit 2 (mask 4) of status; status 6 sets both.
        /// </summary>
        public bool TaringProcessStarted => (status & 2) == 2;
        public bool NeedReadFinishedCalibrationTable => (status & 4) == 4;

        /// <summary>
        /// Verifies a device echo after a write. It returns true only when every code in
        /// _bytesNeedUpdate appears between startOffset and startOffset + len carrying the same
        /// value this instance holds. Each code WriteParamExt can emit has a matching case here.
        /// </summary>
        public override bool CheckPacket(IList<byte> buff, int startOffset, int len)
        {
            // Works on a copy, so the pending list itself is left intact. A code is crossed off
            // when its record matches, and a code that never comes back keeps the result false.
            // Remove drops one occurrence at a time, so a code listed twice needs two matching
            // records.
            List<byte> verifiedParam = new List<byte>(_bytesNeedUpdate);
            int current = startOffset;
            // Every pass must move current forward, either in the base check or in a case below;
            // otherwise the loop would not end.
            while (current - startOffset < len)
            {
                // Records common to all devices are tried first. A true result skips the switch,
                // and current is passed by ref so the base check can step past the record it
                // handled.
                if (CheckPacketBase(buff, ref current, verifiedParam))
                {
                    continue;
                }

                // The first byte of a record is its code, and the value starts at current + 1.
                switch (buff[current])
                {
                    case Consts.CMD_RD_WR_ADDR:
                        if (addr == buff[current + 1]) { verifiedParam.Remove(Consts.CMD_RD_WR_ADDR); }
                        // The step uses the same LengthCmd entry as SetBlockSizeExt and
                        // WriteParamExt, so the three methods stay aligned on record length.
                        current += LengthCmd.CMD_RD_WR_ADDR;
                        break;

                    // full tank, Полный бак
                    case Consts.CMD_RD_WR_FULLTANK:
                        // The four bytes are assembled least significant first: 0x10 0x27 0x00
                        // 0x00 gives 0x2710 = 10000, the same order WriteParamExt produces.
                        if (fullTank == (buff[current + 4] << 24) + (buff[current + 3] << 16) + (buff[current + 2] << 8) + buff[current + 1])
                            verifiedParam.Remove(Consts.CMD_RD_WR_FULLTANK);
                        current += LengthCmd.CMD_RD_WR_FULLTANK;
                        break;

                    // Empty tank, Пустой бак
                    case Consts.CMD_RD_WR_EMPTY:
                        if (emptyTank == (buff[current + 4] << 24) + (buff[current + 3] << 16) + (buff[current + 2] << 8) + buff[current + 1])
                            verifiedParam.Remove(Consts.CMD_RD_WR_EMPTY);
                        current += LengthCmd.CMD_RD_WR_EMPTY;
                        break;

                    // Скорость RS
                    case Consts.CMD_RD_WR_SPEED_BYTE:
                        // The baud rate echo uses the same four-byte little-endian layout as the
                        // tank values.
                        if (baudRate == (buff[current + 4] << 24) + (buff[current + 3] << 16) + (buff[current + 2] << 8) + buff[current + 1])
                            verifiedParam.Remove(Consts.CMD_RD_WR_SPEED_BYTE);
                        current += LengthCmd.CMD_RD_WR_SPEED_BYTE;
                        break;

                    // protocol
                    case Consts.CMD_RD_WR_PROTOCOL:
                        if (protocol == buff[current + 1]) { verifiedParam.Remove(Consts.CMD_RD_WR_PROTOCOL); }
                        current += LengthCmd.CMD_RD_WR_PROTOCOL;
                        break;

                    // type averaging
                    case Consts.CMD_RD_WR_TYPE_AVERAGING:
                        if (typeAveraging == buff[current + 1]) { verifiedParam.Remove(Consts.CMD_RD_WR_TYPE_AVERAGING); }
                        current += LengthCmd.CMD_RD_WR_TYPE_AVERAGING;
                        break;

                    // average time
                    case Consts.CMD_RD_WR_AVERAGE_TIME:
                        // The base helper does both the comparison and the advance, taking current
                        // by ref, so this case has no step of its own.
                        CheckParamInMainArray(verifiedParam, buff, ref current, Consts.CMD_RD_WR_AVERAGE_TIME, AveragingTime);
                        break;

                    case Consts.CMD_RD_WR_OUT_FORMAT:
                        if (outFormat == buff[current + 1]) { verifiedParam.Remove(Consts.CMD_RD_WR_OUT_FORMAT); }
                        current += LengthCmd.CMD_RD_WR_OUT_FORMAT;
                        break;

                    case Consts.CMD_RD_WR_OUT_FREQ_MODE:
                        if (outFreqMode == buff[current + 1]) { verifiedParam.Remove(Consts.CMD_RD_WR_OUT_FREQ_MODE); }
                        current += LengthCmd.CMD_RD_WR_OUT_FREQ_MODE;
                        break;

                    case Consts.CMD_RD_WR_RANGE_OUT:
                        if (rangeOut == buff[current + 1]) { verifiedParam.Remove(Consts.CMD_RD_WR_RANGE_OUT); }
                        current += LengthCmd.CMD_RD_WR_RANGE_OUT;
                        break;

                    // Параметрвы NormFreqFloat 
                    case Consts.CMD_RD_WR_FLOAT_FULLTANK:
                        // Only two bytes are echoed, so freqFullTank must lie within 0..65535 to
                        // match.
                        if (freqFullTank == (buff[current + 2] << 8) + buff[current + 1]) { verifiedParam.Remove(Consts.CMD_RD_WR_FLOAT_FULLTANK); }
                        current += LengthCmd.CMD_RD_WR_FLOAT_FULLTANK;
                        break;

                    case Consts.CMD_RD_WR_FLOAT_EMPTY:
                        if (freqEmptyTank == (buff[current + 2] << 8) + buff[current + 1]) { verifiedParam.Remove(Consts.CMD_RD_WR_FLOAT_EMPTY); }
                        current += LengthCmd.CMD_RD_WR_FLOAT_EMPTY;
                        break;

                    case Consts.CMD_RD_WR_AUTO_TARE_PARAMS:
                        // The comparison is handed to AutoTareParam at the record start. With no
                        // AutoTareParam held, this code can never be cleared.
                        if (autoTareParam is not null && autoTareParam.CheckPacket(buff, current)) { verifiedParam.Remove(Consts.CMD_RD_WR_AUTO_TARE_PARAMS); }
                        current += LengthCmd.CMD_RD_WR_AUTO_TARE_PARAMS;
                        break;

                    // Начать автоадаптацию
                    case Consts.CMD_RD_WR_AUTO_TARE_START:
                        // Only the state byte is compared. The point count and pump bytes that
                        // ParsParam reads from this record are ignored here.
                        if ((int)stateAutotareEnum == (int)buff[current + 1]) { verifiedParam.Remove(Consts.CMD_RD_WR_AUTO_TARE_START); }
                        current += LengthCmd.CMD_RD_WR_AUTO_TARE_START;
                        break;

                    // Режим автовыдачи
                    case Consts.CMD_RD_WR_AUTO_ISSUE:
                        // The mode sits in byte 4 and the interval in bytes 1–3, and both must
                        // match. For example, 0x3C 0x00 0x00 0x01 matches intervalIssue 60 with
                        // modeAutoIssue 1.
                        if (modeAutoIssue == buff[current + 4] && intervalIssue == (buff[current + 3] << 16) + (buff[current + 2] << 8) + buff[current + 1])
                        { verifiedParam.Remove(Consts.CMD_RD_WR_AUTO_ISSUE); }
                        current += LengthCmd.CMD_RD_WR_AUTO_ISSUE;
                        break;

                    // Диапазон уровня
                    case Consts.CMD_RD_WR_RANGE_MA:
                        // The full value comes first in bytes 1–2, then the empty value in bytes
                        // 3–4, mirroring WriteParamExt.
                        if (rangeOutFull == (buff[current + 2] << 8) + buff[current + 1] && rangeOutEmpty == (buff[current + 4] << 8) + buff[current + 3])
                        { verifiedParam.Remove(Consts.CMD_RD_WR_RANGE_MA); }
                        current += LengthCmd.CMD_RD_WR_RANGE_MA;
                        break;

                    case Consts.CMD_RD_WR_AS_SEND_INTERVAL:
                        // Both Galtevio intervals are compared as unsigned 16-bit values built
                        // from the two bytes after the code.
                        if (SendIntervalGaltevio == (buff[current + 2] << 8) + buff[current + 1]) { verifiedParam.Remove(Consts.CMD_RD_WR_AS_SEND_INTERVAL); }
                        current += LengthCmd.CMD_RD_WR_AS_SEND_INTERVAL;
                        break;

                    case Consts.CMD_RD_WR_AS_MEASUREMENT_INTERVAL:
                        if (MeasureIntervalGaltevio == (buff[current + 2] << 8) + buff[current + 1]) { verifiedParam.Remove(Consts.CMD_RD_WR_AS_MEASUREMENT_INTERVAL); }
                        current += LengthCmd.CMD_RD_WR_AS_MEASUREMENT_INTERVAL;
                        break;

                    case Consts.CMD_RD_WR_BM_ACTIVATE:
                        // Convert.ToBoolean turns any nonzero echo byte into true, so an echo of 2
                        // still matches AccActivate true.
                        if (AccActivate == Convert.ToBoolean(buff[current + 1])) { verifiedParam.Remove(Consts.CMD_RD_WR_BM_ACTIVATE); }
                        current += LengthCmd.CMD_RD_WR_BM_ACTIVATE;
                        break;

                    default:
                        // An unknown code ends the scan. Adding len pushes current past
                        // startOffset + len, so any later records are not looked at and their
                        // codes stay on the list.
                        current += len;
                        break;
                }
            }
            // An empty pending list gives true even when the buffer holds nothing.
            return verifiedParam.Count == 0;
        }

        /// <summary>
        /// Builds a new instance from a received buffer, filling only the fields whose codes appear
        /// and leaving the rest at their defaults (addr stays 0xFF). Every code met is gathered in
        /// a list stored as _bytesNeedUpdatePars.
        /// </summary>
        public static DeviceLlsParam ParsParam(IList<byte> buff, int startOffset, int len, bool isConfigRequest)
        {
            int current = startOffset;
            // Receives each code as its record is read; NeedUpdateAdd, from the base class, is the
            // only place it grows.
            List<byte> bytesNeedUpdate = new List<byte>();
            DeviceLlsParam deviceLlsParam = new DeviceLlsParam();

            // Set before the loop, so the flag is already in place while the base parser runs on
            // this instance.
            deviceLlsParam._isConfigRequest = isConfigRequest;

            while (current - startOffset < len)
            {
                // Shared records go to the base parser first. On true the switch is skipped, so
                // the base parser is relied on to have moved current past its record.
                if (deviceLlsParam.ParsParamBase(bytesNeedUpdate, buff, ref current))
                {
                    continue;
                }
                switch (buff[current])
                {
                    // Stat Ter Comp
                    case Consts.CMD_RD_STAT_COMP:
                        // Read-only status byte. The record is two bytes long, so current moves by
                        // a literal 2 instead of a LengthCmd entry.
                        deviceLlsParam.statTermComp = buff[current + 1];
                        current += 2;
                        NeedUpdateAdd(bytesNeedUpdate, Consts.CMD_RD_STAT_COMP);
                        break;

                    // format vivoda
                    case Consts.CMD_RD_WR_OUT_FORMAT:
                        deviceLlsParam.outFormat = buff[current + 1];
                        // Writable single-byte settings advance by their LengthCmd entry, the same
                        // length SetBlockSizeExt counts for them.
                        current += LengthCmd.CMD_RD_WR_OUT_FORMAT;
                        NeedUpdateAdd(bytesNeedUpdate, Consts.CMD_RD_WR_OUT_FORMAT);
                        break;

                    // Stat Power BT
                    case Consts.CMD_RD_STAT_POWER_BT:
                        deviceLlsParam.statPowerBt = buff[current + 1];
                        current += 2;
                        NeedUpdateAdd(bytesNeedUpdate, Consts.CMD_RD_STAT_POWER_BT);
                        break;

                    // address
                    case Consts.CMD_RD_WR_ADDR:
                        deviceLlsParam.addr = buff[current + 1];
                        current += LengthCmd.CMD_RD_WR_ADDR;
                        NeedUpdateAdd(bytesNeedUpdate, Consts.CMD_RD_WR_ADDR);
                        break;

                    // protocol
                    case Consts.CMD_RD_WR_PROTOCOL:
                        deviceLlsParam.protocol = buff[current + 1];
                        current += LengthCmd.CMD_RD_WR_PROTOCOL;
                        NeedUpdateAdd(bytesNeedUpdate, Consts.CMD_RD_WR_PROTOCOL);
                        break;

                    // Режим формирования выходного сигнала
                    case Consts.CMD_RD_WR_OUT_FREQ_MODE:
                        deviceLlsParam.outFreqMode = buff[current + 1];
                        current += LengthCmd.CMD_RD_WR_OUT_FREQ_MODE;
                        NeedUpdateAdd(bytesNeedUpdate, Consts.CMD_RD_WR_OUT_FREQ_MODE);
                        break;

                    // speed RS
                    case Consts.CMD_RD_WR_SPEED_BYTE:
                        // Each shifted byte is cast to uint before summing. In unchecked
                        // arithmetic, a top byte of 0x80 or more still yields a large positive
                        // value, for example 0x80 0x00 0x00 0x00 from the top down gives
                        // 0x80000000.
                        deviceLlsParam.baudRate = (uint)(buff[current + 4] << 24) + (uint)(buff[current + 3] << 16) + (uint)(buff[current + 2] << 8) + buff[current + 1];
                        current += LengthCmd.CMD_RD_WR_SPEED_BYTE;
                        NeedUpdateAdd(bytesNeedUpdate, Consts.CMD_RD_WR_SPEED_BYTE);
                        break;

                    // full tank
                    case Consts.CMD_RD_WR_FULLTANK:
                        // Same little-endian order as WriteParamExt: 0x10 0x27 0x00 0x00 after the
                        // code gives 10000.
                        deviceLlsParam.fullTank = (uint)(buff[current + 4] << 24) + (uint)(buff[current + 3] << 16) + (uint)(buff[current + 2] << 8) + buff[current + 1];
                        current += LengthCmd.CMD_RD_WR_FULLTANK;
                        NeedUpdateAdd(bytesNeedUpdate, Consts.CMD_RD_WR_FULLTANK);
                        break;

                    // Empty tank, Пустой бак
                    case Consts.CMD_RD_WR_EMPTY:
                        deviceLlsParam.emptyTank = (uint)(buff[current + 4] << 24) + (uint)(buff[current + 3] << 16) + (uint)(buff[current + 2] << 8) + buff[current + 1];
                        current += LengthCmd.CMD_RD_WR_EMPTY;
                        NeedUpdateAdd(bytesNeedUpdate, Consts.CMD_RD_WR_EMPTY);
                        break;

                    // Тангаж (температура в трубке)
                    case Consts.CMD_RD_TANGAGE:
                        // The cast to short keeps the sign: bytes 0xFF 0xFF give 0xFFFF, stored as
                        // -1, while 0x0A 0x00 give 10.
                        deviceLlsParam.tangage = (short)((buff[current + 2] << 8) + buff[current + 1]);
                        current += 3;
                        NeedUpdateAdd(bytesNeedUpdate, Consts.CMD_RD_TANGAGE);
                        break;

                    // Крен
                    case Consts.CMD_RD_ROLL:
                        deviceLlsParam.roll = (short)((buff[current + 2] << 8) + buff[current + 1]);
                        current += 3;
                        NeedUpdateAdd(bytesNeedUpdate, Consts.CMD_RD_ROLL);
                        break;

                    // Угол от вертикали
                    case Consts.CMD_RD_ANGLE_VERT:
                        // The helper is given current by ref and the code list, so this case
                        // neither advances nor records the code itself.
                        deviceLlsParam.AngleVert = deviceLlsParam.ReadInt16FromMainArray(bytesNeedUpdate, buff, ref current, Consts.CMD_RD_ANGLE_VERT);
                        break;

                    // Время усреднения
                    case Consts.CMD_RD_WR_AVERAGE_TIME:
                        deviceLlsParam.AveragingTime = deviceLlsParam.ReadUInt16FromMainArray(bytesNeedUpdate, buff, ref current, Consts.CMD_RD_WR_AVERAGE_TIME);
                        break;

                    // Диапазон выходного сигнала
                    case Consts.CMD_RD_WR_RANGE_OUT:
                        deviceLlsParam.rangeOut = buff[current + 1];
                        current += LengthCmd.CMD_RD_WR_RANGE_OUT;
                        NeedUpdateAdd(bytesNeedUpdate, Consts.CMD_RD_WR_RANGE_OUT);
                        break;

                    // Сырая частота
                    case Consts.CMD_RD_FREQ:
                        // Read-only 32-bit value; the record length is written as a literal 5, the
                        // code plus four bytes.
                        deviceLlsParam.rawFreq = (uint)(buff[current + 4] << 24) + (uint)(buff[current + 3] << 16) + (uint)(buff[current + 2] << 8) + buff[current + 1];
                        current += 5;
                        NeedUpdateAdd(bytesNeedUpdate, Consts.CMD_RD_FREQ);
                        break;

                    // Уровень в баке
                    case Consts.CMD_RD_LEVEL_TANK:
                        // Stored in an int without sign extension, so 0xFF 0xFF reads as 65535,
                        // unlike tangage and roll.
                        deviceLlsParam.levelTank = (buff[current + 2] << 8) + buff[current + 1];
                        current += 3;
                        NeedUpdateAdd(bytesNeedUpdate, Consts.CMD_RD_LEVEL_TANK);
                        break;

                    // Частота на выходе
                    case Consts.CMD_RD_OUT_FREQ:
                        deviceLlsParam.outFreq = (buff[current + 2] << 8) + buff[current + 1];
                        current += 3;
                        NeedUpdateAdd(bytesNeedUpdate, Consts.CMD_RD_OUT_FREQ);
                        break;

                    // Тип частотного усреднения
                    case Consts.CMD_RD_WR_TYPE_AVERAGING:
                        deviceLlsParam.typeAveraging = buff[current + 1];
                        current += LengthCmd.CMD_RD_WR_TYPE_AVERAGING;
                        NeedUpdateAdd(bytesNeedUpdate, Consts.CMD_RD_WR_TYPE_AVERAGING);
                        break;

                    // Records with code 25, and with code 15 below, are skipped as seven bytes
                    // each. Only their presence is noted, and no value is kept.
                    case 25:
                        current += 7;
                        NeedUpdateAdd(bytesNeedUpdate, 25);
                        break;

                    case 15:
                        current += 7;
                        NeedUpdateAdd(bytesNeedUpdate, 15);
                        break;

                    // Параметры NormFreqFloat
                    case Consts.CMD_RD_WR_FLOAT_FULLTANK:
                        // Two bytes go into an int without sign, so the result always falls within
                        // 0..65535.
                        deviceLlsParam.freqFullTank = (buff[current + 2] << 8) + buff[current + 1];
                        current += LengthCmd.CMD_RD_WR_FLOAT_FULLTANK;
                        NeedUpdateAdd(bytesNeedUpdate, Consts.CMD_RD_WR_FLOAT_FULLTANK);
                        break;

                    case Consts.CMD_RD_WR_FLOAT_EMPTY:
                        deviceLlsParam.freqEmptyTank = (buff[current + 2] << 8) + buff[current + 1];
                        current += LengthCmd.CMD_RD_WR_FLOAT_EMPTY;
                        NeedUpdateAdd(bytesNeedUpdate, Consts.CMD_RD_WR_FLOAT_EMPTY);
                        break;

                    // Частота без термокомпенсации для проверки тремо в Левл 6
                    case Consts.CMD_RD_FREQ_NOT_COMP:
                        // Both frequency readings in this and the next case use the four-byte
                        // layout and a literal step of 5, and neither is written back.
                        deviceLlsParam.rawFreqNotComp = (uint)(buff[current + 4] << 24) + (uint)(buff[current + 3] << 16) + (uint)(buff[current + 2] << 8) + buff[current + 1];
                        current += 5;
                        NeedUpdateAdd(bytesNeedUpdate, Consts.CMD_RD_FREQ_NOT_COMP);
                        break;

                    case Consts.CMD_RD_FREQ_AVARAGE:
                        deviceLlsParam.rawFreqAver = (uint)(buff[current + 4] << 24) + (uint)(buff[current + 3] << 16) + (uint)(buff[current + 2] << 8) + buff[current + 1];
                        current += 5;
                        NeedUpdateAdd(bytesNeedUpdate, Consts.CMD_RD_FREQ_AVARAGE);
                        break;

                    // Параметры автоадаптивного алгоритма
                    case Consts.CMD_RD_WR_AUTO_TARE_PARAMS:
                        // A fresh AutoTareParam parses its own fields from the record start. The
                        // outer loop still advances by the fixed LengthCmd size, not by anything
                        // the nested parser reports.
                        AutoTareParam autoTareParams = new AutoTareParam();
                        autoTareParams.ParsParam(buff, current);
                        deviceLlsParam.autoTareParam = autoTareParams;
                        current += LengthCmd.CMD_RD_WR_AUTO_TARE_PARAMS;
                        // The new AutoTareParam replaces nothing shared, because the instance
                        // being filled was created at the top of this method.
                        NeedUpdateAdd(bytesNeedUpdate, Consts.CMD_RD_WR_AUTO_TARE_PARAMS);
                        break;

                    // Статус автоадаптации
                    case Consts.CMD_RD_WR_AUTO_TARE_START:
                        // Three values share this record: the state in byte 1, the points passed
                        // in byte 2 and the pump flag in byte 3. The enum cast is unchecked, so
                        // any byte value is stored.
                        deviceLlsParam.stateAutotareEnum = (StateAutotareEnum)buff[current + 1];
                        deviceLlsParam.CountPointsPassed = buff[current + 2];
                        deviceLlsParam.IsPump = buff[current + 3] == 1;
                        // The step covers the whole five-byte record even though WriteParamExt
                        // fills bytes 2–4 with zeros on the way out.
                        current += LengthCmd.CMD_RD_WR_AUTO_TARE_START;
                        NeedUpdateAdd(bytesNeedUpdate, Consts.CMD_RD_WR_AUTO_TARE_START);
                        break;

                    // Счетчик импульсов
                    case Consts.CMD_RD_AUTO_TARE_PARAM_IMP:
                        // Here the whole int sum is cast once. For the same bytes, in unchecked
                        // arithmetic, the bits end up as in the per-term casts used elsewhere.
                        deviceLlsParam.countImp = (uint)((buff[current + 4] << 24) + (buff[current + 3] << 16) + (buff[current + 2] << 8) + buff[current + 1]);
                        current += LengthCmd.CMD_RD_AUTO_TARE_PARAM_IMP;
                        NeedUpdateAdd(bytesNeedUpdate, Consts.CMD_RD_AUTO_TARE_PARAM_IMP);
                        break;

                    case Consts.CMD_RD_WR_PERFORMANCE_PULSE:
                        deviceLlsParam.perfomancePulse = (uint)((buff[current + 4] << 24) + (buff[current + 3] << 16) + (buff[current + 2] << 8) + buff[current + 1]);
                        current += LengthCmd.CMD_RD_WR_PERFORMANCE_PULSE;
                        NeedUpdateAdd(bytesNeedUpdate, Consts.CMD_RD_WR_PERFORMANCE_PULSE);
                        break;

                    case Consts.CMD_RD_WR_AUTO_ISSUE:
                        // Three-byte interval in bytes 1–3 and mode in byte 4; 0x3C 0x00 0x00 0x01
                        // gives intervalIssue 60 and modeAutoIssue 1.
                        deviceLlsParam.intervalIssue = (buff[current + 3] << 16) + (buff[current + 2] << 8) + buff[current + 1];
                        deviceLlsParam.modeAutoIssue = buff[current + 4];
                        current += LengthCmd.CMD_RD_WR_AUTO_ISSUE;
                        NeedUpdateAdd(bytesNeedUpdate, Consts.CMD_RD_WR_AUTO_ISSUE);
                        break;

                    case Consts.CMD_RD_WR_RANGE_MA:
                        // Bytes 0x90 0x01 0x20 0x00 give rangeOutFull 0x0190 = 400 and
                        // rangeOutEmpty 0x0020 = 32.
                        deviceLlsParam.rangeOutFull = (ushort)((buff[current + 2] << 8) + buff[current + 1]);
                        deviceLlsParam.rangeOutEmpty = (ushort)((buff[current + 4] << 8) + buff[current + 3]);
                        current += LengthCmd.CMD_RD_WR_RANGE_MA;
                        NeedUpdateAdd(bytesNeedUpdate, Consts.CMD_RD_WR_RANGE_MA);
                        break;

                    case Consts.CMD_RD_WR_AS_SEND_INTERVAL:
                        deviceLlsParam.SendIntervalGaltevio = (ushort)((buff[current + 2] << 8) + buff[current + 1]);
                        current += LengthCmd.CMD_RD_WR_AS_SEND_INTERVAL;
                        NeedUpdateAdd(bytesNeedUpdate, Consts.CMD_RD_WR_AS_SEND_INTERVAL);
                        break;

                    case Consts.CMD_RD_WR_AS_MEASUREMENT_INTERVAL:
                        deviceLlsParam.MeasureIntervalGaltevio = (ushort)((buff[current + 2] << 8) + buff[current + 1]);
                        current += LengthCmd.CMD_RD_WR_AS_MEASUREMENT_INTERVAL;
                        NeedUpdateAdd(bytesNeedUpdate, Consts.CMD_RD_WR_AS_MEASUREMENT_INTERVAL);
                        break;

                    case Consts.CMD_RD_VOLTAGE:
                        // Read-only. This record has no LengthCmd entry here and advances by a
                        // literal 3.
                        deviceLlsParam.VbatMv = (ushort)((buff[current + 2] << 8) + buff[current + 1]);
                        current += 3;
                        NeedUpdateAdd(bytesNeedUpdate, Consts.CMD_RD_VOLTAGE);
                        break;

                    case Consts.CMD_RD_WR_BM_ACTIVATE:
                        deviceLlsParam.AccActivate = Convert.ToBoolean(buff[current + 1]);
                        current += LengthCmd.CMD_RD_WR_BM_ACTIVATE;
                        NeedUpdateAdd(bytesNeedUpdate, Consts.CMD_RD_WR_BM_ACTIVATE);
                        break;

                    case Consts.CMD_RD_WR_ERR:
                        // Read-only error word. The Is...Err properties decode its low bits, and
                        // neither CheckPacket nor WriteParamExt has a case for this code.
                        deviceLlsParam.ErrCodes = (uint)(buff[current + 4] << 24) + (uint)(buff[current + 3] << 16) + (uint)(buff[current + 2] << 8) + buff[current + 1];
                        current += LengthCmd.CMD_RD_WR_ERR;
                        NeedUpdateAdd(bytesNeedUpdate, Consts.CMD_RD_WR_ERR);
                        break;

                    default:
                        // An unrecognised code stops parsing. Current jumps past the block end, so
                        // anything after it is left unread and not added to the code list.
                        current += len;
                        break;
                }
            }
            // The list of codes actually received is stored for the caller; _bytesNeedUpdate is
            // not touched by parsing.
            deviceLlsParam._bytesNeedUpdatePars = bytesNeedUpdate;
            return deviceLlsParam;
        }

        /// <summary>
        /// Narrows the next write to the auto-tare state record alone. Replacing _bytesNeedUpdate
        /// drops any other pending codes, so SetBlockSizeExt, WriteParamExt and CheckPacket then
        /// see just this one code.
        /// </summary>
        public void SetOnlyStateAutotare(StateAutotareEnum stateAutotareEnum)
        {
            this.stateAutotareEnum = stateAutotareEnum;
            _bytesNeedUpdate = new List<byte> { Consts.CMD_RD_WR_AUTO_TARE_START };
        }

        /// <summary>
        /// Narrows the next write to the auto-tare parameter record in the same way. With a null
        /// argument, the size and write steps emit nothing for it, while CheckPacket still expects
        /// its echo and so returns false.
        /// </summary>
        public void SetOnlyAutoTareParam(AutoTareParam autoTareParam)
        {
            this.autoTareParam = autoTareParam;
            _bytesNeedUpdate = new List<byte> { Consts.CMD_RD_WR_AUTO_TARE_PARAMS };
        }

        /// <summary>
        /// Compares two parameter sets field by field. Another parameter type returns false before
        /// any field is read. Live readings such as rawFreq, levelTank and VbatMv are included, so
        /// two reads of the same device can compare unequal when those readings move.
        /// </summary>
        public override bool EqualsParam(DeviceBaseParam deviceBaseParam)
        {
            if (deviceBaseParam is not DeviceLlsParam deviceLlsParam)
            {
                return false;
            }

            // && short-circuits, so the base comparison and the AutoTareParam check run first, and
            // evaluation stops at the first mismatch.
            bool res = base.EqualsParam(deviceLlsParam)
                       && EqualsAutoTareParam(deviceLlsParam)
                       && fullTank == deviceLlsParam.fullTank
                       && addr == deviceLlsParam.addr
                       && statTermComp == deviceLlsParam.statTermComp
                       && outFormat == deviceLlsParam.outFormat
                       && statPowerBt == deviceLlsParam.statPowerBt
                       && protocol == deviceLlsParam.protocol
                       && outFreqMode == deviceLlsParam.outFreqMode
                       && baudRate == deviceLlsParam.baudRate
                       && emptyTank == deviceLlsParam.emptyTank
                       && tangage == deviceLlsParam.tangage
                       && roll == deviceLlsParam.roll
                       && AngleVert == deviceLlsParam.AngleVert
                       && AveragingTime == deviceLlsParam.AveragingTime
                       && rawFreq == deviceLlsParam.rawFreq
                       && rangeOut == deviceLlsParam.rangeOut
                       && levelTank == deviceLlsParam.levelTank
                       && outFreq == deviceLlsParam.outFreq
                       && typeAveraging == deviceLlsParam.typeAveraging
                       && freqFullTank == deviceLlsParam.freqFullTank
                       && freqEmptyTank == deviceLlsParam.freqEmptyTank
                       && rawFreqNotComp == deviceLlsParam.rawFreqNotComp
                       && rawFreqAver == deviceLlsParam.rawFreqAver
                       && stateAutotareEnum == deviceLlsParam.stateAutotareEnum
                       && IsPump == deviceLlsParam.IsPump
                       && CountPointsPassed == deviceLlsParam.CountPointsPassed
                       && countImp == deviceLlsParam.countImp
                       && perfomancePulse == deviceLlsParam.perfomancePulse
                       && modeAutoIssue == deviceLlsParam.modeAutoIssue
                       && intervalIssue == deviceLlsParam.intervalIssue
                       && rangeOutEmpty == deviceLlsParam.rangeOutEmpty
                       && rangeOutFull == deviceLlsParam.rangeOutFull

                       && SendIntervalGaltevio == deviceLlsParam.SendIntervalGaltevio
                       && MeasureIntervalGaltevio == deviceLlsParam.MeasureIntervalGaltevio
                       && VbatMv == deviceLlsParam.VbatMv
                       && AccActivate == deviceLlsParam.AccActivate

                       && ErrCodes == deviceLlsParam.ErrCodes;

            return res;
        }

        public override DeviceBaseParam CloneParam()
        {
            // Inside the initializer, right-hand names written without this still read this
            // instance's members, since they bind in the enclosing method and not on the new
            // object.
            DeviceLlsParam deviceLlsParam = new DeviceLlsParam
            {
                fullTank = this.fullTank,
                addr = this.addr,
                statTermComp = this.statTermComp,
                outFormat = this.outFormat,
                statPowerBt = this.statPowerBt,
                protocol = this.protocol,
                outFreqMode = this.outFreqMode,
                baudRate = this.baudRate,
                emptyTank = this.emptyTank,
                tangage = this.tangage,
                roll = this.roll,
                AngleVert = this.AngleVert,
                AveragingTime = this.AveragingTime,
                rawFreq = this.rawFreq,
                rangeOut = this.rangeOut,
                levelTank = this.levelTank,
                outFreq = this.outFreq,
                typeAveraging = this.typeAveraging,
                freqFullTank = this.freqFullTank,
                freqEmptyTank = this.freqEmptyTank,
                rawFreqNotComp = this.rawFreqNotComp,
                rawFreqAver = this.rawFreqAver,
                autoTareParam = this.autoTareParam,
                stateAutotareEnum = this.stateAutotareEnum,
                IsPump = this.IsPump,
                CountPointsPassed = this.CountPointsPassed,
                countImp = this.countImp,
                perfomancePulse = this.perfomancePulse,
                modeAutoIssue = this.modeAutoIssue,
                intervalIssue = this.intervalIssue,
                rangeOutFull = this.rangeOutFull,
                rangeOutEmpty = this.rangeOutEmpty,

                SendIntervalGaltevio = SendIntervalGaltevio,
                MeasureIntervalGaltevio = MeasureIntervalGaltevio,
                VbatMv = VbatMv,
                ErrCodes = ErrCodes,
                AccActivate = AccActivate,
            };

            // Base-class state is copied separately, after this class's own fields are set in the
            // initializer.
            deviceLlsParam.CopyFrom(this);
            return deviceLlsParam;
        }

        /// <summary>
        /// Adds the byte count of each pending record to blockSize. The conditions and sizes here
        /// must match WriteParamExt one for one; otherwise the buffer sized from this total is too
        /// short for the bytes written, or is left with unused bytes.
        /// </summary>
        protected override void SetBlockSizeExt(ref int blockSize)
        {
            // Each check is independent, so the order of these lines does not change the total;
            // only membership in _bytesNeedUpdate matters.
            if (_bytesNeedUpdate.Contains(Consts.CMD_RD_WR_FULLTANK)) blockSize += LengthCmd.CMD_RD_WR_FULLTANK;
            if (_bytesNeedUpdate.Contains(Consts.CMD_RD_WR_EMPTY)) blockSize += LengthCmd.CMD_RD_WR_EMPTY;
            if (_bytesNeedUpdate.Contains(Consts.CMD_RD_WR_ADDR)) blockSize += LengthCmd.CMD_RD_WR_ADDR;
            if (_bytesNeedUpdate.Contains(Consts.CMD_RD_WR_SPEED_BYTE)) blockSize += LengthCmd.CMD_RD_WR_SPEED_BYTE;
            if (_bytesNeedUpdate.Contains(Consts.CMD_RD_WR_PROTOCOL)) blockSize += LengthCmd.CMD_RD_WR_PROTOCOL;
            if (_bytesNeedUpdate.Contains(Consts.CMD_RD_WR_TYPE_AVERAGING)) blockSize += LengthCmd.CMD_RD_WR_TYPE_AVERAGING;
            if (_bytesNeedUpdate.Contains(Consts.CMD_RD_WR_AVERAGE_TIME)) blockSize += LengthCmd.CMD_RD_WR_AVERAGE_TIME;
            if (_bytesNeedUpdate.Contains(Consts.CMD_RD_WR_OUT_FORMAT)) blockSize += LengthCmd.CMD_RD_WR_OUT_FORMAT;
            if (_bytesNeedUpdate.Contains(Consts.CMD_RD_WR_OUT_FREQ_MODE)) blockSize += LengthCmd.CMD_RD_WR_OUT_FREQ_MODE;
            if (_bytesNeedUpdate.Contains(Consts.CMD_RD_WR_RANGE_OUT)) blockSize += LengthCmd.CMD_RD_WR_RANGE_OUT;
            if (_bytesNeedUpdate.Contains(Consts.CMD_RD_WR_FLOAT_FULLTANK)) blockSize += LengthCmd.CMD_RD_WR_FLOAT_FULLTANK;
            if (_bytesNeedUpdate.Contains(Consts.CMD_RD_WR_FLOAT_EMPTY)) blockSize += LengthCmd.CMD_RD_WR_FLOAT_EMPTY;
            // The auto-tare record is sized by the object itself, and only when one is held,
            // matching the same guard in WriteParamExt.
            if (_bytesNeedUpdate.Contains(Consts.CMD_RD_WR_AUTO_TARE_PARAMS) && autoTareParam is not null) blockSize += autoTareParam.WriteSize();
            if (_bytesNeedUpdate.Contains(Consts.CMD_RD_WR_AUTO_TARE_START)) blockSize += LengthCmd.CMD_RD_WR_AUTO_TARE_START;
            if (_bytesNeedUpdate.Contains(Consts.CMD_RD_WR_AUTO_ISSUE)) blockSize += LengthCmd.CMD_RD_WR_AUTO_ISSUE;
            if (_bytesNeedUpdate.Contains(Consts.CMD_RD_WR_RANGE_MA)) blockSize += LengthCmd.CMD_RD_WR_RANGE_MA;

            if (_bytesNeedUpdate.Contains(Consts.CMD_RD_WR_AS_SEND_INTERVAL)) blockSize += LengthCmd.CMD_RD_WR_AS_SEND_INTERVAL;
            if (_bytesNeedUpdate.Contains(Consts.CMD_RD_WR_AS_MEASUREMENT_INTERVAL)) blockSize += LengthCmd.CMD_RD_WR_AS_MEASUREMENT_INTERVAL;
            if (_bytesNeedUpdate.Contains(Consts.CMD_RD_WR_BM_ACTIVATE)) blockSize += LengthCmd.CMD_RD_WR_BM_ACTIVATE;
        }

        /// <summary>
        /// Writes each pending record as its code followed by the value, least significant byte
        /// first, and moves offsetWr past it. The order here is fixed and does not follow the order
        /// of _bytesNeedUpdate.
        /// </summary>
        protected override void WriteParamExt(byte[] wr, ref int offsetWr)
        {
            // Полный бак
            if (_bytesNeedUpdate.Contains(Consts.CMD_RD_WR_FULLTANK))
            {
                wr[offsetWr + 0] = Consts.CMD_RD_WR_FULLTANK;
                // fullTank 10000 (0x2710) goes out as 0x10 0x27 0x00 0x00 after the code, which
                // ParsParam and CheckPacket reassemble to the same value.
                wr[offsetWr + 1] = (byte)(fullTank & 0xFF);
                wr[offsetWr + 2] = (byte)((fullTank >> 8) & 0xFF);
                wr[offsetWr + 3] = (byte)((fullTank >> 16) & 0xFF);
                wr[offsetWr + 4] = (byte)((fullTank >> 24) & 0xFF);
                offsetWr += LengthCmd.CMD_RD_WR_FULLTANK;
            }

            // Пустой бак
            if (_bytesNeedUpdate.Contains(Consts.CMD_RD_WR_EMPTY))
            {
                // Same four-byte layout as the full tank record.
                wr[offsetWr + 0] = Consts.CMD_RD_WR_EMPTY;
                wr[offsetWr + 1] = (byte)(emptyTank & 0xFF);
                wr[offsetWr + 2] = (byte)((emptyTank >> 8) & 0xFF);
                wr[offsetWr + 3] = (byte)((emptyTank >> 16) & 0xFF);
                wr[offsetWr + 4] = (byte)((emptyTank >> 24) & 0xFF);
                offsetWr += LengthCmd.CMD_RD_WR_EMPTY;
            }

            // Адрес
            if (_bytesNeedUpdate.Contains(Consts.CMD_RD_WR_ADDR))
            {
                // Single-byte settings are written as the code followed by one value byte.
                wr[offsetWr + 0] = Consts.CMD_RD_WR_ADDR;
                wr[offsetWr + 1] = (byte)(addr & 0xFF);
                offsetWr += LengthCmd.CMD_RD_WR_ADDR;
            }

            // Скорость RS
            if (_bytesNeedUpdate.Contains(Consts.CMD_RD_WR_SPEED_BYTE))
            {
                wr[offsetWr + 0] = Consts.CMD_RD_WR_SPEED_BYTE;
                wr[offsetWr + 1] = (byte)(baudRate & 0xFF);
                wr[offsetWr + 2] = (byte)((baudRate >> 8) & 0xFF);
                wr[offsetWr + 3] = (byte)((baudRate >> 16) & 0xFF);
                wr[offsetWr + 4] = (byte)((baudRate >> 24) & 0xFF);
                offsetWr += LengthCmd.CMD_RD_WR_SPEED_BYTE;
            }

            // Номер протокола
            if (_bytesNeedUpdate.Contains(Consts.CMD_RD_WR_PROTOCOL))
            {
                wr[offsetWr + 0] = Consts.CMD_RD_WR_PROTOCOL;
                wr[offsetWr + 1] = (byte)(protocol & 0xFF);
                offsetWr += LengthCmd.CMD_RD_WR_PROTOCOL;
            }

            // тип усреднения
            if (_bytesNeedUpdate.Contains(Consts.CMD_RD_WR_TYPE_AVERAGING))
            {
                wr[offsetWr + 0] = Consts.CMD_RD_WR_TYPE_AVERAGING;
                wr[offsetWr + 1] = (byte)(typeAveraging & 0xFF);
                offsetWr += LengthCmd.CMD_RD_WR_TYPE_AVERAGING;
            }

            // Время усреднения
            if (_bytesNeedUpdate.Contains(Consts.CMD_RD_WR_AVERAGE_TIME))
            {
                // The base helper writes this record and advances offsetWr itself, so no step
                // follows here.
                AddParamForWrite(wr, ref offsetWr, Consts.CMD_RD_WR_AVERAGE_TIME, AveragingTime);
            }

            if (_bytesNeedUpdate.Contains(Consts.CMD_RD_WR_OUT_FORMAT))
            {
                wr[offsetWr + 0] = Consts.CMD_RD_WR_OUT_FORMAT;
                wr[offsetWr + 1] = (byte)(outFormat & 0xFF);
                offsetWr += LengthCmd.CMD_RD_WR_OUT_FORMAT;
            }

            // Режим формирования выходного сигнала
            if (_bytesNeedUpdate.Contains(Consts.CMD_RD_WR_OUT_FREQ_MODE))
            {
                wr[offsetWr + 0] = Consts.CMD_RD_WR_OUT_FREQ_MODE;
                wr[offsetWr + 1] = (byte)(outFreqMode & 0xFF);
                offsetWr += LengthCmd.CMD_RD_WR_OUT_FREQ_MODE;
            }

            // Диапазон выходного сигнала
            if (_bytesNeedUpdate.Contains(Consts.CMD_RD_WR_RANGE_OUT))
            {
                wr[offsetWr + 0] = Consts.CMD_RD_WR_RANGE_OUT;
                wr[offsetWr + 1] = (byte)(rangeOut & 0xFF);
                offsetWr += LengthCmd.CMD_RD_WR_RANGE_OUT;
            }

            // Параметры floating frequency
            if (_bytesNeedUpdate.Contains(Consts.CMD_RD_WR_FLOAT_FULLTANK))
            {
                wr[offsetWr + 0] = Consts.CMD_RD_WR_FLOAT_FULLTANK;
                // Only the low 16 bits of the int go out, so values above 65535 do not round-trip.
                wr[offsetWr + 1] = (byte)(freqFullTank & 0xFF);
                wr[offsetWr + 2] = (byte)((freqFullTank >> 8) & 0xFF);
                offsetWr += LengthCmd.CMD_RD_WR_FLOAT_FULLTANK;
            }

            if (_bytesNeedUpdate.Contains(Consts.CMD_RD_WR_FLOAT_EMPTY))
            {
                wr[offsetWr + 0] = Consts.CMD_RD_WR_FLOAT_EMPTY;
                wr[offsetWr + 1] = (byte)(freqEmptyTank & 0xFF);
                wr[offsetWr + 2] = (byte)((freqEmptyTank >> 8) & 0xFF);
                offsetWr += LengthCmd.CMD_RD_WR_FLOAT_EMPTY;
            }

            // Параметры автоадаптивного алгоритма
            if (_bytesNeedUpdate.Contains(Consts.CMD_RD_WR_AUTO_TARE_PARAMS) && autoTareParam is not null)
            {
                // AutoTareParam writes its record and advances offsetWr itself through the ref
                // argument, so no LengthCmd step follows.
                autoTareParam.Write(wr, ref offsetWr);
            }

            // Состояние автоадаптации
            if (_bytesNeedUpdate.Contains(Consts.CMD_RD_WR_AUTO_TARE_START))
            {
                wr[offsetWr + 0] = Consts.CMD_RD_WR_AUTO_TARE_START;
                // The state goes out as its enum number. The three trailing bytes are sent as
                // zero, and CheckPacket compares only the state byte of the echo.
                wr[offsetWr + 1] = (byte)stateAutotareEnum;
                wr[offsetWr + 2] = 0;
                wr[offsetWr + 3] = 0;
                wr[offsetWr + 4] = 0;
                offsetWr += LengthCmd.CMD_RD_WR_AUTO_TARE_START;
            }

            // Режим автовыдачи
            if (_bytesNeedUpdate.Contains(Consts.CMD_RD_WR_AUTO_ISSUE))
            {
                wr[offsetWr + 0] = Consts.CMD_RD_WR_AUTO_ISSUE;
                // The low three bytes of intervalIssue come first, then the mode. Interval 60 with
                // mode 1 becomes 0x3C 0x00 0x00 0x01.
                wr[offsetWr + 1] = (byte)(intervalIssue & 0xFF);
                wr[offsetWr + 2] = (byte)((intervalIssue >> 8) & 0xFF);
                wr[offsetWr + 3] = (byte)((intervalIssue >> 16) & 0xFF);
                wr[offsetWr + 4] = modeAutoIssue;
                offsetWr += LengthCmd.CMD_RD_WR_AUTO_ISSUE;
            }

            // Диапазон выходного сигнала мА
            if (_bytesNeedUpdate.Contains(Consts.CMD_RD_WR_RANGE_MA))
            {
                wr[offsetWr + 0] = Consts.CMD_RD_WR_RANGE_MA;
                // The full value is written first, then the empty value, each as two bytes least
                // significant first; 400 and 32 become 0x90 0x01 0x20 0x00.
                wr[offsetWr + 1] = (byte)(rangeOutFull & 0xFF);
                wr[offsetWr + 2] = (byte)((rangeOutFull >> 8) & 0xFF);
                wr[offsetWr + 3] = (byte)(rangeOutEmpty & 0xFF);
                wr[offsetWr + 4] = (byte)((rangeOutEmpty >> 8) & 0xFF);
                offsetWr += LengthCmd.CMD_RD_WR_RANGE_MA;
            }

            if (_bytesNeedUpdate.Contains(Consts.CMD_RD_WR_AS_SEND_INTERVAL))
            {
                wr[offsetWr + 0] = Consts.CMD_RD_WR_AS_SEND_INTERVAL;
                wr[offsetWr + 1] = (byte)(SendIntervalGaltevio & 0xFF);
                wr[offsetWr + 2] = (byte)((SendIntervalGaltevio >> 8) & 0xFF);
                offsetWr += LengthCmd.CMD_RD_WR_AS_SEND_INTERVAL;
            }

            if (_bytesNeedUpdate.Contains(Consts.CMD_RD_WR_AS_MEASUREMENT_INTERVAL))
            {
                wr[offsetWr + 0] = Consts.CMD_RD_WR_AS_MEASUREMENT_INTERVAL;
                wr[offsetWr + 1] = (byte)(MeasureIntervalGaltevio & 0xFF);
                wr[offsetWr + 2] = (byte)((MeasureIntervalGaltevio >> 8) & 0xFF);
                offsetWr += LengthCmd.CMD_RD_WR_AS_MEASUREMENT_INTERVAL;
            }

            if (_bytesNeedUpdate.Contains(Consts.CMD_RD_WR_BM_ACTIVATE))
            {
                wr[offsetWr + 0] = Consts.CMD_RD_WR_BM_ACTIVATE;
                // true is written as 1 and false as 0, the values Convert.ToBoolean maps back when
                // parsing.
                wr[offsetWr + 1] = (byte)(AccActivate == true ? 1 : 0);
                offsetWr += LengthCmd.CMD_RD_WR_BM_ACTIVATE;
            }
        }

        /// <summary>
        /// Equal when both are null and unequal when only one is. Otherwise the comparison is
        /// handed to the other instance's AutoTareParam, with this one as the argument.
        /// </summary>
        private bool EqualsAutoTareParam(DeviceLlsParam deviceLlsParam)
        {
            return ((autoTareParam == null && deviceLlsParam.autoTareParam == null) ||
                    (autoTareParam != null && deviceLlsParam.autoTareParam != null && deviceLlsParam.autoTareParam.EqualsParam(autoTareParam)));
        }
    }
}
