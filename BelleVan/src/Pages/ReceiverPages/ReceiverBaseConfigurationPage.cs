/*
 * Shared base for receiver configuration pages that moves point-table data in blocks of at most
 * MAX_SIZE_BLOCK items. Writes drain a caller's list block by block, and reads request the block
 * starting at an offset up to _totalCount.
 */
using JalroLio.InterfacesConnectHandler;
using JalroLioPages;
using System.Collections.ObjectModel;

namespace BelleVan.Pages.ReceiverPages;

public class ReceiverBaseConfigurationPage : BaseContentPage
{
    public ObservableCollection<ConfigurationCellItem> listConfigurationCellItem { get; set; } = [];
    protected int _totalCount = 0;
    protected int MAX_SIZE_BLOCK = 3;
    protected List<JalroLio.DeviceItemInReceiver> _listAllDevices = [];
    protected IReceiverTablesConnectHandler? _receiverConnectHandler;
    protected IReceiverTablesAllConnectHandler? _receiverAllConnectHandler;

    /// <summary>
    /// Copies up to MAX_SIZE_BLOCK items from the front and removes them from the list, so repeated
    /// calls drain it; 7 items give blocks of 3, 3 and 1, and an empty list gives an empty array.
    /// </summary>
    protected JalroLio.BaseItemInReceiver[] GetPieceToWrite<T>(List<T> witeItemsInReceiver) where T : JalroLio.BaseItemInReceiver
    {
        int length = witeItemsInReceiver.Count > MAX_SIZE_BLOCK ?
                                       MAX_SIZE_BLOCK : witeItemsInReceiver.Count;
        JalroLio.BaseItemInReceiver[] pieceItemsInReceiver = new JalroLio.BaseItemInReceiver[length];
        for (int i = 0; i < pieceItemsInReceiver.Length; i++)
        {
            pieceItemsInReceiver[i] = witeItemsInReceiver[i];
        }
        witeItemsInReceiver.RemoveRange(0, length);
        return pieceItemsInReceiver;
    }

    protected void ReadConfigAfterWrite()
    {
        MauiLibrary.ManagerUserDialogs.UserDialogsInstanceAlert(BelleVan.Resources.Strings.AGResources.StringSettingsHaveBeenSaved, BelleVan.Resources.Strings.AGResources.StringSavingParameters);
        JalroLio.BluetoothService.ReadConfig(_deviceBle);
    }

    protected void ReadAllPointTableReceiver(int offset)
    {
        // With _totalCount 7, offset 3 gives length 3, and offset 6 gives 7 - 6 = 1.
        int length = _totalCount > (MAX_SIZE_BLOCK + offset) ? MAX_SIZE_BLOCK : (_totalCount - offset);
        _receiverAllConnectHandler?.ReadPointTableReceiver(offset , length);
    }

    protected void UpdateChildPageLoading(bool isLoading)
    {
        // Only a ReceiverListOfBasePage child is updated: its connect state is off while loading.
        if (_childPage is ReceiverListOfBasePage receiverListChild)
        {
            receiverListChild.UpdateConnect(!isLoading);
        }
    }
}
