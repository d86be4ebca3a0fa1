/*
 * Holds the auto-tare settings and converts them to and from a byte block. Write lays out a tag
 * byte, the version byte and then eight uint fields, each as four little-endian bytes, which is 34
 * bytes in all. ParsParam loads a received block of that layout into the fields, and CheckPacket
 * compares such a block against the current values. EqualsParam compares two objects and also
 * checks typeValueTableTare, which the byte block never holds.
 */
using System.Collections.Generic;
using PrineraConsts;

namespace JalroLio.DevicesParam
{
    public class AutoTareParam
    {
        public byte ver;
        public uint tank;
        public uint paramVZO;
        public uint colPoints;
        public uint timeout;
        public uint diviation;
        public uint volume;
        public uint startV;
        public uint options;

        /// <summary>
        /// Not written by Write or read by ParsParam; only EqualsParam looks at it.
        /// </summary>
        public TypeValueTableTare typeValueTableTare;

        public AutoTareParam()
        {
            ver = 1;
            tank = 5000;//литры
            paramVZO = 10000;//1%
            colPoints = 30;
            timeout = 30;
            diviation = 2;
            volume = 0;
            startV = 0;
            options = 0;
            typeValueTableTare = TypeValueTableTare.ADC;
        }



        /// <summary>
        /// The caller must leave 34 bytes free from offsetWr, and offsetWr ends 34 further on. Each
        /// uint goes low byte first, e.g. tank 5000 = 0x1388 becomes 0x88, 0x13, 0x00, 0x00.
        /// </summary>
        internal void Write(byte[] wr, ref int offsetWr)
        {
            // Block tag; the readers skip it and start at offset + 1.
            wr[offsetWr++] = Consts.CMD_RD_WR_AUTO_TARE_PARAMS;//Автотарировка
            wr[offsetWr++] = ver;
            wr[offsetWr++] = (byte)(tank);
            wr[offsetWr++] = (byte)(tank >> 8);
            wr[offsetWr++] = (byte)(tank >> 16);
            wr[offsetWr++] = (byte)(tank >> 24);
            wr[offsetWr++] = (byte)(paramVZO);
            wr[offsetWr++] = (byte)(paramVZO >> 8);
            wr[offsetWr++] = (byte)(paramVZO >> 16);
            wr[offsetWr++] = (byte)(paramVZO >> 24);
            wr[offsetWr++] = (byte)(colPoints);
            wr[offsetWr++] = (byte)(colPoints >> 8);
            wr[offsetWr++] = (byte)(colPoints >> 16);
            wr[offsetWr++] = (byte)(colPoints >> 24);
            wr[offsetWr++] = (byte)(timeout);
            wr[offsetWr++] = (byte)(timeout >> 8);
            wr[offsetWr++] = (byte)(timeout >> 16);
            wr[offsetWr++] = (byte)(timeout >> 24);
            wr[offsetWr++] = (byte)(diviation);
            wr[offsetWr++] = (byte)(diviation >> 8);
            wr[offsetWr++] = (byte)(diviation >> 16);
            wr[offsetWr++] = (byte)(diviation >> 24);
            wr[offsetWr++] = (byte)(volume);
            wr[offsetWr++] = (byte)(volume >> 8);
            wr[offsetWr++] = (byte)(volume >> 16);
            wr[offsetWr++] = (byte)(volume >> 24);
            wr[offsetWr++] = (byte)(startV);
            wr[offsetWr++] = (byte)(startV >> 8);
            wr[offsetWr++] = (byte)(startV >> 16);
            wr[offsetWr++] = (byte)(startV >> 24);
            wr[offsetWr++] = (byte)(options);
            wr[offsetWr++] = (byte)(options >> 8);
            wr[offsetWr++] = (byte)(options >> 16);
            wr[offsetWr++] = (byte)(options >> 24);
        }

        internal int WriteSize()
        {
            return LengthCmd.CMD_RD_WR_AUTO_TARE_PARAMS;
        }

        /// <summary>
        /// offset points at the tag byte: the version is at offset + 1 and the eight uints start at
        /// offset + 2, 4 bytes apart. buff must reach offset + 33. typeValueTableTare is not
        /// compared.
        /// </summary>
        internal bool CheckPacket(IList<byte> buff, int offset)
        {
            var chVer = buff[offset + 1];
            var chTank = ListToUint(buff, offset + 2);
            var chParamVZO = ListToUint(buff, offset + 2 + 4);
            var chColPoints = ListToUint(buff, offset + 2 + 4 + 4);
            var chTimeout = ListToUint(buff, offset + 2 + 4 + 4 + 4);
            var chDeviation = ListToUint(buff, offset + 2 + 4 + 4 + 4 + 4);
            var chVolume = ListToUint(buff, offset + 2 + 4 + 4 + 4 + 4 + 4);
            var chStartV = ListToUint(buff, offset + 2 + 4 + 4 + 4 + 4 + 4 + 4);
            var chOptions = ListToUint(buff, offset + 2 + 4 + 4 + 4 + 4 + 4 + 4 + 4);
            bool isEquals = this.ver == chVer &&
                            this.tank == chTank &&
                            this.paramVZO == chParamVZO &&
                            this.colPoints == chColPoints &&
                            this.timeout == chTimeout &&
                            this.diviation == chDeviation &&
                            this.volume == chVolume &&
                            this.startV == chStartV &&
                            this.options == chOptions;
            return isEquals;
        }

        /// <summary>
        /// Overwrites every serialised field from a block laid out as Write produces it;
        /// typeValueTableTare keeps its current value.
        /// </summary>
        internal void ParsParam(IList<byte> buff, int offset)
        {
            this.ver = buff[offset + 1];
            this.tank = ListToUint(buff, offset + 2);
            this.paramVZO = ListToUint(buff, offset + 2 + 4);
            this.colPoints = ListToUint(buff, offset + 2 + 4 + 4);
            this.timeout = ListToUint(buff, offset + 2 + 4 + 4 + 4);
            this.diviation = ListToUint(buff, offset + 2 + 4 + 4 + 4 + 4);
            this.volume = ListToUint(buff, offset + 2 + 4 + 4 + 4 + 4 + 4);
            this.startV = ListToUint(buff, offset + 2 + 4 + 4 + 4 + 4 + 4 + 4);
            this.options = ListToUint(buff, offset + 2 + 4 + 4 + 4 + 4 + 4 + 4 + 4);
        }

        /// <summary>
        /// Unlike CheckPacket, this also compares typeValueTableTare; the argument must not be
        /// null.
        /// </summary>
        internal bool EqualsParam(AutoTareParam autoTareParam)
        {
            var isEquals = this.ver == autoTareParam.ver &&
                           this.tank == autoTareParam.tank &&
                           this.paramVZO == autoTareParam.paramVZO &&
                           this.colPoints == autoTareParam.colPoints &&
                           this.timeout == autoTareParam.timeout &&
                           this.diviation == autoTareParam.diviation &&
                           this.volume == autoTareParam.volume &&
                           this.startV == autoTareParam.startV &&
                           this.options == autoTareParam.options &&
                           this.typeValueTableTare == autoTareParam.typeValueTableTare;
            return isEquals;
        }

        /// <summary>
        /// Assembles a little-endian uint from four bytes, e.g. 0x88, 0x13, 0x00, 0x00 gives 5000.
        /// A high byte of 0x80 or more makes the shifted int negative, and the default unchecked
        /// uint cast keeps its bits.
        /// </summary>
        private uint ListToUint(IList<byte> buff, int offset)
        {
            return (uint)(buff[offset + 3] << 24) + (uint)(buff[offset + 2] << 16) +
                   (uint)(buff[offset + 1] << 8) + buff[offset];
        }
    }
}
