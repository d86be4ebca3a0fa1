using BelleVan.ViewModels.Classes;
using JalroLio;
using JalroLio.Devices;
using PrineraConsts;

namespace BelleVan.ViewModels.CarouselView
{
    /// <summary>
    /// Главный класс для показа, конфигурации датчика серии PRINERA (TK...)
    /// </summary>
    internal class ItemBleMainPRINERA : ItemBleMain
    {
        internal ItemBleMainPRINERA(IIBDActionsPage actions, IndividualSensorSettings individualSettings, BaseDeviceBle deviceBle)
            : base(actions, TypePrefixFw.PRINERA, individualSettings, deviceBle)
        {
        }
    }
}
