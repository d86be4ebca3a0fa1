/*
 * Runs one NFC operation at a time against a tag. A public method prepares the request state,
 * Start records the operation and begins listening, and when the adapter reports a tag,
 * TagDiscovered runs the matching mailbox exchange. Each exchange writes a request into the tag's
 * mailbox and reads the reply, with retries. The reply's length, header byte and CRC are checked,
 * and the reply is then decoded by its command byte. Results and errors reach callers only through
 * ManagerNfcEvent, and the adapter is stopped after each exchange, with or without an error
 * message. _nfcDeviceParam, _requestResetPassword and _tkwIlteration are shared between the setup
 * calls and the later discovery callback, so they must be set before a tag arrives.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using MauiLibraryNfc.Resources.Strings;
using PrineraConsts;
using PrineraConsts.ClassesSender;
using static MauiLibraryNfc.CoreGaltevio.NfcGaltevioService;


namespace MauiLibraryNfc.CoreGaltevio;

internal class NfcGaltevioHandler
{
    /// <summary>
    /// Replaced on every good tag discovery. Cancelling the old source stops the previous tag's
    /// retry loop and skips its continuation, so only the latest tag's result is handled.
    /// </summary>
    private CancellationTokenSource _cancellationTokenDiscovered = new CancellationTokenSource();
    private RequestResetPassword? _requestResetPassword;
    /// <summary>
    /// Number of write-then-read attempts for each mailbox exchange before giving up.
    /// </summary>
    private const int CNT_REPEAT = 3;
    /// <summary>
    /// Parameters to write. WritePasswordMode or WriteMode sets them before Start, and they are
    /// read only when a tag is discovered.
    /// </summary>
    private DeviceBaseParam? _nfcDeviceParam;
    private ManagerNfcEvent _managerNfcEvent;
    /// <summary>
    /// The operation recorded by the last Start that found NFC enabled. Tag discovery dispatches on
    /// it, and Repeat reruns it.
    /// </summary>
    private NfcTkwIlteration _tkwIlteration;
    private Action<bool>? _changedListening;


    /// <summary>
    /// Adapter events are subscribed only when NFC is supported; otherwise the handler never reacts
    /// to tags. The flag passed to ManagerNfcEvent records which case applies.
    /// </summary>
    internal NfcGaltevioHandler(Action<bool>? changedListening)
    {
        _changedListening = changedListening;
        if (NfcService.Adapter.IsSupported)
        {
            _managerNfcEvent = new ManagerNfcEvent(true);
            NfcService.Adapter.OnTagListeningStatusChanged += Nfc_OnTagListeningStatusChanged;
            NfcService.Adapter.OnTagDiscovered += Nfc_OnTagDiscovered;
        }
        else
        {
            _managerNfcEvent = new ManagerNfcEvent(false);
        }
    }

    internal ManagerNfcEvent ManagerEvent => _managerNfcEvent;



    /// <summary>
    /// Builds parameters from the password, sets the requested sensor state and flags that field
    /// for update, then starts. Returns false without starting if no parameters were built.
    /// </summary>
    internal bool WritePasswordMode(string password, StatusWirelessSensor mode)
    {
        _nfcDeviceParam = DeviceBaseParam.WritePasswordWithoutCheck(password);
        if (_nfcDeviceParam != null)
        {
            _nfcDeviceParam.StateAirSensor = mode;
            // Adds the STATE_AIR_SENSOR mask to the set of fields that will be written.
            _nfcDeviceParam.NeedUpdateAdd((byte)DeviceBaseParam.Masks.STATE_AIR_SENSOR);
            return Start(NfcTkwIlteration.WritePasswordMode);
        }
        return false;
    }

    /// <summary>
    /// The sensor state stored here is later compared with the device's current state, and a write
    /// happens only when they differ.
    /// </summary>
    internal bool WriteMode(string passToWrite, StatusWirelessSensor mode)
    {
        _nfcDeviceParam = DeviceBaseParam.OnlyWriteMode(passToWrite, mode);
        return Start(NfcTkwIlteration.WriteMode);
    }

    internal bool GetHash()
    {
        // The request is sent as-is when a tag arrives, and its reply is decoded and reported
        // through CallUpdateGetHash.
        _requestResetPassword = new RequestResetPassword();
        return Start(NfcTkwIlteration.GetHash);
    }

    internal bool ResetPassword(byte[] arrayResetPassword)
    {
        // The caller's bytes go into the request, and the tag's reply is reported through
        // CallResultResetPassword.
        _requestResetPassword = new RequestResetPassword(arrayResetPassword);
        return Start(NfcTkwIlteration.ResetPassword);
    }

    /// <summary>
    /// Reruns the last recorded operation with whatever parameters are still stored from the
    /// earlier setup call.
    /// </summary>
    internal bool Repeat()
    {
        return Start(_tkwIlteration);
    }

    /// <summary>
    /// Returns true when listening started. When NFC is off, it asks the system to enable NFC and
    /// returns false without recording the operation, so the caller must call again once NFC is on.
    /// </summary>
    internal bool Start(NfcTkwIlteration tkwIlteration)
    {
        if (NfcService.Adapter.IsEnabled)
        {
            if (tkwIlteration == NfcTkwIlteration.ReadEeprom)
            {
                // The cache is cleared only for ReadEeprom; the other operations leave it as it
                // is.
                NfcCacheManager.Current.ClearCache();
            }
            // Recorded before listening begins, because the discovery callback reads it to choose
            // the exchange.
            _tkwIlteration = tkwIlteration;
            NfcService.Adapter.Start(NFCResources.StringPutNfcEquipped);
            return true;
        }
        else
        {
            NfcService.Adapter.EnableNfc();
            return false;
        }
    }

    private void Nfc_OnTagListeningStatusChanged(bool isListening)
    {
        _changedListening?.Invoke(isListening);
    }

    /// <summary>
    /// On a bad tag, the adapter is stopped with the tag's error message and CallTagError reports
    /// it for the current operation; no exchange runs.
    /// </summary>
    private void Nfc_OnTagDiscovered(INfcDevice tagInfo)
    {
        if (tagInfo.IsOk)
        {
            // Cancelling before replacing makes any exchange still running for a previous tag stop
            // at its next retry check.
            _cancellationTokenDiscovered.Cancel();
            _cancellationTokenDiscovered = new CancellationTokenSource();
            // _tkwIlteration is read at this moment, so a later Start affects only the next
            // discovery.
            TagDiscovered(tagInfo, _tkwIlteration, _cancellationTokenDiscovered.Token);
        }
        else
        {
            NfcService.Adapter.Stop(tagInfo.MessageError);
            _managerNfcEvent.CallTagError(_tkwIlteration, tagInfo.MessageError);
        }
    }

    /// <summary>
    /// Each case starts an async exchange and attaches a continuation. On success the continuation
    /// stops the adapter; on failure it stops the adapter with the error message and raises
    /// CallTagError. Continuations run on the synchronization context that is current when this
    /// method is called, so it must run on a thread that has one. They are skipped if the token is
    /// cancelled before they start.
    /// </summary>
    private void TagDiscovered(INfcDevice tagInfo, NfcTkwIlteration typeCommnad, CancellationToken cancellationToken)
    {
        switch (typeCommnad)
        {
            case NfcTkwIlteration.ReadEeprom:
            {
                Trace.WriteLine($"NFC: NfcTkwIlteration.ReadEeprom");
                // Reads 64 bytes starting at 0 and, on success, passes the parsed block to
                // CallUpdateNfcGaltevioEeprom after stopping the adapter.
                tagInfo.ReadBytesEepromAsync(0, 64)
                    .ContinueWith(rNfc =>
                    {
                        if (rNfc.Result.IsOk)
                        {
                            NfcService.Adapter.Stop();
                            _managerNfcEvent.CallUpdateNfcGaltevioEeprom(rNfc.Result.ParseNfcGaltevioEeprom());
                        }
                        else
                        {
                            NfcService.Adapter.Stop(rNfc.Result.MessageError);
                            _managerNfcEvent.CallTagError(typeCommnad, rNfc.Result.MessageError);
                        }
                    },
                        cancellationToken,
                        TaskContinuationOptions.None,
                        TaskScheduler.FromCurrentSynchronizationContext());
                break;
            }

            case NfcTkwIlteration.WriteMode:
            {
                Trace.WriteLine($"NFC: NfcTkwIlteration.WriteMode");
                // checkMailbox is true here, so the mailbox-enabled test runs once before the
                // first write.
                WriteModeMailbox(tagInfo, _nfcDeviceParam, typeCommnad, true, cancellationToken)
                    .ContinueWith(rNfc =>
                    {
                        if (rNfc.Result.IsOk)
                        {
                            // Success events were already raised inside the exchange, so only the
                            // adapter is stopped here.
                            NfcService.Adapter.Stop();
                        }
                        else
                        {
                            NfcService.Adapter.Stop(rNfc.Result.MessageError);
                            _managerNfcEvent.CallTagError(typeCommnad, rNfc.Result.MessageError);
                        }
                    },
                        cancellationToken,
                        TaskContinuationOptions.None,
                        TaskScheduler.FromCurrentSynchronizationContext());
                break;
            }

            case NfcTkwIlteration.WritePasswordMode:
            {
                Trace.WriteLine($"NFC: NfcTkwIlteration.WritePasswordMode");
                WritePasswordModeMailbox(tagInfo, _nfcDeviceParam, typeCommnad, cancellationToken)
                    .ContinueWith(rNfc =>
                    {
                        if (rNfc.Result.IsOk)
                        {
                            NfcService.Adapter.Stop();
                        }
                        else
                        {
                            NfcService.Adapter.Stop(rNfc.Result.MessageError);
                            _managerNfcEvent.CallTagError(typeCommnad, rNfc.Result.MessageError);
                        }
                    },
                        cancellationToken,
                        TaskContinuationOptions.None,
                        TaskScheduler.FromCurrentSynchronizationContext());
                break;
            }

            case NfcTkwIlteration.GetHash:
            {
                Trace.WriteLine($"NFC: NfcTkwIlteration.GetHash");
                // _requestResetPassword must have been set by GetHash or ResetPassword before this
                // operation was started.
                WriteReadMailbox(tagInfo, _requestResetPassword!.WriteParam(), CNT_REPEAT, true, cancellationToken)
                    .ContinueWith(ghNfc =>
                    {
                        if (ghNfc.Result.IsOk)
                        {
                            NfcService.Adapter.Stop();
                            Parse(ghNfc.Result.Data, NfcTkwIlteration.GetHash, null, _requestResetPassword);
                        }
                        else
                        {
                            NfcService.Adapter.Stop(ghNfc.Result.MessageError);
                            _managerNfcEvent.CallTagError(typeCommnad, ghNfc.Result.MessageError);
                        }
                    },
                        cancellationToken,
                        TaskContinuationOptions.None,
                        TaskScheduler.FromCurrentSynchronizationContext());
                break;
            }

            case NfcTkwIlteration.ResetPassword:
            {
                Trace.WriteLine($"NFC: NfcTkwIlteration.ResetPassword");
                WriteReadMailbox(tagInfo, _requestResetPassword!.WriteParam(), CNT_REPEAT, true, cancellationToken)
                    .ContinueWith(rpNfc =>
                    {
                        if (rpNfc.Result.IsOk)
                        {
                            NfcService.Adapter.Stop();
                            Parse(rpNfc.Result.Data, NfcTkwIlteration.ResetPassword, null, _requestResetPassword);
                        }
                        else
                        {
                            NfcService.Adapter.Stop(rpNfc.Result.MessageError);
                            _managerNfcEvent.CallTagError(typeCommnad, rpNfc.Result.MessageError);
                        }
                    },
                        cancellationToken,
                        TaskContinuationOptions.None,
                        TaskScheduler.FromCurrentSynchronizationContext());
                break;
            }
        }
    }

    /// <summary>
    /// Checks the password first, using parameters built from a fixed literal. If the device
    /// reports it valid, the prepared parameters are written. Otherwise CallErrorPasswordConfig is
    /// raised with WriteMode arguments, and the method falls back to WriteModeMailbox with the new
    /// password and sensor state. An unparseable reply raises the parse-error event but returns a
    /// success result, so the caller stops the adapter without CallTagError.
    /// </summary>
    private async Task<ResultBase> WritePasswordModeMailbox(
            INfcDevice tagInfo,
            DeviceBaseParam nfcDeviceParam,
            NfcTkwIlteration typeCommnad,
            CancellationToken cancellationToken
        )
    {
        DeviceBaseParam dlpCheckPass = DeviceBaseParam.OnlyCheckPass("testtest");
        ResultReadMailbox result = await WriteReadMailbox(tagInfo, dlpCheckPass.CheckPass(), CNT_REPEAT, true, cancellationToken);
        if (result.IsOk)
        {
            // The reply must carry the check-pass command byte; any other command is treated as
            // unparseable.
            ResultReadPacket resultPacket = ReadPacket(result.Data, (byte)ELoaderCmdMailbox.MB_CMD_CHECK_PASS);
            DeviceBaseParam? dlpParsed = resultPacket.DevBaseParam;
            if (dlpParsed != null)
            {
                if (dlpParsed.IsValidPassword)
                {
                    // checkMailbox is false because the first exchange already confirmed the
                    // mailbox.
                    return await WriteReadMailbox(tagInfo, nfcDeviceParam, typeCommnad, false, cancellationToken);
                }
                else
                {
                    DeviceBaseParam dlpWriteMode = DeviceBaseParam.OnlyWriteMode(nfcDeviceParam.NewPassStr, nfcDeviceParam.StateAirSensor);
                    Device.BeginInvokeOnMainThread(() => _managerNfcEvent.CallErrorPasswordConfig(new NfcGaltevioArgs(true, NfcTkwIlteration.WriteMode, dlpWriteMode, string.Empty)));
                    return await WriteModeMailbox(tagInfo, dlpWriteMode, NfcTkwIlteration.WriteMode, false, cancellationToken);
                }
            }
            else
            {
                GenerateEventParsePacketError(resultPacket.ELoaderCmd, resultPacket.Data);
                return new ResultBase(true);
            }
        }
        return new ResultBase(result.STException, result.MessageError);
    }
    /// <summary>
    /// Sends a config request and compares the device's current sensor state with the requested
    /// one. Example: the device reports state A and the request holds B, so the parameters are
    /// written. If both are A, nothing is written and CallResultWriteConfig is raised with success
    /// directly.
    /// </summary>
    private async Task<ResultBase> WriteModeMailbox(
            INfcDevice tagInfo,
            DeviceBaseParam nfcDeviceParam,
            NfcTkwIlteration typeCommnad,
            bool checkMailbox,
            CancellationToken cancellationToken
        )
    {
        NfcRequest nfcRequest = new NfcRequest();
        ResultReadMailbox result = await WriteReadMailbox(tagInfo, nfcRequest.ConfigRequest(), CNT_REPEAT, checkMailbox, cancellationToken);
        if (result.IsOk)
        {
            ResultReadPacket resultPacket = ReadPacket(result.Data, (byte)ELoaderCmdMailbox.MB_CMD_CONFIG_REQUEST);
            DeviceBaseParam? dlpParsed = resultPacket.DevBaseParam;
            if (dlpParsed != null)
            {
                if (dlpParsed.StateAirSensor != nfcDeviceParam.StateAirSensor)
                {
                    return await WriteReadMailbox(tagInfo, nfcDeviceParam, typeCommnad, false, cancellationToken);
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                        _managerNfcEvent.CallResultWriteConfig(new NfcGaltevioArgs(true, typeCommnad, nfcDeviceParam, string.Empty)));
                    return new ResultBase(true);
                }
            }
            else
            {
                GenerateEventParsePacketError(resultPacket.ELoaderCmd, resultPacket.Data);
                // A bad reply is reported through the parse-error event, while the returned result
                // still counts as successful.
                return new ResultBase(true);
            }
        }
        return new ResultBase(result.STException, result.MessageError);
    }

    /// <summary>
    /// Writes a parameter block, checking the password first when NeedCheckPass is set. A failed
    /// result comes only from mailbox transport errors; protocol outcomes are reported through the
    /// events Parse raises.
    /// </summary>
    private async Task<ResultBase> WriteReadMailbox(
            INfcDevice tagInfo,
            DeviceBaseParam nfcDeviceParam,
            NfcTkwIlteration typeCommnad,
            bool checkMailbox,
            CancellationToken cancellationToken
        )
    {
        if (nfcDeviceParam.NeedCheckPass)
        {
            ResultReadMailbox result = await WriteReadMailbox(
                tagInfo,
                nfcDeviceParam.CheckPass(),
                CNT_REPEAT,
                checkMailbox,
                cancellationToken);
            // Any mailbox test has already happened in the check-pass exchange, so the write that
            // follows skips it.
            checkMailbox = false;
            if (result.IsOk)
            {
                // Parse returns false on a bad packet, on an invalid password, or on a valid
                // password when CurrentPass equals the fixed literal. In those cases the write is
                // skipped and a success result is returned.
                if (!Parse(result.Data, typeCommnad, nfcDeviceParam, null))
                {
                    return new ResultBase(true);
                }
            }
            else
            {
                return new ResultBase(result.STException, result.MessageError);
            }
        }
        ResultReadMailbox resultREadMailbox = await WriteReadMailbox(
            tagInfo,
            nfcDeviceParam.WriteParam(),
            CNT_REPEAT,
            checkMailbox,
            cancellationToken);
        if (resultREadMailbox.IsOk)
        {
            // Parse's return value is not used here; the write's outcome reaches callers as
            // CallResultWriteConfig or the parse-error event.
            Parse(resultREadMailbox.Data, typeCommnad, nfcDeviceParam, null);
            return new ResultBase(true);
        }
        return new ResultBase(resultREadMailbox.STException, resultREadMailbox.MessageError);
    }

    /// <summary>
    /// Returns an error result without any I/O when cntRepeat is below 1. With checkMailbox false,
    /// the mailbox is assumed enabled. Otherwise it tries up to cntRepeat write-then-read
    /// exchanges, waiting 100 ms after each failure, and returns the result of the last attempt.
    /// </summary>
    private async Task<ResultReadMailbox> WriteReadMailbox(
            INfcDevice tagInfo,
            byte[] buffer,
            int cntRepeat,
            bool checkMailbox,
            CancellationToken cancellationToken
        )
    {
        ResultReadMailbox resultReadMailbox = new ResultReadMailbox();
        if (cntRepeat < 1)
        {
            resultReadMailbox.InitError(new Exception($"Invalide cntRepeat"));
            return resultReadMailbox;
        }

        ResultMailboxEnabled resultMailboxEnabled;
        if (checkMailbox)
        {
            resultMailboxEnabled = await tagInfo.IsMailboxEnabledAsync();
        }
        else
        {
            resultMailboxEnabled = new ResultMailboxEnabled(true);
        }

        if (resultMailboxEnabled.IsOk)
        {
            for (int i = 0; i < cntRepeat; i++)
            {
                // Checked before each attempt, so a newer tag discovery stops the retries. If
                // cancellation comes before the first attempt, the newly constructed result is
                // returned unchanged.
                if (cancellationToken.IsCancellationRequested)
                {
                    break;
                }

                resultReadMailbox = await WriteReadMailbox(tagInfo, buffer);
                if (resultReadMailbox.IsOk)
                {
                    break;
                }
                else
                {
                    await Task.Delay(100);
                }
            }
        }
        else
        {
            resultReadMailbox.InitError(resultMailboxEnabled.STException, resultMailboxEnabled.MessageError);
        }

        return resultReadMailbox;
    }

    /// <summary>
    /// A single exchange: the reply is read only when the write succeeded. A failed write's
    /// exception and message are carried into the read result.
    /// </summary>
    private async Task<ResultReadMailbox> WriteReadMailbox(INfcDevice tagInfo, byte[] buffer)
    {
        ResultWriteMailbox retMb = await tagInfo.WriteMailboxMessageAsync(buffer, false);
        if (retMb.IsOk)
        {
            return await tagInfo.ReadMailboxMessageAsync(false);

        }
        return new ResultReadMailbox(retMb.STException, retMb.MessageError);
    }

    /// <summary>
    /// Validates the packet with CheckPacket, then dispatches on the command byte at index 3 and
    /// raises the matching ManagerNfcEvent on the main thread. Returns false for a bad packet,
    /// after raising the parse-error event, and in the two password cases below. Returns true
    /// otherwise, including for unknown commands.
    /// </summary>
    private bool Parse(
        byte[] data,
        NfcTkwIlteration typeCommnad,
        DeviceBaseParam? nfcDeviceParam,
        RequestResetPassword? requestResetPassword
        )
    {
        bool returnResult = true;
        ELoaderCmd eLoaderCmd = CheckPacket(data, out int len);
        if (eLoaderCmd == ELoaderCmd.lcOk)
        {
            DeviceBaseParam? dlpParsed;
            byte cmd = data[3];
            switch (cmd)
            {
                case (byte)ELoaderCmdMailbox.MB_CMD_CHECK_PASS:
                case (byte)ELoaderCmdMailbox.MB_CMD_CONFIG_REQUEST:
                {
                    // The payload starts after the four header bytes and excludes the trailing CRC
                    // byte, which gives a length of len - 5.
                    dlpParsed = DeviceBaseParam.ParsParamBase(data, 4, len - 5);
                    // When there are no parameters or no password check was requested, the parsed
                    // block is discarded.
                    if (nfcDeviceParam != null && nfcDeviceParam.NeedCheckPass)
                    {
                        if (dlpParsed.IsValidPassword)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                _managerNfcEvent.CallErrorPasswordConfig(new NfcGaltevioArgs(true, typeCommnad, nfcDeviceParam, string.Empty));
                            });
                            // A valid password still yields false when CurrentPass is the fixed
                            // literal, and that makes WriteReadMailbox skip the write.
                            returnResult = nfcDeviceParam.CurrentPass != "testtest";
                        }
                        else
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                _managerNfcEvent.CallErrorPasswordConfig(new NfcGaltevioArgs(false, typeCommnad, nfcDeviceParam, "Error valid password"));
                            });
                            returnResult = false;
                        }
                    }

                    break;
                }

                case (byte)ELoaderCmdMailbox.MB_CMD_WRITE_PARAM:
                {
                    if (nfcDeviceParam != null)
                    {
                        // The reply is checked against the parameters that were sent, and either
                        // outcome is reported through CallResultWriteConfig with success true or
                        // false.
                        if (nfcDeviceParam.CheckPacket(data, 4, len - 5))
                        {
                            Device.BeginInvokeOnMainThread(() => _managerNfcEvent.CallResultWriteConfig(new NfcGaltevioArgs(true, typeCommnad, nfcDeviceParam, string.Empty)));
                        }
                        else
                        {
                            Device.BeginInvokeOnMainThread(() => _managerNfcEvent.CallResultWriteConfig(new NfcGaltevioArgs(false, typeCommnad, nfcDeviceParam, "Error check packet")));
                        }
                    }
                    break;
                }

                case (byte)ELoaderCmdMailbox.MB_CMD_GET_HASH:
                {
                    if (requestResetPassword != null)
                    {
                        // Decoding starts at index 4, right after the header.
                        ResultResetPassword resultResetPassword = requestResetPassword.ParsResetPassword((byte)ELoaderCmdMailbox.MB_CMD_GET_HASH, data, 4);
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            _managerNfcEvent.CallUpdateGetHash(resultResetPassword.Hash);
                        });
                    }
                    break;
                }
                case (byte)ELoaderCmdMailbox.MB_CMD_RESET_PASSWORD:
                {
                    if (requestResetPassword != null)
                    {
                        ResultResetPassword resultResetPassword = requestResetPassword.ParsResetPassword((byte)ELoaderCmdMailbox.MB_CMD_RESET_PASSWORD, data, 4);
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            _managerNfcEvent.CallResultResetPassword(resultResetPassword.ELoaderCmd);
                        });
                    }
                    break;
                }
                default:
                {
                    break;
                }
            }
        }
        else
        {
            returnResult = false;
            GenerateEventParsePacketError(eLoaderCmd, data);
        }
        return returnResult;
    }

    /// <summary>
    /// Packet layout: bytes 0 and 1 hold a little-endian length, byte 2 must be 146, byte 3 is the
    /// command, and the last byte is a CRC over all bytes before it. Example: data[0]=10 and
    /// data[1]=0 give len 10. The array then needs at least 10 bytes, data[9] must equal CRC_1wire
    /// of bytes 0 to 8, and the payload is bytes 4 to 8. Bytes past len are ignored.
    /// </summary>
    private ELoaderCmd CheckPacket(byte[] data, out int len)
    {
        if (data != null && data.Length > 1)
        {
            len = data[0] + (data[1] << 8);
            if (data.Length >= len)
            {
                // A packet must hold at least the four header bytes and the CRC, so len must be 5
                // or more.
                if (len > 4)
                {
                    if (data[2] == 146)
                    {
                        if (data[len - 1] == PRINERAConfigConst.CRC_1wire(data, 0, len - 1))
                        {
                            return ELoaderCmd.lcOk;
                        }
                        return ELoaderCmd.NOK_CRC;
                    }
                    return ELoaderCmd.NOK_PREAMB_RESPONSE;
                }
                return ELoaderCmd.NOK_LEN;
            }
            return ELoaderCmd.NOK_LEN;
        }
        // Null data, or data shorter than two bytes, gives len 0 and NOK_LEN.
        len = 0;
        return ELoaderCmd.NOK_LEN;
    }

    private void GenerateEventParsePacketError(ELoaderCmd eLoaderCmd, byte[] data)
    {

        // Posted to the main thread because this is called from async exchange code.
        Device.BeginInvokeOnMainThread(() =>
            _managerNfcEvent.CallParsePacketError(new PacketErrorArgs(eLoaderCmd, data)));
    }

    /// <summary>
    /// Works like CheckPacket but also requires byte 3 to equal cmd. DevBaseParam is null when
    /// either test fails, and ELoaderCmd stays lcOk when only the command byte differs.
    /// </summary>
    private ResultReadPacket ReadPacket(byte[] data, byte cmd)
    {
        ELoaderCmd eLoaderCmd = CheckPacket(data, out int len);
        if (eLoaderCmd == ELoaderCmd.lcOk && (data[3] == cmd))
        {
            return new ResultReadPacket(
                    eLoaderCmd,
                    data,
                    DeviceBaseParam.ParsParamBase(
                        data,
                        4,
                        len - 5));
        }
        return new ResultReadPacket(eLoaderCmd, data, null);
    }

}
