using BelleVan.ViewModels.Classes;
using JalroLio;
using JalroLio.Devices;
using PrineraConsts;

namespace BelleVan.ViewModels.CarouselView
{
    /// <summary>
    /// Главный класс для показа, конфигурации датчика серии PRINERA (AG)
    /// </summary>
    internal class ItemBleMainAGLS : ItemBleMain
    {
        internal ItemBleMainAGLS(IIBDActionsPage actions, IndividualSensorSettings individualSettings, BaseDeviceBle deviceBle)
            : base(actions, TypePrefixFw.AGLS, individualSettings, deviceBle)
        {
        }
    }
}
