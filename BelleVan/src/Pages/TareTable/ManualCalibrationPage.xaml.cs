/*
 * Drives a manual tare calibration screen. It subscribes to a Bluetooth device's connection events
 * and filters incoming tank level readings until they hold steady. Stable levels are fed into a
 * tare table view. A reading becomes a reference level and frequency, and once later readings stay
 * within the configured deviation for over five seconds the level counts as stable. When auto
 * substitution is on, a new stable level may add a table row, either at once or after a fixed
 * delay. Settings are reread each time the page reappears, and Dispose unsubscribes the handlers
 * and stops any pending timer.
 */
using BelleVan.MyElements;
using BelleVan.ViewModels;
using JalroLio;
using JalroLio.DevicesParam;

namespace BelleVan.Pages.TareTable;

public partial class ManualCalibrationPage : BaseContentPage
{
    private TareTableViewModel _tareTableViewModel = new();
    /// <summary>
    /// Pending delayed row add, or null when no delay is running. Each path that cancels it stops
    /// it and then clears the reference.
    /// </summary>
    private MauiLibrary.Timer.CrossTimer? timerPrinera;
    /// <summary>
    /// Measures how long readings have stayed near the reference level. It is null once the level
    /// has been declared stable.
    /// </summary>
    private System.Diagnostics.Stopwatch? _swStabilized;
    private const int STABILIZED_MS = 5000;
    private ManualTareParam manualTareParam = new();
    /// <summary>
    /// -1 means there is no reference yet, so the next reading starts a new stabilization window.
    /// </summary>
    private int levelValueFilter = -1;
    private int freqValueFilter = -1;
    /// <summary>
    /// Last stable level already handled, so one stable level leads to at most one add attempt. -1
    /// means none.
    /// </summary>
    private int levelLastAdd = -1;
    private int idxSound = -1;

    public ManualCalibrationPage()
    {
        InitializeComponent();
        tareTableView.Init(_tareTableViewModel);
        _tareTableViewModel.CountTareTableReady = 0;
        bActionsWithCalibration.TextButton = BelleVan.Resources.Strings.AGResources.StringProcessCalibration.ToUpper();
        bActionsWithCalibration.callback = () => {
            NavigationPushAsync<ActionTareTablePage>(sender => {
                sender.Init(_deviceBle!,
                    _individualSensorSettings!,
                    _tareTableViewModel.listTareCellItem.ToArray(), true, true);
            });
        };
        // A row added by hand cancels a pending delayed add, so the timer cannot add a second row
        // for the same level.
        tareTableView.clickAddRow = () => {
            if (timerPrinera != null)
            {
                timerPrinera.Stop();
                timerPrinera = null;
            }
        };
    }

    protected override void OnAppearing()
    {
        // The table read by the child action page must be taken before base.OnAppearing clears the
        // child reference, or it would be lost.
        var page = _childPage as ActionTareTablePage;
        if (page != null)
        {
            if (page.readTareTable != null)
            {
                _tareTableViewModel.Init(page.readTareTable, true);
            }
        }
        base.OnAppearing(); // clears the child page too

        // Settings are reread because the parameters page may have changed them. Turning auto
        // substitution off also cancels a delay already started.
        manualTareParam = Classes.SettingsClass.GetManualTareParam();
        if (_tareTableViewModel.Init(manualTareParam.typeValueTableTare))
            tareTableView.RefreshBindingContext();
        tareTableView.UpdateLevelAdcFr();
        _tareTableViewModel.StepLiters = manualTareParam.StepTareLits;
        if (!manualTareParam.IsAutoSubstitution &&
            timerPrinera != null)
        {
            timerPrinera.Stop();
            timerPrinera = null;
        }
        idxSound = Classes.SettingsClass.GetSoundAddRowManualTare();
    }

    internal override void Init(JalroLio.Devices.BaseDeviceBle deviceBle,
        IndividualSensorSettings individualSensorSettings)
    {
        base.Init(deviceBle, individualSensorSettings);
        _tareTableViewModel.Init(Classes.SettingsClass.GetManualTareBackup());
        tareTableView.AnimationLevel(true);
        var managerEvent = BluetoothService.GetManagerConnectEvent(deviceBle);
        {
            if (managerEvent != null)
            {
                managerEvent.UpdateFormConfig += UpdateConfigForm;
                managerEvent.UpdateFormConnect += UpdateFormConnect;
            }
        }
    }

    private void UpdateConfigForm(object? sender, JalroLio.Events.UpdateConnectEventArgs e)
    {
        _isConnect = e.IsConnect;
        if (_isConnect)
        {
            vwLoading.IsVisible = false;
        }
        else
        {
            vwLoading.SetActivityIndicator(BelleVan.Resources.Strings.AGResources.StringConnectToPRINERA,
                MauiLibrary.TypeActivityIndicator.Connecting);
            vwLoading.IsVisible = true;
            // Dropping the reference makes the first reading after reconnecting restart the five
            // second stabilization window.
            levelValueFilter = -1;
            freqValueFilter = -1;
            tareTableView.AnimationLevel(true);
        }
    }

    private void UpdateFormConnect(object? sender, JalroLio.Events.UpdateConnectEventArgs e)
    {
        if (e.IsConnect) {
            if (e.DeviceBaseParam is DeviceLlsParam deviceLlsParam) {
                _tareTableViewModel.FilledFuel = 0;

                var ready = false;
                if (levelValueFilter == -1) {
                    levelValueFilter = deviceLlsParam.levelTank;
                    freqValueFilter = deviceLlsParam.outFreq;
                    _swStabilized = System.Diagnostics.Stopwatch.StartNew();
                    System.Diagnostics.Trace.WriteLine($"No stabilized [{DateTime.Now.ToString()}]: {levelValueFilter}");
                }
                else {
                    // Example with reference 1000 and deviation 5: readings from 995 to 1005 keep
                    // the window running, while 1006 becomes the new reference and restarts the
                    // stopwatch. The reference does not move while readings stay inside the band.
                    // After stabilizing, each in-band reading is ready.
                    if (Math.Abs(levelValueFilter - deviceLlsParam.levelTank) <= manualTareParam.deviation) {
                        if (_swStabilized != null) {
                            if (_swStabilized.ElapsedMilliseconds > STABILIZED_MS) {
                                _swStabilized = null;
                                ready = true;
                                tareTableView.AnimationLevel(false);
                                System.Diagnostics.Trace.WriteLine($"Stabilized [{DateTime.Now.ToString()}]: {levelValueFilter}");
                            }
                        }
                        else
                            ready = true;
                    }
                    else {
                        // The level animation is restarted only if the level had already been
                        // declared stable.
                        if (_swStabilized == null)
                            tareTableView.AnimationLevel(true);
                        levelValueFilter = deviceLlsParam.levelTank;
                        freqValueFilter = deviceLlsParam.outFreq;
                        _swStabilized = System.Diagnostics.Stopwatch.StartNew();
                        System.Diagnostics.Trace.WriteLine($"No stabilized [{DateTime.Now.ToString()}]: {levelValueFilter}");
                    }
                }

                _tareTableViewModel.LevelAdc = levelValueFilter;
                _tareTableViewModel.OutFreq = freqValueFilter;
                tareTableView.UpdateLevelAdcFr();
                if (ready) {
                    // Ready stays true for every in-band reading after stabilizing, so this check
                    // keeps one stable level from being processed again.
                    if (levelLastAdd != levelValueFilter) {
                        levelLastAdd = levelValueFilter;
                        if (manualTareParam.IsAutoSubstitution) {
                            if (manualTareParam.TimeFix == 0) {
                                if (CheckLevelLastAddTable()) {
                                    tareTableView.AddPoint();
                                }
                            }
                            else {
                                timerPrinera = MauiLibrary.Timer.CrossTimer.CreateTimerAndStart(TimeSpan.FromSeconds(manualTareParam.TimeFix),
                                    AddPoint);
                            }
                        }
                    }
                }
                else {
                    // Leaving the band cancels a pending delayed add and resets the last handled
                    // level, so a later stable level is handled even if it equals the previous
                    // one.
                    levelLastAdd = -1;
                    if (timerPrinera != null) {
                        timerPrinera.Stop();
                        timerPrinera = null;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Timer callback for a delayed add. It rechecks the table because rows may have changed during
    /// the delay, and plays the sound only when a row is actually added.
    /// </summary>
    private bool AddPoint(MauiLibrary.Timer.CrossTimer? sender)
    {
        if (CheckLevelLastAddTable())
        {
            tareTableView.AddPoint();
            Classes.SoundManager.Play(idxSound, false, true, false);
        }
        timerPrinera = null;
        return false;
    }

    /// <summary>
    /// Example with last row 1000 and deviation 5: a current level of 1006 passes, but 1005 or any
    /// lower level fails. A last level of -1 from the view lets the row through regardless.
    /// </summary>
    private bool CheckLevelLastAddTable()
    {
        int lastLevelAdc = tareTableView.LastLevelAdc;
        if (lastLevelAdc == -1 ||
            _tareTableViewModel.LevelAdc - lastLevelAdc > manualTareParam.deviation)
            return true;
        return false;
    }

    private void tareTableView_ClickButtonSettings(object sender, EventArgs e)
    {
        NavigationPushAsync<ManualCalibrationParamPage>(senderPage => {
            senderPage.Init(manualTareParam);
        });
    }

    public override void Dispose()
    {
        // Repeated calls return early, so handlers are removed and the timer is stopped only once.
        if (_disposable)
            return;
        _disposable = true;

        ClearChildPage();
        var managerEvent = BluetoothService.GetManagerConnectEvent(_deviceBle);
        if (managerEvent != null) {
            managerEvent.UpdateFormConfig -= UpdateConfigForm;
            managerEvent.UpdateFormConnect -= UpdateFormConnect;
        }
        levelLastAdd = -1;
        if (timerPrinera != null)
        {
            timerPrinera.Stop();
            timerPrinera = null;
        }
    }
}
