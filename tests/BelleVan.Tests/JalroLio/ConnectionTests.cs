/*
 * Places SimSensor devices on Radio and connects BluetoothConnectHandler to them. The parameter
 * type and firmware prefix and number that come out depend on the family, and the connection also
 * reports an error for a peripheral lacking characteristics. Radio is shared and reset at the
 * start of each test, hence the "Radio" collection. Results arrive through events, so each test
 * awaits a TaskCompletionSource with a ten-second timeout.
 */
using JalroLio;
using JalroLio.Devices;
using JalroLio.DevicesParam;
using Plugin.BLE;
using Plugin.BLE.Simulation;
using PrineraConsts;
using SimulatedSensors;

namespace BelleVan.Tests.JalroLio;

[Collection("Radio")]
public class ConnectionTests
{
    /// <summary>
    /// Each family gets a sensor with a fixed serial, and any unknown family falls through to
    /// RdwlSensor.
    /// </summary>
    private static SimSensor Sensor(string family) => family switch
    {
        "AGLS" => new PrineraSensor("A001", 11_000_123),
        "LSWL" => new LswlSensor("B002", 12_000_456),
        "AMWL" => new AmwlSensor("C003", 13_000_789),
        "MKWL" => new MkwlSensor("D004", 8_600_015),
        _ => new RdwlSensor("E005", 14_000_001),
    };

    [Fact]
    public void StdRequest_AsksForTheVersionField()
    {
        // The frame rules checked are these. The first two bytes hold the total length, low byte
        // first. Bytes 6 and 7 are fixed. The version field ID appears between byte 8 and the last
        // byte. The last byte is CRC_1wire over every byte before it.
        var request = new DeviceLls(new SimPeripheral(Guid.NewGuid(), "tX"), null).StdRequest();

        Assert.Equal(request.Length, request[0] + (request[1] << 8));
        Assert.Equal(new byte[] { 0x82, 0xFB }, request[6..8]);
        Assert.Contains((byte)EParamCommonRespons.VersoinFW, request[8..^1]);
        Assert.Equal(PRINERAConfigConst.CRC_1wire(request, 0, request.Length - 1), request[^1]);
    }

    [Theory]
    [InlineData("AGLS", typeof(DeviceLlsParam), TypePrefixFw.AGLS, 110)]
    [InlineData("LSWL", typeof(DeviceLlsParam), TypePrefixFw.LSWL, 312)]
    [InlineData("AMWL", typeof(DeviceAngleParam), TypePrefixFw.AMWL, 105)]
    [InlineData("MKWL", typeof(DeviceMarkerParam), TypePrefixFw.MKWL, 102)]
    [InlineData("RDWL", typeof(DeviceReceiverParam), TypePrefixFw.RDWL, 103)]
    public async Task Connect_VersionChoosesTheRequestBuilder(string family, Type paramType, TypePrefixFw prefix, int numberFW)
    {
        // Reset clears peripherals placed by earlier tests before this one's sensor is placed.
        Radio.Reset();
        var sensor = Sensor(family);
        sensor.Place();
        SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
        // RunContinuationsAsynchronously keeps the awaiting test from continuing inline on the
        // thread that raised the event.
        var config = new TaskCompletionSource<DeviceBaseParam>(TaskCreationOptions.RunContinuationsAsynchronously);

        using var handler = new BluetoothConnectHandler(CrossBluetoothLE.Current.Adapter, new DeviceLls(sensor.Peripheral, null), null, null, false);
        handler.GetManagerConnectEvent().UpdateFormConfig += (_, e) =>
        {
            // Only connect events complete the source, and TrySetResult ignores any later event.
            if (e.IsConnect) config.TrySetResult(e.DeviceBaseParam);
        };
        var param = await config.Task.WaitAsync(TimeSpan.FromSeconds(10));

        Assert.IsType(paramType, param);
        Assert.Equal((prefix, numberFW), (param.prefixFW, param.numberFW));
        // Every sensor serial fits an int, so the cast compares it with the reported value
        // directly.
        Assert.Equal(sensor.Serial, (int)param.serial);
    }

    [Fact]
    public async Task Connect_DeviceWithoutTheCharacteristics_ReportedAsError()
    {
        Radio.Reset();
        var peripheral = new SimPeripheral(Guid.NewGuid(), "tX");
        // The service gets only the TxId characteristic, so the handler cannot find what it needs.
        peripheral.AddService(SimSensor.ServiceId).AddCharacteristic(SimSensor.TxId, true, false);
        Radio.Place(peripheral);
        SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
        var error = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);

        // The fourth argument receives the error message, and this test waits on it instead of a
        // configuration event.
        using var handler = new BluetoothConnectHandler(CrossBluetoothLE.Current.Adapter, new DeviceLls(peripheral, null), null,
            (_, message) => error.TrySetResult(message), false);

        Assert.StartsWith("Ble error connect", await error.Task.WaitAsync(TimeSpan.FromSeconds(10)));
    }
}
