/*
 * Lists the firmware versions available for a connected sensor and streams the chosen image to it
 * piece by piece. Firmware comes either from the server (release, beta and alfa) or from the
 * phone's store (release and beta). Init picks the source and runs the matching check, and the
 * page does nothing with the device until Init has run. A button callback calls
 * StartUpdateDeviceFormServer or StartUpdateDeviceFormStore, which fills _loadingFw and sends the
 * opening command. Each device reply arrives through UpdateLoadFwDevice and drives WorkWithPieceFw
 * to send the next piece until the device is reset. UpdateConfigForm then checks the reported
 * version after reconnecting; _loadingFw, _isResetDevice and _isConnect carry this state between
 * the event handlers.
 */
using FrimwareTools.Server;
using MauiLibrary;
using JalroLio;
using JalroLio.ClassesSender;
using JalroLio.Devices;
using JalroLio.Events;
using JalroLio.InterfacesConnectHandler;
using BelleVan.Classes.LoaderFws;
using BelleVan.Resources.Strings;
using Microsoft.Maui.Controls.Xaml;
using PrineraConsts;

namespace BelleVan;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class UpdateFwPage : BaseContentPage
{
    private FrimwareTools.Server.LoaderFw _loaderFw = new FrimwareTools.Server.LoaderFw();
    private LoaderFwBuilder _loaderFwBuilder = new LoaderFwBuilder();
    /// <summary>
    /// Started when the piece at offset 0 is sent and read once the last piece is done; if it was
    /// never started, the logged time is 0.
    /// </summary>
    private System.Diagnostics.Stopwatch? _timeLoadFw;

    /// <summary>
    /// Results of the server check; while one is null or has IsError set, its button callback does
    /// nothing.
    /// </summary>
    private ResultCheckFw? _releaseFw;
    private ResultCheckFw? _betaFw;
    private ResultCheckFw? _alfaFw;
    /// <summary>
    /// Entries found in the phone store; the store offers no alfa entry.
    /// </summary>
    private FirmwareStoreItem? _releaseFwHdd;
    private FirmwareStoreItem? _betaFwHdd;
    private IUpdateFwConnectHandler? _updateFwConnectHandler;
    private IToolsDeviceConnectHandler? _toolsDeviceConnectHandler;
    /// <summary>
    /// The image being written to the device; null means no transfer is running, and device replies
    /// are then ignored.
    /// </summary>
    private CurrentLoadingFw? _loadingFw;
    private bool _fromServer = true;
    /// <summary>
    /// When true, a lost connection keeps a partly sent image so it can be resumed after
    /// reconnecting; when false the transfer is dropped.
    /// </summary>
    private bool _manualLoading = true;
    /// <summary>
    /// Set once the last piece is sent and a reset is requested, so the following disconnect is
    /// expected and the next connect checks the installed version.
    /// </summary>
    private bool _isResetDevice;

    /// <summary>
    /// Shared by the checks, the download and their continuations; Dispose cancels it so pending
    /// continuations do not run against a closed page.
    /// </summary>
    private CancellationTokenSource tokenSourceCheckFw = new CancellationTokenSource();
    public UpdateFwPage()
    {
        InitializeComponent();

        // Captured on the UI thread so download continuations can update the overlay and controls
        // safely.
        var uiTaskScheduler = TaskScheduler.FromCurrentSynchronizationContext();

        bUpdateRelease.TextButton = AGResources.StringDownloadAndInstall.ToUpper();
        bUpdateRelease.callback = () =>
        {
            // скачиваем релизную прошивку с сервера или с памяти и отправляем в сенсор 
            if (_fromServer) // с сервера
            {
                // Release installs without a prompt, while beta and alfa first ask the user to
                // confirm.
                if (_releaseFw != null && !_releaseFw.IsError) StartUpdateDeviceFormServer(_releaseFw, TypeComand.CmdLoadReleaseFw, uiTaskScheduler, "Start ReleaseFw from server");
            }
            else // из памяти
            {
                if (_releaseFwHdd != null) StartUpdateDeviceFormStore(_releaseFwHdd, TypeVersionFw.Release, "Start ReleaseFw from store");
            }
        };

        bUpdateBeta.TextButton = AGResources.StringDownloadAndInstall.ToUpper();
        bUpdateBeta.callback = () =>
        {
            // скачиваем бетта прошивку с сервера или с памяти и отправляем в сенсор 
            if (_fromServer) // с сервера
            {
                if (_betaFw != null && !_betaFw.IsError)
                {
                    // The update starts only when the confirm callback receives true.
                    MauiLibrary.ManagerUserDialogs.GetConfirmConfig(AGResources.StringAreYouSure, AGResources.StringYes, AGResources.StringNo, (bool setBeta) =>
                    {
                        if (setBeta) StartUpdateDeviceFormServer(_betaFw, TypeComand.CmdLoadBetaFw, uiTaskScheduler, "Start BetaFw from server");
                    });
                }
            }
            else // из памяти
            {
                if (_betaFwHdd != null)
                {
                    MauiLibrary.ManagerUserDialogs.GetConfirmConfig(AGResources.StringAreYouSure, AGResources.StringYes, AGResources.StringNo, (bool setBeta) =>
                    {
                        if (setBeta) StartUpdateDeviceFormStore(_betaFwHdd, TypeVersionFw.Beta, "Start BetaFw from store");
                    });
                }
            }
        };

        bUpdateAlfa.TextButton = AGResources.StringDownloadAndInstall.ToUpper();
        bUpdateAlfa.callback = () =>
        {
            // скачиваем альфа прошивку с сервера и отправляем в сенсор 
            if (_fromServer && _alfaFw != null && !_alfaFw.IsError)
            {
                MauiLibrary.ManagerUserDialogs.GetConfirmConfig(AGResources.StringAreYouSure, AGResources.StringYes, AGResources.StringNo, (bool setAlfa) =>
                {
                    if (setAlfa) StartUpdateDeviceFormServer(_alfaFw, TypeComand.CmdLoadAlfaFw, uiTaskScheduler, "Start AlfaFw from server");
                });
            }
        };

        bLoadFromHdd.TextButton = AGResources.StringDownloadAndInstall.ToUpper();
        bLoadFromHdd.callback = () =>
        {
            // открываем страницу загрузки из памяти
            if (_childPage == null)
            {
                // The child page shares this page's device and settings, but Init with false makes
                // it read firmware from the phone store.
                var childPage = new UpdateFwPage();
                childPage.Init(_deviceBle, _individualSensorSettings, false);
                _childPage = childPage;
                NavigationPushAsync(_childPage);
            }
        };

    }

    /// <summary>
    /// Sets the source, starts the matching check and subscribes to connection and write events;
    /// call it once, before any button is used.
    /// </summary>
    internal void Init(BaseDeviceBle deviceBle, IndividualSensorSettings individualSensorSettings, bool fromServer)
    {
        base.Init(deviceBle, individualSensorSettings);

        // Either handler may be null; every later call on them uses ?. and silently does nothing
        // in that case.
        _updateFwConnectHandler = JalroLio.BluetoothService.GetUpdateFwConnectHandler(deviceBle);
        _toolsDeviceConnectHandler = JalroLio.BluetoothService.GetToolsDeviceConnectHandler(deviceBle);

        // если fromServer -> то загружаем fw с сервера, если нет - то из памяти телефона
        _fromServer = fromServer;
        if (fromServer)
        {
            Title = AGResources.StringUpdateFwFromServer;
            CheckUpdateFw();
        }
        else
        {
            Title = AGResources.StringUpdateFwFromLocal;
            CheckUpdateFwInHdd();
        }

        // подписываемся на события
        ManagerConnectEvent? managerConnectEvent = JalroLio.BluetoothService.GetManagerConnectEvent(deviceBle);
        if (managerConnectEvent != null)
        {
            // Dispose removes these same handlers, looking up the event manager again by
            // _deviceBle.
            managerConnectEvent.UpdateFormConfig += UpdateConfigForm;
            managerConnectEvent.UpdateLoadFw += UpdateLoadFwDevice;
        }
    }

    /// <summary>
    /// Logs the server message and shows it to the user, with "NULL" used when there is no result.
    /// </summary>
    private void ShowMessageErrorDownloading(ResultLoadFw? resultLoadFw)
    {
        App.LoggingService.Error($"[UpdateFwPage] Error downloading from server: {resultLoadFw?.Message ?? "NULL"}");
        MauiLibrary.ManagerUserDialogs.UserDialogsInstanceAlert(resultLoadFw?.Message ?? "NULL", AGResources.StringErrorDownloadingFromServer);
    }

    /// <summary>
    /// Reacts to connection changes: on reconnect it either checks the result of a finished install
    /// or offers to resume an interrupted one; on disconnect it shows a waiting indicator.
    /// </summary>
    private void UpdateConfigForm(object? sender, UpdateConnectEventArgs e)
    {
        _isConnect = e.IsConnect;
        App.LoggingService.Info($"[UpdateFwPage] Change Connect: {_isConnect}");

        if (_isConnect)
        {
            vwLoading.IsVisible = false;
            if (_isResetDevice)
            {
                // Success means the prefix and number the sensor now reports match the image that
                // was sent; if _loadingFw is null, the comparison fails and the error alert is
                // shown.
                if (_individualSensorSettings.prefixFW == _loadingFw?.PrefixFW && _individualSensorSettings.numberFW == _loadingFw?.NumberFW)
                {
                    MauiLibrary.ManagerUserDialogs.UserDialogsInstanceAlert(AGResources.StringFremwareInstalledSuccessfully);
                    App.LoggingService.Info($"[UpdateFwPage] {AGResources.StringFremwareInstalledSuccessfully}, current FW: {_individualSensorSettings.GetStringNumberFW()}");
                }
                else
                {
                    MauiLibrary.ManagerUserDialogs.UserDialogsInstanceAlert(AGResources.StringFirmwareInstallationError);
                    App.LoggingService.Error($"[UpdateFwPage] {AGResources.StringFirmwareInstallationError}, current FW: {_individualSensorSettings.GetStringNumberFW()}");
                }
                // Both are cleared whatever the outcome, so the next reconnect is treated as an
                // ordinary one.
                _isResetDevice = false;
                _loadingFw = null;
            }
            else if (_manualLoading && _loadingFw != null)
            {
                // Offered only for a transfer that outlived the disconnect, which means at least
                // one piece was confirmed.
                MauiLibrary.ManagerUserDialogs.GetConfirmConfig(AGResources.StringConnectionWithDeviceLost, AGResources.StringContinueDownloadingFirmware, AGResources.StringYes, AGResources.StringNo, (bool isYes) =>
                {
                    if (isYes)
                    {
                        App.LoggingService.Info("[UpdateFwPage] Manual loading - yes");
                        vwLoading.SetProgressBar(AGResources.StringDownloadFirmware);
                        vwLoading.IsVisible = true;
                        // продолжаем загрузку с последнего подтверждённого пакета
                        _loadingFw.OldPercent = -1;
                        WorkWithPieceFw(_loadingFw);
                    }
                    else
                    {
                        App.LoggingService.Info("[UpdateFwPage] Manual loading - no");
                        _loadingFw = null;
                    }
                });
            }
        }
        else
        {
            // A disconnect during the expected reset is ignored here; the reconnect branch handles
            // it.
            if (!_isResetDevice)
            {
                App.LoggingService.Error("[UpdateFwPage] There was a connection break");
                vwLoading.SetActivityIndicator(AGResources.StringConnectToPRINERA, TypeActivityIndicator.CLASSIC);
                vwLoading.IsVisible = true;
                if (_manualLoading)
                {
                    // если ни один пакет fw ещё не подтверждён - загрузку придётся начинать заново
                    if (_loadingFw != null && _loadingFw.lastOkOffsetStepFw == 0)
                    {
                        _loadingFw = null;
                    }
                }
                else
                {
                    _loadingFw = null;
                }
            }
        }
    }

    /// <summary>
    /// Device reply to a command or piece. lcOk stores the offset and mode the device reports and
    /// sends the next piece, so the transfer loop is driven entirely by these replies.
    /// </summary>
    private void UpdateLoadFwDevice(object? sender, UpdateLoadFwEventArgs e)
    {
        if (_isConnect && _loadingFw != null)
        {
            LoadFwToDeviceResult loadFwToDeviceResult = e.LoadFwResult;
            ELoaderCmd eLoaderCmd = loadFwToDeviceResult.ELoaderCmd;
            if (eLoaderCmd == ELoaderCmd.lcOk)
            {
                _loadingFw.lastOkOffsetStepFw = loadFwToDeviceResult.OffsetStepFw;
                _loadingFw.lastOkModeReadWrite = loadFwToDeviceResult.ModeReadWrite;
                WorkWithPieceFw(_loadingFw);
                return;
            }
            else
            {
                string str = eLoaderCmd.ToString();
                // A boot type error gets its own incompatible firmware text; other codes are shown
                // by their enum name.
                if (eLoaderCmd == ELoaderCmd.WriteFwErrBootType)
                {
                    MauiLibrary.ManagerUserDialogs.UserDialogsInstanceAlert(AGResources.StringIncompatibleFirmware, AGResources.StringErrorWhenWritingToSensor);
                }
                else
                {
                    MauiLibrary.ManagerUserDialogs.UserDialogsInstanceAlert(str, AGResources.StringErrorWhenWritingToSensor);
                }
                // Any error ends the transfer; the user must start it again from the button.
                vwLoading.IsVisible = false;
                _loadingFw = null;
                App.LoggingService.Error($"[UpdateFwPage] Error when writing to the sensor: {str}");
            }
        }

    }

    /// <summary>
    /// Asks the server which release, beta and alfa versions fit the current firmware, then shows a
    /// row for each usable one.
    /// </summary>
    private void CheckUpdateFw()
    {
        // проверяем на сервере есть ли новые прошивки
        lLoadFw.Text = AGResources.StringCheckingNewFirmware;
        aiLoadFw.IsVisible = true;

        gLoadFw.IsVisible = true;
        gListFw.IsVisible = false;

        var uiTaskScheduler = TaskScheduler.FromCurrentSynchronizationContext();
        _loaderFw.CheckFw(_individualSensorSettings.GetStringNumberFW(), tokenSourceCheckFw.Token).ContinueWith(
            (resCheckFw) =>
            {
                // Stays true only when every channel is null or failed with a server error. For
                // example, release with a server error, beta null and alfa with a server error
                // gives the no-connection dialog.
                bool isServerError = true;
                ResultCheckAllFw? resultCheckAllFw = resCheckFw.Result;

                _releaseFw = resultCheckAllFw?.ReleaseFw;
                _betaFw = resultCheckAllFw?.BetaFw;
                _alfaFw = resultCheckAllFw?.AlfaFw;

                if (_releaseFw != null)
                {
                    if (_releaseFw.IsError)
                    {
                        App.LoggingService.Error($"[UpdateFwPage] Release fw: {_releaseFw.Message}");
                        // A non-server error means the server did answer, so it does not count as
                        // a lost connection.
                        if (!_releaseFw.IsErrorServer)
                        {
                            isServerError = false;
                        }
                        gReleaseFw.IsVisible = false;
                    }
                    else
                    {
                        lVersionReleaseFw.Text = _releaseFw.VersionFw;
                        isServerError = false;
                        gReleaseFw.IsVisible = true;
                    }
                }
                else
                {
                    App.LoggingService.Error("[UpdateFwPage] Release fw NULL");
                    gReleaseFw.IsVisible = false;
                }

                if (_betaFw != null)
                {
                    if (_betaFw.IsError)
                    {
                        App.LoggingService.Error($"[UpdateFwPage] Beta fw: {_betaFw.Message}");
                        if (!_betaFw.IsErrorServer)
                        {
                            isServerError = false;
                        }
                        gBetaFw.IsVisible = false;
                    }
                    else
                    {
                        lVersionBetaFw.Text = _betaFw.VersionFw;
                        isServerError = false;
                        gBetaFw.IsVisible = true;
                    }
                }
                else
                {
                    App.LoggingService.Error("[UpdateFwPage] Beta fw NULL");
                    gBetaFw.IsVisible = false;
                }

                if (_alfaFw != null)
                {
                    if (_alfaFw.IsError)
                    {
                        App.LoggingService.Error($"[UpdateFwPage] Alfa fw: {_alfaFw.Message}");
                        if (!_alfaFw.IsErrorServer)
                        {
                            isServerError = false;
                        }
                        gAlfaFw.IsVisible = false;
                    }
                    else
                    {
                        lVersionAlfaFw.Text = _alfaFw.VersionFw;
                        isServerError = false;
                        gAlfaFw.IsVisible = true;
                    }
                }
                else
                {
                    App.LoggingService.Error("[UpdateFwPage] Alfa fw NULL");
                    gAlfaFw.IsVisible = false;
                }

                if (isServerError)
                {
                    MauiLibrary.ManagerUserDialogs.GetConfirmConfig(AGResources.StringNoConnectionServer, AGResources.StringOK, AGResources.StringRepeat, (bool noRepeat) =>
                    {
                        // Runs the whole check again when the callback receives false.
                        if (!noRepeat) CheckUpdateFw();
                    });
                }

                // With no usable version, the page offers the button that opens the phone store
                // page instead.
                if (!gReleaseFw.IsVisible && !gBetaFw.IsVisible && !gAlfaFw.IsVisible)
                {
                    gLoadFromHdd.IsVisible = true;
                }
                else
                {
                    gLoadFromHdd.IsVisible = false;
                    // если есть что загружать - запускаем
                    App.ServiceFw.Start();
                }

                gLoadFw.IsVisible = false;
                gListFw.IsVisible = true;
            },
            tokenSourceCheckFw.Token,
            TaskContinuationOptions.None,
            uiTaskScheduler
            );
    }

    /// <summary>
    /// Looks in the phone store for release and beta images that fit the sensor's current prefix
    /// and number.
    /// </summary>
    private void CheckUpdateFwInHdd()
    {
        // проверяем какие fw есть в памяти телефона
        lLoadFw.Text = AGResources.StringCheckingNewFirmware;
        aiLoadFw.IsVisible = true;

        gLoadFw.IsVisible = true;
        gListFw.IsVisible = false;

        var uiTaskScheduler = TaskScheduler.FromCurrentSynchronizationContext();
        _loaderFwBuilder.CheckFw(_individualSensorSettings.prefixFW, _individualSensorSettings.numberFW, tokenSourceCheckFw.Token).ContinueWith(
            (resCheckFw) =>
            {
                ResultCheckAllHddFw? resultCheckAllFw = resCheckFw.Result;
                if (resultCheckAllFw != null)
                {
                    // An error is shown, but any entries returned with it are still listed.
                    if (resultCheckAllFw.IsError)
                    {
                        MauiLibrary.ManagerUserDialogs.UserDialogsInstanceAlert(resultCheckAllFw.Message, AGResources.StringError);
                        App.LoggingService.Error("[UpdateFwPage] " + resultCheckAllFw.Message);
                    }

                    _releaseFwHdd = resultCheckAllFw.ReleaseFw;
                    _betaFwHdd = resultCheckAllFw.BetaFw;

                    if (_releaseFwHdd != null)
                    {
                        lVersionReleaseFw.Text = _releaseFwHdd.VersionFw;
                        gReleaseFw.IsVisible = true;
                    }
                    else
                    {
                        App.LoggingService.Error("[UpdateFwPage] Release fw hdd NULL");
                        gReleaseFw.IsVisible = false;
                    }

                    if (_betaFwHdd != null)
                    {
                        lVersionBetaFw.Text = _betaFwHdd.VersionFw;
                        gBetaFw.IsVisible = true;
                    }
                    else
                    {
                        App.LoggingService.Error("[UpdateFwPage] Beta fw hdd NULL");
                        gBetaFw.IsVisible = false;
                    }
                    gAlfaFw.IsVisible = false;

                    // With nothing stored, the checking panel stays visible with its spinner
                    // hidden and a message, and the list stays hidden.
                    if (!gReleaseFw.IsVisible && !gBetaFw.IsVisible && !gAlfaFw.IsVisible)
                    {
                        aiLoadFw.IsVisible = false;
                        lLoadFw.Text = AGResources.StringNoDownloadedFwInMobileDevice;
                        return;
                    }

                    gLoadFw.IsVisible = false;
                    gListFw.IsVisible = true;
                }
            },
            tokenSourceCheckFw.Token,
            TaskContinuationOptions.None,
            uiTaskScheduler
            );
    }

    /// <summary>
    /// Starts writing a stored image; if the device is disconnected, nothing happens and no message
    /// is shown.
    /// </summary>
    private void StartUpdateDeviceFormStore(FirmwareStoreItem firmwareStore, TypeVersionFw typeVersionFw, string messageLog)
    {
        if (_isConnect)
        {
            vwLoading.SetProgressBar(AGResources.StringDownloadFirmware);
            vwLoading.IsVisible = true;

            // Created before the opening command so the device's first reply finds a transfer at
            // offset 0 to continue.
            _loadingFw = new CurrentLoadingFw(firmwareStore);

            if (typeVersionFw == TypeVersionFw.Release)
            {
                // Sends version, length, CRC and time so the device can prepare; pieces follow
                // only after its lcOk reply.
                _updateFwConnectHandler?.SendReleaseFw(firmwareStore.VersionFw, firmwareStore.LenghtFw, firmwareStore.CrcFw, firmwareStore.TimeT);
            }
            else if (typeVersionFw == TypeVersionFw.Beta)
            {
                _updateFwConnectHandler?.SendBetaFw(firmwareStore.VersionFw, firmwareStore.LenghtFw, firmwareStore.CrcFw, firmwareStore.TimeT);
            }
            else
            {
                _updateFwConnectHandler?.SendAlfaFw(firmwareStore.VersionFw, firmwareStore.LenghtFw, firmwareStore.CrcFw, firmwareStore.TimeT);
            }

            App.LoggingService.Info("[UpdateFwPage] " + messageLog);
        }
    }

    /// <summary>
    /// Downloads the image first and announces it to the device only if the download succeeds and
    /// the device is still connected.
    /// </summary>
    private void StartUpdateDeviceFormServer(ResultCheckFw resultCheckFw, TypeComand typeComand, TaskScheduler uiTaskScheduler, string messageLog)
    {
        // скачиваем fw с сервера и отправляем в сенсор
        vwLoading.SetActivityIndicator(AGResources.StringDownloadFirmware);
        vwLoading.IsVisible = true;

        _loaderFw.LoadFw(typeComand, resultCheckFw, tokenSourceCheckFw.Token).ContinueWith(
         (resLoadFw) =>
         {
             if (_isConnect)
             {
                 ResultLoadFw? resultLoadFw = resLoadFw.Result;
                 if (resultLoadFw != null && !resultLoadFw.IsError)
                 {
                     vwLoading.SetProgressBar(AGResources.StringDownloadFirmware);

                     // The version, length and CRC sent next come from the check result, while the
                     // bytes come from the download.
                     _loadingFw = new CurrentLoadingFw(resultCheckFw, resultLoadFw.ArrayFw);

                     // отправляем запрос к сенсору на загрузку прошивки
                     if (typeComand == TypeComand.CmdLoadReleaseFw) _updateFwConnectHandler?.SendReleaseFw(resultCheckFw.VersionFw, resultCheckFw.LenghtFw, resultCheckFw.CrcFw, resultCheckFw.TimeT);
                     else if (typeComand == TypeComand.CmdLoadBetaFw) _updateFwConnectHandler?.SendBetaFw(resultCheckFw.VersionFw, resultCheckFw.LenghtFw, resultCheckFw.CrcFw, resultCheckFw.TimeT);
                     else _updateFwConnectHandler?.SendAlfaFw(resultCheckFw.VersionFw, resultCheckFw.LenghtFw, resultCheckFw.CrcFw, resultCheckFw.TimeT);

                     App.LoggingService.Info("[UpdateFwPage] " + messageLog);
                 }
                 else
                 {
                     ShowMessageErrorDownloading(resultLoadFw);
                     vwLoading.IsVisible = false;
                 }
             }
         },
         tokenSourceCheckFw.Token,
         TaskContinuationOptions.None,
         uiTaskScheduler
         );
    }

    /// <summary>
    /// Sends one piece starting at the last confirmed offset, or, once the offset reaches the image
    /// length, requests a device reset to finish the install.
    /// </summary>
    private void WorkWithPieceFw(CurrentLoadingFw loadingFw)
    {
        int offsetStepFw = loadingFw.lastOkOffsetStepFw;

        TypeCmdOperationWithFw typeCmdOperationWithFw = loadingFw.lastOkModeReadWrite;
        var array = loadingFw.LoadingArrayFw;

        // The device's reported offset marks the end of the image once it is no smaller than the
        // array length.
        if (offsetStepFw >= array.Length)
        {
            vwLoading.SetActivityIndicator(AGResources.StringFirmwareInstallationComplete, TypeActivityIndicator.CLASSIC);
            // The flag is set after the reset request, so the disconnect this causes is handled as
            // expected.
            _toolsDeviceConnectHandler?.ResetDevice();
            _isResetDevice = true;
            var time = _timeLoadFw?.ElapsedMilliseconds ?? 0;
            App.LoggingService.Info($"[UpdateFwPage] Loaded fw: 100% ({time:d} ms). ResetDevice.");
            return;
        }
        else
        {
            if (offsetStepFw == 0) _timeLoadFw = System.Diagnostics.Stopwatch.StartNew();

            // Sends the whole array with the offset; the piece size is set inside the handler, and
            // the next offset comes back in the device reply.
            _updateFwConnectHandler?.SendPieceFw(typeCmdOperationWithFw, loadingFw.VersionFw, offsetStepFw, array);

            // Integer percent of bytes confirmed, rounded down: offset 51200 of 204800 gives 25,
            // and 1000 of 3000 gives 33. Progress is redrawn and logged only when this value
            // changes.
            int percentEnd = (offsetStepFw * 100) / array.Length;
            if (loadingFw.OldPercent != percentEnd)
            {
                loadingFw.OldPercent = percentEnd;
                vwLoading.SetProgressBar(percentEnd);
                App.LoggingService.Info($"[UpdateFwPage] Loaded fw: {percentEnd:d}%");
            }
        }

        // Any piece that is not the final one clears the reset flag.
        _isResetDevice = false;
    }

    /// <summary>
    /// _disposable makes repeated calls do nothing; the child page is cleared and the event
    /// handlers are removed before pending work is cancelled.
    /// </summary>
    public override void Dispose()
    {
        if (!_disposable)
        {
            _disposable = true;

            this.ClearChildPage();

            // Unsubscribe from events
            ManagerConnectEvent? managerConnectEvent = JalroLio.BluetoothService.GetManagerConnectEvent(_deviceBle);
            if (managerConnectEvent != null)
            {
                managerConnectEvent.UpdateFormConfig -= UpdateConfigForm;
                managerConnectEvent.UpdateLoadFw -= UpdateLoadFwDevice;
            }

            tokenSourceCheckFw.Cancel();
        }
    }

    /// <summary>
    /// State of one transfer: the image bytes, the version the sensor should report afterwards, and
    /// the last offset and mode the device confirmed.
    /// </summary>
    private class CurrentLoadingFw
    {
        internal TypePrefixFw PrefixFW { get; set; }
        internal int NumberFW { get; set; }
        internal string VersionFw { get; set; }
        internal byte[] LoadingArrayFw { get; set; }
        /// <summary>
        /// -1 never equals a real percent, so the first piece always updates the progress bar.
        /// </summary>
        internal int OldPercent { get; set; } = -1;
        /// <summary>
        /// Starts at 0, which is the first piece; only lcOk replies move it forward.
        /// </summary>
        internal int lastOkOffsetStepFw { get; set; }
        internal TypeCmdOperationWithFw lastOkModeReadWrite { get; set; }

        internal CurrentLoadingFw(ResultCheckFw resultCheckFw, byte[] loadingArrayFw)
        {
            VersionFw = resultCheckFw.VersionFw;
            // Server images carry only a version string, so prefix and number are parsed from it
            // for the post-reset check.
            PrefixFW = DeviceBaseParam.GetPrefixFwFromStr(VersionFw);
            NumberFW = DeviceBaseParam.GetNumberFWFromStr(VersionFw);

            LoadingArrayFw = loadingArrayFw;
        }

        internal CurrentLoadingFw(FirmwareStoreItem firmwareStoreItem)
        {
            VersionFw = firmwareStoreItem.VersionFw;
            // Store items carry prefix and number directly, so nothing is parsed here.
            PrefixFW = firmwareStoreItem.PrefixFW;
            NumberFW = firmwareStoreItem.NumberFW;

            LoadingArrayFw = firmwareStoreItem.ArrayFw;

        }

        public override string ToString()
        {
            return VersionFw;
        }

    }
}
