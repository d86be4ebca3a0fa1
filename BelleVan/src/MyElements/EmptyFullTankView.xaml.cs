/*
 * Shows a level sensor's raw frequency reading and decides when that reading has settled.
 * UpdateValue compares each reading with a held reference value. Once readings stay within 3 of it
 * for more than 12 seconds, it turns the captions to the stable color and calls AnimationLevel to
 * stop the pulsing status image. UpdateConnect clears the reference on disconnect, so the next
 * reading starts a new waiting period. The reference value and the stopwatch are shared between
 * these methods.
 */
using CommunityToolkit.Maui.Core.Primitives;
using MauiLibrary;
using JalroLio.Events;
using BelleVan.Resources.Strings;
using System.Diagnostics;

namespace BelleVan.MyElements;

public partial class EmptyFullTankView : ContentView
{
    bool _isConnect = true;

    /// <summary>
    /// The value -1 means no reference reading is held, so the next reading becomes the reference.
    /// </summary>
    int levelValueFilter = -1;
    /// <summary>
    /// Null means stability has already been reached. UpdateValue relies on this to know the stable
    /// state is on screen.
    /// </summary>
    private Stopwatch? _swStabilized;
    private const int STABILIZED_MS = 12_000; // порог 12 секунд

    Animation pulseAnimationLevel = new Animation();

    Color colorY = (Color)Application.Current.Resources["ColorFullEmptyNoStable"];
    Color colorG = (Color)Application.Current.Resources["ColorFullEmptyStable"];

    /// <summary>
    /// Конструктор элемента
    /// </summary>
    //============================== вход
    public EmptyFullTankView()
	{
		InitializeComponent();

        lCaptionLevelFirst1.Text = AGResources.StringInitialReadings1.ToUpper();
        lCaptionLevelFirst2.Text = AGResources.StringOfSensor.ToUpper();

        lCaptionLevelFirst3.Text = AGResources.StringLevelIs.ToUpper();
        lCaptionLevelFirst4.Text = AGResources.StringNotStable.ToUpper();

        lCaptionLevelFirst3.TextColor = colorY;
        lCaptionLevelFirst4.TextColor = colorY;


        // The first half fades the status image in and the second half fades it out, so one cycle
        // is one pulse.
        pulseAnimationLevel.Add(0.0, 0.5, new Animation(alpha => this.iStatusLevel.Opacity = alpha, 0, 1, Easing.CubicOut));
        pulseAnimationLevel.Add(0.5, 1.0, new Animation(alpha => this.iStatusLevel.Opacity = alpha, 1, 0, Easing.CubicOut));
        // Pulsing starts at once because no reading has been judged stable yet.
        AnimationLevel(true);
    }


    /// <summary>
    /// Обновить дынные
    /// </summary>
    /// <param name="isConnect">Признак наличия подключения</param>
    /// <param name="newparam">Новые данные</param>
    //============================== вход
    internal void UpdateValue(bool isConnect, JalroLio.DevicesParam.DeviceLlsParam newparam)
    {

        // Readings that arrive while disconnected are ignored, and the last shown value stays.
        if (isConnect == true)
        {
            int valueRawFreq = (int)newparam.rawFreq;
            lTextLevelFirst.Text = valueRawFreq.ToString();

            if (levelValueFilter == -1)
            {
                // первое значение
                levelValueFilter = valueRawFreq;
                _swStabilized = Stopwatch.StartNew();

                Trace.WriteLine($"No stabilized [{DateTime.Now.ToString()}]: {levelValueFilter:d}");
            }
            else
            {
                // With reference 1000, a reading of 1003 counts as steady, while 1004 restarts the
                // wait with 1004 as the new reference. Steady readings never move the reference.
                if (Math.Abs(levelValueFilter - valueRawFreq) <= 3)
                {
                    // The null check makes the switch to stable happen once per waiting period.
                    if(_swStabilized != null && _swStabilized.ElapsedMilliseconds > STABILIZED_MS)
                    {
                        _swStabilized = null;
                        AnimationLevel(false);

                        lCaptionLevelFirst4.Text = AGResources.StringStable.ToUpper();
                        lCaptionLevelFirst3.TextColor = colorG;
                        lCaptionLevelFirst4.TextColor = colorG;

                        Trace.WriteLine($"Stabilized [{DateTime.Now.ToString()}]: {levelValueFilter:d}");
                    }
                }
                else
                {
                    // Null here means the stable state is showing, so it is switched back.
                    // Otherwise the not-stable captions are already set.
                    if (_swStabilized == null)
                    {
                        AnimationLevel(true);

                        lCaptionLevelFirst4.Text = AGResources.StringNotStable.ToUpper();
                        lCaptionLevelFirst3.TextColor = colorY;
                        lCaptionLevelFirst4.TextColor = colorY;
                    }

                    levelValueFilter = valueRawFreq;

                    // A fresh stopwatch restarts the 12-second wait from this reading.
                    _swStabilized = Stopwatch.StartNew();
                    Trace.WriteLine($"No stabilized [{DateTime.Now.ToString()}]: {levelValueFilter:d}");

                }
            }
        }
    }


    /// <summary>
    /// Вывезти индикацию состояния подключения
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e">Аргументы</param>
    //============================== 
    internal void UpdateConnect(object sender, UpdateConnectEventArgs e)
    {
        _isConnect = e.IsConnect;
        if (_isConnect == false)
        {
            // Resetting to -1 makes the first reading after reconnection the new reference and
            // starts a new stopwatch.
            levelValueFilter = -1;
            AnimationLevel(true);
            lCaptionLevelFirst4.Text = AGResources.StringNotStable.ToUpper();
            lCaptionLevelFirst3.TextColor = colorY;
            lCaptionLevelFirst4.TextColor = colorY;
        }
    }


    /// <summary>
    /// Анимашения мигания свечения статуса
    /// </summary>
    /// <param name="isStart">признак запуска\остановки</param>
    //============================== вход
    internal void AnimationLevel(bool isStart)
    {
        if (isStart == true)
        {
            // This check keeps a second animation from being committed under the same name.
            if (iStatusLevel.AnimationIsRunning("loadingIndicatorPulseAnimation") == false)
            {
                iStatusLevel.Source = "lls_level_not_stable.png";
                // The animation ticks every 10 ms with a 1500 ms cycle, and it repeats until
                // AbortAnimation stops it.
                pulseAnimationLevel.Commit(iStatusLevel, "loadingIndicatorPulseAnimation", 10, 1500, repeat: () => true);
            }
        }
        else
        {
            // The stable image is set only when the pulse was running.
            if (iStatusLevel.AnimationIsRunning("loadingIndicatorPulseAnimation") == true)
            {
                iStatusLevel.Source = "lls_level_stable.png";
                iStatusLevel.AbortAnimation("loadingIndicatorPulseAnimation");
                // Aborting can leave the image partly faded mid-pulse, so it is made fully
                // visible.
                iStatusLevel.Opacity = 1;
            }
            // отменяем анимацию
        }

    }

}
