/*
 * Checks that adverts built by the simulated sensors are decoded by BaseReadAdvertisement into the
 * right device class and values. Each test makes a sensor, copies the bytes of its first
 * advertisement record into a minimal IDevice (Device, optionally altering a byte), and runs them
 * through Parse, which reads the records and then fills the device built from them. Pins turns a
 * PIN into the GOST key the reader is given per device name, so encrypted adverts can be tried
 * with no key, a wrong key or the right one. A null from Parse is how a rejected advert shows.
 */
using System.Text;
using JalroLio;
using JalroLio.Devices;
using JalroLio.ReadAdvertisement;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using PrineraConsts;
using SimulatedSensors;

namespace BelleVan.Tests.JalroLio;

public class AdvertisementTests
{
    /// <summary>What the scan hands the parser: a name and the last advert's records.</summary>
    private sealed class AdvertDevice(string name, IReadOnlyList<AdvertisementRecord> records) : IDevice
    {
        public Guid Id { get; } = Guid.NewGuid();
        public string Name => name;
        public int Rssi => -60;
        public bool IsConnectable => true;
        public DeviceState State => DeviceState.Disconnected;
        public IReadOnlyList<AdvertisementRecord> AdvertisementRecords => records;
        /// <summary>
        /// Throwing here means the parse path has to work from the advert alone; any attempt to
        /// fetch a service fails the test.
        /// </summary>
        public Task<IService> GetServiceAsync(Guid id, CancellationToken cancellationToken = default) => throw new NotSupportedException();
        public Task<bool> UpdateRssiAsync() => Task.FromResult(false);
    }

    /// <summary>
    /// The fixed values here are the ones the first theory checks: the level for PRINERA and LSWL,
    /// roll 5 and pitch -3 for AMWL, group 3 for MKWL. Any other family string gets an RDWL sensor.
    /// </summary>
    private static SimSensor Sensor(string family) => family switch
    {
        "PRINERA" => new PrineraSensor("A001", 10_000_123, level: 1234),
        "LSWL" => new LswlSensor("B002", 12_000_456, level: 777),
        "AMWL" => new AmwlSensor("C003", 13_000_789, roll: 5, pitch: -3),
        "MKWL" => new MkwlSensor("D004", 8_600_015, group: 3),
        _ => new RdwlSensor("E005", 14_000_001),
    };

    /// <summary>
    /// The bytes are cloned so that change edits a new array rather than the one the sensor's
    /// record holds. Only the first record is passed on, always typed as ServiceData and under the
    /// peripheral's name.
    /// </summary>
    private static AdvertDevice Device(SimSensor sensor, Action<byte[]> change = null)
    {
        var data = (byte[])sensor.Peripheral.AdvertisementRecords[0].Data.Clone();
        change?.Invoke(data);
        return new AdvertDevice(sensor.Peripheral.Name, [new AdvertisementRecord(AdvertisementRecordType.ServiceData, data)]);
    }

    /// <summary>
    /// With no pins given, an empty dictionary is passed, so no encrypted advert can be decrypted.
    /// When the reader rejects the advert, this returns null before any device is built.
    /// </summary>
    private static BaseDeviceBle Parse(IDevice device, Dictionary<string, GOSTAlgorithm> pins = null)
    {
        var advertisement = BaseReadAdvertisement.ReadAdvertisementRecords(device, pins ?? new());
        if (advertisement == null) return null;
        var deviceBle = advertisement.DeviceBleFromAdvertisement(null);
        deviceBle.FromParamReadAdvertisement(advertisement);
        return deviceBle;
    }

    [Theory]
    [InlineData("PRINERA", typeof(DeviceLls), TypePrefixFw.PRINERA)]
    [InlineData("LSWL", typeof(DeviceLls), TypePrefixFw.LSWL)]
    [InlineData("AMWL", typeof(DeviceAngle), TypePrefixFw.AMWL)]
    [InlineData("MKWL", typeof(DeviceMarker), TypePrefixFw.MKWL)]
    [InlineData("RDWL", typeof(DeviceReceiver), TypePrefixFw.RDWL)]
    public void Advert_ParsedPerFamily_AndRejectedWithBadCrc(string family, Type deviceType, TypePrefixFw prefix)
    {
        var sensor = Sensor(family);

        var deviceBle = Parse(Device(sensor));

        Assert.IsType(deviceType, deviceBle);
        Assert.Equal(sensor.Serial, deviceBle.SerialNumberLLS);
        Assert.Equal(prefix, deviceBle.TypeDeviceBle);
        Assert.Equal(PRINERAConfigConst.NameDeviceFromSerial(sensor.Serial), deviceBle.NameLLS);
        // The vehicle number is the advertised name without its first character, while NameLLS
        // above comes from the serial, not from that name.
        Assert.Equal(sensor.Peripheral.Name[1..], deviceBle.StrVehicleNumber);
        switch (deviceBle)
        {
            // The cast requires both PrineraSensor and LswlSensor to be LlsSensor; RDWL devices
            // get no check beyond the common ones.
            case DeviceLls lls: Assert.Equal(((LlsSensor)sensor).Level, lls.Level); break;
            case DeviceAngle angle: Assert.Equal((5, -3), (angle.RollAngle, angle.TangageAngle)); break;
            case DeviceMarker marker: Assert.Equal(3, marker.Group); break;
        }

        // Flipping the lowest bit of byte 6 of the copy must make the reader reject the advert for
        // every family, so Parse returns null.
        Assert.Null(Parse(Device(sensor, data => data[6] ^= 0x01)));
    }

    /// <summary>
    /// The key's first word is the PIN's first four UTF-8 bytes read by BitConverter; the other
    /// seven words are zero. On a little-endian machine "4k2Z" (0x34 0x6B 0x32 0x5A) gives
    /// 0x5A326B34. A null PIN gives an empty dictionary; a PIN shorter than four bytes makes
    /// ToUInt32 throw.
    /// </summary>
    private static Dictionary<string, GOSTAlgorithm> Pins(string name, string pin)
    {
        var pins = new Dictionary<string, GOSTAlgorithm>();
        if (pin != null)
        {
            uint key0 = BitConverter.ToUInt32(Encoding.UTF8.GetBytes(pin), 0);
            pins.Add(name, new GOSTAlgorithm(BluetoothService.ivPin, [key0, 0, 0, 0, 0, 0, 0, 0]));
        }
        return pins;
    }

    [Theory]
    [InlineData(null, false)]
    [InlineData("7777", false)]
    [InlineData("4k2Z", true)]
    public void EncryptedAdvert_ReadsOnlyWithRightPin(string knownPin, bool readable)
    {
        var sensor = new PrineraSensor("A001", 10_000_123, pin: "4k2Z", level: 1234);
        var name = PRINERAConfigConst.NameDeviceFromSerial(sensor.Serial);

        // A locked advert still parses to a DeviceLls; only the level stays unread, so encryption
        // alone does not make Parse return null.
        var lls = Assert.IsType<DeviceLls>(Parse(Device(sensor), Pins(name, knownPin)));

        Assert.Equal(readable, lls.IsValidLevel);
        Assert.Equal(readable ? "1234" : "Locked", lls.StrLevel);
    }

    [Fact]
    public void EncryptedMarkerAdvert_ReadsOnlyWithRightPin()
    {
        var sensor = new MkwlSensor("D004", 8_600_015, group: 3, pin: "4k2Z");
        var name = PRINERAConfigConst.NameDeviceFromSerial(sensor.Serial);

        var locked = Assert.IsType<DeviceMarker>(Parse(Device(sensor), Pins(name, null)));
        var read = Assert.IsType<DeviceMarker>(Parse(Device(sensor), Pins(name, "4k2Z")));

        // Without the key the marker shows "Locked" and group 0; with it, the battery reads the
        // constructor's default 3000 mV and the group 3.
        Assert.Equal(("Locked", 0), (locked.StrBatteryLevel, locked.Group));
        Assert.Equal(("3000", 3), (read.StrBatteryLevel, read.Group));
    }
}
