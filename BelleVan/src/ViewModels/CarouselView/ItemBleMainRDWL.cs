using BelleVan.ViewModels.Classes;
using JalroLio;
using JalroLio.Devices;
using PrineraConsts;

namespace BelleVan.ViewModels.CarouselView
{
    /// <summary>
    /// Главный класс для показа, конфигурации датчика серии PRINERA (RD)
    /// </summary>
    internal class ItemBleMainRDWL : ItemBleMain
    {
        internal ItemBleMainRDWL(IIBDActionsPage actions, IndividualSensorSettings individualSettings, BaseDeviceBle deviceBle)
            : base(actions, TypePrefixFw.RDWL, individualSettings, deviceBle)
        {
        }
    }
}
