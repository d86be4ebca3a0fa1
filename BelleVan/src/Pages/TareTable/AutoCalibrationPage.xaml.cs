/*
 * Drives the auto-calibration screen of a Bluetooth sensor. The page holds two carousel view
 * models, one for the calibration state and one for the tare table, and feeds both from events of
 * the device's connect manager. Init attaches five handlers and requests the configuration, and
 * Dispose detaches the same five, so the two lists must stay paired. Device reports handled in
 * UpdateFormConnect decide whether _paramAutoCalibrationPage exists, and Start, Options and
 * UpdateConfigForm read that field as the page's record of a running calibration. A fresh start
 * takes two writes chained through ResultWriteSettings, with the loading overlay shown until the
 * second one reports back.
 */
using BelleVan.Classes;
using BelleVan.Classes.DataTemplateSelectors;
using BelleVan.ViewModels.CarouselView;
using BelleVan.ViewModels.Classes;
using MauiLibrary;
using JalroLio;
using JalroLio.Devices;
using JalroLio.DevicesParam;
using StateAutotareEnum = JalroLio.DevicesParam.StateAutotareEnum;
using JalroLio.Events;
using JalroLio.InterfacesConnectHandler;
using System.Collections.ObjectModel;
using PrineraConsts;

namespace BelleVan.Pages.TareTable;

/// <summary>
/// Страница с автоподстройкой
/// </summary>
public partial class AutoCalibrationPage : BaseContentPage, IACActionsPage
{
    /// <summary>
    /// Filled by the constructor with the main view model first and the table view model second;
    /// the page itself becomes the carousel's BindingContext so the carousel can bind to this
    /// collection.
    /// </summary>
    public ObservableCollection<CarouselViewIndexPage> CarouselViewPages { get; set; }

    /// <summary>
    /// Both view models receive this page in their constructors; the table model also supplies the
    /// point index and readiness checks that UpdateFormConnect relies on.
    /// </summary>
    BelleVan.ViewModels.CarouselView.ACalibrationMain _aCalibrationMain;
    BelleVan.ViewModels.CarouselView.ACalibrationTable _aCalibrationTable;

    /// <summary>
    /// Replaced from SettingsClass on every OnAppearing. The same instance is written by
    /// AutoCalibrationStart, handed to the options page and used to stamp the table value type onto
    /// incoming tare points.
    /// </summary>
    private AutoTareParam _autoTareParam = new AutoTareParam();

    /// <summary>
    /// Can be null, so every request for a tare point goes through ?. and is skipped when no
    /// handler exists.
    /// </summary>
    IAutoCalibrationConnectHandler _autoCalibrationConnectHandler;

    /// <summary>
    /// Index of the sound played when a finished table is confirmed ready; it stays -1 until
    /// OnAppearing reads it from settings.
    /// </summary>
    private int _idxSound = -1;

    /// <summary>
    /// Non-null only while device reports say taring is in progress. It caches the last state and
    /// pump flag so the main view is updated only on change, and it is cleared on disconnect or
    /// when the device reports that taring stopped.
    /// </summary>
    private ParamAutoCalibrationPage? _paramAutoCalibrationPage = null;

    public AutoCalibrationPage()
    {
        InitializeComponent();

        // Both write-result handlers ignore events until UpdateConfigForm sets this flag to true
        // on a connected report.
        _isConnect = false;

        _aCalibrationMain = new BelleVan.ViewModels.CarouselView.ACalibrationMain(this);
        _aCalibrationTable = new BelleVan.ViewModels.CarouselView.ACalibrationTable(this);

        CarouselViewPages = new ObservableCollection<CarouselViewIndexPage>
        {
            _aCalibrationMain,
            _aCalibrationTable
        };

        carouselView.BindingContext = this;
    }

    /// <summary>
    /// Освобождение ресурсов страницы
    /// </summary>
    public override void Dispose()
    {
        // The flag turns repeated Dispose calls into no-ops, so the handlers are detached and
        // auto-calibration mode is switched off only once.
        if (!_disposable)
        {
            _disposable = true;

            ClearChildPage();

            // Passes false for this device, the counterpart of the true calls made whenever a run
            // or a finished table is detected.
            BluetoothService.SetAutoCalibration(_deviceBle, false);

            ManagerConnectEvent? manager = BluetoothService.GetManagerConnectEvent(_deviceBle);

            // The handlers removed here must match those added in Init; if no manager is returned,
            // nothing is detached.
            if (manager != null)
            {
                manager.ErrorPasswordConfig -= ErrorPasswordConfig;
                manager.ResultWriteConfig -= ResultWriteSettings;
                manager.UpdateFormConfig -= UpdateConfigForm;
                manager.UpdateFormConnect -= UpdateFormConnect;
                manager.UpdateTarePoint -= UpdateTarePoint;
            }
        }
    }

    /// <summary>
    /// Старт
    /// </summary>
    public void AutoCalibrationStart()
    {
        // When the page knows of no run, a new calibration begins by clearing the table and
        // writing only the auto-tare parameters; ResultWriteSettings sends the state change as the
        // second step.
        if (_paramAutoCalibrationPage == null)
        {
            _aCalibrationTable.ClearTable();

            DeviceLlsParam deviceLlsParam = new DeviceLlsParam();

            deviceLlsParam.SetOnlyAutoTareParam(_autoTareParam);

            // Each write carries the password from the sensor settings; a rejected password comes
            // back through ErrorPasswordConfig, which hides the overlay.
            BluetoothService.WriteParam(_deviceBle, deviceLlsParam.GetToWrite(true, deviceLlsParam.NeedUpdate, _individualSensorSettings.password));

            // Запуск индикатора загрузки
            UpdateIndicator(true, BelleVan.Resources.Strings.AGResources.StringUpdate);

            return;
        }

        DeviceLlsParam deviceLlsParam2 = new DeviceLlsParam();

        // Both running states write IN_PROGRESS; when the sensor is still waiting for a
        // stable gross value this forces calibration to proceed.
        switch (_paramAutoCalibrationPage.stateAutotareEnum)
        {
            case StateAutotareEnum.MOVE_TO_ZERO:
                deviceLlsParam2.SetOnlyStateAutotare(StateAutotareEnum.IN_PROGRESS);

                BluetoothService.WriteParam(_deviceBle, deviceLlsParam2.GetToWrite(true, deviceLlsParam2.NeedUpdate, _individualSensorSettings.password));

                // Запуск индикатора загрузки
                UpdateIndicator(true, BelleVan.Resources.Strings.AGResources.StringUpdate);

                break;

            case StateAutotareEnum.IN_PROGRESS:
                deviceLlsParam2.SetOnlyStateAutotare(StateAutotareEnum.IN_PROGRESS);

                BluetoothService.WriteParam(_deviceBle, deviceLlsParam2.GetToWrite(true, deviceLlsParam2.NeedUpdate, _individualSensorSettings.password));

                // Запуск индикатора загрузки
                UpdateIndicator(true, BelleVan.Resources.Strings.AGResources.StringUpdate);

                break;

            // NONE while a run is still recorded, and any state not listed, only shows an alert;
            // nothing is written to the device.
            case StateAutotareEnum.NONE:
                ManagerUserDialogs.UserDialogsInstanceAlert(BelleVan.Resources.Strings.AGResources.StringCalibrationHasntStopYet);
                break;

            default:
                ManagerUserDialogs.UserDialogsInstanceAlert(BelleVan.Resources.Strings.AGResources.StringCalibrationIsNotStopped);
                break;
        }
    }

    /// <summary>
    /// Стоп
    /// </summary>
    public void AutoCalibrationStop()
    {
        // Stop is sent whatever state the page has recorded. The overlay is hidden when
        // ResultWriteSettings gets the result, and the page forgets the run only when a later
        // device report shows taring ended.
        DeviceLlsParam deviceLlsParam = new DeviceLlsParam();

        deviceLlsParam.SetOnlyStateAutotare(StateAutotareEnum.NONE);

        BluetoothService.WriteParam(_deviceBle, deviceLlsParam.GetToWrite(true, deviceLlsParam.NeedUpdate, _individualSensorSettings.password));

        // Запуск индикатора загрузки
        UpdateIndicator(true, BelleVan.Resources.Strings.AGResources.StringUpdate);
    }

    /// <summary>
    /// Параметры
    /// </summary>
    public void AutoCalibrationOptions()
    {
        // Parameters cannot be changed while the device is zeroing or running; NONE or any other
        // state still opens the options page.
        if (_paramAutoCalibrationPage != null && (_paramAutoCalibrationPage.stateAutotareEnum == StateAutotareEnum.IN_PROGRESS || _paramAutoCalibrationPage.stateAutotareEnum == StateAutotareEnum.MOVE_TO_ZERO))
        {
            ManagerUserDialogs.UserDialogsInstanceAlert(BelleVan.Resources.Strings.AGResources.StringCalibrationRunning);
            return;
        }

        // _childPage is also set by ActionsWithCalibration, so while either child page is recorded
        // here, neither method pushes another one.
        if (_childPage == null)
        {
            AutoCalibrationParamPage page = new AutoCalibrationParamPage();

            page.Init(_autoTareParam);

            _childPage = page;

            NavigationPushAsync(page);
        }
    }

    /// <summary>
    /// A readiness value of 0 or more opens the action page with the current points, while a
    /// negative value only shows the table-not-ready alert. Example: 3 with no child page recorded
    /// pushes ActionTareTablePage; -1 shows the alert.
    /// </summary>
    public void ActionsWithCalibration(int countTareTableReady, IList<TarePoint> listTareCellItem)
    {
        if (countTareTableReady > -1)
        {
            if (_childPage == null)
            {
                ActionTareTablePage page = new ActionTareTablePage();

                // ToArray gives the child page its own array, so items added to or replaced in the
                // source list afterwards do not change it.
                page.Init(_deviceBle, _individualSensorSettings, listTareCellItem.ToArray(), false, false);

                _childPage = page;

                NavigationPushAsync(page);
            }

            return;
        }

        ManagerUserDialogs.UserDialogsInstanceAlert(BelleVan.Resources.Strings.AGResources.StringTableNotReady);
    }

    /// <summary>
    /// При появлении Заголовка
    /// </summary>
    protected override void OnAppearing()
    {
        base.OnAppearing();

        // Reloading on every appearance, including a return from the options page, keeps the
        // table's value type in step with the saved parameters.
        _autoTareParam = SettingsClass.GetAutoTareParam();

        _aCalibrationTable.OnAppearing(_autoTareParam.typeValueTableTare);

        _idxSound = SettingsClass.GetSoundFinishAutoTare();
    }

    /// <summary>
    /// Инициализация виртуального интерфейса
    /// </summary>
    /// <param name="deviceBle">Ble девайс</param>
    /// <param name="individualSensorSettings">Нстройки <see cref="IndividualSensorSettings"/></param>
    internal override void Init(BaseDeviceBle deviceBle, IndividualSensorSettings individualSensorSettings)
    {
        base.Init(deviceBle, individualSensorSettings);

        // Fetched before the handlers are attached, so UpdateFormConnect can request tare points
        // from the first device report.
        _autoCalibrationConnectHandler = BluetoothService.GetAutoCalibrationConnectHandler(deviceBle);

        // The overlay stays up until UpdateConfigForm reports a connection.
        UpdateIndicator(true, BelleVan.Resources.Strings.AGResources.StringUpdate);

        ManagerConnectEvent? manager = BluetoothService.GetManagerConnectEvent(deviceBle);

        if (manager != null)
        {
            manager.ErrorPasswordConfig += ErrorPasswordConfig;
            manager.ResultWriteConfig += ResultWriteSettings;
            manager.UpdateFormConfig += UpdateConfigForm;
            manager.UpdateFormConnect += UpdateFormConnect;
            manager.UpdateTarePoint += UpdateTarePoint;
        }

        // The read is requested after the handlers are attached so its results reach this page.
        BluetoothService.ReadConfig(deviceBle);
    }

    /// <summary>
    /// Запуск/останов <see cref="AgActivityIndicator"/>
    /// </summary>
    /// <param name="isVisible">Если true, то запуск</param>
    /// <param name="caption">Название</param>
    private void UpdateIndicator(bool isVisible, string caption)
    {
        // Caption and style are set only when showing; hiding just toggles visibility, so the
        // caption is unused then.
        if (isVisible)
        {
            vwLoading.SetActivityIndicator(caption, TypeActivityIndicator.DataBalance);
        }

        vwLoading.IsVisible = isVisible;
    }

    #region Методы событий

    /// <summary>
    /// Ошибка ввода пароля
    /// </summary>
    private void ErrorPasswordConfig(object sender, ResultWriteEventArgs e)
    {
        // Ignored until connected; on failure the overlay is hidden so the user is not left
        // waiting behind it.
        if (_isConnect)
        {
            if (!e.IsSuccess)
            {
                UpdateIndicator(false, string.Empty);

                ManagerUserDialogs.UserDialogsInstanceAlert(BelleVan.Resources.Strings.AGResources.StringInvalidPassword, BelleVan.Resources.Strings.AGResources.StringError);
            }
        }
    }

    private void UpdateTarePoint(object sender, UpdateTarePointEventArgs e)
    {
        TarePoint tarePoint = e.AutoTarePoint;

        // Each point is tagged with the current table value type before the table model takes it,
        // the same type passed to that model in OnAppearing.
        tarePoint.typeValueTableTare = _autoTareParam.typeValueTableTare;

        _aCalibrationTable.UpdateTarePoint(tarePoint);
    }

    /// <summary>
    /// Обновить форму (в зависимости от подключения)
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void UpdateConfigForm(object sender, UpdateConnectEventArgs e)
    {
        _isConnect = e.IsConnect;

        if (_isConnect)
        {
            UpdateIndicator(false, string.Empty);
        }
        else
        {
            // On disconnect any recorded run is dropped and the main view shows no pump and state
            // NONE, so after reconnecting the run is rebuilt from fresh device reports.
            if (_paramAutoCalibrationPage != null)
            {
                _paramAutoCalibrationPage = null;

                _aCalibrationMain.SetIsPump(false);
                _aCalibrationMain.SetStateAutotare(StateAutotareEnum.NONE);
            }

            _aCalibrationTable?.ClearTable();

            // The overlay stays with a connect message until the next connected report hides it.
            UpdateIndicator(true, BelleVan.Resources.Strings.AGResources.StringConnectToPRINERA);
        }
    }

    /// <summary>
    /// Обновить форму (при обновлении рабочих настроек)
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void UpdateFormConnect(object sender, UpdateConnectEventArgs e)
    {
        if (e.IsConnect)
        {
            DeviceLlsParam? deviceLlsParam = e.DeviceBaseParam as DeviceLlsParam;

            if (deviceLlsParam != null)
            {
                // The first report with taring started only creates the record and turns
                // auto-calibration mode on; view models are updated from the following report
                // onward.
                if (deviceLlsParam.TaringProcessStarted)
                {
                    if (_paramAutoCalibrationPage == null)
                    {
                        _paramAutoCalibrationPage = new ParamAutoCalibrationPage();

                        BluetoothService.SetAutoCalibration(_deviceBle, true);
                    }
                    else
                    {
                        if (_paramAutoCalibrationPage.IsPump != deviceLlsParam.IsPump)
                        {
                            _paramAutoCalibrationPage.IsPump = deviceLlsParam.IsPump;

                            _aCalibrationMain.SetIsPump(deviceLlsParam.IsPump);
                        }

                        _aCalibrationMain.SetNewParam(deviceLlsParam, _autoTareParam);

                        // The returned index is compared with the device's count of passed points,
                        // and while it is smaller the point at that index is requested, one per
                        // report. Example: index 3 with 5 points passed requests point 3.
                        int idxTableReady = _aCalibrationTable.SetNewParam(deviceLlsParam, _autoTareParam);

                        if (idxTableReady < deviceLlsParam.CountPointsPassed)
                        {
                            _autoCalibrationConnectHandler?.GetTarePoint((byte)idxTableReady);
                        }

                        // Each case stores the new state and updates the main view only when it
                        // differs, so repeated identical reports do not refresh the view.
                        switch (deviceLlsParam.stateAutotareEnum)
                        {
                            case StateAutotareEnum.NONE:

                                if (_paramAutoCalibrationPage.stateAutotareEnum != deviceLlsParam.stateAutotareEnum)
                                {
                                    _paramAutoCalibrationPage.stateAutotareEnum = deviceLlsParam.stateAutotareEnum;

                                    _aCalibrationMain.SetStateAutotare(StateAutotareEnum.NONE);
                                }
                                break;

                            case StateAutotareEnum.IN_PROGRESS:
                                if (_paramAutoCalibrationPage.stateAutotareEnum != deviceLlsParam.stateAutotareEnum)
                                {
                                    _paramAutoCalibrationPage.stateAutotareEnum = deviceLlsParam.stateAutotareEnum;

                                    _aCalibrationMain.SetStateAutotare(StateAutotareEnum.IN_PROGRESS);
                                }
                                break;

                            case StateAutotareEnum.MOVE_TO_ZERO:

                                if (_paramAutoCalibrationPage.stateAutotareEnum != deviceLlsParam.stateAutotareEnum)
                                {
                                    _paramAutoCalibrationPage.stateAutotareEnum = deviceLlsParam.stateAutotareEnum;

                                    _aCalibrationMain.SetStateAutotare(StateAutotareEnum.MOVE_TO_ZERO);
                                }

                                break;

                            // Any state not named above is shown as FIXED_VALUE_FULL_TANK, while
                            // the stored state keeps the value the device actually sent.
                            default:

                                if (_paramAutoCalibrationPage.stateAutotareEnum != deviceLlsParam.stateAutotareEnum)
                                {
                                    _paramAutoCalibrationPage.stateAutotareEnum = deviceLlsParam.stateAutotareEnum;

                                    _aCalibrationMain.SetStateAutotare(StateAutotareEnum.FIXED_VALUE_FULL_TANK);
                                }
                                break;
                        }
                    }
                }
                else
                {
                    // The null check makes this reset run once; later reports that taring stopped
                    // change nothing.
                    if (_paramAutoCalibrationPage != null)
                    {
                        _paramAutoCalibrationPage = null;

                        _aCalibrationMain.SetIsPump(false);

                        BluetoothService.SetAutoCalibration(_deviceBle, false);

                        _aCalibrationMain.SetStateAutotare(StateAutotareEnum.NONE);
                    }
                }

                // Checked whether or not taring is running, so a finished table is still read
                // after a run ends; auto-calibration mode is switched on again for that reading.
                if (deviceLlsParam.NeedReadFinishedCalibrationTable)
                {
                    BluetoothService.SetAutoCalibration(_deviceBle, true);

                    _aCalibrationMain.SetNewParam(deviceLlsParam, _autoTareParam);

                    int idxTableReady = _aCalibrationTable.SetNewParam(deviceLlsParam, _autoTareParam);

                    // While points are still missing, one is requested and the table's ready state
                    // is reset; only when none are missing is CheckTableReady asked, and the
                    // finish sound plays if it returns true.
                    if (idxTableReady < deviceLlsParam.CountPointsPassed)
                    {
                        _autoCalibrationConnectHandler?.GetTarePoint((byte)idxTableReady);

                        _aCalibrationTable.ResetTableReady();

                    }
                    else
                    {
                        if (_aCalibrationTable.CheckTableReady(deviceLlsParam))
                        {
                            // Uses the index read in OnAppearing, which is -1 if OnAppearing has
                            // not run yet.
                            SoundManager.Play(_idxSound, true, true, false);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Сохранение настроек
    /// </summary>
    private void ResultWriteSettings(object sender, ResultWriteEventArgs e)
    {
        // Results arriving while disconnected are dropped; the overlay is already showing the
        // connect message in that case.
        if (_isConnect)
        {
            if (e.IsSuccess)
            {
                // LastDeviceBaseParam carries the commands of the finished write, which tells the
                // parameter step of a start apart from a state change.
                DeviceLlsParam? deviceLlsParam = e.LastDeviceBaseParam as DeviceLlsParam;

                if (deviceLlsParam != null)
                {
                    // Writing the auto-tare parameters is the first step of a start with no calibration
                    // running; once it succeeds, the state is moved to MOVE_TO_ZERO (waiting for a stable gross value) in a
                    // second write. The early return keeps the loading indicator visible until
                    // that second write reports back.
                    if (deviceLlsParam.NeedUpdateContains(Consts.CMD_RD_WR_AUTO_TARE_PARAMS))
                    {
                        DeviceLlsParam deviceLlsParam2 = new DeviceLlsParam();

                        deviceLlsParam2.SetOnlyStateAutotare(StateAutotareEnum.MOVE_TO_ZERO);
                        BluetoothService.WriteParam(_deviceBle, deviceLlsParam2.GetToWrite(true, deviceLlsParam2.NeedUpdate, _individualSensorSettings.password));
                        return;
                    }
                    else if (deviceLlsParam.NeedUpdateContains(Consts.CMD_RD_WR_AUTO_TARE_START))
                    {
                        switch (deviceLlsParam.stateAutotareEnum)
                        {
                            case StateAutotareEnum.MOVE_TO_ZERO:

                                if (_paramAutoCalibrationPage == null)
                                {
                                    _paramAutoCalibrationPage = new ParamAutoCalibrationPage();

                                    BluetoothService.SetAutoCalibration(_deviceBle, true);
                                }

                                break;
                        }
                    }

                    // Reached for every successful write other than the parameter step, including
                    // the state writes of Start and Stop.
                    UpdateIndicator(false, string.Empty);
                }
            }
            else
            {
                // A failed write hides the overlay and reports the error; any recorded run is left
                // as it was.
                UpdateIndicator(false, string.Empty);
                ManagerUserDialogs.UserDialogsInstanceAlert(BelleVan.Resources.Strings.AGResources.StringAnErrorOccuredWhenSavingSettings, BelleVan.Resources.Strings.AGResources.StringSavingParameters);
            }
        }
    }

    #endregion

    /// <summary>
    /// Класс для хранения параметров страницы
    /// </summary>
    private class ParamAutoCalibrationPage
    {
        /// <summary>
        /// State last received from the device; each report is compared with it so the main view
        /// changes only on a new value.
        /// </summary>
        internal StateAutotareEnum stateAutotareEnum;
        /// <summary>
        /// Pump flag last passed to the main view, starting as false in a new record.
        /// </summary>
        internal bool IsPump;
    }
}
