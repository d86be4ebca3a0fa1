/*
 * Defines parameter codes with record lengths that follow the offsetParam rule of
 * DeviceBaseParam's record helpers, where the length counts the code byte plus the data. A length
 * of 2 means one data byte and 3 means two.
 */
namespace PrineraConsts
{
    public class TKAMConfigConst
    {
        //Триггер "СБРОСА"
        public const byte PARAM_SET_ZERO = 14;
        public const byte OFFSET_PARAM_SET_ZERO = 2;

        //Выходы TK ON/OFF
        public const byte PARAM_OUTPUT_MODE_1 = 32;
        public const byte OFFSET_PARAM_OUTPUT_MODE_1 = 2;

        public const byte PARAM_OUTPUT_MODE_2 = 33;
        public const byte OFFSET_PARAM_OUTPUT_MODE_2 = 2;

        //Задержка вибро сигнала (ПРЕД предупреждением ИЛИ ПЕРВЫМ СИГНАЛЕ)
        public const byte PARAM_VIBRATION = 29;
        /// <summary>
        /// Three means two data bytes, the size DeviceBaseParam's helpers use for short and ushort
        /// values; the delay and threshold entries below share this length.
        /// </summary>
        public const byte OFFSET_PARAM_VIBRATION = 3;

        //Задержки включения (в миллисекундах)
        public const byte PARAM_DELAY_BEGIN_1 = 38;
        public const byte OFFSET_PARAM_DELAY_BEGIN_1 = 3;

        public const byte PARAM_DELAY_BEGIN_2 = 39;
        public const byte OFFSET_PARAM_DELAY_BEGIN_2 = 3;

        //Задержки выключения (в миллисекундах)
        public const byte PARAM_DELAY_END_1 = 40;
        public const byte OFFSET_PARAM_DELAY_END_1 = 3;

        public const byte PARAM_DELAY_END_2 = 41;
        public const byte OFFSET_PARAM_DELAY_END_2 = 3;

        //Пороги срабатывания
        public const byte PARAM_LEVEL_UP_1 = 34;
        public const byte OFFSET_PARAM_LEVEL_UP_1 = 3;

        public const byte PARAM_LEVEL_UP_2 = 35;
        public const byte OFFSET_PARAM_LEVEL_UP_2 = 3;

        public const byte PARAM_LEVEL_DOWN_1 = 36;
        public const byte OFFSET_PARAM_LEVEL_DOWN_1 = 3;

        public const byte PARAM_LEVEL_DOWN_2 = 37;
        public const byte OFFSET_PARAM_LEVEL_DOWN_2 = 3;
    }
}
