/*
 * Keeps the bound listDevices collection in step with a typed list that a derived page passes in.
 * It rebuilds both from an array, or removes one entry after confirmation and renumbers the rest,
 * or clears both after confirmation. Save callbacks run only after a confirmed change.
 */
using BelleVan.Resources.Strings;
using CommunityToolkit.Maui.Views;
using MauiLibrary;
using JalroLio;
using JalroLioPages;
using System.Collections.ObjectModel;
using PrineraConsts;

namespace BelleVan.Pages.ReceiverPages;

public class ReceiverListOfBasePage : BaseContentPage
{
    protected int _maxCountInTable;
    /// <summary>
    /// Passed to the action page in CallActionWithListPage; defaults to LSWL.
    /// </summary>
    protected TypePrefixFw _typeAddSensor = TypePrefixFw.LSWL;

    /// <summary>
    /// Removal uses one index for both this collection and the typed list, so they must hold the
    /// same items in the same order.
    /// </summary>
    public ObservableCollection<BaseItemInReceiver> listDevices { get; set; } = new ObservableCollection<BaseItemInReceiver>();

    internal virtual void UpdateConnect(bool isConnect)
    {
        _isConnect = isConnect;
        // Forwards the state to a child edit page when one is set.
        _childEditPage?.UpdateConnect(isConnect);
    }

    /// <summary>
    /// Only the marker table (MKWL) allows 1000 entries; every other type is limited to 8.
    /// </summary>
    internal static int GetMaxCountInTable(TypePrefixFw typePrefixFw)
    {
        if (typePrefixFw == TypePrefixFw.MKWL)
            return 1000;

        return 8;
    }

    protected void CallActionWithListPage()
    {
        NavigationPushAsync<ReceiverActionWithListPage>((sender) => sender.Init(_deviceBle, _individualSensorSettings, _typeAddSensor));
    }

    protected void ApplyFromActionWithList<T>(BaseItemInReceiver[] arrayDevices, List<T> list, Func<T, bool> validateAdd)
        where T : BaseItemInReceiver
    {
        // Both collections are cleared first, so entries are replaced rather than merged; a null
        // validateAdd accepts every T.
        listDevices.Clear();
        list.Clear();
        for (int i = 0; i < arrayDevices.Length; i++)
        {
            if (arrayDevices[i] is T)
            {
                T item = (T)arrayDevices[i];

                if (validateAdd == null ? true : validateAdd(item))
                {
                    listDevices.Add(item);
                    list.Add(item);
                }
            }
        }
    }

    protected void RemoveItemFromList<T>(List<T> list, T item, string titleConfirm,
                                        Action saveAndExit) where T : BaseItemInReceiver
    {
        // An item not found in list does nothing and shows no dialog.
        int idx = list.IndexOf(item);
        if (idx != -1)
        {
            ManagerUserDialogs.GetConfirmConfig(titleConfirm, AGResources.StringOK, AGResources.StringCancel,
               (isRemove) =>
               {
                   if (isRemove)
                   {
                       listDevices.RemoveAt(idx);
                       list.RemoveAt(idx);

                       // Later entries shift down, so their Idx is reset; removing index 1 of 4
                       // turns old indices 2 and 3 into 1 and 2.
                       for (int i = idx; i < list.Count; i++)
                       {
                           list[i].Idx = i;
                           listDevices[i] = list[i];
                       }

                       saveAndExit?.Invoke();
                   }
               });
        }
    }

    protected void DeleteAllRow<T>(List<T> list, Action save)
    {
        // An empty list gets an alert instead, and save is not called.
        if (list.Count > 0)
        {
            ManagerUserDialogs.GetConfirmConfig(AGResourcesTkrd.StringClearListDevicesInReceiver, AGResources.StringOK, AGResources.StringCancel,
                (IsClear) =>
                {
                    if (IsClear)
                    {
                        listDevices.Clear();
                        list.Clear();
                        save?.Invoke();
                    }
                });
        }
        else
        {
            ManagerUserDialogs.UserDialogsInstanceAlert(AGResources.StringListIsEmpty);
        }
    }
}
