using BelleVan.ViewModels.Classes;

namespace BelleVan.ViewModels.CarouselView
{
    /// <summary>
    /// Базовый класс калибровки АЦП
    /// </summary>
    internal class ACalibrationBase : CarouselViewIndexPage
    {
        /// <summary>
        /// Действия со страницей
        /// </summary>
        protected IACActionsPage _actionsPage;

        /// <summary>
        /// Index is the carousel position of the page. The main page uses 0 and the table uses 1.
        /// </summary>
        internal ACalibrationBase(IACActionsPage actions, int index)
            : base(index)
        {
            _actionsPage = actions;
        }
    }
}
