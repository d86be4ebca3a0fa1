// Simulated sensor: the marker family (MKWL).
using PrineraConsts;

namespace SimulatedSensors;

/// <summary>Marker: battery, group, power and send intervals; advertises as "b", subtype 0.</summary>
public class MkwlSensor : SimSensor
{
    public MkwlSensor(string name, int serial, string version = "MKWL-1.02", byte group = 1, string pin = null)
        : base('b', name, serial, version, pin)
    {
        Set(DeviceBaseParam.deviceMarkerParam.PARAM_VBAT_MV, U16(3000));
        Set(TKMKConfigConst.PARAM_TURN_ACCELEROMETER, new byte[] { 1 });
        Set(TKMKConfigConst.PARAM_GROUP, new[] { group });
        Set(TKMKConfigConst.PARAM_POWER, new byte[] { 50 });
        Set(TKMKConfigConst.PARAM_SEND_INTERVAL_MOVE, U16(10));
        Set(TKMKConfigConst.PARAM_SEND_INTERVAL_OUT_RANGE, U16(60));
        Set(DeviceBaseParam.deviceMarkerParam.SEND_INTERVAL, U16(30));
        Set(TKMKConfigConst.PARAM_ADV_FORMAT, new byte[] { 0 });
        Set(TKMKConfigConst.PARAM_LEGACY_COMPATIBILITY_MODE, new byte[] { 0 });
        Set(DeviceBaseParam.deviceMarkerParam.AVERAGING_TIME, U16(5));
        Set(DeviceBaseParam.deviceMarkerParam.OUT_MODE, new byte[] { 0 });
        Set(DeviceBaseParam.deviceMarkerParam.LEVEL_UP, U16(0));
        Set(DeviceBaseParam.deviceMarkerParam.LEVEL_DOWN, U16(0));
        Set(DeviceBaseParam.deviceMarkerParam.PARAM_PITCH16, U16(0));
        Set(TKMKConfigConst.PARAM_LAT, BitConverter.GetBytes(0.0));
        Set(TKMKConfigConst.PARAM_LNG, BitConverter.GetBytes(0.0));
        Set((byte)ETypeGosPassword.LEVEL_ZERO, new byte[] { 0 });
    }

    protected override ushort ServiceShortUuid => 0x0004;

    protected override int AdvertSerial => Serial;

    /// <summary>[0..1] battery mV, [2] temperature, [3] group.</summary>
    protected override byte[] AdvertPayload()
    {
        return U16(GetInt(DeviceBaseParam.deviceMarkerParam.PARAM_VBAT_MV))
            .Append((byte)GetInt((byte)EParamCommonRespons.Temperature))
            .Append((byte)GetInt(TKMKConfigConst.PARAM_GROUP)).Concat(new byte[4]).ToArray();
    }
}
