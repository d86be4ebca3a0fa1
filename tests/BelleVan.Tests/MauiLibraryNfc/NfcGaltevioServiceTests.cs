/*
 * Runs the app's NFC service calls against a simulated tag with a sensor attached, through a
 * shared NfcPhone fixture, and checks the event each call raises. Each test builds a fresh tag
 * with its own UID and sensor serial and reads the tag first. It then runs writes such as setting
 * a password and mode, changing the mode, fetching the reset hash or sending a reset code. Every
 * Run call takes the app call, the tag, and two lambdas that attach and detach a handler on one
 * event, and it awaits that event's payload.
 */
using Android.App;
using Android.Content;
using Android.Nfc;
using Android.Widget;
using MauiLibraryNfc.CoreGaltevio;
using PrineraConsts;
using SimulatedNfcTag;

namespace BelleVan.Tests.MauiLibraryNfc;

/// <summary>
/// The app's NFC jobs (AppShell's and ResetPassworNfcPage's calls) against a simulated ST25DV tag
/// with a sensor behind its mailbox. The running app's AppShell hears the same results, so each
/// write follows a read of the tag, as in the app.
/// </summary>
[Collection("Android host")]
public class NfcGaltevioServiceTests : IClassFixture<NfcPhone>
{
    readonly NfcPhone _phone;
    /// <summary>
    /// Incremented for each new tag, so the last UID byte differs between the tags these tests
    /// create.
    /// </summary>
    static byte _nextUid;

    public NfcGaltevioServiceTests(NfcPhone phone) => _phone = phone;

    static SimulatedSt25dvTag NewTag() =>
        new(new byte[] { 0xE0, 0x02, 0x26, 0x00, 0x11, 0x22, 0x33, ++_nextUid });

    /// <summary>
    /// Awaits the record raised through UpdateNfcGaltevioEeprom after NfcGaltevioService.Start
    /// meets the tag.
    /// </summary>
    Task<NfcGaltevioEeprom> ReadEeprom(SimulatedSt25dvTag tag) =>
        _phone.Run<NfcGaltevioEeprom>(NfcGaltevioService.Start, tag,
            h => _phone.Events.UpdateNfcGaltevioEeprom += h, h => _phone.Events.UpdateNfcGaltevioEeprom -= h);

    /// <summary>
    /// Works the same way for write commands: the result is the ResultWriteConfig payload raised
    /// after appCall meets the tag.
    /// </summary>
    Task<NfcGaltevioArgs> ResultWriteConfig(Func<bool> appCall, SimulatedSt25dvTag tag) =>
        _phone.Run<NfcGaltevioArgs>(appCall, tag,
            h => _phone.Events.ResultWriteConfig += h, h => _phone.Events.ResultWriteConfig -= h);

    /// <summary>
    /// A null connectable builds the sensor without the flag, and CheckingOptimizedNFC is then
    /// expected to be false; true makes it true.
    /// </summary>
    [Theory]
    [InlineData(null, false)]
    [InlineData(true, true)]
    public async Task ReadingTheTagGivesTheSensorRecord(bool? connectable, bool optimized)
    {
        var tag = NewTag();
        new SimulatedNfcSensor(tag, 12012673, "LSWL-3.12", StatusWirelessSensor.DstWork, connectable);

        var record = await ReadEeprom(tag);

        Assert.Equal(ELoaderCmd.GetEepromGaltevio, record.ELoaderCmd);
        Assert.Equal(12012673u, record.Serial);
        Assert.Equal(PRINERAConfigConst.NameDeviceFromSerial(12012673), record.SerialName);
        Assert.Equal("LSWL-3.12", record.Firmware);
        Assert.Equal(TypePrefixFw.LSWL, record.PrefixFW);
        Assert.Equal(312, record.NumberFW);
        Assert.Equal(StatusWirelessSensor.DstWork, record.State);
        Assert.Equal(optimized, record.CheckingOptimizedNFC());
    }

    [Fact]
    public async Task ARecordWithABadCrcIsReportedInvalid()
    {
        var tag = NewTag();
        new SimulatedNfcSensor(tag, 12012673, "LSWL-3.12", StatusWirelessSensor.DstWork);
        // Reads one byte at offset 10 and writes it back with its lowest bit flipped, so the
        // stored record no longer matches its CRC.
        tag.WriteMemory(10, new byte[] { (byte)(tag.ReadMemory(10, 1)[0] ^ 0x01) });

        var record = await ReadEeprom(tag);

        Assert.Equal(ELoaderCmd.CMD_INVALID_CRC, record.ELoaderCmd);
    }

    [Fact]
    public async Task FirstActivationSetsThePasswordAndConfigMode()
    {
        var tag = NewTag();
        var sensor = new SimulatedNfcSensor(tag, 12012674, "LSWL-3.12", StatusWirelessSensor.DstDeactivate);
        // The deactivated sensor is read first, as the app does before a write.
        Assert.Equal(StatusWirelessSensor.DstDeactivate, (await ReadEeprom(tag)).State);

        var result = await ResultWriteConfig(
            () => NfcGaltevioService.WritePasswordMode("newpass1", StatusWirelessSensor.DstConfigure), tag);

        Assert.True(result.IsSuccess);
        Assert.Equal(NfcTkwIlteration.WritePasswordMode, result.TypeCommnad);
        Assert.Equal("newpass1", result.NfcDeviceParam.NewPassStr);
        Assert.Equal("newpass1", sensor.Password);
        // Reading the tag again shows the new mode stored by the write.
        Assert.Equal(StatusWirelessSensor.DstConfigure, (await ReadEeprom(tag)).State);
    }

    [Fact]
    public async Task TheRightPasswordChangesTheMode()
    {
        var tag = NewTag();
        var sensor = new SimulatedNfcSensor(tag, 12012675, "LSWL-3.12", StatusWirelessSensor.DstDeactivate);
        await ReadEeprom(tag);
        await ResultWriteConfig(() => NfcGaltevioService.WritePasswordMode("secret12", StatusWirelessSensor.DstConfigure), tag);
        var checks = new List<NfcGaltevioArgs>();
        // ErrorPasswordConfig also fires for a correct password, with IsSuccess true. The handler
        // is removed in finally so it does not go on collecting in later tests on the shared
        // fixture.
        EventHandler<NfcGaltevioArgs> onCheck = (_, e) => checks.Add(e);
        _phone.Events.ErrorPasswordConfig += onCheck;
        try
        {
            var result = await ResultWriteConfig(() => NfcGaltevioService.WriteMode("secret12", StatusWirelessSensor.DstWork), tag);

            Assert.True(result.IsSuccess);
            Assert.Equal(NfcTkwIlteration.WriteMode, result.TypeCommnad);
        }
        finally
        {
            _phone.Events.ErrorPasswordConfig -= onCheck;
        }
        // Exactly one password check was raised, and it succeeded.
        Assert.True(Assert.Single(checks).IsSuccess);
        Assert.Equal(StatusWirelessSensor.DstWork, sensor.Mode);
        Assert.Equal(StatusWirelessSensor.DstWork, (await ReadEeprom(tag)).State);
    }

    [Fact]
    public async Task AWrongPasswordIsReportedAndNothingIsWritten()
    {
        var tag = NewTag();
        var sensor = new SimulatedNfcSensor(tag, 12012676, "LSWL-3.12", StatusWirelessSensor.DstDeactivate);
        await ReadEeprom(tag);
        await ResultWriteConfig(() => NfcGaltevioService.WritePasswordMode("secret12", StatusWirelessSensor.DstConfigure), tag);

        // A wrong password raises ErrorPasswordConfig instead of a write result, so this run waits
        // on that event.
        var check = await _phone.Run<NfcGaltevioArgs>(
            () => NfcGaltevioService.WriteMode("wrongpwd", StatusWirelessSensor.DstWork), tag,
            h => _phone.Events.ErrorPasswordConfig += h, h => _phone.Events.ErrorPasswordConfig -= h);

        Assert.False(check.IsSuccess);
        // Mode and password stay as the earlier WritePasswordMode call set them.
        Assert.Equal(StatusWirelessSensor.DstConfigure, sensor.Mode);
        Assert.Equal("secret12", sensor.Password);
    }

    [Fact]
    public async Task TheResetHashComesFromTheSensor()
    {
        var tag = NewTag();
        var sensor = new SimulatedNfcSensor(tag, 12012677, "LSWL-3.12", StatusWirelessSensor.DstWork);

        var hash = await _phone.Run<byte[]>(NfcGaltevioService.GetHash, tag,
            h => _phone.Events.UpdateGetHash += h, h => _phone.Events.UpdateGetHash -= h);

        // The hash is 16 bytes long and equals the last one the sensor produced.
        Assert.Equal(16, hash.Length);
        Assert.Equal(sensor.LastHash, hash);
    }

    [Fact]
    public async Task AResetCodeTheSensorRefusesIsReported()
    {
        var tag = NewTag();
        var sensor = new SimulatedNfcSensor(tag, 12012678, "LSWL-3.12", StatusWirelessSensor.DstDeactivate);
        await ReadEeprom(tag);
        await ResultWriteConfig(() => NfcGaltevioService.WritePasswordMode("secret12", StatusWirelessSensor.DstConfigure), tag);
        // A 16-byte code holding the values 1 through 16, which the sensor refuses.
        var code = Enumerable.Range(1, 16).Select(i => (byte)i).ToArray();

        var status = await _phone.Run<ELoaderCmd>(() => NfcGaltevioService.ResetPassword(code), tag,
            h => _phone.Events.ResultResetPassword += h, h => _phone.Events.ResultResetPassword -= h);

        Assert.NotEqual(ELoaderCmd.lcOk, status);
        // The sensor received exactly this code, once, and the password stayed unchanged.
        Assert.Equal(code, Assert.Single(sensor.ResetCodes));
        Assert.Equal("secret12", sensor.Password);
    }

    [Fact]
    public async Task ATagThatLeavesTheFieldGivesATagError()
    {
        var tag = NewTag();
        new SimulatedNfcSensor(tag, 12012679, "LSWL-3.12", StatusWirelessSensor.DstWork);
        // With the tag out of the field, Start reports through TagOperationError with a non-empty
        // message.
        tag.InField = false;

        var error = await _phone.Run<NfcGaltevioArgs>(NfcGaltevioService.Start, tag,
            h => _phone.Events.TagOperationError += h, h => _phone.Events.TagOperationError -= h);

        Assert.False(error.IsSuccess);
        Assert.False(string.IsNullOrEmpty(error.MessageError));
    }

    [Fact]
    public async Task CancellingTheListeningDialogStopsListening()
    {
        // This only starts listening; no tag is presented, so the listening dialog stays open.
        await _phone.Start(NfcGaltevioService.Start);
        var dialog = AlertDialog.Showing!;
        var prompt = (TextView)dialog.View!.FindViewById(global::MauiLibraryNfc.Resource.Id.dialog_textview)!;
        Assert.Equal("Please put your device near the mobile", prompt.Text);
        Assert.Equal("Cancel", dialog.ButtonText(DialogButtonType.Negative));

        await AndroidHost.InvokeOnMainThreadAsync(() => dialog.Press(DialogButtonType.Negative));

        Assert.False(dialog.IsShowing);
        // After Cancel, a fresh tag tapped on the default adapter is not taken, so nothing is
        // listening any more.
        Assert.False(NfcAdapter.GetDefaultAdapter(null)!.TapTag(NewTag().CreateTag()));
    }
}
