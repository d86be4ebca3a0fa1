/*
 * Keeps per-sensor settings in a JSON-persisted collection that is capped in insertion order, and
 * checks fuel level readings against them. AllIndividualSensorSettings maps a name to an
 * IndividualSensorSettings. That object holds firmware info filled from device parameters,
 * user-editable vehicle data, item lists, and optional threshold, signaling and averaging objects.
 * Firmware and flag fields are marked JsonIgnore, so they must be filled again through
 * InitDeviceHardwareInfo after loading. The threshold and signaling classes are stateful
 * detectors: each fires once when its condition is met, then stays silent until it is re-armed,
 * either by later readings or by a settings change.
 */
using JalroLio.DeviceFlags;
using Newtonsoft.Json;
using PrineraConsts;

namespace JalroLio
{
    public class AllIndividualSensorSettings
    {
        /// <summary>
        /// Settings by name. keyDictionarys lists the same names in order of first addition and
        /// must stay in step with this map for eviction to work.
        /// </summary>
        public Dictionary<String, IndividualSensorSettings> dictionarySettings = new();
        public List<String> keyDictionarys = new();

        public void AddEdit(String name, IndividualSensorSettings individualSensorSettings)
        {
            if (dictionarySettings.ContainsKey(name))
                dictionarySettings[name] = individualSensorSettings;
            else
            {
                // Eviction happens only when adding a new name while more than 30 entries exist,
                // so the collection holds at most 31: at 31, the oldest is dropped and the new one
                // added. Replacing an existing name does not move it in the order.
                if (dictionarySettings.Count > 30)
                {
                    String oldestKey = keyDictionarys[0];
                    keyDictionarys.RemoveAt(0);
                    dictionarySettings.Remove(oldestKey);
                }

                dictionarySettings.Add(name, individualSensorSettings);
                keyDictionarys.Add(name);
            }
        }

        /// <summary>
        /// An unknown name yields a fresh default instance that is not stored; call AddEdit to keep
        /// changes made to it.
        /// </summary>
        public IndividualSensorSettings Get(string name)
        {
            if (!dictionarySettings.TryGetValue(name, out var value))
                value = new IndividualSensorSettings();
            return value;
        }

        public static AllIndividualSensorSettings FromJsonString(String jsonString)
        {
            // Blank or whitespace input gives an empty collection instead of a deserialization
            // error.
            if (String.IsNullOrWhiteSpace(jsonString))
                return new AllIndividualSensorSettings();
            return JsonConvert.DeserializeObject<AllIndividualSensorSettings>(jsonString);
        }
        public String ToJsonString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class IndividualSensorSettings
    {
        /// <summary>
        /// Ignored fields are not saved, so firmware, mode and flag values must come from the
        /// device again through InitDeviceHardwareInfo.
        /// </summary>
        [JsonIgnore]
        public int numberFW = -1;

        public string pin = String.Empty;
        [JsonIgnore]
        public TypePrefixFw prefixFW;
        [JsonIgnore]
        public byte outFreqMode;
        [JsonIgnore]
        public byte ReceiverAddressMarkers;
        [JsonIgnore]
        public DeviceFlagsBase DeviceFlags;

        public List<DeviceItemInReceiver> LswlItemsInReceiver = new();
        public List<DeviceItemInReceiver> AmwlItemsInReceiver = new();
        public List<MarkerItemInReceiver> MkwlItemsInReceiver = new();

        public MonitorDesignTheme designTheme;

        public string password = "testtest";
        public string vehicleModel = String.Empty;
        public string vehicleNumber = String.Empty;
        public string tank = String.Empty;
        public string comments = String.Empty;


        public SensorFuelLevelThreshold sensorFuelLevelThreshold1;
        public SensorFuelLevelThreshold sensorFuelLevelThreshold2;
        public SensorFuelLevelSignaling sensorFuelLevelSignaling;
        public SensorFuelLevelAveraging sensorFuelLevelAveraging;

        public bool isDrawLevelAdc = true;
        public bool isDrawTemperature = true;

        /// <summary>
        /// With averaging configured, calculate=true feeds the current level and tank size into it
        /// before the stored average is read, while false returns the last computed average.
        /// Without averaging, the raw level percent is returned.
        /// </summary>
        public float GetAveragingPercent(Devices.DeviceLls deviceLls, bool calculate)
        {
            if (sensorFuelLevelAveraging != null)
            {
                if(calculate)
                    sensorFuelLevelAveraging.AveragingPercent(deviceLls.LevelPercent, deviceLls.TankMax);
                return sensorFuelLevelAveraging.averagingPercent;
            }
            return deviceLls.LevelPercent;
        }

        /// <summary>
        /// Compares the stored firmware prefix and number with the given ones through the shared
        /// config rule. The single-prefix overload ignores the number, and the params overload
        /// returns false for an empty list.
        /// </summary>
        public bool CheckFW(TypePrefixFw prefix, int number)
        {
            return PRINERAConfigConst.CheckFW(prefixFW, numberFW, prefix, number);
        }

        public bool CheckFW(TypePrefixFw prefix)
        {
            return prefixFW == prefix;
        }
        public bool CheckFW(params TypePrefixFw[] prefixs)
        {
            for (int i = 0; i < prefixs.Length; i++)
                if (prefixs[i] == prefixFW)
                    return true;
            return false;
        }

        /// <summary>
        /// numberFW packs major*100+minor, so 1234 prints as the prefix name followed by -12.34.
        /// </summary>
        public String GetStringNumberFW()
        {
            return String.Format("{0}-{1:d2}.{2:d2}", prefixFW.ToString(), numberFW / 100, numberFW % 100);
        }

        public bool SetNewPassword(DeviceBaseParam lastDeviceBaseParam)
        {
            // The password is taken only when the device parameters mark GetSetPass as updated.
            if (lastDeviceBaseParam.NeedUpdateContains((byte)EParamCommonWrite.GetSetPass))
            {
                password = lastDeviceBaseParam.NewPassStr;
                return true;
            }
            return false;
        }
        public bool SetNewPin(DeviceBaseParam lastDeviceBaseParam)
        {
            // The PIN is taken only when GetSetPin is marked as updated. A decode failure leaves the
            // old PIN and returns false.
            if (lastDeviceBaseParam.NeedUpdateContains((byte)EParamCommonWrite.GetSetPin))
            {
                try
                {
                    pin = System.Text.Encoding.UTF8.GetString(lastDeviceBaseParam.pin);
                    return true;
                }
                catch { return false; }
            }
            return false;
        }
        public void InitDeviceHardwareInfo(DeviceBaseParam deviceBaseParam)
        {
            numberFW = deviceBaseParam.numberFW;
            // prefixFW is set before DeviceFlags because GetDeviceFlags picks the flags type from
            // that prefix.
            prefixFW = deviceBaseParam.prefixFW;   
            DeviceFlags = DeviceFlagsBase.GetDeviceFlags(prefixFW, deviceBaseParam.devFlags);
        }
    }


    /// <summary>
    /// Fires once when the level crosses levelPercent in the chosen direction, and re-arms only
    /// after the level moves FILTER_PERCENT points back, so small swings around the level do not
    /// repeat the alert.
    /// </summary>
    public class SensorFuelLevelThreshold
    {
        public ShowThreshold showThreshold;
        public int idxIcon;
        public int idxSound = -1;
        public int levelPercent = 10;

        const int FILTER_PERCENT = 5;

        bool IsNewEvent = true;

        /// <summary>
        /// True between a firing and the next re-arm.
        /// </summary>
        public bool Verify()
        {
            return !IsNewEvent;
        }

        /// <summary>
        /// Example for FuelConsumption at level 10: 9 returns true and disarms, 8 returns false,
        /// and 16 (above 15) or 100 re-arms but still returns false, after which 9 fires again.
        /// RefuelingFuel mirrors this above the level and re-arms below level minus 5 or at 0. Any
        /// other showThreshold returns false.
        /// </summary>
        public bool VerifyNew(float percent)
        {
            if (showThreshold == ShowThreshold.FuelConsumption)
            {
                if (percent < levelPercent && IsNewEvent)
                {
                    IsNewEvent = false;
                    return true;
                }
                if (percent > levelPercent + FILTER_PERCENT || percent >= 100)
                    IsNewEvent = true;
            }
            else
            if (showThreshold == ShowThreshold.RefuelingFuel)
            {
                if (percent > levelPercent && IsNewEvent)
                {
                    IsNewEvent = false;
                    return true;
                }
                if (percent < levelPercent - FILTER_PERCENT || percent <= 0)
                    IsNewEvent = true;
            }

            return false;
        }

        /// <summary>
        /// Changing the level or mode re-arms the detector so the new condition can fire at once.
        /// </summary>
        public void ChangeLevelPercent(int levelPercent)
        {
            this.levelPercent = levelPercent;
            IsNewEvent = true;
        }
        public void ChangeShowThreshold(ShowThreshold showThreshold)
        {
            this.showThreshold = showThreshold;
            IsNewEvent = true;
        }
    }

    /// <summary>
    /// Fires when the fuel amount in liters falls by at least deltaLevel within deltaTime seconds.
    /// It then ignores readings until Stop or a setter clears the history and re-arms it.
    /// </summary>
    public class SensorFuelLevelSignaling
    {
        public int deltaLevel = 5;
        public int deltaTime = 120;
        public int idxSound = -1;
        public bool isActive = false;

        /// <summary>
        /// Private, so Json.NET does not save them; a loaded instance starts armed with an empty
        /// history.
        /// </summary>
        List<ItemFuelLevelSignaling> items = new List<ItemFuelLevelSignaling>();
        List<int> listDeltaSumm = new List<int>();

        public void SetDeltaLevel(int deltaLevel)
        {
            this.deltaLevel = deltaLevel;
            items.Clear();
            IsNewEvent = true;
        }
        public void SetActive(bool isActive)
        {
            this.isActive = isActive;
            items.Clear();
            IsNewEvent = true;
        }
        public void SetDeltaTime(int deltaTime)
        {
            this.deltaTime = deltaTime;
            items.Clear();
            IsNewEvent = true;
        }
        public void Stop()
        {
            items.Clear();
            IsNewEvent = true;
        }

        bool IsNewEvent = true;

        public bool Verify()
        {
            return !IsNewEvent;
        }

        /// <summary>
        /// The first reading only seeds the history. Each later reading first removes stored
        /// samples older than deltaTime seconds measured from itself. If all samples are removed,
        /// it starts a fresh history.
        /// </summary>
        public bool VerifyNew(float percent, int tankMax)
        {
            if (IsNewEvent)
            {
                if(items.Count > 0)
                {
                    ItemFuelLevelSignaling item = new ItemFuelLevelSignaling(percent, tankMax);

                    ItemFuelLevelSignaling firstItems = items.First()!;
                    TimeSpan delta = item.TimeLevel - firstItems.TimeLevel;
                    while (delta.TotalSeconds > deltaTime)
                    {
                        items.RemoveAt(0);
                        if (items.Count <= 0)
                            break;
                        firstItems = items.First()!;
                        delta = item.TimeLevel - firstItems.TimeLevel;
                    }

                    items.Add(item);
                    // After each step, listDeltaSumm[d] holds the change from items[d] to
                    // items[i], so every earlier sample in the window is compared with the latest
                    // one. Example with a tank of 100 and deltaLevel 5: levels 50, 48, 46 give
                    // sums -4 and -2, neither reaching -5. Adding 44 makes the first sum -6, which
                    // fires.
                    listDeltaSumm.Clear();
                    for(int i=1; i<items.Count; i++)
                    {
                        int tempDelta = items[i].LevelLiter - items[i - 1].LevelLiter;
                        // A single step that drops by deltaLevel liters fires without needing any
                        // sum.
                        if (tempDelta <= -deltaLevel)
                        {
                            items.Clear();
                            IsNewEvent = false;
                            return true;
                        }
                        for (int d = 0; d < listDeltaSumm.Count; d++)
                        {
                            listDeltaSumm[d] += tempDelta;
                            if (listDeltaSumm[d] <= -deltaLevel)
                            {
                                items.Clear();
                                IsNewEvent = false;
                                return true;
                            }
                        }
                        listDeltaSumm.Add(tempDelta);
                    } 
                }
                else
                    items.Add(new ItemFuelLevelSignaling(percent, tankMax));
            }

            return false;
        }
    } 

    /// <summary>
    /// One timestamped reading. Liters are truncated, so a tank of 120 at 37.9% gives 45.
    /// </summary>
    class ItemFuelLevelSignaling
    {
        internal float Percent;
        internal int LevelLiter;
        internal DateTime TimeLevel;

        internal ItemFuelLevelSignaling(float percent, int tankMax)
        {
            Percent = percent;
            LevelLiter = (int)(tankMax * percent / 100);
            TimeLevel = DateTime.UtcNow;
        }
    }
}
