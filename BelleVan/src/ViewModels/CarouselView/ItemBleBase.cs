using BelleVan.ViewModels.Classes;
using JalroLio;
using PrineraConsts;

namespace BelleVan.ViewModels.CarouselView
{
    /// <summary>
    /// Базовый класс для показа, для конфигурации датчика 
    /// </summary>
    internal class ItemBleBase : CarouselViewIndexPage
    {
        /// <summary>
        /// Тип датчика
        /// </summary>
        internal TypePrefixFw PrefixFw;

        /// <summary>
        /// ОБъектная модель частной конфигурации
        /// </summary>
		internal IndividualSensorSettings IndividualSettings;

        /// <summary>
        /// Действия со страницей
        /// </summary>
        protected IIBDActionsPage _actionsPage;

        /// <summary>
        /// Common state for sensor pages. A null IndividualSettings makes subclasses skip the steps
        /// that depend on the settings.
        /// </summary>
        internal ItemBleBase(IIBDActionsPage actions, TypePrefixFw prefixFw, IndividualSensorSettings individualSettings, int index)
            : base(index)
        {
            _actionsPage = actions;
            PrefixFw = prefixFw;
            IndividualSettings = individualSettings;
        }
    }
}
