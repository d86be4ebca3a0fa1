using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using JalroLio.LSRequest;
using JalroLio.ReadAdvertisement;
using PrineraConsts;

namespace JalroLio.Devices
{
    /// <summary>
    /// One device seen in the scan: its identity, the last advertisement it sent and how long ago it
    /// was found. Two objects are equal when they stand for the same radio device.
    /// </summary>
    public abstract class BaseDeviceBle
    {
        public enum Errors
        {
            Correct = 0,
        }

        private const int INTERVAL_SINCE_DEVICE_FOUND = 30000;

        protected byte[] _advertisementDataReaded;
        protected string _strVehicleNumber = "-------";
        protected sbyte _error;
        protected Action<BaseDeviceBle> _actionUpList;

        protected BaseDeviceBle(IDevice device, Action<BaseDeviceBle> actionUpList, Stopwatch intervalSinceDeviceFound)
        {
            Device = device;
            _actionUpList = actionUpList;
            IntervalSinceDeviceFound = intervalSinceDeviceFound;
        }

        public IDevice Device { get; }
        public string NameLLS { get; protected set; }
        public int SerialNumberLLS { get; protected set; }
        public string SerialNumber => $"{SerialNumberLLS:d8}";
        public string StrVehicleNumber => _strVehicleNumber;
        public sbyte Error => _error;
        public int Rssi => Device?.Rssi ?? 0;
        public bool IsConnectable => Device?.IsConnectable ?? false;
        public TypePrefixFw TypeDeviceBle => PRINERAConfigConst.TypePrefixFromSerial(SerialNumberLLS);

        public Stopwatch IntervalSinceDeviceFound { get; }
        public virtual int IntervalSinceDeviceFoundMs => INTERVAL_SINCE_DEVICE_FOUND;

        public bool ValidIntervalSinceDeviceFound() => IntervalSinceDeviceFound.ElapsedMilliseconds < IntervalSinceDeviceFoundMs;

        public void ResetIntervalSinceDeviceFound() => IntervalSinceDeviceFound.Restart();

        internal virtual void FromParamReadAdvertisement(BaseReadAdvertisement advertisement)
        {
        }

        internal virtual BaseDeviceBle EditAdvertisementPin(Dictionary<string, GOSTAlgorithm> dNamePin) => null;

        internal virtual bool EqualsAdvertisementRecords(BaseDeviceBle deviceBle)
        {
            var data = deviceBle?._advertisementDataReaded;
            if (_advertisementDataReaded == null || data == null) return _advertisementDataReaded == data;
            return _advertisementDataReaded.SequenceEqual(data);
        }

        internal virtual bool AddReadAdvertisement(BaseDeviceBle oldDeviceBle) => false;

        /// <summary>
        /// A PIN is 4 bytes, none of them zero.
        /// </summary>
        public bool IsValidPin(byte[] pin) => pin != null && pin.Length == 4 && pin.All(b => b != 0);

        public async Task<int> GetRssiAsync()
        {
            await Device.UpdateRssiAsync();
            return Device.Rssi;
        }

        /// <summary>
        /// First request after connecting: reads the common fields, the firmware version first, so
        /// the reply tells which request builder serves this device (layout: LsRequestBase.ReadRequest).
        /// </summary>
        public byte[] StdRequest() => LsRequestBase.ReadRequest(LsRequestBase.CMD_READ_PARAM,
            (byte)EParamCommonRespons.VersoinFW, (byte)EParamCommonRespons.GetSerial, (byte)EParamCommonRespons.DevFlags);

        /// <summary>
        /// Moves this device to the top of the list it is shown in.
        /// </summary>
        public void ActionUpList() => _actionUpList?.Invoke(this);

        /// <summary>
        /// Puts the device first in the order list and in the shown list.
        /// </summary>
        public static void Move(ObservableCollection<BaseDeviceBle> list, List<BaseDeviceBle> listOrder, BaseDeviceBle deviceBle)
        {
            listOrder.Remove(deviceBle);
            listOrder.Insert(0, deviceBle);
            int index = list.IndexOf(deviceBle);
            if (index > 0) list.Move(index, 0);
        }

        /// <summary>
        /// Replaces the device where it stands, or inserts it in the place the order list gives it
        /// (a new device goes last in both).
        /// </summary>
        public static void AddReplace(ObservableCollection<BaseDeviceBle> list, List<BaseDeviceBle> listOrder, BaseDeviceBle deviceBle)
        {
            int index = list.IndexOf(deviceBle);
            if (index > -1)
            {
                list[index] = deviceBle;
                return;
            }

            int indexOrder = listOrder.IndexOf(deviceBle);
            if (indexOrder < 0)
            {
                listOrder.Add(deviceBle);
                list.Add(deviceBle);
                return;
            }

            for (int i = 0; i < list.Count; i++)
            {
                if (listOrder.IndexOf(list[i]) > indexOrder)
                {
                    list.Insert(i, deviceBle);
                    return;
                }
            }
            list.Add(deviceBle);
        }

        public override bool Equals(object obj) => obj is BaseDeviceBle other && other.Device?.Id == Device?.Id;

        public override int GetHashCode() => Device?.Id.GetHashCode() ?? 0;

        public override string ToString() => NameLLS ?? string.Empty;
    }
}
