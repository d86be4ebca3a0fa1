/*
 * Static helpers shared across the app: a short toast, sending the log file by email, sharing a
 * file through the platform share sheet, choosing a free 485 address for a new or edited sensor,
 * and password rule checks. ShareFile and SendLogsToEmail turn failures into a result object or an
 * alert instead of throwing. GetAddress485 first gathers every occupied address from the receiver
 * settings and the device list, then searches that list for a free address.
 * CheckValidPasswordParam layers localized messages over the enum result of CheckValidPassword.
 */
using BelleVan.Dependency;
using BelleVan.Platforms;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MauiLibrary;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using JalroLio;
using Microsoft.Maui.ApplicationModel.DataTransfer;

namespace BelleVan.Classes
{
    internal class PrineraUtility
    {
        #region низкоуровневые устройства
        // Подсоединение к AMG или другого низкоуровневого устройства
        /// <summary>
        /// Подсоединение к AMG или другого низкоуровневого устройства
        /// </summary>
        internal const TypeActivityIndicator TYPE_ACTIVITY_DWL = TypeActivityIndicator.CLASSIC;
        #endregion

        #region BLE
        internal const TypeActivityIndicator TYPE_ACTIVITY_BLE = TypeActivityIndicator.BLE;
        #endregion

        #region разное
        internal static string SPACE_STR = " ";
        #endregion

        internal static void ShowToast(string message)
        {
            // Uses the CommunityToolkit short duration with text size 14; Show is not awaited, so
            // the call returns at once.
            Toast.Make(message, ToastDuration.Short, 14).Show();
        }
        /// <summary>
        /// Sends the platform log file with a subject naming the tool and the current platform; any
        /// exception from sending ends in a localized "not supported" alert.
        /// </summary>
        internal static void SendLogsToEmail()
        {
            IBasePlatformPrinera f = new PlatformPrinera();
            try
            {
                XamarinUtility.SendEmail("support@vendor.example", $"USP Tool {Microsoft.Maui.Devices.DeviceInfo.Platform}", f.GetLogsFile(), string.Empty);
            }
            catch
            {
                ManagerUserDialogs.UserDialogsInstanceAlert
                        (BelleVan.Resources.Strings.AGResources.StringNotSupported, BelleVan.Resources.Strings.AGResources.StringError);
            }
        }

        #region Share File
        internal static async Task<ShareFileResult> ShareFile(string fullPath, string title)
        {
            try
            {
                // An empty path is thrown and caught below, so callers get a failed result
                // carrying the exception message rather than an exception.
                if (string.IsNullOrEmpty(fullPath))
                {
                    throw new ArgumentNullException(nameof(fullPath));
                }
                await Share.RequestAsync(new ShareFileRequest
                {
                    Title = title,
                    File = new ShareFile(fullPath)
                });
                return new ShareFileResult(true);
            }
            catch (Exception e)
            { return new ShareFileResult(string.IsNullOrEmpty(e.Message) ? "Error by Share File" : e.Message, false); }
        }
        #endregion

        #region Address
        /// <summary>
        /// Возвращает свободный адрес для регистрации нового датчика.
        /// Учитывает адреса дочерних модулей хаба.
        /// </summary>
        /// <param name="addAll">Будут учтены все адреса 485, в том числе для дочерних модулей хаба (LSWL, AMWL). Иначе только 485-текущего устройства</param>
        /// <param name="editAddrParam">Адрес редактируемого объекта. Для него не идёт проверка.</param>
        /// <returns>Результат выполнения Адрес свободен или найден. Адрес датчика или маркера.</returns>

        internal static (bool, byte) GetAddress485(IndividualSensorSettings individualSensorSettings,
                    bool addAll, List<DeviceItemInReceiver> listAllDevices, PrineraConsts.TypePrefixFw typeAddSensor,
            FilterAddressParam editAddrParam, FilterAddressParam excludeAddrParam, bool addExtendedAddr, bool checkExtendedAddr)
        {
            // Occupied-address list; 0xFF is always in it, so it is never returned as free, and it
            // also blocks 254 when checkExtendedAddr needs the next address free.
            List<byte> listAddr = new List<byte> { 0xFF };
            // excludeAddrParam drops every entry at its address, the marker address included, so
            // that address can come back as free.
            if (excludeAddrParam == null || individualSensorSettings.ReceiverAddressMarkers != excludeAddrParam.Address)
            { listAddr.Add(individualSensorSettings.ReceiverAddressMarkers); }

            // Existing LSWL items count unless a LSWL is being added without addAll; the AMWL
            // block below follows the same rule for AMWL.
            if (addAll || typeAddSensor != PrineraConsts.TypePrefixFw.LSWL)
                for (int i = 0; i < individualSensorSettings.LswlItemsInReceiver.Count; i++)
                {
                    DeviceItemInReceiver item = individualSensorSettings.LswlItemsInReceiver[i];
                    if (excludeAddrParam == null || item.Address != excludeAddrParam.Address)
                    {
                        listAddr.Add(item.Address);
                        // Extended-format items, or all items when addExtendedAddr is set, also
                        // occupy the next address; for address 255 the byte cast wraps to 0.
                        if (addExtendedAddr || item.FormatLlsExtended) { listAddr.Add((byte)(item.Address + 1)); }
                    }
                }
            if (addAll || typeAddSensor != PrineraConsts.TypePrefixFw.AMWL)
                for (int i = 0; i < individualSensorSettings.AmwlItemsInReceiver.Count; i++)
                {
                    DeviceItemInReceiver item = individualSensorSettings.AmwlItemsInReceiver[i];
                    if (excludeAddrParam == null || item.Address != excludeAddrParam.Address)
                    {
                        listAddr.Add(item.Address);
                        if (addExtendedAddr || item.FormatLlsExtended) { listAddr.Add((byte)(item.Address + 1)); }
                    }
                }
            // Devices of the same prefix type as the one being added are skipped; all others, less
            // the excluded address, count. Duplicate entries are harmless because only Contains is
            // used.
            for (int i = 0; i < listAllDevices.Count; i++)
            {
                DeviceItemInReceiver item = listAllDevices[i];
                if (item.TypePrefixFw != typeAddSensor)
                {
                    if (excludeAddrParam == null || item.Address != excludeAddrParam.Address)
                    {
                        listAddr.Add(item.Address);
                        if (addExtendedAddr || item.FormatLlsExtended) { listAddr.Add((byte)(item.Address + 1)); }
                    }
                }
            }

            if (editAddrParam == null)
            {
                // Returns the lowest free address from 1 to 254; e.g. with 1, 2 and 3 occupied it
                // gives 4, and with checkExtendedAddr it also needs 5 free, otherwise it moves on.
                for (byte addrAll = 1; addrAll < 255; addrAll++)
                {
                    if (!listAddr.Contains(addrAll))
                    {
                        if (checkExtendedAddr)
                        {
                            if (!listAddr.Contains((byte)(addrAll + 1))) { return (true, addrAll); }
                        }
                        else { return (true, addrAll); }
                    }
                }
            }
            else
            {
                // When editing, only the editing address is tested; no other address is offered if
                // it is taken.
                byte editingAddress = editAddrParam.Address;
                if (!listAddr.Contains(editingAddress))
                {
                    if (checkExtendedAddr)
                    {
                        if (!listAddr.Contains((byte)(editingAddress + 1))) { return (true, editingAddress); }
                    }
                    else { return (true, editingAddress); }
                }
            }

            // Failure is signalled by false with 0xFF, the address that is always occupied.
            return (false, 0xFF);
        }
        #endregion

        #region BoolToIntString
        internal static string BoolToIntString(bool value)
        {
            return !value ? "0" : "1";
        }
        #endregion
        #region CheckValidPassword
        /// <summary>
        /// Проверяет пароль
        /// </summary>
        /// <param name="password">пароль</param>
        /// <param name="serialNumber">Серийный номер</param>
        /// <returns></returns>
        internal static ResultCheckValidPassword CheckValidPassword
            (string password, string serialNumber)
        {
            // Checks run in order: null, empty or under 8 characters first, then a fixed test
            // literal, then equality with the serial number; e.g. serial 12345678 used as password
            // passes the length check and is rejected by the serial check.
            if (String.IsNullOrEmpty(password) || password.Length < 8) { return ResultCheckValidPassword.ShortPassword; }
            else if (password == "testtest") { return ResultCheckValidPassword.TesttestPassword; }
            else if (password == serialNumber) { return ResultCheckValidPassword.SerialNumberPassword; }
            return ResultCheckValidPassword.Ok;
        }
        internal static ResultCheckPasswordParam CheckValidPasswordParam
            (string password, string serialNumber)
        {
            // Maps each rejection to a localized message; any result not listed falls back to the
            // enum name.
            var result = CheckValidPassword(password, serialNumber);
            if (result == ResultCheckValidPassword.Ok) { return new ResultCheckPasswordParam(true, string.Empty); }
            else if (result == ResultCheckValidPassword.ShortPassword)
            { return new ResultCheckPasswordParam(false, BelleVan.Resources.Strings.AGResources.StringShortPassword); }
            else if (result == ResultCheckValidPassword.TesttestPassword)
            { return new ResultCheckPasswordParam(false, BelleVan.Resources.Strings.AGResources.StringTesttestPasswordCannotBeUsed); }
            else if (result == ResultCheckValidPassword.SerialNumberPassword)
            { return new ResultCheckPasswordParam(false, BelleVan.Resources.Strings.AGResources.StringSerialNumberCannotUsedPassword); }
            else { return new ResultCheckPasswordParam(false, result.ToString()); }
        }
        #endregion
    }
}
