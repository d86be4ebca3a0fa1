/*
 * Drives the app's BLE service against simulated sensors, one connection per test. Link.Open
 * resets the radio, places a sensor and initialises BluetoothService with a list the service
 * fills. It then waits for the sensor's row by serial, connects, and waits for the first connected
 * config event. Each test takes a handler from BluetoothService and uses Link.Next, which
 * subscribes to one ManagerConnectEvent event, starts a command on the main loop and waits for the
 * first reply. Service calls and list reads go through OnMain, and every wait is bounded by Wait.
 */
using System.Collections.ObjectModel;
using Android.App;
using JalroLio;
using JalroLio.ClassesSender;
using JalroLio.Devices;
using JalroLio.DevicesParam;
using JalroLio.Events;
using Plugin.BLE.Simulation;
using PrineraConsts;
using SimulatedSensors;

namespace BelleVan.Tests.JalroLio;

/// <summary>
/// The app's BLE jobs as its pages run them (BluetoothService, the connect handlers, the connection
/// events), on the Android stand-in's main loop, against the simulated sensors.
/// </summary>
[Collection("Radio")]
public class FeaturesTests
{
    /// <summary>
    /// Bound for each wait here: the polling in Until, the config event in Open and each reply in
    /// Next. A wait that runs out throws TimeoutException.
    /// </summary>
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);

    /// <summary>A connection to one simulated sensor, opened as ItemBleDevicesPage opens it.</summary>
    private sealed class Link
    {
        internal BaseDeviceBle Device;
        internal ManagerConnectEvent Events;
        internal DeviceBaseParam Config;

        internal static async Task<Link> Open(SimSensor sensor)
        {
            // The order is reset, place, then Init, so the sensor is already on the radio when the
            // service is initialised.
            Radio.Reset();
            sensor.Place();
            var list = new ObservableCollection<BaseDeviceBle>();
            // The list is the one the service adds found devices to, as the next step's search
            // shows. The other callbacks are no-ops, and the final false is passed as it stands.
            await OnMain(() => BluetoothService.Init(list, _ => { }, new ParamAlertDialogLocation(), false, (_, _) => { }));
            var link = new Link();
            // Polls the list on the main loop every 50 ms. FirstOrDefault gives null until a
            // device with the sensor's serial appears, and null keeps Until polling.
            link.Device = await Until(() => OnMain(() => list.FirstOrDefault(d => d.SerialNumberLLS == sensor.Serial)));
            // RunContinuationsAsynchronously keeps the awaiting test code from running inline
            // inside the event handler on the main loop.
            var config = new TaskCompletionSource<DeviceBaseParam>(TaskCreationOptions.RunContinuationsAsynchronously);
            await OnMain(() =>
            {
                // Connecting, taking the connection's event manager and subscribing all happen in
                // one main-loop action, so no other main-loop work runs between the connect and
                // the subscription.
                BluetoothService.ConnectToDevice(link.Device, (_, _) => { });
                link.Events = BluetoothService.GetManagerConnectEvent(link.Device);
                // Only an event with IsConnect set completes the wait. TrySetResult ignores any
                // later ones, and the handler stays subscribed.
                link.Events.UpdateFormConfig += (_, e) => { if (e.IsConnect) config.TrySetResult(e.DeviceBaseParam); };
            });
            link.Config = await config.Task.WaitAsync(Wait);
            return link;
        }

        /// <summary>Runs start on the main thread and waits for the first event it subscribes to.</summary>
        internal Task<T> Next<T>(Action<ManagerConnectEvent, EventHandler<T>> subscribe, Action<ManagerConnectEvent, EventHandler<T>> unsubscribe, Action start)
        {
            var tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            EventHandler<T> handler = null;
            // The handler removes itself on the first event, so a later event of the same kind
            // cannot reach a finished wait. It is declared as null first so the lambda can refer
            // to itself.
            handler = (_, e) => { unsubscribe(Events, handler); tcs.TrySetResult(e); };
            // Subscribing and starting share one main-loop action, so the reply cannot be raised
            // before the handler is in place. ContinueWith and Unwrap then chain the bounded wait
            // for that first event.
            return OnMain(() => { subscribe(Events, handler); start(); }).ContinueWith(_ => tcs.Task.WaitAsync(Wait)).Unwrap();
        }
    }

    private static Task OnMain(Action action) => AndroidHost.InvokeOnMainThreadAsync(action);

    /// <summary>
    /// Wraps the value in Task.FromResult to use the task-returning overload of
    /// InvokeOnMainThreadAsync, which hands the value back.
    /// </summary>
    private static Task<T> OnMain<T>(Func<T> function) => AndroidHost.InvokeOnMainThreadAsync(() => Task.FromResult(function()));

    /// <summary>
    /// Calls the probe until it returns non-null, pausing 50 ms between calls. The deadline is
    /// checked before each call, so a probe that keeps returning null ends in TimeoutException
    /// after about Wait.
    /// </summary>
    private static async Task<T> Until<T>(Func<Task<T>> probe) where T : class
    {
        var end = DateTime.UtcNow + Wait;
        while (DateTime.UtcNow < end)
        {
            var value = await probe();
            if (value != null) return value;
            await Task.Delay(50);
        }
        throw new TimeoutException();
    }

    public static TheoryData<string> Families => new() { "PRINERA", "LSWL", "AMWL", "MKWL", "RDWL" };

    /// <summary>
    /// Fixed names and serials per family. The default arm builds the receiver for "RDWL" and for
    /// any other string.
    /// </summary>
    private static SimSensor Sensor(string family) => family switch
    {
        "PRINERA" => new PrineraSensor("A100", 10_000_123, level: 1234),
        "LSWL" => new LswlSensor("B200", 12_012_673, level: 2345),
        "AMWL" => new AmwlSensor("C300", 13_000_456),
        "MKWL" => new MkwlSensor("D400", 8_600_015, group: 9),
        _ => new RdwlSensor("E500", 14_000_789),
    };

    [Theory]
    [MemberData(nameof(Families))]
    public async Task Connect_ThroughService_ReadsFamilyConfig(string family)
    {
        var sensor = Sensor(family);
        // The threshold is set on the sensor before connecting, so the config read on connect
        // carries -25, stored in its 16-bit form by SimSensor.U16.
        if (sensor is AmwlSensor)
            sensor.Set(TKAMConfigConst.PARAM_LEVEL_UP_1, SimSensor.U16(-25));
        var link = await Link.Open(sensor);

        // The config's runtime type decides which value is checked. Any other type, or a null
        // config, fails with the family and the type name.
        switch (link.Config)
        {
            case DeviceLlsParam lls:
                Assert.Equal(4095u, lls.fullTank);
                break;
            case DeviceAngleParam angle:
                Assert.Equal(-25, angle.LevelUp1);
                break;
            case DeviceMarkerParam marker:
                Assert.Equal(9, marker.Group);
                break;
            case DeviceReceiverParam receiver:
                Assert.Equal(19200u, receiver.BaudRate);
                break;
            default:
                Assert.Fail($"{family}: {link.Config?.GetType().Name}");
                break;
        }
    }

    [Fact]
    public async Task WriteParam_EchoedBySensor_ReportsSuccessAndStoresValue()
    {
        var sensor = Sensor("LSWL");
        var link = await Link.Open(sensor);
        var param = (DeviceLlsParam)link.Config;
        param.fullTank = 3000;
        // Besides setting fullTank, the command is added to NeedUpdate, the set that GetToWrite is
        // given below along with the password "testtest".
        param.NeedUpdateAdd(Consts.CMD_RD_WR_FULLTANK);

        var result = await link.Next<ResultWriteEventArgs>((e, h) => e.ResultWriteConfig += h, (e, h) => e.ResultWriteConfig -= h,
            () => BluetoothService.WriteParam(link.Device, param.GetToWrite(true, param.NeedUpdate, "testtest")));

        Assert.True(result.IsSuccess);
        Assert.Equal(3000, BitConverter.ToInt32(sensor.Get(Consts.CMD_RD_WR_FULLTANK)));
    }

    [Fact]
    public async Task WriteParam_WrongPassword_ReportsPasswordErrorAndKeepsValue()
    {
        var sensor = Sensor("LSWL");
        var link = await Link.Open(sensor);
        var param = (DeviceLlsParam)link.Config;
        param.fullTank = 3000;
        param.NeedUpdateAdd(Consts.CMD_RD_WR_FULLTANK);

        // With a wrong password the reply arrives on ErrorPasswordConfig rather than
        // ResultWriteConfig.
        var result = await link.Next<ResultWriteEventArgs>((e, h) => e.ErrorPasswordConfig += h, (e, h) => e.ErrorPasswordConfig -= h,
            () => BluetoothService.WriteParam(link.Device, param.GetToWrite(true, param.NeedUpdate, "wrongpwd")));

        Assert.False(result.IsSuccess);
        // 4095 is the full-tank value the LSWL sensor starts with, the same value the connect test
        // reads, so the refused write left nothing behind.
        Assert.Equal(4095, BitConverter.ToInt32(sensor.Get(Consts.CMD_RD_WR_FULLTANK)));
    }

    [Fact]
    public async Task TareTable_WrittenPointByPoint_CountsAndReadsBack()
    {
        var sensor = (LswlSensor)Sensor("LSWL");
        var link = await Link.Open(sensor);
        var handler = BluetoothService.GetTareTableConnectHandler(link.Device);
        // Six distinct points: point i has i * 10.5 litrs and 100 * i + 7 parrets, so point 3 is
        // 31.5 and 307.
        TarePoint[] points = Enumerable.Range(0, 6).Select(i => new TarePoint { number = (byte)i, litrs = i * 10.5f, parrets = (ushort)(100 * i + 7) }).ToArray();
        Task<UpdateTareTableDeviceEventArgs> Next(Action start) =>
            link.Next<UpdateTareTableDeviceEventArgs>((e, h) => e.UpdateTareTableDevice += h, (e, h) => e.UpdateTareTableDevice -= h, start);

        for (uint i = 0; i < points.Length; i++)
        {
            // Each point is written alone, at offset i with count 1, and each reply must report a
            // block write of one point.
            var written = (await Next(() => handler.WriteTareTableDevice("testtest", points, i, 1))).TareTableDevice;
            Assert.Equal((TypeOperationTareTableDevice.WriteBlockPoints, 1u), (written.TypeOperation, written.countPoint));
        }
        var count = (await Next(handler.ReadCountTareTableDevice)).TareTableDevice;
        var read = new List<TarePoint>();
        // Reads blocks from the next unread index until the count the sensor reported is reached.
        // Each block holds as many points as its reply carries.
        while (read.Count < count.countPoint)
            read.AddRange((await Next(() => handler.ReadTareTableDevice((uint)read.Count))).TareTableDevice.arrayPoint);

        Assert.Equal(6u, count.countPoint);
        // Only litrs and parrets are compared, in order; number is not checked.
        Assert.Equal(points.Select(p => (p.litrs, p.parrets)), read.Select(p => (p.litrs, p.parrets)));
    }

    [Fact]
    public async Task TareTable_WrongPassword_ReportsDeviceLocked()
    {
        var link = await Link.Open(Sensor("PRINERA"));
        var handler = BluetoothService.GetTareTableConnectHandler(link.Device);
        var point = new[] { new TarePoint { number = 0, litrs = 1, parrets = 2 } };

        var result = await link.Next<UpdateTareTableDeviceEventArgs>((e, h) => e.UpdateTareTableDevice += h, (e, h) => e.UpdateTareTableDevice -= h,
            () => handler.WriteTareTableDevice("wrongpwd", point, 0, 1));

        // A PRINERA sensor answers a tare write with the wrong password by putting lcDevLocked in
        // the reply.
        Assert.Equal(ELoaderCmd.lcDevLocked, result.TareTableDevice.eLoaderCmd);
    }

    [Fact]
    public async Task Logs_CountReadAndClear_FollowWhatWasWritten()
    {
        var sensor = Sensor("AMWL");
        // Five 32-byte records: nine given bytes, padded with 23 bytes of 0xFF. Record i carries i
        // first, CMD_RD_WR_AVERAGE_TIME at index 6 and 10 + i after it. Record 2 therefore holds
        // 12, which ParseParam must give back as "12".
        for (int i = 0; i < 5; i++)
            sensor.Logs.Add(new byte[] { (byte)i, 0, 0, 0, 0xF4, 0, Consts.CMD_RD_WR_AVERAGE_TIME, (byte)(10 + i), 0 }.Concat(Enumerable.Repeat((byte)0xFF, 23)).ToArray());
        var link = await Link.Open(sensor);
        var handler = BluetoothService.GetLogsDeviceConnectHandler(link.Device);
        Task<LogsDeviceResult> Next(Action start) =>
            link.Next<UpdateLogsDeviceEventArgs>((e, h) => e.UpdateLogsDevice += h, (e, h) => e.UpdateLogsDevice -= h, start).ContinueWith(t => t.Result.LogsDevice);

        var count = await Next(handler.ReadCountLogsDevice);
        var read = new List<LogsDeviceItem>();
        while (read.Count < count.countPoint)
            read.AddRange((await Next(() => handler.ReadLogsDevice((uint)read.Count))).arrayLogsDeviceItem);
        // The clear takes the password and the sensor's own serial; Logs_ClearRefused_KeepsLogs
        // changes one of the two.
        var cleared = await Next(() => handler.ClearLogsDevice("testtest", (uint)sensor.Serial));
        var after = await Next(handler.ReadCountLogsDevice);

        Assert.Equal(5u, count.countPoint);
        Assert.Equal(new[] { "10", "11", "12", "13", "14" }, read.Select(r => r.ParseParam()[0].newValue));
        Assert.Equal(TypeOperationLogsDevice.ClearAllLogs, cleared.TypeOperation);
        // The clear itself is logged.
        Assert.Equal(1u, after.countPoint);
    }

    /// <summary>
    /// Case one pairs a wrong password and the right serial with lcDevLocked. Case two pairs the
    /// right password and a serial one above the sensor's with lcAddrErr.
    /// </summary>
    [Theory]
    [InlineData("wrongpwd", 0, ELoaderCmd.lcDevLocked)]
    [InlineData("testtest", 1, ELoaderCmd.lcAddrErr)]
    public async Task Logs_ClearRefused_KeepsLogs(string password, int serialOffset, ELoaderCmd expected)
    {
        var sensor = Sensor("MKWL");
        var link = await Link.Open(sensor);
        var handler = BluetoothService.GetLogsDeviceConnectHandler(link.Device);

        var result = await link.Next<UpdateLogsDeviceEventArgs>((e, h) => e.UpdateLogsDevice += h, (e, h) => e.UpdateLogsDevice -= h,
            () => handler.ClearLogsDevice(password, (uint)(sensor.Serial + serialOffset)));

        Assert.Equal(expected, result.LogsDevice.eLoaderCmd);
    }

    [Fact]
    public async Task ReceiverTables_WrittenInPieces_ReadBackInBlocks()
    {
        var receiver = (RdwlSensor)Sensor("RDWL");
        var link = await Link.Open(receiver);
        var sensors = BluetoothService.GetReceiverTablesLswlConnectHandler(link.Device);
        var markers = BluetoothService.GetReceiverTablesMkwlConnectHandler(link.Device);
        Task<DeviceItemsTableInReceiverResult> Next(Action start) =>
            link.Next<UpdateDeviceItemsTableInReceiverEventArgs>((e, h) => e.UpdateDeviceItemsTableInReceiver += h, (e, h) => e.UpdateDeviceItemsTableInReceiver -= h, start)
                .ContinueWith(t => t.Result.DeviceItemsTableInReceiver);
        // Item i has index i, address i + 1, serial 12_000_100 + i, pin "P" followed by i in three
        // digits, and status set for even i. Item 3 is thus address 4, 12000103, "P003", false.
        var items = Enumerable.Range(0, 5).Select(i => new DeviceItemInReceiver(i, (byte)(i + 1), 12_000_100 + i, $"P{i:d3}", i % 2 == 0)).ToArray();
        var marks = new[] { new MarkerItemInReceiver(0, 8_600_015, 30, true), new MarkerItemInReceiver(1, 7, 600, false) };

        // The table is cleared first, then filled in two writes of three and two items. The second
        // reply's CountPoints is checked as 5, the whole table, not that write's two.
        await Next(sensors.WriteClearTableReceiver);
        var written = await Next(() => sensors.WritePointTableReceiver(items[..3]));
        written = await Next(() => sensors.WritePointTableReceiver(items[3..]));
        await Next(() => markers.WritePointTableReceiver(marks));
        var count = await Next(sensors.ReadCountTableReceiver);
        var read = new List<BaseItemInReceiver>();
        while (read.Count < count.CountPoints)
            read.AddRange((await Next(() => sensors.ReadPointTableReceiver(read.Count, Math.Min(3, count.CountPoints - read.Count)))).Points);
        var readMarks = (await Next(() => markers.ReadPointTableReceiver(0, 2))).Points.Cast<MarkerItemInReceiver>().ToArray();

        Assert.Equal((TypeOperationReceiverTable.WriteBlockPoints, 5), (written.TypeOperation, written.CountPoints));
        Assert.Equal(items.Select(i => (i.Idx, i.Address, i.SerialNumberNum, i.Pin, i.Status)),
            read.Cast<DeviceItemInReceiver>().Select(i => (i.Idx, i.Address, i.SerialNumberNum, i.Pin, i.Status)));
        Assert.Equal(marks.Select(m => (m.SerialNumberOrGroupNum, m.PollingTime, m.Status)), readMarks.Select(m => (m.SerialNumberOrGroupNum, m.PollingTime, m.Status)));
        Assert.Equal(5, receiver.Table(0x20).Count);
    }

    [Fact]
    public async Task ReceiverAllTable_ListsTheSensorsItHears()
    {
        var receiver = (RdwlSensor)Sensor("RDWL");
        // The receiver is given one sensor it hears before connecting. The all-table must list
        // exactly that sensor, with its serial and pin.
        var heard = new PrineraSensor("F600", 10_000_999, pin: "1234");
        receiver.Seen.Add(heard);
        var link = await Link.Open(receiver);
        var all = BluetoothService.GetReceiverTablesAllConnectHandler(link.Device);
        Task<DeviceItemsTableInReceiverResult> Next(Action start) =>
            link.Next<UpdateDeviceItemsTableInReceiverEventArgs>((e, h) => e.UpdateDeviceItemsTableInReceiver += h, (e, h) => e.UpdateDeviceItemsTableInReceiver -= h, start)
                .ContinueWith(t => t.Result.DeviceItemsTableInReceiver);

        var count = await Next(all.ReadCountTableReceiver);
        var block = await Next(() => all.ReadPointTableReceiver(0, 1));

        Assert.Equal((TypeOperationReceiverTable.ReadCountAllPoints, 1), (count.TypeOperation, count.CountPoints));
        var item = Assert.IsType<DeviceItemInReceiver>(Assert.Single(block.Points));
        Assert.Equal((10_000_999, "1234"), (item.SerialNumberNum, item.Pin));
    }

    [Theory]
    [InlineData("LSWL-3.20", TypeCmdOperationWithFw.PieceReleaseFw)]
    [InlineData("LSWL-3.21", TypeCmdOperationWithFw.PieceBetaFw)]
    public async Task Firmware_StartAndPiecesToTheEnd_InstallsOnRestart(string version, TypeCmdOperationWithFw expectedPiece)
    {
        var sensor = Sensor("LSWL");
        var link = await Link.Open(sensor);
        var fw = BluetoothService.GetUpdateFwConnectHandler(link.Device);
        var tools = BluetoothService.GetToolsDeviceConnectHandler(link.Device);
        // A 1000-byte image of i * 7 cut to a byte: i = 40 gives 280, stored as 24. Its CRC-32
        // goes with the start command.
        byte[] image = Enumerable.Range(0, 1000).Select(i => (byte)(i * 7)).ToArray();
        uint crc = System.IO.Hashing.Crc32.HashToUInt32(image);
        Task<LoadFwToDeviceResult> Next(Action start) =>
            link.Next<UpdateLoadFwEventArgs>((e, h) => e.UpdateLoadFw += h, (e, h) => e.UpdateLoadFw -= h, start).ContinueWith(t => t.Result.LoadFwResult);

        var step = await Next(() =>
        {
            // The InlineData pairs the release command with "LSWL-3.20" and the beta command with
            // "LSWL-3.21". The start reply must name the matching piece mode at offset 0.
            if (expectedPiece == TypeCmdOperationWithFw.PieceReleaseFw) fw.SendReleaseFw(version, image.Length, crc, 0);
            else fw.SendBetaFw(version, image.Length, crc, 0);
        });
        Assert.Equal((ELoaderCmd.lcOk, 0, expectedPiece), (step.ELoaderCmd, step.OffsetStepFw, step.ModeReadWrite));
        int pieces = 0;
        // Sends pieces until a reply is not lcOk or its offset reaches the image length. Each
        // piece starts at the offset and uses the mode from the reply before it, which last keeps.
        while (step.ELoaderCmd == ELoaderCmd.lcOk && step.OffsetStepFw < image.Length)
        {
            var last = step;
            step = await Next(() => fw.SendPieceFw(last.ModeReadWrite, version, last.OffsetStepFw, image));
            pieces++;
        }
        // After the last piece the device is reset through the tools handler. Its reply must be
        // lcOk, and the sensor must then report the version that was sent.
        var reload = await link.Next<UpdateReloaderDeviceEventArgs>((e, h) => e.UpdateReloaderDevice += h, (e, h) => e.UpdateReloaderDevice -= h, tools.ResetDevice);

        Assert.Equal((ELoaderCmd.lcOk, image.Length), (step.ELoaderCmd, step.OffsetStepFw));
        Assert.True(pieces > 1);
        Assert.Equal(ELoaderCmd.lcOk, reload.ReloaderDevice.eLoaderCmd);
        Assert.Equal(version, sensor.Version);
    }

    [Fact]
    public async Task Firmware_OfAnotherFamily_IsRefusedAsBootType()
    {
        var link = await Link.Open(Sensor("AMWL"));
        var fw = BluetoothService.GetUpdateFwConnectHandler(link.Device);

        var step = await link.Next<UpdateLoadFwEventArgs>((e, h) => e.UpdateLoadFw += h, (e, h) => e.UpdateLoadFw -= h,
            () => fw.SendReleaseFw("LSWL-3.20", 100, 0, 0));

        // An AMWL sensor refuses an image named for LSWL at the start command with
        // WriteFwErrBootType.
        Assert.Equal(ELoaderCmd.WriteFwErrBootType, step.LoadFwResult.ELoaderCmd);
    }
}
