using PrineraConsts;

namespace BelleVan.ViewModels.ItemBleDevices;

/// <summary>
/// Датчик уровня PRINERA: the same DeviceLlsParam rows as AGLS, including the output frequency
/// mode copied into the settings (the auto-calibration menu depends on it).
/// </summary>
class PRINERAItemBle : AGLSItemBle
{
    internal PRINERAItemBle()
    {
        PrefixFw = TypePrefixFw.PRINERA;
    }
}
