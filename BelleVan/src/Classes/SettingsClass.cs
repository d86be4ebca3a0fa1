/*
 * Stores each setting as a JSON string under its key inside an outer JSON dictionary, so a value
 * is serialized twice. Get and Save convert values with Newtonsoft.Json. Every call reloads the
 * whole file, and every save writes the whole dictionary back. One static lock covers reads and
 * read-modify-write cycles within the process. Sensor settings differ: AllIndividualSensorSettings
 * makes its own string for its key.
 */
using JalroLio;
using JalroLio.DevicesParam;
using MauiLibrary;
using Newtonsoft.Json;

namespace BelleVan.Classes
{
    /// <summary>
    /// The app's saved settings. They live in one JSON file (name to value) in the app's files
    /// folder that the platform file-system service gives; each call reads or rewrites that file.
    /// </summary>
    internal static class SettingsClass
    {
        /// <summary>
        /// Placed directly in LocalStoragePath; Write creates the folder if it is missing.
        /// </summary>
        internal const string FILE_NAME = "settings.json";

        /// <summary>
        /// Guards the load-modify-write of each save, so two concurrent saves in this process
        /// cannot drop each other's key.
        /// </summary>
        private static readonly object _lock = new object();

        private static string FilePath =>
            Path.Combine(CrossPlatformWorker.CurrentManagerFileSystem.LocalStoragePath, FILE_NAME);

        /// <summary>
        /// A missing file or a file holding JSON null gives an empty dictionary; malformed JSON
        /// throws from JsonConvert.
        /// </summary>
        private static Dictionary<string, string> Load()
        {
            string path = FilePath;
            if (!File.Exists(path)) { return new Dictionary<string, string>(); }
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>();
        }

        /// <summary>
        /// Example: a stored "true" under ShowDialogPassword comes back as true. A missing key
        /// returns defaultValue, which the caller evaluates on every call.
        /// </summary>
        private static T Get<T>(string key, T defaultValue)
        {
            lock (_lock)
            {
                return Load().TryGetValue(key, out string json) ? JsonConvert.DeserializeObject<T>(json) : defaultValue;
            }
        }

        private static void Save<T>(string key, T value)
        {
            lock (_lock)
            {
                // Reading inside the lock keeps every other key as it is on disk; only this key is
                // replaced.
                var values = Load();
                values[key] = JsonConvert.SerializeObject(value);
                Write(values);
            }
        }

        private static void Write(Dictionary<string, string> values)
        {
            string path = FilePath;
            // Resolving to a full path first gives GetDirectoryName a real folder even when
            // LocalStoragePath is empty.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            // Replaces the whole file; Indented affects only the layout.
            File.WriteAllText(path, JsonConvert.SerializeObject(values, Formatting.Indented));
        }

        #region Sensors (by name)
        internal static AllIndividualSensorSettings GetIndividualSensorSettings()
        {
            lock (_lock)
            {
                // A missing key passes null to FromJsonString.
                return AllIndividualSensorSettings.FromJsonString(Load().GetValueOrDefault(nameof(AllIndividualSensorSettings)));
            }
        }

        internal static IndividualSensorSettings GetIndividualSensorSettings(string name)
        {
            // Loads the whole file and collection, then looks up one name.
            return GetIndividualSensorSettings().Get(name);
        }

        internal static void SaveIndividualSensorSettings(string name, IndividualSensorSettings individualSensorSettings)
        {
            lock (_lock)
            {
                // This call takes _lock again on the same thread; C# lock is reentrant, so it does
                // not deadlock.
                var all = GetIndividualSensorSettings();
                all.AddEdit(name, individualSensorSettings);
                var values = Load();
                values[nameof(AllIndividualSensorSettings)] = all.ToJsonString();
                Write(values);
            }
        }
        #endregion

        internal static bool GetShowDialogPassword() => Get("ShowDialogPassword", false);
        internal static void SaveShowDialogPassword(bool show) => Save("ShowDialogPassword", show);

        /// <summary>
        /// Newtonsoft writes enums as their number by default, so TypeDevicesList is stored as an
        /// integer.
        /// </summary>
        internal static TypeDevicesList GetTypeDevicesList() => Get("TypeDevicesList", TypeDevicesList.DeviceAll);
        internal static void SaveTypeDevicesList(TypeDevicesList typeDevicesList) => Save("TypeDevicesList", typeDevicesList);

        /// <summary>
        /// True lets the screen lock while the app is open (IManagerScreenBright.SleepScreen).
        /// </summary>
        internal static bool GetScreenBrightControl() => Get("ScreenBrightControl", true);
        internal static void SaveScreenBrightControl(bool value) => Save("ScreenBrightControl", value);

        internal static bool GetCheckBatteryOptimization() => Get("CheckBatteryOptimization", true);
        internal static void SetCheckBatteryOptimization(bool value) => Save("CheckBatteryOptimization", value);

        #region Tare
        /// <summary>
        /// Tare parameters are stored as nested JSON objects; each default is a new instance, so
        /// callers can change what they get.
        /// </summary>
        internal static AutoTareParam GetAutoTareParam() => Get("AutoTareParam", new AutoTareParam());
        internal static void SaveAutoTareParam(AutoTareParam autoTareParam) => Save("AutoTareParam", autoTareParam);

        internal static ManualTareParam GetManualTareParam() => Get("ManualTareParam", new ManualTareParam());
        internal static void SaveManualTareParam(ManualTareParam manualTareParam) => Save("ManualTareParam", manualTareParam);

        internal static ManualTareBackup GetManualTareBackup() => Get("ManualTareBackup", new ManualTareBackup());
        internal static void SaveManualTareBackup(ManualTareBackup manualTareBackup) => Save("ManualTareBackup", manualTareBackup);

        /// <summary>
        /// An empty string is returned until an address has been saved.
        /// </summary>
        internal static string GetEMailTareTable() => Get("EMailTareTable", string.Empty);
        internal static void SaveEMailTareTable(string eMail) => Save("EMailTareTable", eMail);

        /// <summary>
        /// Sound indexes of SoundManager.arraySound; -1 is no sound.
        /// </summary>
        internal static int GetSoundAddRowManualTare() => Get("SoundAddRowManualTare", -1);
        internal static void SaveSoundAddRowManualTare(int index) => Save("SoundAddRowManualTare", index);

        /// <summary>
        /// Same -1 default as the manual-tare sound.
        /// </summary>
        internal static int GetSoundFinishAutoTare() => Get("SoundFinishAutoTare", -1);
        internal static void SaveSoundFinishAutoTare(int index) => Save("SoundFinishAutoTare", index);
        #endregion
    }
}
