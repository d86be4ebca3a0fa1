/*
 * Main page of the ADC calibration carousel. It keeps the autotare state and the pump flag, and
 * mirrors each change to an optional view interface attached later through SetActionsView. Start,
 * stop and options commands go to the page actions given at construction. Calls made before a view
 * is attached only update the fields and throw nothing.
 */
using BelleVan.ViewModels.Classes;
using JalroLio;
using JalroLio.DevicesParam;
using StateAutotareEnum = JalroLio.DevicesParam.StateAutotareEnum;

namespace BelleVan.ViewModels.CarouselView
{
    /// <summary>
    /// Главный класс страницы калибровтки АЦП
    /// </summary>
    internal class ACalibrationMain : ACalibrationBase
    {
        /// <summary>
        /// Действия с главным видом
        /// </summary>
        private IACActionsViewMain _actionsView;
        /// <summary>
        /// Состояние Автотарировки
        /// </summary>
        internal StateAutotareEnum StateAutotare;
        /// <summary>
        /// Флаг, показывающий включен ли насос
        /// </summary>
        internal bool IsPump;

        /// <summary>
        /// Always takes carousel index 0.
        /// </summary>
        internal ACalibrationMain(IACActionsPage actions)
            : base(actions, 0)
        {
        }

        internal void SetActionsView(IACActionsViewMain actions)
        {
            _actionsView = actions;
        }

        /// <summary>
        /// The field is updated even when no view is attached, so a view attached later can read
        /// the current state.
        /// </summary>
        internal void SetStateAutotare(StateAutotareEnum stateAutotare)
        {
            StateAutotare = stateAutotare;
            _actionsView?.SetStateAutotare(stateAutotare);
        }

        internal void SetIsPump(bool isPump)
        {
            IsPump = isPump;
            _actionsView?.SetIsPump(isPump);
        }

        /// <summary>
        /// Only forwarded. Nothing is stored here, so the values are lost if no view is attached
        /// yet.
        /// </summary>
        internal void SetNewParam(DeviceLlsParam newparam, AutoTareParam autoTareParam)
        {
            _actionsView?.SetNewParam(newparam, autoTareParam);
        }

        /// <summary>
        /// Each of the three command methods does nothing if the page actions are null.
        /// </summary>
        internal void AutoCalibrationStop()
        {
            _actionsPage?.AutoCalibrationStop();
        }

        internal void AutoCalibrationStart()
        {
            _actionsPage?.AutoCalibrationStart();
        }

        internal void AutoCalibrationOptions()
        {
            _actionsPage?.AutoCalibrationOptions();
        }
    }
}
