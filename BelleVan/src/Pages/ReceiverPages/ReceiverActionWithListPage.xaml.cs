/*
 * Builds a receiver's device table in _arrayDevices and can save or share it as a CSV file. The
 * table can come from three sources: the device over Bluetooth, a file picked by the user, or a
 * CSV in the app's own table folder. A device read is driven by events: the read button asks the
 * connection handler for a count, and UpdateDeviceItemsTableInReceiver then requests blocks of at
 * most MAX_SIZE_BLOCK items until the array is full. File loads parse the CSV on a worker task and
 * pass the result through PickActionDialog. Init picks the handler and subscribes to connection
 * events, and Dispose removes those subscriptions.
 */
using MauiLibrary.Extensions;
using JalroLio.Events;
using JalroLio.InterfacesConnectHandler;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;
using BelleVan.Classes.Receiver;
using BelleVan.Classes;
using MauiLibrary;
using JalroLio;
using BelleVan.Resources.Strings;
using CommunityToolkit.Maui.Views;
using JalroLio.ClassesSender;
using JalroLio.Devices;

namespace BelleVan.Pages.ReceiverPages
{
    public partial class ReceiverActionWithListPage : BaseContentPage
    {
        /// <summary>
        /// Chosen in Init from the table type. Every call through it uses ?., so a read requested
        /// before Init does nothing.
        /// </summary>
        IReceiverTablesConnectHandler _receiverConnectHandler;

        /// <summary>
        /// Table the page currently holds. A device read fills it block by block, a file load
        /// replaces it whole, and a disconnect sets it to null. Other code can read it through
        /// ArrayDevices.
        /// </summary>
        BaseItemInReceiver[] _arrayDevices;
        internal BaseItemInReceiver[] ArrayDevices => _arrayDevices;

        /// <summary>
        /// Stays LSWL until Init sets it. It selects the handler, the file name suffix, the CSV
        /// parser and the settings list to save.
        /// </summary>
        PrineraConsts.TypePrefixFw _typeAddSensor = PrineraConsts.TypePrefixFw.LSWL;

        /// <summary>
        /// Index of the next slot to fill in _arrayDevices during a device read. It is reset to 0
        /// on every count reply and on every disconnect.
        /// </summary>
        int _offsetArrayDevices;
        readonly int MAX_SIZE_BLOCK = 3;
        /// <summary>
        /// Separator written between CSV rows. The loaders replace it with "\n" before splitting,
        /// so files with CRLF or LF endings parse the same way.
        /// </summary>
        const string NEW_LINE = "\r\n";

        /// <summary>
        /// Result of a file pick that finished while _isAppearing was false. It is kept here until
        /// OnAppearing shows it.
        /// </summary>
        ResultTableBaseLoad? _resultPickAsync;

        public ReceiverActionWithListPage ()
		{
			InitializeComponent ();
            // Captured once here, so every continuation given this scheduler runs on the context
            // the page was built on. That is where the alerts and vwLoading are used.
            TaskScheduler taskScheduler = TaskScheduler.FromCurrentSynchronizationContext();

            abReadListFromDevice.TextButton = AGResourcesTkrd.StringReadListFromDevice.ToUpper();
            abReadListFromDevice.callback = () =>
            {
                // The read starts only after the user confirms. The reply comes back later as an
                // UpdateDeviceItemsTableInReceiver event, and that handler hides the loading view
                // again.
                ManagerUserDialogs.GetConfirmConfig($"{AGResourcesTkrd.StringReadListFromDevice}?", AGResources.StringYes, AGResources.StringNo, isRead =>
                {
                    if (isRead)
                    {
                        _receiverConnectHandler?.ReadCountTableReceiver();
                        vwLoading.SetActivityIndicator(AGResources.StringUpdate);
                        vwLoading.IsVisible = true;
                    }
                });
            };

            abSaveListToFile.TextButton = AGResourcesTkrd.StringSaveListToFile.ToUpper();
            abSaveListToFile.callback = () =>
            {
                // SaveTable catches its own exceptions and reports them in the result, so
                // res.Result does not throw here. On success, Message holds the path of the
                // written file.
                SaveTable(_typeAddSensor)
                .ContinueWith(res =>
                {
                    var resTask = res.Result;
                    if (resTask.IsError)
                    {
                        ManagerUserDialogs.UserDialogsInstanceAlert(resTask.Message, AGResources.StringError);
                        App.LoggingService.Error($"SaveTable: {resTask.Message}");
                    }
                    else
                    {
                        ManagerUserDialogs.UserDialogsInstanceAlert(AGResourcesTkrd.StringTableSaveSuccesfully);
                    }
                }, taskScheduler);
            };

            abLoadListFromExtFile.TextButton = AGResourcesTkrd.StringLoadListFromExtFile.ToUpper();
            abLoadListFromExtFile.callback = () =>
            {
                PickAction();
            };

            abLoadListFromIntFile.TextButton = AGResourcesTkrd.StringLoadListFromIntFile.ToUpper();
            abLoadListFromIntFile.callback = () =>
            {
                LoadListInternal();
            };

            abSendList.TextButton = AGResourcesTkrd.StringSendList.ToUpper();
            abSendList.callback = () =>
            {
                // Sending first writes the table to a CSV file, then passes that file's path from
                // Message to ShareFile. A save error stops the flow before any sharing.
                SaveTable(_typeAddSensor)
                .ContinueWith(res =>
                {
                    var resTask = res.Result;
                    if (resTask.IsError)
                    {
                        ManagerUserDialogs.UserDialogsInstanceAlert(resTask.Message, AGResources.StringError);
                        App.LoggingService.Error($"SaveTable: {resTask.Message}");
                    }
                    else
                    {
                        PrineraUtility.ShareFile(resTask.Message, "List device")
                        .ContinueWith(resShare =>
                        {
                            // Only a failed share is reported; a successful share shows nothing.
                            if (!resShare.Result.IsSuccess)
                            {
                                ManagerUserDialogs.UserDialogsInstanceAlert(resShare.Result.Message, AGResources.StringError);
                                App.LoggingService.Error($"ShareFile: {resShare.Result.Message}");
                            }
                        }, taskScheduler);
                    }
                }, taskScheduler);
            };
        }

        protected override void OnAppearing()
        {
            // A pick that finished while _isAppearing was false is shown here once, before
            // base.OnAppearing runs. It is then cleared so a later appearance does not show it
            // again.
            if (!_isAppearing && _resultPickAsync != null)
            {
                PickActionDialog(_resultPickAsync);
                _resultPickAsync = null;
            }

            base.OnAppearing();
        }

        internal void Init(BaseDeviceBle deviceBle, IndividualSensorSettings individualSensorSettings, PrineraConsts.TypePrefixFw typeAddSensor)
        {
            base.Init(deviceBle, individualSensorSettings);
            _typeAddSensor = typeAddSensor;

            // LSWL and AMWL each get their own table handler. MKWL, and any other value, gets the
            // MKWL handler.
            if (typeAddSensor == PrineraConsts.TypePrefixFw.LSWL)
                _receiverConnectHandler = BluetoothService.GetReceiverTablesLswlConnectHandler(deviceBle);
            else if (typeAddSensor == PrineraConsts.TypePrefixFw.AMWL)
                _receiverConnectHandler = BluetoothService.GetReceiverTablesAmwlConnectHandler(deviceBle);
            else
                _receiverConnectHandler = BluetoothService.GetReceiverTablesMkwlConnectHandler(deviceBle);

            ManagerConnectEvent managerConnectEvent = BluetoothService.GetManagerConnectEvent(deviceBle);
            // Both handlers are attached only when a ManagerConnectEvent exists for the device.
            // Dispose detaches the same two.
            if (managerConnectEvent != null)
            {
                managerConnectEvent.UpdateDeviceItemsTableInReceiver += UpdateDeviceItemsTableInReceiver;
                managerConnectEvent.UpdateFormConfig += UpdateConfigForm;
            }
        }

        public override void Dispose()
        {
            // _disposable makes this teardown run only on the first call.
            if (!_disposable)
            {
                _disposable = true;
                ClearChildPage();

                ManagerConnectEvent managerConnectEvent = BluetoothService.GetManagerConnectEvent(_deviceBle);
                if (managerConnectEvent != null)
                {
                    managerConnectEvent.UpdateDeviceItemsTableInReceiver -= UpdateDeviceItemsTableInReceiver;
                    managerConnectEvent.UpdateFormConfig -= UpdateConfigForm;
                }
            }
        }

#region event receiver table 
        /// <summary>
        /// Drives the device read as a loop of request and reply. A count reply sizes the array and
        /// asks for the first block. Each block reply copies its items in and asks for the next
        /// block, until the offset reaches the array length.
        /// </summary>
        void UpdateDeviceItemsTableInReceiver(object sender, UpdateDeviceItemsTableInReceiverEventArgs e)
        {
            DeviceItemsTableInReceiverResult resUp = e.DeviceItemsTableInReceiver;
            if (resUp != null)
            {
                if (resUp.eLoaderCmd == PrineraConsts.ELoaderCmd.lcOk)
                {
                    if (resUp.TypeOperation == TypeOperationReceiverTable.ReadCountPoints)
                    {
                        // Each count reply starts a fresh read from slot 0, dropping any partial
                        // read still in progress.
                        _offsetArrayDevices = 0;
                        int countPoint = resUp.CountPoints;

                        App.LoggingService.Info($"ReadCountPoints {_deviceBle.NameLLS}: {_typeAddSensor}-{countPoint:d}");
                        if (countPoint > 0)
                        {
                            _arrayDevices = new BaseItemInReceiver[countPoint];

                            // The block is MAX_SIZE_BLOCK long unless fewer items remain. For
                            // example, with 7 points the calls are (0,3), (3,3) and then (6,1),
                            // because 7 > 9 is false and 7 - 6 = 1. With exactly 3 points, 3 > 3
                            // is false, so the single call is (0,3).
                            int len = _arrayDevices.Length > (MAX_SIZE_BLOCK + _offsetArrayDevices) ?
                                MAX_SIZE_BLOCK : (_arrayDevices.Length - _offsetArrayDevices);

                            _receiverConnectHandler?.ReadPointTableReceiver(_offsetArrayDevices, len);
                        }
                        else
                        {
                            // A count of zero or less gives an empty table, and the read ends at
                            // once with the success dialog showing 0.
                            _arrayDevices = new BaseItemInReceiver[0];

                            ReadListSuccessfullyFromDevice();
                        }
                    }
                    else if (resUp.TypeOperation == TypeOperationReceiverTable.ReadBlockPoints)
                    {
                        // A block reply that arrives after the array was cleared, for example by a
                        // disconnect, is ignored.
                        if (_arrayDevices != null)
                        {
                            BaseItemInReceiver[] array = resUp.Points;
                            // Items are copied at the current offset in the order replies arrive,
                            // so each reply is taken as the answer to the latest request. The
                            // offset then moves forward by the number of items actually received.
                            Array.Copy(array, 0, _arrayDevices, _offsetArrayDevices, array.Length);
                            _offsetArrayDevices += array.Length;

                            if (_offsetArrayDevices < _arrayDevices.Length)
                            {
                                int len = _arrayDevices.Length > (MAX_SIZE_BLOCK + _offsetArrayDevices) ?
                                    MAX_SIZE_BLOCK : (_arrayDevices.Length - _offsetArrayDevices);

                                _receiverConnectHandler?.ReadPointTableReceiver(_offsetArrayDevices, len);
                            }
                            else
                            {
                                ReadListSuccessfullyFromDevice();
                            }
                        }
                    }
                    else
                    {
                        // Any other operation type only hides the loading view.
                        vwLoading.IsVisible = false;
                    }
                }
                else
                {
                    vwLoading.IsVisible = false;
                    // The error text shown and logged is the name of the eLoaderCmd value.
                    string textError = resUp.eLoaderCmd.ToString();

                    App.LoggingService.Error($"ReceiverActionWithListPage UpdateDeviceItemsTableInReceiver: {textError}");
                    ManagerUserDialogs.UserDialogsInstanceAlert(textError, AGResources.StringError);
                }
            }
            else
            {
                vwLoading.IsVisible = false;
                ManagerUserDialogs.UserDialogsInstanceAlert("null deviceItemsTableInReceiver", AGResources.StringError);
            }
        }

        void UpdateConfigForm(object sender, UpdateConnectEventArgs e)
        {
            // On connect the loading view is hidden. On disconnect, any partly read table is
            // dropped, so block replies that come later are ignored until a new count read starts.
            _isConnect = e.IsConnect;

            if (_isConnect)
            {
                vwLoading.IsVisible = false;
            }
            else
            {
                _arrayDevices = null;
                _offsetArrayDevices = 0;

                vwLoading.IsVisible = true;
                vwLoading.SetActivityIndicator(AGResources.StringConnectToPRINERA);
            }
        }
        #endregion

        #region save
        Task<ResultTareSave> SaveSensorsTable(PrineraConsts.TypePrefixFw typePrefixFw)
        {
            return Task<ResultTareSave>.Factory.StartNew(() =>
            {
                try
                {
                    // The file name is the date in yyyy.MM.dd form, then NameLLS, then the type,
                    // ending in .csv. ReadListReceiverTables finds files by that type suffix.
                    // Saving twice on the same day for the same device and type gives the same
                    // name, and File.WriteAllText replaces the earlier file.
                    string nameFile = $"{System.DateTime.Now.ToString("yyyy.MM.dd")}_{_deviceBle.NameLLS}_{typePrefixFw.ToString()}.csv";
                    List<DeviceItemInReceiver> listSensors;

                    // LSWL saves LswlItemsInReceiver; any other type passed here saves
                    // AmwlItemsInReceiver.
                    if (typePrefixFw == PrineraConsts.TypePrefixFw.LSWL)
                        listSensors = _individualSensorSettings.LswlItemsInReceiver;
                    else
                        listSensors = _individualSensorSettings.AmwlItemsInReceiver;

                    // An empty list is reported as an error with the list-is-empty message, and no
                    // file is written.
                    if (listSensors.Count > 0)
                    {
                        string path = Path.Combine(GetPathReceiverTables(), nameFile);
                        // The header comes first, then each item on its own line as text from
                        // Append(object), which calls ToString. No newline is written after the
                        // last row.
                        StringBuilder sb = new StringBuilder(DeviceItemInReceiver.GetHeaderStringCsv());

                        for (int i = 0; i < listSensors.Count; i++)
                        {
                            sb.Append(NEW_LINE);
                            sb.Append(listSensors[i]);
                        }

                        File.WriteAllText(path, sb.ToString());

                        return new ResultTareSave()
                        {
                            IsError = false,
                            Message = path
                        };
                    }
                    else
                    {
                        return new ResultTareSave()
                        {
                            IsError = true,
                            Message = AGResources.StringListIsEmpty
                        };
                    }
                }
                catch (Exception ex)
                {
                    return new ResultTareSave()
                    {
                        IsError = true,
                        Message = ex.Message
                    };
                }
            });
        }

        Task<ResultTableSensorsLoad> LoadSensorsTable(Stream stream, PrineraConsts.TypePrefixFw typePrefixFw, string pathSource)
        {
            return Task<ResultTableSensorsLoad>.Factory.StartNew(() =>
            {
                try
                {
                    // If the byte conversion returns null, it is turned into an exception, so the
                    // caller gets an error result instead of a null reference.
                    byte[] array = stream.ToByteArray();

                    if (array == null)
                        throw new Exception("stream to array return null");

                    string str = Encoding.UTF8.GetString(array);

                    var readList = str.Replace(NEW_LINE, "\n").Split('\n');

                    var listParse = new List<DeviceItemInReceiver>(readList.Length);

                    // Items are numbered from 0 in file order. Only lines that are passed to the
                    // parser consume a number.
                    int serial = 0;
                    for (int i = 0; i < readList.Length; i++)
                    {
                        string item = readList[i].Trim();
                        // Any trimmed line that starts with "S/N" is skipped. Every other line,
                        // empty ones included, goes to ParseFromString. An exception from the
                        // parser turns the whole load into an error result.
                        if (!item.StartsWith("S/N"))
                        {
                            DeviceItemInReceiver deviceItemInReceiver = DeviceItemInReceiver.ParseFromString(serial++, item, typePrefixFw);
                            listParse.Add(deviceItemInReceiver);
                        }
                    }

                    // Message carries the source path. IsOpen true marks that a file was actually
                    // read, which PickActionDialog checks before using Array.
                    return new ResultTableSensorsLoad()
                    {
                        IsError = false,
                        Array = listParse.ToArray(),
                        Message = pathSource,
                        IsOpen = true
                    };
                }
                catch (Exception ex)
                {
                    return new ResultTableSensorsLoad()
                    {
                        IsError = true,
                        Message = ex.Message
                    };
                }
            });
        }


        /// <summary>
        /// Same flow as SaveSensorsTable, but it always writes MkwlItemsInReceiver under the marker
        /// CSV header.
        /// </summary>
        Task<ResultTareSave> SaveMarkersTable(PrineraConsts.TypePrefixFw typePrefixFw)
        {
            return Task<ResultTareSave>.Factory.StartNew(() =>
            {
                try
                {
                    string nameFile = $"{System.DateTime.Now.ToString("yyyy.MM.dd")}_{_deviceBle.NameLLS}_{typePrefixFw.ToString()}.csv";
                    List<MarkerItemInReceiver> listSensors = _individualSensorSettings.MkwlItemsInReceiver;

                    if (listSensors.Count > 0)
                    {
                        string path = Path.Combine(GetPathReceiverTables(), nameFile);
                        StringBuilder sb = new StringBuilder(MarkerItemInReceiver.GetHeaderStringCsv());

                        for (int i = 0; i < listSensors.Count; i++)
                        {
                            sb.Append(NEW_LINE);
                            sb.Append(listSensors[i]);
                        }

                        File.WriteAllText(path, sb.ToString());

                        return new ResultTareSave()
                        {
                            IsError = false,
                            Message = path
                        };
                    }
                    else
                    {
                        return new ResultTareSave()
                        {
                            IsError = true,
                            Message = AGResources.StringListIsEmpty
                        };
                    }
                }
                catch (Exception ex)
                {
                    return new ResultTareSave()
                    {
                        IsError = true,
                        Message = ex.Message
                    };
                }
            });
        }

        /// <summary>
        /// Same parsing loop as LoadSensorsTable, but it uses the marker parser, which takes no
        /// type.
        /// </summary>
        Task<ResultTableMarkersLoad> LoadMarkersTable(Stream stream, string pathSource)
        {
            return Task<ResultTableMarkersLoad>.Factory.StartNew(() =>
            {
                try
                {
                    byte[] array = stream.ToByteArray();

                    if (array == null)
                        throw new Exception("stream to array return null");

                    string str = Encoding.UTF8.GetString(array);

                    var readList = str.Replace(NEW_LINE, "\n").Split('\n');

                    var listParse = new List<MarkerItemInReceiver>(readList.Length);

                    int serial = 0;
                    for (int i = 0; i < readList.Length; i++)
                    {
                        string item = readList[i].Trim();
                        if (!item.StartsWith("S/N"))
                        {
                            var deviceItemInReceiver = MarkerItemInReceiver.ParseFromString(serial++, item);
                            listParse.Add(deviceItemInReceiver);
                        }
                    }

                    return new ResultTableMarkersLoad()
                    {
                        IsError = false,
                        Array = listParse.ToArray(),
                        Message = pathSource,
                        IsOpen = true
                    };
                }
                catch (Exception ex)
                {
                    return new ResultTableMarkersLoad()
                    {
                        IsError = true,
                        Message = ex.Message
                    };
                }
            });
        }

        /// <summary>
        /// Both the save methods and ReadListReceiverTables use this folder, so a saved file is
        /// where the internal list looks for it.
        /// </summary>
        string GetPathReceiverTables()
        {
            string path = CrossPlatformWorker.CurrentManagerFileSystem.LocalStoragePath;
            // All tables are kept under PRINERATool/ReceiverTables in local storage. The folder is
            // created on first use.
            path = Path.Combine(path, "PRINERATool", "ReceiverTables");

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            return path;
        }

        /// <summary>
        /// MKWL tables are saved as markers; every other type is saved through the sensor path.
        /// </summary>
        Task<ResultTareSave> SaveTable(PrineraConsts.TypePrefixFw typePrefixFw)
        {
            if (typePrefixFw == PrineraConsts.TypePrefixFw.MKWL)
                return SaveMarkersTable(typePrefixFw);
            else
                return SaveSensorsTable(typePrefixFw);
        }
        #endregion

        #region load
        async Task<ResultTableBaseLoad> PickAsync(PrineraConsts.TypePrefixFw typePrefixFw)
        {
            try
            {
                // A null result means the user cancelled. That case returns IsOpen false with no
                // error, so PickActionDialog shows nothing. Exceptions from the picker, from
                // opening the file or from parsing become an error result.
                var result = await FilePicker.PickAsync();
                if (result != null)
                {
                    var stream = await result.OpenReadAsync();

                    if (typePrefixFw == PrineraConsts.TypePrefixFw.MKWL)
                        return await LoadMarkersTable(stream, result.FullPath);
                    else
                        return await LoadSensorsTable(stream, typePrefixFw, result.FullPath);
                }
                else
                {
                    return new ResultTableBaseLoad()
                    {
                        IsError = false,
                        IsOpen = false,
                        Message = string.Empty
                    };
                }
            }
            catch (Exception ex)
            {
                return new ResultTableBaseLoad()
                {
                    IsError = true,
                    Message = ex.Message
                };
            }
        }

        #region action
        void PickAction()
        {
            // Clears any stored result from an earlier pick, so an old result is not shown after
            // this pick finishes.
            _resultPickAsync = null;

            PickAsync(_typeAddSensor)
                .ContinueWith(result =>
                {
                    var resTask = result.Result;

                    // The dialog is shown at once only while _isAppearing is true. Otherwise the
                    // result waits for OnAppearing. Errors are logged in both cases.
                    if (_isAppearing)
                    {
                        PickActionDialog(resTask);
                    }
                    else
                    {
                        _resultPickAsync = resTask;
                    }

                    if (resTask.IsError)
                    {
                        App.LoggingService.Error($"PickAsync: {resTask.Message}");
                    }
                }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Lists the saved CSV files for the current type in a popup. The chosen file is loaded,
        /// and its result goes through PickActionDialog, the same as an external pick.
        /// </summary>
        void LoadListInternal()
        {
            TaskScheduler taskScheduler = TaskScheduler.FromCurrentSynchronizationContext();

            ReadListReceiverTables(_typeAddSensor)
                    .ContinueWith(res =>
                    {
                        var result = res.Result;

                        if (result.IsError)
                        {
                            // A missing message is replaced by fixed text so the log and the alert
                            // always have content.
                            string displayAlert = result.Message ?? "null message";
                            App.LoggingService.Error($"ReadListReceiverTables: {displayAlert}");
                            ManagerUserDialogs.UserDialogsInstanceAlert(displayAlert, AGResources.StringError);
                        }
                        else
                        {
                            // A null or empty file list is not an error; the user is told that no
                            // files were found.
                            if (result.ListFiles != null && result.ListFiles.Count > 0)
                            {
                                var selectPopupList = new SelectPopupList<DataFile>(AGResourcesTkrd.StringListTables, Colors.Black,
                                    result.ListFiles, nameof(DataFile.Name), AGResources.StringCancel, null);

                                selectPopupList.resultItemSelect = (result) =>
                                {
                                    // The popup lambda's own result parameter is the selected
                                    // DataFile, and its Path is what gets loaded.
                                    LoadTablesFromFile(result.Path, _typeAddSensor)
                                        .ContinueWith(resF =>
                                        {
                                            var resultF = resF.Result;
                                            PickActionDialog(resultF);

                                            if (resultF.IsError)
                                            {
                                                App.LoggingService.Error($"LoadTablesFromFile: {resultF.Message}");
                                            }
                                        }, taskScheduler);
                                };

                                this.ShowPopupAsync(selectPopupList);
                            }
                            else
                            {
                                ManagerUserDialogs.UserDialogsInstanceAlert(AGResources.StringFilesNotFound);
                            }
                        }
                    }, taskScheduler);
        }

        /// <summary>
        /// Shared by external picks and internal loads. An error shows an alert. IsOpen false,
        /// which is a cancelled pick, shows nothing. A non-empty array replaces the table and ends
        /// with the success dialog.
        /// </summary>
        void PickActionDialog(ResultTableBaseLoad resultTableBaseLoad)
        {
            if (resultTableBaseLoad.IsError)
            {
                ManagerUserDialogs.UserDialogsInstanceAlert(resultTableBaseLoad.Message, AGResources.StringError);
            }
            else
            {
                if (resultTableBaseLoad.IsOpen)
                {
                    var array = resultTableBaseLoad.Array;

                    if (array != null && array.Length > 0)
                    {
                        // The loaded array replaces the whole table, including any table read
                        // earlier from the device.
                        _arrayDevices = array;

                        ShowDialogReadListSuccessfullyAndPopPage();
                    }
                    else
                    {
                        ManagerUserDialogs.UserDialogsInstanceAlert(AGResources.StringEmptyFile, AGResources.StringError);
                    }
                }
            }
        }
        #endregion

        Task<ResultListTables> ReadListReceiverTables(PrineraConsts.TypePrefixFw typePrefixFw)
        {
            return Task<ResultListTables>.Factory.StartNew(() =>
            {
                try
                {
                    string path = GetPathReceiverTables();

                    // Only files in the table folder whose names end in _ plus the type and .csv
                    // are listed. These match the names the save methods write.
                    var listPath = Directory.GetFiles(path, $"*_{typePrefixFw.ToString()}.csv");

                    List<DataFile> listDev;
                    if (listPath != null && listPath.Length > 0)
                    {
                        listDev = new List<DataFile>(listPath.Length);

                        for (int i = 0; i < listPath.Length; i++)
                        {
                            // Each path is wrapped in a DataFile; the popup displays its Name.
                            listDev.Add(new DataFile(listPath[i]));
                        }
                    }
                    else
                    {
                        listDev = new List<DataFile>();
                    }

                    // On success, Message holds the folder path; callers use ListFiles.
                    return new ResultListTables()
                    {
                        IsError = false,
                        ListFiles = listDev,
                        Message = path
                    };
                }
                catch (Exception ex)
                {
                    return new ResultListTables()
                    {
                        IsError = true,
                        Message = ex.Message
                    };
                }
            });
        }

        /// <summary>
        /// Opens a file from the table folder and parses it with the loader for the type. Because
        /// the loaders catch their own exceptions, the stream is closed after any parse outcome.
        /// Only a failure to open the file reaches this catch.
        /// </summary>
        async Task<ResultTableBaseLoad> LoadTablesFromFile(string filePath, PrineraConsts.TypePrefixFw typePrefixFw)
        {
            try
            {
                Stream stream = System.IO.File.OpenRead(filePath);

                ResultTableBaseLoad result;
                if (typePrefixFw == PrineraConsts.TypePrefixFw.MKWL)
                    result = await LoadMarkersTable(stream, filePath);
                else
                    result = await LoadSensorsTable(stream, typePrefixFw, filePath);

                stream.Close();

                return result;
            }
            catch (Exception ex)
            {
                return new ResultTableBaseLoad()
                {
                    IsError = true,
                    Message = ex.Message
                };
            }
        }
        #endregion

        void ReadListSuccessfullyFromDevice()
        {
            // The dialog is requested first, then the loading view is hidden.
            ShowDialogReadListSuccessfullyAndPopPage();
            vwLoading.IsVisible = false;
        }

        void ShowDialogReadListSuccessfullyAndPopPage()
        {
            // The count is the length of _arrayDevices, or 0 when it is null. The page pops
            // through the callback passed to the alert, not directly here.
            ManagerUserDialogs.UserDialogsInstanceAlert($"{string.Format(AGResourcesTkrd.StringReadListSuccessfully, _arrayDevices?.Length ?? 0)}",
                string.Empty, () => { Navigation.PopAsync(); });
        }
    }
}
