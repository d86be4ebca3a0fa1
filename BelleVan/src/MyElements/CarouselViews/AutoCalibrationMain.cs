/*
 * Shows the auto-calibration screen and passes its stop, settings and start buttons on to the
 * bound ACalibrationMain model. When the binding context changes, the view takes that model and
 * registers itself with it. From then on the model drives the display through SetStateAutotare,
 * SetIsPump and SetNewParam. Tare state picks the start button's icon and caption and whether the
 * pump icon pulses. Device readings fill the volume, frequency and level labels.
 */
using BelleVan.Resources.Strings;
using BelleVan.ViewModels;
using BelleVan.ViewModels.CarouselView;
using BelleVan.ViewModels.Classes;
using JalroLio;
using JalroLio.DevicesParam;
using StateAutotareEnum = JalroLio.DevicesParam.StateAutotareEnum;

namespace BelleVan.MyElements.CarouselViews;

public partial class AutoCalibrationMain : ContentView, IACActionsViewMain
{
    /// <summary>
    /// Null until the binding context is an ACalibrationMain, so the button callbacks use ?. and
    /// taps before binding do nothing.
    /// </summary>
    private ACalibrationMain? _aCalibrationMain;
    Animation  _pulseAnimationNasos = new Animation();

    public AutoCalibrationMain()
    {
        InitializeComponent();

        bAutoCalibrationStop.callback = () =>
        {
            _aCalibrationMain?.AutoCalibrationStop();
        };
        
        
        bAutoCalibrationOptions.callback = () =>
        {
            _aCalibrationMain?.AutoCalibrationOptions();
        };
        bAutoCalibrationStart.callback = () =>
        {
            _aCalibrationMain?.AutoCalibrationStart();
        };
        labelStart.Text = AGResources.StringStart.ToUpper(); 
        labelStop.Text = AGResources.StringStop.ToUpper();
        labelNasos.Text = AGResources.StringPumpIsOff.ToUpper();
        bAutoCalibrationOptions.TextButton = AGResources.StringCalibrationSettings.ToUpper();
       
        // One pulse cycle: opacity fades in over the first half and back out over the second half.
        _pulseAnimationNasos.Add(0, 0.5, new Animation(alpha => iStatusNasos.Opacity = alpha, 0, 1, Easing.CubicOut));
        _pulseAnimationNasos.Add(0.5, 1, new Animation(alpha => iStatusNasos.Opacity = alpha, 1, 0, Easing.CubicOut));
    }

    private void ContentView_BindingContextChanged(object? sender, EventArgs e)
    {
        // The as cast gives null for any other context type, which also drops a model bound
        // earlier.
        _aCalibrationMain = BindingContext as ACalibrationMain;

        if (_aCalibrationMain != null)
        {
            // Lets the model call back into this view through the IACActionsViewMain methods.
            _aCalibrationMain.SetActionsView(this);
        }
    }

    /// <summary>
    /// анимация индикатора состояния насоса
    /// </summary>
    /// <param name="isStart"> стартовать анимацию </param>
    private void AnimationNasos(bool isStart)
    {
        if (isStart)
        {
            // Checking by animation name keeps repeated start requests from committing a second
            // copy of the pulse.
            if (!iStatusNasos.AnimationIsRunning("loadingIndicatorPulseAnimation"))
                _pulseAnimationNasos.Commit(iStatusNasos, "loadingIndicatorPulseAnimation",
                    10, 1500, repeat: () => true);
        }

        else
        {
            if (iStatusNasos.AnimationIsRunning("loadingIndicatorPulseAnimation"))
            {
                iStatusNasos.AbortAnimation("loadingIndicatorPulseAnimation");
                // Aborting leaves the icon at its current mid-fade opacity, so it is set back to
                // fully visible.
                iStatusNasos.Opacity = 1.0;
            }
        }        
    }

    /// <summary>
    /// кнопка запуска тарировки
    /// </summary>
    /// <param name="stateAutotareEnum">состояние</param>
    private void InitIndicatorTare(StateAutotareEnum stateAutotareEnum)
    {
        switch (stateAutotareEnum)
        {
            // IN_PROGRESS offers pause and stops the pulse, MOVE_TO_ZERO offers start and pulses
            // the pump icon, and any other state offers start without a pulse.
            case StateAutotareEnum.IN_PROGRESS:
                bAutoCalibrationStart.ImageButton = "b_pause.png";
                labelStart.Text = AGResources.StringPause.ToUpper(); 
                AnimationNasos(false);
                break;
            case StateAutotareEnum.MOVE_TO_ZERO:
                bAutoCalibrationStart.ImageButton = "b_play.png";
                labelStart.Text = AGResources.StringStart.ToUpper(); 
                AnimationNasos(true);
                break;
            default:
                bAutoCalibrationStart.ImageButton = "b_play.png";
                labelStart.Text = AGResources.StringStart.ToUpper(); 
                AnimationNasos(false);
                break;
        }
    }
    
    /// <summary>
    /// установка состояния
    /// </summary>
    /// <param name="stateAutotare">состояние</param>
    public void SetStateAutotare(StateAutotareEnum stateAutotare)
    {
        InitIndicatorTare(stateAutotare);
    }

    /// <summary>
    /// Установка состояния насоса
    /// </summary>
    /// <param name="isPump">Вкл/отключен</param>
    public void SetIsPump(bool isPump)
    {
        if (isPump)
        {
            iStatusNasos.Source = "nasos_start.png";
            labelNasos.Text = AGResources.StringPumpIsOn.ToUpper(); 
        }
        else
        {
            iStatusNasos.Source = "nasos_stop.png";
            labelNasos.Text = AGResources.StringPumpIsOff.ToUpper(); 
        }
    }

    /// <summary>
    /// установка параметров на экран
    /// </summary>
    /// <param name="newparam">параметры для установки</param>
    /// <param name="autoTareParam">параметры в запросе</param>
    public void SetNewParam(DeviceLlsParam newparam, AutoTareParam autoTareParam)
    {
        // The pulse count is divided by paramVZO times 0.02: 500 pulses with paramVZO 100 gives
        // 500 / 2 = 250. Because this is float division, a paramVZO of zero gives Infinity, or NaN
        // when the count is also zero, and does not throw.
        var filledVolume = ((float)newparam.countImp / ((float)autoTareParam.paramVZO * 0.02f));
        // The "f2" format shows two decimals, so the example above displays as 250.00.
        ltVolumeFilledFuel.Text = filledVolume.ToString("f2");
        ltFrequency.Text = newparam.outFreq.ToString();
        ltLevelAdc.Text = newparam.levelTank.ToString();
    }
}
