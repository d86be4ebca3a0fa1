using JalroLio.Resources.Strings;
using System;
using System.Collections.Generic;
using System.Text;
using PrineraConsts;

namespace JalroLio
{
    /// <summary>
    /// Datalink: элемент ресиверной таблицы
    /// </summary>
    public sealed class DeviceItemInReceiver : BaseItemInReceiver
    {
        /// <summary>
        /// Серийный номер
        /// </summary>
        public int SerialNumberNum;

        /// <summary>
        /// Серийный номер текстом
        /// </summary>
        public string SerialNumber
        {
            get
            {
                return $"{SerialNumberNum:d8}";
            }
        }

        public TypePrefixFw TypePrefixFw
        {
            get
            {
                return PRINERAConfigConst.TypePrefixFromSerial(SerialNumberNum);
            }
        }

        /// <summary>
        /// Строковое содержание, тип прибора
        /// </summary>
        public string TypeDevice
        {
            get
            {
                return DeviceBaseParam.TypeDeviceFromPrefix(TypePrefixFw);
            }
        }

        /// <summary>
        /// Адрес прибора
        /// </summary>
        public byte Address;

        /// <summary>
        /// ПИН код прибора, или код привязки
        /// </summary>
        public string Pin;

        /// <summary>
        /// Статуса: 
        /// - первый бит (LSB 0x01) - расширенный формат LLS кадра. 1 - расширенный, 0 - обычный. 
        /// - второй бит (0x02) - Выделить sensor после подключения к этому адресу
        /// </summary>
        public byte Status;

        /// <summary>
        /// Расширенный формат LLS кадра (первый бит статуса)
        /// </summary>
        public bool FormatLlsExtended
        {
            get
            {
                return (Status & 0x01) == 0x01;
            }
            set
            {
                if (value)
                {
                    Status |= 0x01;
                }
                else
                {
                    Status &= 0xFE;
                }
            }
        }

        #region Конструкторы

        /// <summary>
        /// Создание элемента ресиверной таблицы
        /// </summary>
        public DeviceItemInReceiver()
        {
            Init(0, 0xFF, 12012673, "0000", 0);
        }

        /// <summary>
        /// Создание элемента ресиверной таблицы с параметрами
        /// </summary>
        /// <param name="number">Номер по порядку в ресиверной таблице</param>
        /// <param name="address">Адрес прибора 1..254</param>
        /// <param name="serialNumber">Серийный номер - 8 цифр</param>
        /// <param name="pin">Строка - четыре ASCII символа</param>
        /// <param name="status">Статус, первый бит (LSB 0x01) - расширенный формат LLS кадра</param>
        internal DeviceItemInReceiver(int number, byte address, int serialNumber, byte[] pin, byte status)
        {
            string sPin = "0000";
            if ((pin != null) && (pin.Length == 4))
            {
                sPin = Encoding.ASCII.GetString(pin);
                if (sPin.Length != pin.Length)
                {
                    sPin = "0000";
                }
            }
            Init(number, address, serialNumber, sPin, status);
        }

        public DeviceItemInReceiver(int number, byte address, int serialNumber, string pin, bool formatLlsExtended)
        {
            Status = 0;
            FormatLlsExtended = formatLlsExtended;
            Init(number, address, serialNumber, pin, Status);
        }

        #endregion

        public override bool Equals(object obj)
        {
            if (obj is DeviceItemInReceiver item)
            {
                return item.SerialNumberNum == SerialNumberNum;
            }
            return false;
        }

        public override int GetHashCode()
        {
            return SerialNumberNum;
        }

        /// <summary>
        /// Строковое представление: Серийный номер; Адрес; Количество принимаемых адресов; PIN
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0:d};{1:d};{2};{3}", SerialNumberNum, Address, FormatLlsExtended ? "2" : "1", Pin);
        }

        #region Static functions

        /// <summary>
        /// Получение заголовка CSV файла
        /// </summary>
        /// <returns>Строка заголовка</returns>
        public static string GetHeaderStringCsv()
        {
            return "S/N;Address;Number of address;PIN";
        }

        /// <summary>
        /// Получить элемент ресиверной таблицы из строки формата "Серийный номер; Адрес; Количество принимаемых адресов; PIN"
        /// </summary>
        /// <param name="idx">Номер элемента в ресиверной таблице</param>
        /// <param name="itemString">Строка со значением, разделенного ';'</param>
        /// <param name="typeSensor">Тип сенсора: TLS или TOS</param>
        /// <returns>Получаемый элемент ресиверной таблицы</returns>
        /// <exception cref="ArgumentException">Ошибка в данных элемента</exception>
        public static DeviceItemInReceiver ParseFromString(int idx, string itemString, TypePrefixFw typeSensor)
        {
            string[] values = itemString.Split(';');
            if (values.Length == 4)
            {
                int serialNumber = int.Parse(values[0]);
                if (PRINERAConfigConst.TypePrefixFromSerial(serialNumber) != typeSensor)
                {
                    throw new ArgumentException(AGResources.StringInvalidSerialNumber);
                }
                byte address = byte.Parse(values[1]);
                if ((address < PRINERAConfigConst.AdressMin) || (address > PRINERAConfigConst.AdressMax))
                {
                    throw new ArgumentException(AGResources.StringInvalidAddress);
                }
                bool formatLlsExtended;
                string tmpStringFormatLlsExtended = values[2].Trim();
                if (tmpStringFormatLlsExtended == "2")
                {
                    formatLlsExtended = true;
                }
                else if (tmpStringFormatLlsExtended == "1")
                {
                    formatLlsExtended = false;
                }
                else
                {
                    throw new ArgumentException(AGResources.StringInvalidNumberOfAddresses);
                }
                string pin = values[3].Trim();
                if ((pin.Length != 4) || (Encoding.UTF8.GetBytes(pin).Length != 4))
                {
                    throw new ArgumentException(AGResources.StringInvalidPin);
                }

                return new DeviceItemInReceiver(idx, address, serialNumber, pin, formatLlsExtended);
            }
            else
            {
                throw new ArgumentException(AGResources.StringLengthItemError);
            }
        }

        /// <summary>
        /// Проверка, имеется ли сериный номер в списке элементов
        /// </summary>
        /// <param name="list">Список элементов</param>
        /// <param name="serialNumber">Проверяемый серийный номер</param>
        /// <returns>True - имеется</returns>
        public static bool ContainsInList(IList<DeviceItemInReceiver> list, int serialNumber)
        {
            if (list != null)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i].SerialNumberNum == serialNumber)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        #endregion

        private void Init(int number, byte address, int serialNumber, string pin, byte status)
        {
            Idx = number;
            Address = address;
            SerialNumberNum = serialNumber;
            Pin = pin != null && pin.Length == 4 ? pin : "0000";
            Status = status;
        }
    }
}
