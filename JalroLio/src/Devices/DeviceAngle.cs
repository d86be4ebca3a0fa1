/*
 * Models an angle-sensor BLE device by copying readings from an angle advertisement (roll,
 * tangage, angle, battery, temperature, vibration) into read-only properties.
 * FromParamReadAdvertisement acts only on an AnglReadAdvertisement and stores it.
 * EditAdvertisementPin can later re-parse that stored raw data with the device name and a
 * name-to-GOSTAlgorithm dictionary. A valid re-parse yields a new DeviceAngle sharing this device,
 * list callback and stopwatch; otherwise it returns null.
 */
using JalroLio.ReadAdvertisement;
using Plugin.BLE.Abstractions.Contracts;
using System.Diagnostics;
namespace JalroLio.Devices;

/// <summary>
/// Angl version device BLE
/// </summary>
public class DeviceAngle : BaseDeviceBle
{
    /// <summary>
    /// Reported through IntervalSinceDeviceFoundMs as 40000 ms, that is 40 seconds.
    /// </summary>
    private const int
       INTERVAL_SINCE_DEVICE_FOUND_AMWL = 40000;


    /// <summary>
    /// Holds the last advertisement applied; while it is null, EditAdvertisementPin returns null.
    /// </summary>
    private AnglReadAdvertisement? _anglAdvertisement = null;

    public sbyte RollAngle { get; private set; }

    public sbyte TangageAngle { get; private set; }

    public byte Angle { get; private set; }

    /// <summary>
    /// The constructor does not set this, so it stays null until an advertisement is applied.
    /// </summary>
    public string StrAngle { get; private set; } = null!;

    public bool IsValidLevel { get; private set; }

    public bool IsSupportsLevel { get; private set; }

    public int BatteryLevel { get; private set; }

    public string StrBatteryLevel { get; private set; }  = null!;

    public sbyte Temperature { get; private set; }

    public byte Vibration { get; private set; }

    public override int IntervalSinceDeviceFoundMs => INTERVAL_SINCE_DEVICE_FOUND_AMWL;
    /// <summary>
    /// Starts a fresh stopwatch, so the found interval is measured from construction.
    /// </summary>
    internal DeviceAngle(IDevice device, Action<BaseDeviceBle> actionUpList)
        : this(device, actionUpList, Stopwatch.StartNew())
    { }

    /// <summary>
    /// Taking an existing stopwatch lets a re-created device keep counting from when the original
    /// was found.
    /// </summary>
    internal DeviceAngle(IDevice device, Action<BaseDeviceBle> actionUpList, Stopwatch intervalSinceDeviceFound)
        : base(device, actionUpList, intervalSinceDeviceFound)
    {
        BatteryLevel = 0;
        StrBatteryLevel = "0";

        Temperature = 0;

        RollAngle = 0;
        TangageAngle = 0;
        Angle = 0; Vibration = 0;
        IsValidLevel = false; IsSupportsLevel = false;
    }

    internal override void FromParamReadAdvertisement(BaseReadAdvertisement advertisement)
    {
        // Other advertisement types are ignored and the current values stay as they were.
        if (advertisement is AnglReadAdvertisement anglReadAdvertisement)
            FromAnglReadAdvertisement(anglReadAdvertisement);
    }
    internal override BaseDeviceBle? EditAdvertisementPin(Dictionary<string, GOSTAlgorithm> dNamePin)
    {
        var name = Device.Name;
        AnglReadAdvertisement? advertisement = null == _anglAdvertisement ? null :
            AnglReadAdvertisement.InitAdvertisementRecords(CommonReadAdvertisement.InitAdvertisementRecords(_anglAdvertisement.Device,
            _anglAdvertisement.AdvertisementData, name, true), dNamePin);
        // An invalid level yields null rather than a device, and this instance is left unchanged
        // either way.
        if (null != advertisement && advertisement.IsValidLevel)
        {
            DeviceAngle deviceAmwl =
                new DeviceAngle(Device, _actionUpList, IntervalSinceDeviceFound);
            deviceAmwl.FromAnglReadAdvertisement(advertisement);
            return deviceAmwl;
        }
        return null;
    }

    private void FromAnglReadAdvertisement(AnglReadAdvertisement anglAdvertisement)
    {
        this._anglAdvertisement = anglAdvertisement;

        // Fields inherited from BaseDeviceBle are filled here too, ending with the error value.
        this._advertisementDataReaded = anglAdvertisement.AdvertisementData;

        IsSupportsLevel = anglAdvertisement.IsSupportsLevel;

        this._strVehicleNumber = anglAdvertisement.StrVehicleNumber;
        SerialNumberLLS = anglAdvertisement.SerialNumberLLS;
        NameLLS = anglAdvertisement.NameLLS;

        IsValidLevel = anglAdvertisement.IsValidLevel;
        BatteryLevel = anglAdvertisement.BatteryLevel;
        StrBatteryLevel = anglAdvertisement.BatteryLevelString;
        Temperature = anglAdvertisement.Temperature;

        RollAngle = anglAdvertisement.RollAngle;
        TangageAngle = anglAdvertisement.TangageAngle;
        Angle = anglAdvertisement.Angle;
        StrAngle = anglAdvertisement.AngleString;

        Vibration = anglAdvertisement.Vibration;

        _error = anglAdvertisement.Error;
    }
}
