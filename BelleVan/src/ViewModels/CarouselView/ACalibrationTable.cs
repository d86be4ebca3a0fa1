using BelleVan.ViewModels.Classes;
using JalroLio;
using JalroLio.DevicesParam;

namespace BelleVan.ViewModels.CarouselView
{
    /// <summary>
    /// Класс для калибровки, отвечающий за таблицу тарировки
    /// </summary>
    internal class ACalibrationTable : ACalibrationBase
    {
        /// <summary>
        /// Действия с калибровкой, отвечающие за таблицу
        /// </summary>
        private IACActionsViewTable _actionsView;

        internal TareTableViewModel ViewModel = new TareTableViewModel();

        /// <summary>
        /// The tare table view always sits at carousel index 1.
        /// </summary>
        internal ACalibrationTable(IACActionsPage actions)
            : base(actions, 1)
        {
        }

        internal void SetActionsView(IACActionsViewTable actions)
        {
            _actionsView = actions;
        }

        /// <summary>
        /// Обновить таблицу с точками
        /// </summary>
        /// <param name="autoTarePoint">Добавляемая точка</param>
        internal void UpdateTarePoint(TarePoint autoTarePoint)
        {
            // A point is added only when its number equals the current row count. Duplicates and
            // out-of-order points are dropped, so numbering starts at 0 with no gaps.
            if (autoTarePoint.number == ViewModel.listTareCellItem.Count)
            {
                ViewModel.listTareCellItem.Add(autoTarePoint);
            }
        }

        internal void OnAppearing(TypeValueTableTare type)
        {
            ViewModel.Init(type);
            _actionsView?.OnAppearing();
        }

        internal void ClearTable()
        {
            ViewModel.listTareCellItem.Clear();
            ResetTableReady();
        }

        internal void ResetTableReady()
        {
            // -1 marks the table as not yet reported ready, which CheckTableReady relies on.
            ViewModel.CountTareTableReady = -1;
        }

        /// <summary>
        /// Проверяет, готова ли таблица тарировки
        /// </summary>
        /// <param name="newparam"></param>
        /// <returns>true, если таблица тарировки пройдена</returns>
        internal bool CheckTableReady(DeviceLlsParam newparam)
        {
            // True only on the first report with passed points after a reset. Later calls return
            // false because the count has already been stored.
            bool res = ViewModel.CountTareTableReady == -1 && newparam.CountPointsPassed > 0;
            ViewModel.CountTareTableReady = newparam.CountPointsPassed;

            return res;
        }

        /// <summary>
        /// Установка новых параметров
        /// </summary>
        /// <param name="newparam"></param>
        /// <param name="autoTareParam"></param>
        /// <returns>Количество строк в таблице тарировки</returns>
        internal int SetNewParam(DeviceLlsParam newparam, AutoTareParam autoTareParam)
        {
            // With countImp 100 and paramVZO 500, the result is 100 / (0.02 * 500) = 10. If
            // paramVZO is 0, the result is infinity or NaN.
            ViewModel.FilledFuel = (float)newparam.countImp / (0.02f * autoTareParam.paramVZO);
            ViewModel.OutFreq = newparam.outFreq;
            ViewModel.LevelAdc = newparam.levelTank;
            return ViewModel.listTareCellItem.Count;
        }

        internal void ActionsWithCalibration()
        {
            _actionsPage?.ActionsWithCalibration(ViewModel.CountTareTableReady, ViewModel.listTareCellItem);
        }
    }
}
