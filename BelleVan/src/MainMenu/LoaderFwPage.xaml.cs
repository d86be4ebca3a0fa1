/*
 * Shows the firmware list from App.ServiceFw grouped under device-type headers, along with a
 * loading indicator and dialogs that the service's events drive. Init shows the current list and
 * loading state, subscribes four handlers, and then starts the service. Dispose detaches the same
 * handlers once, guarded by a flag. Each list update rebuilds FirmwareStoreItems and resets the
 * list view's binding so the view reads the new collection.
 */
using BelleVan.Classes.LoaderFws;
using BelleVan.Resources.Strings;
using Microsoft.Maui.Controls.Xaml;
using MauiLibrary;
using System.Collections.ObjectModel;

namespace BelleVan.MainMenu;
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class LoaderFwPage: BaseContentPage
{
	/// <summary>
	/// BindList replaces this collection on each update rather than editing it, so a reference to
	/// the old instance will not see new items.
	/// </summary>
	public ObservableCollection<FirmwareStoreBase> FirmwareStoreItems { get; set; } = new ObservableCollection<FirmwareStoreBase>();

    public LoaderFwPage()
	{
		InitializeComponent();
        listView.BindingContext = this;
    }

    public override void Dispose()
    {
        if (!_disposable)
        {
            // The flag is set before unsubscribing, so a second Dispose call does nothing.
            _disposable = true;

            App.ServiceFw.UpdateList -= UpdateList;
            App.ServiceFw.ChangeLoading -= ChangeLoading;
            App.ServiceFw.ShowAlertDialog -= ShowAlertDialog;
            App.ServiceFw.ShowRepeatDialog -= ShowRepeatDialog;
        }
    }

    internal void Init()
    {
        vwLoading.SetActivityIndicator(AGResources.StringDownloadFirmware);
        vwLoading.IsVisible = App.ServiceFw.IsLoading;
        BindList(App.ServiceFw.CurrentListFws);

        // Handlers are attached before Start so events raised by Start reach this page.
        App.ServiceFw.UpdateList += UpdateList;
        App.ServiceFw.ChangeLoading += ChangeLoading;
        App.ServiceFw.ShowAlertDialog += ShowAlertDialog;
        App.ServiceFw.ShowRepeatDialog += ShowRepeatDialog;
        App.ServiceFw.Start();
    }

    private void ShowRepeatDialog(object? sender, ServiceLoaderFw.RepeatDialogArgs args)
    {
        if (args.Message != null)
            ManagerUserDialogs.GetConfirmConfig(args.Title, args.Message, AGResources.StringOK, AGResources.StringRepeat, (noRepeat)=>
            {
                if (!noRepeat)
                {
                    App.ServiceFw.Start();
                }
            });
        else
            ManagerUserDialogs.GetConfirmConfig(args.Title, AGResources.StringOK, AGResources.StringRepeat, (noRepeat) =>
            {
                if (!noRepeat)
                {
                    App.ServiceFw.Start();
                }
            });
    }

    private void UpdateList(object? sender, List<FirmwareStoreItem> firmwares)
    {
        BindList(firmwares);
    }

    private void ChangeLoading(object? sender, bool isLoading)
    {
        vwLoading.IsVisible = isLoading;
    }

    private void ShowAlertDialog(object? sender, ServiceLoaderFw.AlertDialogArgs args)
    {
		// When InfoError is true, the alert has no error title.
		if (args.InfoError)
			ManagerUserDialogs.UserDialogsInstanceAlert(args.Message);
		else
			ManagerUserDialogs.UserDialogsInstanceAlert(args.Message, AGResources.StringError);
    }

    private void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
    {
        // Clearing the selection after a tap leaves no highlighted row.
        listView.SelectedItem = null;
    }

    private List<FirmwareStoreBase> GetListWithHeader(List<FirmwareStoreItem>? currentListFws)
    {
        List<FirmwareStoreBase> items = new List<FirmwareStoreBase>();

        if(currentListFws != null)
        {
            string currentFwHeader = string.Empty;
            // A header goes in whenever TypeDevice differs from the previous item's, so types A,
            // A, B, A give header A, item, item, header B, item, header A, item.
            for (int i = 0; i < currentListFws.Count; ++i)
            {
                FirmwareStoreItem item = currentListFws[i];
                if(currentFwHeader != item.TypeDevice)
                {
                    currentFwHeader = item.TypeDevice;
                    items.Add(new FirmwareStoreHeader(currentFwHeader));
                    items.Add(item);
                }
                else
                {
                    items.Add(item);
                }
            }
        }

        return items;
    }

    private void BindList(List<FirmwareStoreItem>? firmwares)
	{
        FirmwareStoreItems = new ObservableCollection<FirmwareStoreBase>(GetListWithHeader(firmwares));
        // Setting null first forces the view to rebind, because reassigning the same object would
        // not refresh it.
        listView.BindingContext = null;
        listView.BindingContext = this;
    }
}
