/*
 * Moves a tare (calibration) table between a Bluetooth sensor, local text files, email and the
 * platform share sheet. The constructor wires every button to its action. Init must be called
 * next, because it supplies the device, the sensor settings and the table to write, and it
 * subscribes to the device's connection events. Device reads and writes work in chunks: each
 * request goes out through the connect handler, and each reply arrives in UpdateTareTableDevice,
 * which stores the data and sends the next request until the table is complete. File work runs on
 * background tasks, and the results continue on the UI context so that dialogs and navigation can
 * run.
 */
using Acr.UserDialogs;
using CommunityToolkit.Maui.Extensions;
using CommunityToolkit.Maui.Views;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.IO.Compression;
using System.Net.Mail;
using MauiLibrary;
using JalroLio;
using JalroLio.Devices;
using JalroLio.Events;
using JalroLio.ClassesSender;
using JalroLio.InterfacesConnectHandler;
using BelleVan.Resources.Strings;
using BelleVan.Classes;

namespace BelleVan.Pages.TareTable;

public partial class ActionTareTablePage : BaseContentPage
{
    /// <summary>
    /// Prefixes for the optional header lines written by SaveTareTable. ReadFileTareTable skips any
    /// line that starts with one of them, so they never turn into points.
    /// </summary>
    const string VEHICLE_MODEL = "[MODEL]=";
    const string VEHICLE_NUMBER = "[NUMBER]=";
    const string VEHICLE_TANK = "[TANK]=";
    const string VEHICLE_COMMENTS = "[COMMENTS]=";
    /// <summary>
    /// Separator between lines in a saved file. The reader turns it into a plain '\n' before
    /// splitting, so files that use either line ending load the same way.
    /// </summary>
    const string NEW_LINE = "\r\n";

    /// <summary>
    /// Table obtained from the sensor or from a file. It is allocated once the sensor reports the
    /// point count, and it is reset to null on disconnect or when a failed reply has mode 248.
    /// </summary>
    internal TarePoint[] readTareTable;

    /// <summary>
    /// Table supplied by Init. It is the source for saving to a file, email, sharing and writing to
    /// the sensor.
    /// </summary>
    TarePoint[] writeTareTable;

    /// <summary>
    /// Points sent per write request. With a value of 1, a 10-point table takes 10
    /// request/acknowledge round trips.
    /// </summary>
    const int SIZE_SEGMENT = 1;
    /// <summary>
    /// StartWriteToDevice refuses tables longer than this.
    /// </summary>
    const int MAX_COUNT_POINTS_TARE_TABLE_DEVICE = 100;

    /// <summary>
    /// Result of listing saved tables. On success Message holds the directory path and iListFiles
    /// holds one entry per .txt file.
    /// </summary>
    class ResultListTare : ResultTareSave
    {
        internal IList<DataFile> iListFiles;
    }

    /// <summary>
    /// Result of parsing one file; array holds the points in file order.
    /// </summary>
    class ResultFileTare : ResultTareSave
    {
        internal TarePoint[] array;
    }

    /// <summary>
    /// Taken from BluetoothService in Init. Every call goes through ?., so while it is null a
    /// request is silently skipped.
    /// </summary>
    ITareTableConnectHandler _tareTableConnectHandler;

    public ActionTareTablePage()
    {
        InitializeComponent();

        bReadWithPrinera.TextButton = AGResources.StringReadCalibrationTableFromSensor.ToUpper();
        bWriteToPrinera.TextButton = AGResources.StringSaveCalibrationTableToSensor.ToUpper();
        bWriteToFile.TextButton = AGResources.StringSaveCalibrationTableToFile.ToUpper();
        bReadWithFile.TextButton = AGResources.StringLoadCalibrationTableFromFile.ToUpper();
        bWriteToMail.TextButton = AGResources.StringSendCalibrationTableToEmail.ToUpper();
        bWriteToShareFile.TextButton = AGResources.StringShare.ToUpper();

        // Captured here on the UI thread so that continuations of the background file tasks can
        // show dialogs and navigate.
        TaskScheduler taskScheduler = TaskScheduler.FromCurrentSynchronizationContext();
        // The email address prompt is prefilled with the last address used, and that address is
        // stored again before saving. The table is saved as a zip, and the zip path from the save
        // result is passed to SendEmail.
        bWriteToMail.callback = () =>
        {
            if ((writeTareTable != null) && (writeTareTable.Length > 0))
            {
                ManagerUserDialogs.GetPromptConfigPassword(AGResources.StringEnterEmail, AGResources.StringSend, AGResources.StringCancel, SettingsClass.GetEMailTareTable(), InputType.EmailAddress, int.MaxValue, (promptResult) =>
                    {
                        if (promptResult.Ok)
                        {
                            SettingsClass.SaveEMailTareTable(promptResult.Text);
                            SaveTareTable(true, (resultTareSave) =>
                            {
                                if (!XamarinUtility.SendEmail(promptResult.Text, AGResources.StringCalibrationTable, resultTareSave.Message, string.Empty))
                                {
                                    ManagerUserDialogs.UserDialogsInstanceAlert(AGResources.StringNotSupported);
                                    App.LoggingService.Error("SendEmail: " + AGResources.StringNotSupported);
                                }
                            });
                        }
                    });
            }
            else
            {
                ManagerUserDialogs.UserDialogsInstanceAlert(AGResources.StringIncorrectCalibrationTable);
            }
        };
        // Shares the plain .txt file (no zip). The share result is checked back on the UI context,
        // and a failure is both shown and logged.
        bWriteToShareFile.callback = () =>
        {
            if ((writeTareTable != null) && (writeTareTable.Length > 0))
            {
                SaveTareTable(false, (resultTareSave) =>
                {
                    PrineraUtility.ShareFile(resultTareSave.Message, AGResources.StringCalibrationTable).ContinueWith(resShare =>
                    {
                        if (!resShare.Result.IsSuccess)
                        {
                            ManagerUserDialogs.UserDialogsInstanceAlert(resShare.Result.Message, AGResources.StringError);
                            App.LoggingService.Error("ShareFile: " + resShare.Result.Message);
                        }
                    }, taskScheduler);
                });
            }
            else
            {
                ManagerUserDialogs.UserDialogsInstanceAlert(AGResources.StringIncorrectCalibrationTable);
            }
        };
        bWriteToFile.callback = () =>
        {
            if ((writeTareTable != null) && (writeTareTable.Length > 0))
            {
                SaveTareTable(false, (resultTareSave) =>
                {
                    ManagerUserDialogs.UserDialogsInstanceAlert(AGResources.StringCalibrationTableSavedSuccessfully);
                });
            }
            else
            {
                ManagerUserDialogs.UserDialogsInstanceAlert(AGResources.StringIncorrectCalibrationTable);
            }
        };
        // Lists the saved .txt tables, then opens a popup showing them by their Name property.
        // Picking one parses it into readTareTable, and the page pops after the user dismisses the
        // success alert.
        bReadWithFile.callback = () =>
        {
            ReadListTareTable().ContinueWith(res =>
            {
                ResultListTare resLTT = res.Result;
                if (resLTT.IsError)
                {
                    ManagerUserDialogs.UserDialogsInstanceAlert(resLTT.Message, AGResources.StringError);
                }
                else
                {
                    if ((resLTT.iListFiles != null) && (resLTT.iListFiles.Count > 0))
                    {
                        SelectPopupList<DataFile> selectPopupList = new SelectPopupList<DataFile>(AGResources.StringListCalibrationTables, Colors.Black, resLTT.iListFiles, "Name", AGResources.StringCancel, null);
                        selectPopupList.resultItemSelect = (result) =>
                        {
                            ReadFileTareTable(result.Path).ContinueWith(resF =>
                            {
                                ResultFileTare resFT = resF.Result;
                                if (resFT.IsError)
                                {
                                    ManagerUserDialogs.UserDialogsInstanceAlert(resFT.Message, AGResources.StringError);
                                }
                                else
                                {
                                    // Replaces any table read earlier; the caller can read it
                                    // through the internal field after the page closes.
                                    readTareTable = resFT.array;
                                    ManagerUserDialogs.UserDialogsInstanceAlert(AGResources.StringCalibrationTableReadSuccessfully, string.Empty, new Action(() =>
                                    {
                                        Navigation.PopAsync();
                                    }));
                                }
                            }, taskScheduler);
                        };
                        // The returned task is not awaited, so the constructor callback returns
                        // while the popup is still open.
                        this.ShowPopupAsync(selectPopupList);
                    }
                    else
                    {
                        ManagerUserDialogs.UserDialogsInstanceAlert(AGResources.StringFilesNotFound);
                    }
                }
            }, taskScheduler);
        };
        // Asks for confirmation before starting the read from the device.
        bReadWithPrinera.callback = () =>
        {
            ManagerUserDialogs.GetConfirmConfig(AGResources.StringReadTareTableFromPrinera, AGResources.StringYes, AGResources.StringNo, (isRead) =>
            {
                if (isRead)
                {
                    StartReadFromDevice();
                }
            });
        };
        bWriteToPrinera.callback = () =>
        {
            StartWriteToDevice();
        };
    }

    /// <summary>
    /// Sets the button visibility from the caller's flags and subscribes to connection events;
    /// Dispose removes both handlers. The file and device actions all depend on the fields set
    /// here.
    /// </summary>
    internal void Init(BaseDeviceBle deviceBle, IndividualSensorSettings individualSensorSettings, TarePoint[] writeTareTable, bool IsReadWithFile, bool IsReadWithPrinera)
    {
        _deviceBle = deviceBle;
        _individualSensorSettings = individualSensorSettings;
        _tareTableConnectHandler = BluetoothService.GetTareTableConnectHandler(deviceBle);
        this.writeTareTable = writeTareTable;
        bReadWithFile.IsVisible = IsReadWithFile;
        bReadWithPrinera.IsVisible = IsReadWithPrinera;

        ManagerConnectEvent managerConnectEvent = BluetoothService.GetManagerConnectEvent(deviceBle);
        if (managerConnectEvent != null)
        {
            managerConnectEvent.UpdateTareTableDevice += UpdateTareTableDevice;
            managerConnectEvent.UpdateFormConfig += UpdateConfigForm;
        }
    }

    /// <summary>
    /// Drives the chunked device exchange and ignores replies while disconnected. A count reply
    /// allocates readTareTable and asks for points from index 0. Each block reply copies into
    /// readTareTable at startPoint and asks for the next index. For example, with 10 points, a
    /// 4-point block at 0 leads to a request at 4, and a final 2-point block at 8 reaches 10 and
    /// ends the read. Any other operation is treated as a write acknowledgement.
    /// </summary>
    void UpdateTareTableDevice(object sender, UpdateTareTableDeviceEventArgs e)
    {
        if (_isConnect)
        {
            TareTableDeviceResult tareTableDevice = e.TareTableDevice;
            if (tareTableDevice.eLoaderCmd == PrineraConsts.ELoaderCmd.lcOk)
            {
                if (tareTableDevice.TypeOperation == TypeOperationTareTableDevice.ReadCountPoints)
                {
                    // The request is issued before the array is allocated; the block reply arrives
                    // later through this same handler.
                    _tareTableConnectHandler?.ReadTareTableDevice(0);
                    readTareTable = new TarePoint[tareTableDevice.countPoint];
                }
                else if (tareTableDevice.TypeOperation == TypeOperationTareTableDevice.ReadBlockPoints)
                {
                    uint index = tareTableDevice.startPoint;
                    // Throws if a block goes past the count reported earlier, because the array
                    // was sized from that count.
                    Array.Copy(tareTableDevice.arrayPoint, 0, readTareTable, index, tareTableDevice.arrayPoint.Length);
                    index += (uint)tareTableDevice.arrayPoint.Length;
                    if (readTareTable.Length == index)
                    {
                        ManagerUserDialogs.UserDialogsInstanceAlert(AGResources.StringCalibrationTableReadSuccessfully, string.Empty, new Action(() =>
                        {
                            Navigation.PopAsync();
                        }));
                        vwLoading.IsVisible = false;
                    }
                    else
                    {
                        _tareTableConnectHandler?.ReadTareTableDevice(index);
                    }
                }
                else
                {
                    // Next write position is the acknowledged start plus the acknowledged count.
                    // For example, with 5 points, an ack for start 2 and count 1 gives 3, which
                    // leaves 2 points, so one point is sent at index 3.
                    uint startIndex = tareTableDevice.startPoint + tareTableDevice.countPoint;
                    if (this.writeTareTable.Length == startIndex)
                    {
                        ManagerUserDialogs.UserDialogsInstanceAlert(AGResources.StringCalibrationTableSavedSuccessfully);
                        vwLoading.IsVisible = false;
                    }
                    else
                    {
                        uint countPointWrite = (uint)(this.writeTareTable.Length - startIndex);
                        countPointWrite = countPointWrite > SIZE_SEGMENT ? SIZE_SEGMENT : countPointWrite;
                        _tareTableConnectHandler?.WriteTareTableDevice(_individualSensorSettings.password, this.writeTareTable, startIndex, countPointWrite);
                    }
                }
            }
            else
            {
                // Any command result other than lcOk stops the exchange: the loading overlay is
                // hidden and the mode is logged in hex.
                ManagerUserDialogs.UserDialogsInstanceAlert(tareTableDevice.eLoaderCmd.ToString(), AGResources.StringError);
                App.LoggingService.Error(string.Format("tareTableDevice.eLoaderCmd [{0:X}]: {1}", tareTableDevice.modeReadWrite, tareTableDevice.eLoaderCmd.ToString()));
                if (tareTableDevice.modeReadWrite == 248)
                {
                    readTareTable = null;
                }
                vwLoading.IsVisible = false;
            }
        }
    }

    /// <summary>
    /// Tracks the connection state that gates UpdateTareTableDevice. On disconnect it shows a
    /// waiting overlay and drops any partly read table.
    /// </summary>
    void UpdateConfigForm(object sender, UpdateConnectEventArgs e)
    {
        _isConnect = e.IsConnect;
        if (_isConnect)
        {
            vwLoading.IsVisible = false;
        }
        else
        {
            vwLoading.SetActivityIndicator(AGResources.StringConnectToPRINERA, TypeActivityIndicator.Waiting);
            vwLoading.IsVisible = true;
            readTareTable = null;
        }
    }

    /// <summary>
    /// Wraps the file save with a generated name. Errors are shown and logged, and the callback
    /// runs only on success, with Message holding the saved path. The scheduler is taken at call
    /// time, so this must be called from the UI thread, as the button callbacks are.
    /// </summary>
    void SaveTareTable(bool addToZip, Action<ResultTareSave> aSuccessfullySave)
    {
        SaveTareTable(GetNameFile(), writeTareTable, _individualSensorSettings, addToZip).ContinueWith(res =>
        {
            ResultTareSave resTTS = res.Result;
            if (resTTS.IsError)
            {
                ManagerUserDialogs.UserDialogsInstanceAlert(resTTS.Message, AGResources.StringError);
                App.LoggingService.Error("SaveTareTable: " + resTTS.Message);
            }
            else
            {
                aSuccessfullySave?.Invoke(resTTS);
            }
        }, TaskScheduler.FromCurrentSynchronizationContext());
    }
    /// <summary>
    /// Builds the file text: header lines only for non-empty vehicle fields, in a fixed order, then
    /// one line per point from TarePoint.ToString. Lines are joined by CRLF with no trailing
    /// newline. For example, a model "A", no other fields and 2 points give
    /// "[MODEL]=A\r\np0\r\np1". Failures come back as an error result with the exception message
    /// instead of being thrown.
    /// </summary>
    Task<ResultTareSave> SaveTareTable(string NameFile, TarePoint[] table, IndividualSensorSettings individual, bool addToZip)
    {
        return Task<ResultTareSave>.Factory.StartNew(() =>
        {
            try
            {
                string dirPath = CrossPlatformWorker.CurrentManagerFileSystem.LocalStoragePath;
                // Same folder that ReadListTareTable lists, so saved tables show up there.
                dirPath = Path.Combine(dirPath, "PRINERATool", "CalibrationTables");
                if (!Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                }

                string fullFile = Path.Combine(dirPath, NameFile);
                string content = string.Empty;
                if (!string.IsNullOrEmpty(individual.vehicleModel))
                {
                    content += VEHICLE_MODEL + individual.vehicleModel;
                }
                if (!string.IsNullOrEmpty(individual.vehicleNumber))
                {
                    if (string.IsNullOrEmpty(content))
                    {
                        content += VEHICLE_NUMBER + individual.vehicleNumber;
                    }
                    else
                    {
                        content += NEW_LINE + VEHICLE_NUMBER + individual.vehicleNumber;
                    }
                }
                if (!string.IsNullOrEmpty(individual.tank))
                {
                    if (string.IsNullOrEmpty(content))
                    {
                        content += VEHICLE_TANK + individual.tank;
                    }
                    else
                    {
                        content += NEW_LINE + VEHICLE_TANK + individual.tank;
                    }
                }
                if (!string.IsNullOrEmpty(individual.comments))
                {
                    if (string.IsNullOrEmpty(content))
                    {
                        content += VEHICLE_COMMENTS + individual.comments;
                    }
                    else
                    {
                        content += NEW_LINE + VEHICLE_COMMENTS + individual.comments;
                    }
                }
                for (int i = 0; i < table.Length; i++)
                {
                    if (string.IsNullOrEmpty(content))
                    {
                        content += table[i].ToString();
                    }
                    else
                    {
                        content += NEW_LINE + table[i].ToString();
                    }
                }
                // Overwrites an existing file of the same name. The name depends only on the date,
                // the device and the value type.
                File.WriteAllText(fullFile, content);

                if (addToZip)
                {
                    // Deletes every zip already in the folder first, so the folder holds at most
                    // the zip just created.
                    string[] files = Directory.GetFiles(dirPath, "*.zip");
                    if (files != null)
                    {
                        for (int i = 0; i < files.Length; i++)
                        {
                            File.Delete(files[i]);
                        }
                    }

                    string zipFile = Path.ChangeExtension(fullFile, ".zip");
                    // The zip shares the text file's base name and holds that file as its single
                    // entry. The returned path then points at the zip.
                    using (var archive = ZipFile.Open(zipFile, ZipArchiveMode.Create))
                    {
                        FileInfo file = new FileInfo(fullFile);
                        archive.CreateEntryFromFile(file.FullName, file.Name);
                    }
                    fullFile = zipFile;
                }
                return new ResultTareSave() { IsError = false, Message = fullFile };
            }
            catch (Exception ex)
            {
                return new ResultTareSave() { IsError = true, Message = ex.Message };
            }
        });
    }
    /// <summary>
    /// Lists only .txt files. A missing folder is created, so the result is an empty list rather
    /// than an error.
    /// </summary>
    Task<ResultListTare> ReadListTareTable()
    {
        return Task<ResultListTare>.Factory.StartNew(() =>
        {
            try
            {
                string dirPath = CrossPlatformWorker.CurrentManagerFileSystem.LocalStoragePath;
                dirPath = Path.Combine(dirPath, "PRINERATool", "CalibrationTables");
                if (!Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                }

                string[] files = Directory.GetFiles(dirPath, "*.txt");
                IList<DataFile> iListFiles;
                if ((files != null) && (files.Length > 0))
                {
                    iListFiles = new List<DataFile>(files.Length);
                    for (int i = 0; i < files.Length; i++)
                    {
                        iListFiles.Add(new DataFile(files[i]));
                    }
                }
                else
                {
                    iListFiles = new List<DataFile>();
                }

                return new ResultListTare() { IsError = false, Message = dirPath, iListFiles = iListFiles };
            }
            catch (Exception ex)
            {
                return new ResultListTare() { IsError = true, Message = ex.Message };
            }
        });
    }

    /// <summary>
    /// Parses a saved table. Blank lines and lines that are not header tags must hold a litres
    /// value, then a tab, then a ushort. float.Parse uses the current culture. Any malformed line
    /// makes the whole load return an error.
    /// </summary>
    Task<ResultFileTare> ReadFileTareTable(string fullFilePath)
    {
        return Task<ResultFileTare>.Factory.StartNew(() =>
        {
            try
            {
                // The value type comes from the file name: "_frq" in any case means frequency,
                // otherwise ADC. This matches the suffix GetNameFile writes.
                TypeValueTableTare typeValue = Path.GetFileName(fullFilePath).ToLower().Contains("_frq") ? TypeValueTableTare.Frequency : TypeValueTableTare.ADC;
                string[] lines = File.ReadAllText(fullFilePath).Replace(NEW_LINE, "\n").Split('\n');
                List<TarePoint> array = new List<TarePoint>(lines.Length);
                for (int i = 0; i < lines.Length; i++)
                {
                    string line = lines[i].Trim();
                    if (!line.StartsWith(VEHICLE_MODEL) && !line.StartsWith(VEHICLE_NUMBER) && !line.StartsWith(VEHICLE_TANK) && !line.StartsWith(VEHICLE_COMMENTS))
                    {
                        string[] items = line.Split('\t');
                        TarePoint tarePoint = new TarePoint();
                        // Points are numbered by their position among the data lines, starting at
                        // 0 and cast to byte.
                        tarePoint.number = (byte)(array.Count);
                        tarePoint.litrs = float.Parse(items[0]);
                        if (typeValue == TypeValueTableTare.Frequency)
                        {
                            tarePoint.freq = ushort.Parse(items[1]);
                        }
                        else
                        {
                            tarePoint.parrets = ushort.Parse(items[1]);
                        }
                        tarePoint.typeValueTableTare = typeValue;
                        array.Add(tarePoint);
                    }
                }
                return new ResultFileTare() { array = array.ToArray() };
            }
            catch (Exception ex)
            {
                return new ResultFileTare() { IsError = true, Message = ex.Message };
            }
        });
    }

    /// <summary>
    /// Builds a name from the current date as yyyy.MM.dd, the device's NameLLS and a suffix chosen
    /// by the first point's type. It needs a non-empty writeTareTable, which every caller checks
    /// first.
    /// </summary>
    string GetNameFile()
    {
        TypeValueTableTare type = writeTareTable[0].typeValueTableTare;
        return DateTime.Now.ToString("yyyy.MM.dd") + "_" + _deviceBle.NameLLS + (type == TypeValueTableTare.ADC ? "_ADC.txt" : "_FRQ.txt");
    }

    /// <summary>
    /// Allowed only when one of the two firmware checks passes. It shows the overlay and asks for
    /// the point count; the rest of the read continues in UpdateTareTableDevice.
    /// </summary>
    void StartReadFromDevice()
    {
        if (_individualSensorSettings.CheckFW(PrineraConsts.TypePrefixFw.PRINERA, 152) ||
            _individualSensorSettings.CheckFW(PrineraConsts.TypePrefixFw.AGLS, PrineraConsts.TypePrefixFw.LSWL))
        {
            vwLoading.SetActivityIndicator(AGResources.StringUpdate, TypeActivityIndicator.Waiting);
            vwLoading.IsVisible = true;
            _tareTableConnectHandler?.ReadCountTareTableDevice();
        }
        else
        {
            ManagerUserDialogs.UserDialogsInstanceAlert(AGResources.StringNotSupportedCurrentFirmware, AGResources.StringError);
        }
    }

    /// <summary>
    /// Writing needs more than one point, while the file actions accept one, and at most
    /// MAX_COUNT_POINTS_TARE_TABLE_DEVICE points. The first chunk starts at index 0, and the
    /// acknowledgements in UpdateTareTableDevice send the rest.
    /// </summary>
    void StartWriteToDevice()
    {
        if (_individualSensorSettings.CheckFW(PrineraConsts.TypePrefixFw.PRINERA, 152) ||
            _individualSensorSettings.CheckFW(PrineraConsts.TypePrefixFw.AGLS, PrineraConsts.TypePrefixFw.LSWL))
        {
            if ((writeTareTable != null) && (writeTareTable.Length > 1))
            {
                if (writeTareTable.Length > MAX_COUNT_POINTS_TARE_TABLE_DEVICE)
                {
                    ManagerUserDialogs.UserDialogsInstanceAlert(AGResources.String100PointsCannotWritten, AGResources.StringError);
                }
                else
                {
                    vwLoading.SetActivityIndicator(AGResources.StringUpdate, TypeActivityIndicator.Waiting);
                    vwLoading.IsVisible = true;
                    _tareTableConnectHandler?.WriteTareTableDevice(_individualSensorSettings.password, writeTareTable, 0, (uint)((writeTareTable.Length > SIZE_SEGMENT) ? SIZE_SEGMENT : writeTareTable.Length));                    
                }
            }
            else
            {
                ManagerUserDialogs.UserDialogsInstanceAlert(AGResources.StringIncorrectCalibrationTable, AGResources.StringError);
            }
        }
        else
        {
            ManagerUserDialogs.UserDialogsInstanceAlert(AGResources.StringNotSupportedCurrentFirmware, AGResources.StringError);
        }
    }

    /// <summary>
    /// The _disposable flag makes repeated calls do nothing. Only the event handlers added in Init
    /// are removed.
    /// </summary>
    public override void Dispose()
    {
        if (!_disposable)
        {
            _disposable = true;
            ManagerConnectEvent managerConnectEvent = BluetoothService.GetManagerConnectEvent(_deviceBle);
            if (managerConnectEvent != null)
            {
                managerConnectEvent.UpdateTareTableDevice -= UpdateTareTableDevice;
                managerConnectEvent.UpdateFormConfig -= UpdateConfigForm;
            }
        }
    }
}
