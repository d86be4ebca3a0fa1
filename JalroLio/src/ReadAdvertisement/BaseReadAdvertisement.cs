/*
 * Turns the raw BLE advertisement of a scanned device into a typed reading object.
 * ReadAdvertisementRecords picks a parser by the start of the lower-cased device name. Two legacy
 * prefixes go straight to the old readers with the first service-data record. Single-letter names
 * run each service-data record through a packet CRC check, build a CommonReadAdvertisement and
 * dispatch on the subtype held in its Info byte. Encrypted payloads are decoded by
 * DecodingAdvertisement8byte, using the key stored in dNamePin under the reader's NameLLS.
 * Subclasses fill the shared fields and override DeviceBleFromAdvertisement to create the matching
 * device object.
 */
using JalroLio.Devices;
using Plugin.BLE.Abstractions.Contracts;

namespace JalroLio.ReadAdvertisement
{
    /// <summary>
    /// Коментарии: Advertisement
    /// </summary>
    internal class BaseReadAdvertisement
    {
        /// <summary>
        /// Scanned device the packet came from; the overrides of DeviceBleFromAdvertisement pass it
        /// to the DeviceLls or DeviceReceiver they create.
        /// </summary>
        internal IDevice Device;
        /// <summary>
        /// Raw service-data bytes of the record that was parsed. In the CRC-checked formats the
        /// layout is: serial at 2..4, payload at 5..12, CRC of the decoded payload at 13 when
        /// encrypted, Info at 14 and packet CRC at 15.
        /// </summary>
        internal byte[] AdvertisementData;

        /// <summary>
        /// Длина хвоста для расшифровки рекламного пакета
        /// </summary>
        protected const int LENGHT_CRYPT_PRINERA = 4;
        protected const int LENGHT_CRYPT_GOST_PRINERA = 8;

        internal int SerialNumberLLS;
        internal string NameLLS;
        /// <summary>
        /// Placeholder that stays in place for the readers that never set a vehicle number, such as
        /// the two legacy formats.
        /// </summary>
        internal string StrVehicleNumber = "-------";
        internal SupportedAdv SupportedStatus;
        /// <summary>
        /// Captured in UTC when the reader object is constructed.
        /// </summary>
        internal DateTime CreateDt = DateTime.UtcNow;
        /// <summary>
        /// Readers store a device error code here. It stays 0 when none is found, while the oldest
        /// format defaults to 1 when its packet is too short.
        /// </summary>
        internal sbyte Error;

        internal BaseReadAdvertisement(IDevice device, byte[] advertisementData)
        {
            this.Device = device;
            this.AdvertisementData = advertisementData;
        }

        /// <summary>
        /// The base version throws NotSupportedException. The subclasses here that override it
        /// return a DeviceLls or DeviceReceiver for the scanned Device, passing actionUpList
        /// through.
        /// </summary>
        internal virtual BaseDeviceBle DeviceBleFromAdvertisement(Action<BaseDeviceBle> actionUpList)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Дешифрация 8 байтов пакета с проверкой CRC
		/// </summary>
		internal static byte[] DecodingAdvertisement8byte(CommonReadAdvertisement common, Dictionary<string, GOSTAlgorithm> dNamePin)
        {
            string nameLLS = common.NameLLS;
            // Returns null when no key is stored under the reader's NameLLS, when the stored key
            // is null or when the CRC does not match; the callers then keep zero values and show
            // the lock string.
            if (dNamePin.ContainsKey(nameLLS))
            {
                GOSTAlgorithm gostAlgorithm = dNamePin[nameLLS];
                if (gostAlgorithm != null)
                {
                    byte[] advertisementData = common.AdvertisementData;
                    byte[] data = new byte[8];
                    // The encrypted payload occupies bytes 5..12. Copying it leaves the packet
                    // array untouched, and the same buffer is passed to gostofb as both source and
                    // target.
                    Array.Copy(advertisementData, 5, data, 0, data.Length);
                    gostAlgorithm.gostofb(data, 0, data, 0, data.Length);

                    // Byte 13 holds a CRC_1wire of the eight decoded bytes, computed with 0x54 as
                    // the first argument. The block is returned only when the two match.
                    if (PrineraConsts.PRINERAConfigConst.CRC_1wire(0x54, data, 0, data.Length) == advertisementData[13]) return data;
                }
            }
            return null;
        }

        internal static BaseReadAdvertisement ReadAdvertisementRecords(IDevice device, Dictionary<string, GOSTAlgorithm> dNamePin)
        {
            string deviceName = device.Name;
            List<byte[]> advertisements = GetAdvertisementRecords(device);
            // A nameless device, or one without any usable service-data record, yields null.
            if (advertisements != null && deviceName != null)
            {
                // The order of the checks matters: "prinera" and "tklb" must be tested before the
                // single letters "t" and "r" they would also match.
                string lowerDeviceName = deviceName.ToLower();
                // The two legacy formats read only the first service-data record and never call
                // AdvertisementCrc.
                if (lowerDeviceName.StartsWith("prinera"))
                    return OldReadAdvertisement.InitAdvertisementRecords(device, advertisements[0], deviceName);

                if (lowerDeviceName.StartsWith("tklb"))
                    return OldMarkerReadAdvertisement.InitAdvertisementRecords(device, advertisements[0], deviceName);

                // The last argument makes CommonReadAdvertisement add SerialSensorBase to the
                // packet serial. It is true for names starting with t, a and r and false for l and
                // b.
                if (lowerDeviceName.StartsWith("t"))
                    return InitAdvertisementRecords(TypeStartAdvertisement.t, device, advertisements, deviceName, dNamePin, true);

                if (lowerDeviceName.StartsWith("a"))
                    return InitAdvertisementRecords(TypeStartAdvertisement.a, device, advertisements, deviceName, dNamePin, true);

                if (lowerDeviceName.StartsWith("r"))
                    return InitAdvertisementRecords(TypeStartAdvertisement.r, device, advertisements, deviceName, dNamePin, true);

                if (lowerDeviceName.StartsWith("l"))
                    return InitAdvertisementRecords(TypeStartAdvertisement.l, device, advertisements, deviceName, dNamePin, false);

                if (lowerDeviceName.StartsWith("b"))
                    return InitAdvertisementRecords(TypeStartAdvertisement.b, device, advertisements, deviceName, dNamePin, false);
            }
            return null;
        }

        /// <summary>
        /// Проверка малого пакета. При документации более большого пакета может потребоваться корректировка.
        /// </summary>
        private static bool AdvertisementCrc(byte[] advertisementData)
        {
            // The CRC covers the 13 bytes 2..14 and is compared with byte 15, so a packet needs at
            // least 16 bytes. Shorter ones fail here, which also keeps the fixed offsets read
            // later inside the array.
            if (advertisementData.Length < 16) return false;
            return PrineraConsts.PRINERAConfigConst.CRC_1wire(0xFF, advertisementData, 2, 13) == advertisementData[15];
        }

        /// <summary>
		/// Группа следующих устройств ReadAdvertisementRecords()
		/// </summary>
		private static BaseReadAdvertisement InitAdvertisementRecords(TypeStartAdvertisement typeStart, IDevice device,
            List<byte[]> advertisements, string deviceName, Dictionary<string, GOSTAlgorithm> dNamePin, bool isAddFirstOne)
        {
            // Records are tried in advertised order and the first one that yields a reader wins. A
            // record that fails the CRC or carries an unmatched subtype just moves the loop on to
            // the next.
            for (int i = 0; i < advertisements.Count; i++)
            {
                byte[] advertisementData = advertisements[i];
                BaseReadAdvertisement baseReadAdvertisement = InitAdvertisementRecordsFlag(typeStart, device,
                    advertisementData, deviceName, dNamePin, isAddFirstOne);

                if (baseReadAdvertisement != null) return baseReadAdvertisement;
            }
            return null;
        }

        private static BaseReadAdvertisement InitAdvertisementRecordsFlag(TypeStartAdvertisement typeStart, IDevice device,
            byte[] advertisementData, string deviceName, Dictionary<string, GOSTAlgorithm> dNamePin, bool isAddFirstOne)
        {
            if (AdvertisementCrc(advertisementData))
            {
                // Built only after the CRC passes, so its fixed offsets, up to byte 14, are within
                // the array.
                CommonReadAdvertisement common = CommonReadAdvertisement.InitAdvertisementRecords(device, advertisementData, deviceName, isAddFirstOne);

                // Dispatch first by the name letter, then by the subtype decoded from Info. A
                // combination with no match falls through to null.
                if (typeStart == TypeStartAdvertisement.t)
                {
                    SubTypeAdvertisementLswl subTypeAdvertisementLswl = common.Info.GetSubTypeAdvertisementLswl();

                    if (subTypeAdvertisementLswl == SubTypeAdvertisementLswl.ANGLE)
                        return ExtReadAdvertisement.InitAdvertisementRecords(common, dNamePin);

                    if (subTypeAdvertisementLswl == SubTypeAdvertisementLswl.LEVEL)
                        return NewReadAdvertisement.InitAdvertisementRecords(common, dNamePin);
                    
                }
                else if (typeStart == TypeStartAdvertisement.a)
                {
                    if (common.Info.GetSubTypeAdvertisementAmwl() == SubTypeAdvertisementAmwl.ANGLE)
                        return AnglReadAdvertisement.InitAdvertisementRecords(common, dNamePin);

                }
                else if (typeStart == TypeStartAdvertisement.r)
                {
                    if (common.Info.GetSubTypeAdvertisementRdwl() == SubTypeAdvertisementRdwl.RECEIVER)
                        return ReceiverReadAdvertisement.InitAdvertisementRecords(common, dNamePin);

                }
                else if (typeStart == TypeStartAdvertisement.l)
                {
                    // Names starting with l get no subtype check: every CRC-valid record goes to
                    // this reader.
                    return NewMarkerReadAdvertisement.InitAdvertisementRecords(common, dNamePin);
                }
                else if (typeStart == TypeStartAdvertisement.b)
                {
                    SubTypeAdvertisementMkwl subTypeAdvertisementMkwl = common.Info.GetSubTypeAdvertisementMkwl();

                    if (subTypeAdvertisementMkwl == SubTypeAdvertisementMkwl.MARKER)
                        return New2MarkerReadAdvertisement.InitAdvertisementRecords(common, dNamePin);

                    if (subTypeAdvertisementMkwl == SubTypeAdvertisementMkwl.COORDINATES)
                        return CoordinatesMarkerReadAdvertisement.InitAdvertisementRecords(common, dNamePin);
                }
            }
            return null;
        }

        /// <summary>
        /// Сбор всех важных записей рекламного пакета
        /// </summary>
        private static List<byte[]> GetAdvertisementRecords(IDevice Device)
        {
            List<byte[]> advertisements = new List<byte[]>();

            for (int i = 0; i < Device.AdvertisementRecords.Count; i++)
            {
                Plugin.BLE.Abstractions.AdvertisementRecord advertisementRecord = Device.AdvertisementRecords[i];

                // Only ServiceData records that carry data are kept; every other record type is
                // skipped.
                if (advertisementRecord.Type == Plugin.BLE.Abstractions.AdvertisementRecordType.ServiceData &&
                    advertisementRecord.Data != null)
                {
                    advertisements.Add(advertisementRecord.Data);
                }
            }

            // An empty list becomes null, so the caller's single null check covers both cases.
            if (advertisements.Count <= 0)   
                return null;

            return advertisements;
        }
    }
}
