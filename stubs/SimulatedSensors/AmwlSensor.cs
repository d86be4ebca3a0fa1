// Simulated sensor: the angle family (AMWL).
using PrineraConsts;

namespace SimulatedSensors;

/// <summary>Angle sensor: roll, pitch, angle, vibration and the two outputs.</summary>
public class AmwlSensor : SimSensor
{
    public AmwlSensor(string name, int serial, string version = "AMWL-1.05", string pin = null, int roll = 0, int pitch = 0)
        : base('a', name, serial, version, pin)
    {
        Set(30, U16(roll));
        Set(31, U16(pitch));
        Set(57, U16(Math.Max(Math.Abs(roll), Math.Abs(pitch))));
        Set(56, U16(3600));
        Set(TKAMConfigConst.PARAM_VIBRATION, U16(0));
        Set(27, U32(0));
        Set(TKAMConfigConst.PARAM_OUTPUT_MODE_1, new byte[] { 0 });
        Set(TKAMConfigConst.PARAM_OUTPUT_MODE_2, new byte[] { 0 });
        for (byte code = TKAMConfigConst.PARAM_LEVEL_UP_1; code <= TKAMConfigConst.PARAM_DELAY_END_2; code++)
            Set(code, U16(0));
        Set((byte)ETypeGosPassword.LEVEL_ZERO, new byte[] { 0 });
    }

    /// <summary>[0] roll, [1] pitch, [2..3] battery mV, [4] temperature, [5] angle, [6] vibration.</summary>
    protected override byte[] AdvertPayload()
    {
        return new[] { (byte)GetInt(30), (byte)GetInt(31) }.Concat(U16(GetInt(56)))
            .Append((byte)GetInt((byte)EParamCommonRespons.Temperature))
            .Append((byte)GetInt(57)).Append((byte)GetInt(29)).Append((byte)0).ToArray();
    }
}
