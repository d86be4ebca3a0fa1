/*
 * Configures one sensor type's table on a receiver: LSWL, or AMWL for any other prefix. Init picks
 * the matching handler and settings list, subscribes to the connection events and asks for the
 * receiver's point count. UpdateDeviceItemsTableInReceiver then reads all points block by block
 * into _listAllDevices and finally prunes the saved list with CheckCurrentListInSettings. The
 * write button copies the saved list into a working list and sends it piece by piece, or clears
 * the table when the list is empty, each acknowledgement driving the next step. Dispose removes
 * the event handlers that Init added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using MauiLibrary;
using JalroLio;
using JalroLio.ClassesSender;
using JalroLio.Devices;
using JalroLio.Events;
using JalroLioPages;
using PrineraConsts;
using BelleVan.Classes;

namespace BelleVan.Pages.ReceiverPages;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ReceiverSensorsConfigurationPage : ReceiverBaseConfigurationPage
{
  /// <summary>
  /// Sensor prefix this page works on; Init overwrites it and it decides which handler and settings
  /// list are used.
  /// </summary>
  TypePrefixFw _typeAddSensor = TypePrefixFw.LSWL;

  /// <summary>
  /// Working copy that the write sequence sends from, so the saved list itself is not what each
  /// write step takes its piece from.
  /// </summary>
  List<DeviceItemInReceiver> _witeItemsInReceiver = new();
  /// <summary>
  /// Holds what LswlItemsInReceiver or AmwlItemsInReceiver returned in Init;
  /// CheckCurrentListInSettings edits it before saving _individualSensorSettings.
  /// </summary>
  List<DeviceItemInReceiver> _itemsInReceiver = new();

  /// <summary>
  /// Cell whose value shows the entry count; its PARAM_RD_LIST_SENSORS type is what
  /// listView_ItemTapped checks to open the list page. UpdateNameCell and UpdateValueCell return
  /// the item, so the field is reassigned after each call.
  /// </summary>
  ConfigurationCellItem _configurationCellList = new ConfigurationCellItem(BelleVan.Resources.Strings.AGResources.StringList, string.Empty, 0, ConfigurationCellType.PARAM_RD_LIST_SENSORS);

  public ReceiverSensorsConfigurationPage()
	{
		InitializeComponent();

    abWriteSettings.TextButton = BelleVan.Resources.Strings.AGResources.StringWriteSettings.ToUpper();
    listConfigurationCellItem.Add(new ConfigurationCellItem(BelleVan.Resources.Strings.AGResources.StringGeneralSettings.ToUpper()));
    listConfigurationCellItem.Add(_configurationCellList);

    listView.BindingContext = this;

    abWriteSettings.callback = () =>
    {
      ManagerUserDialogs.GetConfirmConfig(BelleVan.Resources.Strings.AGResources.StringAreYouSure, BelleVan.Resources.Strings.AGResources.StringYes, BelleVan.Resources.Strings.AGResources.StringNo, isWrite =>
      {
        if (isWrite)
        {
          // A non-empty list is written in pieces, while an empty list clears the receiver table
          // instead; either way the loading overlay stays up until
          // UpdateDeviceItemsTableInReceiver handles the reply.
          if (_itemsInReceiver.Count > 0)
          {
            _witeItemsInReceiver.Clear();
            _witeItemsInReceiver.AddRange(_itemsInReceiver);

            _receiverConnectHandler?.WritePointTableReceiver(GetPieceToWrite(_witeItemsInReceiver));

            vwLoading.SetActivityIndicator(BelleVan.Resources.Strings.AGResources.StringSavingParameters, TypeActivityIndicator.Wait);
            vwLoading.IsVisible = true;
            UpdateChildPageLoading(true);
          }
          else
          {
            _witeItemsInReceiver.Clear();

            _receiverConnectHandler?.WriteClearTableReceiver();

            vwLoading.SetActivityIndicator(BelleVan.Resources.Strings.AGResources.StringSavingParameters, TypeActivityIndicator.Wait);
            vwLoading.IsVisible = true;
            UpdateChildPageLoading(true);
          }
        }
      });
    };
  }

  protected override void OnAppearing()
  {
    if (_childPage != null)
    {
      // The count is refreshed only when _childPage is set, from the current size of
      // _itemsInReceiver.
      _configurationCellList = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, _configurationCellList, _itemsInReceiver.Count.ToString());
    }
    base.OnAppearing();
  }

  internal void Init(BaseDeviceBle deviceBle, IndividualSensorSettings individualSensorSettings, TypePrefixFw typeAddSensor)
  {
    base.Init(deviceBle, individualSensorSettings);
    _typeAddSensor = typeAddSensor;

    string nameSensor = DeviceBaseParam.TypeDeviceFromPrefix(typeAddSensor);
    Title = $"{BelleVan.Resources.Strings.AGResourcesTkrd.StringDeviceSettingsFor} {nameSensor}";

    // The all-points handler is used for reading the full table, while _receiverConnectHandler
    // below is the type-specific one used for writing.
    _receiverAllConnectHandler = BluetoothService.GetReceiverTablesAllConnectHandler(deviceBle);

    var nameCell = $"{BelleVan.Resources.Strings.AGResources.StringList} {nameSensor}";
    // Any type other than LSWL is handled as AMWL, using the AMWL handler and the AMWL list
    // from the settings.
    if (typeAddSensor == TypePrefixFw.LSWL)
    {
      _receiverConnectHandler = BluetoothService.GetReceiverTablesLswlConnectHandler(deviceBle);
      _itemsInReceiver = _individualSensorSettings.LswlItemsInReceiver;
    }
    else
    {
      _receiverConnectHandler = BluetoothService.GetReceiverTablesAmwlConnectHandler(deviceBle);
      _itemsInReceiver = _individualSensorSettings.AmwlItemsInReceiver;
    }

    // Name is set first, then the value, passing along the cell returned by the previous call.
    _configurationCellList = ConfigurationCellItem.UpdateNameCell(listConfigurationCellItem, _configurationCellList, nameCell);
    _configurationCellList = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, _configurationCellList, _itemsInReceiver.Count.ToString());

    vwLoading.SetActivityIndicator(BelleVan.Resources.Strings.AGResources.StringUpdate, TypeActivityIndicator.Wait);
    vwLoading.IsVisible = true;
    UpdateChildPageLoading(true);

    ManagerConnectEvent eventConnect = BluetoothService.GetManagerConnectEvent(deviceBle);
    if (eventConnect != null)
    {
      eventConnect.UpdateDeviceItemsTableInReceiver += UpdateDeviceItemsTableInReceiver;
      eventConnect.UpdateFormConfig += UpdateConfigForm;
    }
    // Starts the read sequence; its reply arrives as ReadCountAllPoints in
    // UpdateDeviceItemsTableInReceiver.
    _receiverAllConnectHandler?.ReadCountTableReceiver();
 
  }

  public override void Dispose()
  {
    if (!_disposable)
    {
      _disposable = true;

      ClearChildPage();

      // The same device's event manager is looked up again, so both handlers are removed from the
      // object Init attached them to; the _disposable flag makes a second Dispose do nothing.
      var eventConnect = BluetoothService.GetManagerConnectEvent(_deviceBle);
      if (eventConnect != null)
      {
        eventConnect.UpdateDeviceItemsTableInReceiver -= UpdateDeviceItemsTableInReceiver;
        eventConnect.UpdateFormConfig -= UpdateConfigForm;
      }
    }
  }

  void UpdateDeviceItemsTableInReceiver(object sender, UpdateDeviceItemsTableInReceiverEventArgs e)
  {
    var deviceItemsTable = e.DeviceItemsTableInReceiver;
    if (deviceItemsTable != null)
    {
      // Any result other than lcOk goes to the error branch, whatever the operation was.
      if (deviceItemsTable.eLoaderCmd == ELoaderCmd.lcOk)
      {
        if (deviceItemsTable.TypeOperation == TypeOperationReceiverTable.WriteClearPoints)
        {
          ReadConfigAfterWrite();
        }
        else if (deviceItemsTable.TypeOperation == TypeOperationReceiverTable.WriteBlockPoints)
        {
          // After each acknowledged block, writing continues while the working copy still has
          // entries; once it is empty the configuration is read back.
          if (_witeItemsInReceiver.Count > 0)
          {
            _receiverConnectHandler?.WritePointTableReceiver(GetPieceToWrite(_witeItemsInReceiver));
          }
          else
          {
            ReadConfigAfterWrite();
          }
        }
        else if (deviceItemsTable.TypeOperation == TypeOperationReceiverTable.ReadCountAllPoints)
        {
          _listAllDevices.Clear();
          // Resetting _listAllDevices and storing the total lets the block reads accumulate from
          // position zero.
          _totalCount = deviceItemsTable.CountPoints;
          App.LoggingService.Info($"ReceiverSensorsConfigurationPage ReadCountAllPoints {_deviceBle.NameLLS}: {_typeAddSensor.ToString()}-{_totalCount:d}");

          if (_totalCount > 0)
          {
            ReadAllPointTableReceiver(_listAllDevices.Count);
          }
          else
          {
            vwLoading.IsVisible = false;
            UpdateChildPageLoading(false);

            CheckCurrentListInSettings();
          }
        } 
        else if (deviceItemsTable.TypeOperation == TypeOperationReceiverTable.ReadAllBlockPoints)
        {
          var listAllDevices = deviceItemsTable.Points;
          if (listAllDevices != null && listAllDevices.Length > 0)
          {
            for (int i = 0; i < listAllDevices.Length; i++)
            {
              // An element that is not a DeviceItemInReceiver becomes null through the as cast and
              // is still added and counted.
              var deviceInReceiver = listAllDevices[i] as DeviceItemInReceiver;
              _listAllDevices.Add(deviceInReceiver);
            }

            int position = _listAllDevices.Count;

            // The next read starts at the number already collected. If _totalCount is 25 and a
            // block adds 10, the next reads start at 10, then 20, and the reads stop once 25 are
            // held.
            if (position < _totalCount)
            {
              ReadAllPointTableReceiver(position);
            }
            else
            {
              vwLoading.IsVisible = false;
              UpdateChildPageLoading(false);

              CheckCurrentListInSettings();
            }
          }
          else
          {
            vwLoading.IsVisible = false;
            UpdateChildPageLoading(false);
          }
        }
        else
        {
          vwLoading.IsVisible = false;
          UpdateChildPageLoading(false);
        }
      } 
      else
      {
        vwLoading.IsVisible = false;
        UpdateChildPageLoading(false);

        // The alert shows the enum name of the loader result.
        string message = deviceItemsTable.eLoaderCmd.ToString();
        App.LoggingService.Error($"ReceiverSensorsConfigurationPage UpdateDeviceItemsTableInReceiver: {message}");
        ManagerUserDialogs.UserDialogsInstanceAlert(message, BelleVan.Resources.Strings.AGResources.StringError);
      }
    } else
    {
      vwLoading.IsVisible = false;
      UpdateChildPageLoading(false);

      ManagerUserDialogs.UserDialogsInstanceAlert("null", BelleVan.Resources.Strings.AGResources.StringError);
    }
  }

  void UpdateConfigForm(object sender, UpdateConnectEventArgs e)
  {
    if (e.IsConnect)
    {
      // A repeated connect notice only hides the overlay; the first one after a disconnect
      // re-reads the count and keeps the overlay with the update text.
      if (_isConnect) 
      {
        vwLoading.IsVisible = false;
        UpdateChildPageLoading(false);
      } else
      {
        _receiverAllConnectHandler?.ReadCountTableReceiver();

        _isConnect = true;
        vwLoading.SetActivityIndicator(BelleVan.Resources.Strings.AGResources.StringUpdate, TypeActivityIndicator.Wait);
      }
    }
    else
    {
      // Clearing the flag makes the next connect event restart the read.
      _isConnect = false;

      vwLoading.IsVisible = true;
      UpdateChildPageLoading(true);
      vwLoading.SetActivityIndicator(BelleVan.Resources.Strings.AGResources.StringConnectToPRINERA, TypeActivityIndicator.Wait);
    }
  }

  void listView_ItemTapped(object sender, ItemTappedEventArgs e)
  {
    // Clearing the selection keeps the tapped row from staying highlighted.
    listView.SelectedItem = null;

    if (e.Item is ConfigurationCellItem configurationCell)
    {
      if (configurationCell.configurationCellType == ConfigurationCellType.PARAM_RD_LIST_SENSORS)
      {
        NavigationPushAsync<ReceiverListOfSensorsPage>(senderPage =>
        {
          // The list page receives the freshly read _listAllDevices and the cell's current name.
          senderPage.Init(_deviceBle, _individualSensorSettings, _typeAddSensor, _listAllDevices, configurationCell.NameCell);
        });
      }
    }
  }

  void CheckCurrentListInSettings()
  {
    // Capacity is at least 1 even when the saved list is empty.
    List<DeviceItemInReceiver> listDelete = new(_itemsInReceiver.Count > 0 ? _itemsInReceiver.Count : 1);
    for (int i = 0; i < _itemsInReceiver.Count; i++)
    {
      var itemInSettings = _itemsInReceiver[i];
      // Each saved entry is looked up by its address and extended format against the list just
      // read; entries whose lookup returns false in Item1 are collected for removal.
      var item = PrineraUtility.GetAddress485(_individualSensorSettings, false, _listAllDevices, _typeAddSensor, new FilterAddressParam(itemInSettings.Address), null, false, itemInSettings.FormatLlsExtended);
      if (!item.Item1)
      {
        listDelete.Add(itemInSettings);
      }
    }

    if (listDelete.Count > 0)
    {
      // listDelete keeps the order of _itemsInReceiver, so the first removal gives the lowest
      // affected position. With Idx 0 to 4 and entries 1 and 3 removed, firstIndex is 1 and the
      // remaining entries at positions 1 and 2 become Idx 1 and 2.
      int firstIndex = -1;
      for (int i = 0; i < listDelete.Count; i++)
      {
        if (firstIndex == -1)
        {
          firstIndex = _itemsInReceiver.IndexOf(listDelete[i]);
          _itemsInReceiver.RemoveAt(firstIndex);
        }
        else
        {
          _itemsInReceiver.Remove(listDelete[i]);
        }
      }

      for (int i = firstIndex; i < _itemsInReceiver.Count; i++)
      {
        _itemsInReceiver[i].Idx = i;
      }

      // Settings are saved and the user is alerted only when something was removed.
      SettingsClass.SaveIndividualSensorSettings(_deviceBle.NameLLS, _individualSensorSettings);
      _configurationCellList = ConfigurationCellItem.UpdateValueCell(listConfigurationCellItem, _configurationCellList, _itemsInReceiver.Count.ToString());

      App.LoggingService.Info($"CheckCurrentListInSettings delete: {listDelete.Count:d}");
      ManagerUserDialogs.UserDialogsInstanceAlert(BelleVan.Resources.Strings.AGResourcesTkrd.StringAddressCoincidence);
    }
  }
}
