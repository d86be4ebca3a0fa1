using BelleVan.ViewModels.Classes;
using JalroLio;
using JalroLio.Devices;
using PrineraConsts;

namespace BelleVan.ViewModels.CarouselView
{
    /// <summary>
    /// Главный класс для показа, конфигурации датчика серии PRINERA (LS)
    /// </summary>
    internal class ItemBleMainLSWL : ItemBleMain
    {
        internal ItemBleMainLSWL(IIBDActionsPage actions, IndividualSensorSettings individualSettings, BaseDeviceBle deviceBle)
            : base(actions, TypePrefixFw.LSWL, individualSettings, deviceBle)
        {
        }
    }
}
