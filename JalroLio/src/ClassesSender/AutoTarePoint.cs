using System.Collections.Generic;
using PrineraConsts;
using PrineraConsts.ClassesSender;
using PrineraConsts.Interfaces;

namespace JalroLio.ClassesSender
{
    /// <summary>
    /// Builds the auto-tare point request and parses its reply. Packets are framed by the length
    /// byte, a 4-byte hint, a category and a command, and end in a CRC over all prior bytes.
    /// </summary>
    internal class AutoTarePoint : BaseSender
    {
        /// <summary>
        /// The value -1 is a default only. Cast to a byte at index 8 it would be sent as 255.
        /// </summary>
        internal int readNumber = -1;


        internal AutoTarePoint(int readNumber)
        {
            this.readNumber = readNumber;
        }


        public override byte[] WriteParam()
        {
            // Ten bytes: eight of header, one of data at index 8, and the CRC at index 9.
            byte[] bufWrite = new byte[10];

            //Длина пакета - 1 байт
            bufWrite[0] = (byte)bufWrite.Length;
            //Хинт - 4 байта
            bufWrite[1] = 0;
            // The hint bytes are left zero.
            bufWrite[2] = 0;
            bufWrite[3] = 0;
            bufWrite[4] = 0;
            //Описание Длины пакета + кода команды + данные
            bufWrite[5] = 0;
            //Категория кода команды
            bufWrite[6] = 130;
            //Код команды
            bufWrite[7] = (byte)TypeCMD.REQUEST_READ_POINT_AUTO_TARE;
            //Данные
            //Запрашиваемая точка
            bufWrite[8] = (byte)this.readNumber;
            //CRC8 - 1 байт
            bufWrite[bufWrite.Length - 1] = PRINERAConfigConst.CRC_1wire(bufWrite, 0, bufWrite.Length - 1);

            return bufWrite;
        }

        /// <summary>
        /// Fields are little-endian. For example, litre bytes 0xD4 0x30 0x00 0x00 give 12500, and
        /// 12500/1000 = 12.5 L.
        /// </summary>
        internal TarePoint parsePoint(List<byte> buff, int offset)
        {
            TarePoint tp =
                new TarePoint()
                {
                    number = buff[offset],               //номер точки
                    litrs = (float)(((buff[offset + 4] << 24) + (buff[offset + 3] << 16) + (buff[offset + 2] << 8) + buff[offset + 1]) / 1000.0),     //объём в литрах
                    parrets = (ushort)((buff[offset + 6] << 8) + buff[offset + 5]),    //Кол-во имплульсов DUT
                    freq = (ushort)((buff[offset + 8] << 8) + buff[offset + 7]),       //Частота вращения энкодера, герц
                };

            return tp;
        }


        //Запрос измерения в режиме автокалибровки
        internal static byte[] RequestMeasuringAutoCalibration()
        {
            // Fifteen bytes: data at indexes 8 to 13, CRC at 14. The length byte must match the
            // array size.
            byte[] bufWrite = new byte[15];
            //Длина пакета - 1 байт
            bufWrite[0] = (byte)bufWrite.Length;
            //Хинт - 4 байта
            bufWrite[1] = 0;
            bufWrite[2] = 0;
            bufWrite[3] = 0;
            bufWrite[4] = 0;
            //Описание Длины пакета + кода команды + данные
            bufWrite[5] = 0;
            //Категория кода команды
            bufWrite[6] = 130;
            //Код команды
            bufWrite[7] = (byte)TypeCMD.REQUEST_MANAGER_TEST_MEASURING;
            //Данные
            bufWrite[8] = Consts.CMD_RD_WR_PERFORMANCE_PULSE;
            // The data bytes are the codes of the fields to read.
            bufWrite[9] = Consts.CMD_RD_LEVEL_TANK;
            bufWrite[10] = Consts.CMD_RD_OUT_FREQ;
            bufWrite[11] = Consts.CMD_RD_WR_AUTO_TARE_START;
            bufWrite[12] = Consts.CMD_RD_AUTO_TARE_PARAM_IMP;
            bufWrite[13] = Consts.CMD_RD_FREQ;
            //CRC8 - 1 байт
            bufWrite[bufWrite.Length - 1] = PRINERAConfigConst.CRC_1wire(bufWrite, 0, bufWrite.Length - 1);

            return bufWrite;
        }
    }
}
