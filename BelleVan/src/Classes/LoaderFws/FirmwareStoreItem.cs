/*
 * Represents one firmware image kept in local storage, with its version string, kind, length, CRC,
 * time value and raw bytes. It is built either from a device check result plus downloaded bytes,
 * or empty and then filled by LoadFromFile, which parses the metadata back out of a file name.
 * SaveToFile and DeleteFile rebuild that same name from the current properties, so the metadata
 * must not change between saving and deleting. Prefix, number and device type are derived from the
 * version string through PrineraConsts.DeviceBaseParam. Compare, the two Equals overloads and
 * GetHashCode each judge ordering or identity on a different subset of these fields.
 */
using FrimwareTools.Server;

using BelleVan.Dependency;
using System;
using System.IO;
using System.Threading.Tasks;
using MauiLibrary;

namespace BelleVan.Classes.LoaderFws
{
    public class FirmwareStoreItem : FirmwareStoreBase
    {
        /// <summary>
        /// Subfolder under LocalStoragePath/PRINERATool that SaveToFile and DeleteFile both write
        /// to and delete from.
        /// </summary>
        internal const string DIRECTORY_NAME = "FirmwaresSrore";

        public string VersionFw { get; private set; }
        /// <summary>
        /// Exposes the enum as its name; that string goes into file names, ToString, GetHashCode
        /// and the ordering in Compare.
        /// </summary>
        public string TypeVersion { get { return _typeVersion.ToString(); } }
        public byte[] ArrayFw { get; private set; }


        internal PrineraConsts.TypePrefixFw PrefixFW { get; private set; }
        internal int NumberFW { get; private set; }
        internal int LenghtFw { get; private set; }
        internal uint CrcFw { get; private set; }
        internal uint TimeT { get; private set; }

        private TypeVersionFw _typeVersion;

        /// <summary>
        /// Copies metadata from the check result and bytes from the load result; prefix, number and
        /// device type are derived only after VersionFw is set, because they read it.
        /// </summary>
        internal FirmwareStoreItem(ResultCheckFwWithCommand item, ResultLoadFw resultLoadFw)
        {
            ResultCheckFw resultCheckFw = item.ResultCheckFw;
            VersionFw = resultCheckFw.VersionFw;
            LenghtFw = resultCheckFw.LenghtFw;
            CrcFw = resultCheckFw.CrcFw;
            TimeT = resultCheckFw.TimeT;

            ArrayFw = resultLoadFw.ArrayFw;
            _typeVersion = TypeVersionFromCommand(item.Command);

            PrefixFW = PrineraConsts.DeviceBaseParam.GetPrefixFwFromStr(VersionFw);
            NumberFW = PrineraConsts.DeviceBaseParam.GetNumberFWFromStr(VersionFw);
            TypeDevice = PrineraConsts.DeviceBaseParam.TypeDeviceFromPrefix(PrefixFW);
        }
        /// <summary>
        /// Leaves every property at its default; LoadFromFile is the shown path that fills them
        /// afterwards.
        /// </summary>
        internal FirmwareStoreItem()
        {

        }

        /// <summary>
        /// Writes ArrayFw under LocalStoragePath/PRINERATool/DIRECTORY_NAME on a worker thread; any
        /// exception is returned as IsError with its message rather than thrown.
        /// </summary>
        internal Task<ResultTareSave> SaveToFile()
        {
            return Task<ResultTareSave>.Factory.StartNew(() =>
            {
                try
                {
                    string localPath = CrossPlatformWorker.CurrentManagerFileSystem.LocalStoragePath;
                    localPath = Path.Combine(localPath, "PRINERATool", DIRECTORY_NAME);
                    if (!Directory.Exists(localPath)) { Directory.CreateDirectory(localPath); }

                    // The name encodes all metadata, e.g. version V1, kind Control, length 1024,
                    // CRC 77, time 5 gives V1_Control_1024_77_5.bin; LoadFromFile reads these
                    // fields back through ParamHeaderFileFw.
                    string fileName = $"{VersionFw}_{TypeVersion}_{LenghtFw:d}_{CrcFw:d}_{TimeT:d}.bin";
                    string fileNameWithLocalPath = Path.Combine(localPath, fileName);
                    File.WriteAllBytes(fileNameWithLocalPath, ArrayFw);
                    return new ResultTareSave { IsError = false, Message = fileNameWithLocalPath };
                }
                catch (Exception ex)
                { return new ResultTareSave { IsError = true, Message = ex.Message }; }
            });
        }
        /// <summary>
        /// Deletes the file whose name is rebuilt from the current metadata exactly as in
        /// SaveToFile; a missing file still counts as success, and the folder is created if it is
        /// absent.
        /// </summary>
        internal Task<ResultTareSave> DeleteFile()
        {
            return Task<ResultTareSave>.Factory.StartNew(() =>
            {
                try
                {
                    string localPath = CrossPlatformWorker.CurrentManagerFileSystem.LocalStoragePath;
                    localPath = Path.Combine(localPath, "PRINERATool", DIRECTORY_NAME);
                    if (!Directory.Exists(localPath)) { Directory.CreateDirectory(localPath); }
                    string fileName = $"{VersionFw}_{TypeVersion}_{LenghtFw:d}_{CrcFw:d}_{TimeT:d}.bin";
                    string fileNameWithLocalPath = Path.Combine(localPath, fileName);
                    if (File.Exists(fileNameWithLocalPath)) { File.Delete(fileNameWithLocalPath); }
                    return new ResultTareSave { IsError = false, Message = fileNameWithLocalPath };
                }
                catch (Exception ex)
                { return new ResultTareSave { IsError = true, Message = ex.Message }; }
            });
        }

        /// <summary>
        /// Parses metadata from the file name without its extension, then reads the bytes; if
        /// reading fails after parsing, the header fields already hold the new values while ArrayFw
        /// keeps its old ones.
        /// </summary>
        internal Task<ResultTareSave> LoadFromFile(string fullFilePath)
        {
            return Task<ResultTareSave>.Factory.StartNew(() =>
            {
                try
                {
                    ParamHeaderFileFw paramHeaderFileFw = new ParamHeaderFileFw(Path.GetFileNameWithoutExtension(fullFilePath));

                    VersionFw = paramHeaderFileFw.VersionFw;
                    _typeVersion = paramHeaderFileFw.TypeVersion;
                    LenghtFw = paramHeaderFileFw.LenghtFw;
                    CrcFw = paramHeaderFileFw.CrcFw;
                    TimeT = paramHeaderFileFw.TimeT;


                    ArrayFw = File.ReadAllBytes(fullFilePath);

                    PrefixFW = paramHeaderFileFw.PrefixFW;
                    NumberFW = paramHeaderFileFw.NumberFW;
                    TypeDevice = paramHeaderFileFw.TypeDevice;

                    return new ResultTareSave { IsError = false, Message = fullFilePath };
                }
                catch (Exception ex)
                { return new ResultTareSave { IsError = true, Message = ex.Message }; }
            });
        }
        /// <summary>
        /// Orders by device type ascending, then by kind name descending because of the negation;
        /// e.g. for one device Hub sorts before Control, since "Hub" compares greater than
        /// "Control".
        /// </summary>
        internal static int Compare(FirmwareStoreItem x, FirmwareStoreItem y)
        {
            int compareTypeDevice = x.TypeDevice.CompareTo(y.TypeDevice);
            return compareTypeDevice == 0 ? -x.TypeVersion.CompareTo(y.TypeVersion) : compareTypeDevice;
        }

        /// <summary>
        /// Only the two listed commands map to Control and HubMom1dol; every other command yields
        /// Hub.
        /// </summary>
        internal static TypeVersionFw TypeVersionFromCommand(TypeComand command)
        {
            switch (command)
            {
                case TypeComand.FwControl_CheckFwV: return TypeVersionFw.Control;
                case TypeComand.FwHubMom1dol_CheckFwW: return TypeVersionFw.HubMom1dol;
                default: return TypeVersionFw.Hub;
            }
        }
        /// <summary>
        /// Matches a fresh device check result against this stored image by kind, prefix, number
        /// and CRC; length and time are not compared, so the same build with another time value
        /// still matches.
        /// </summary>
        internal bool Equals(ResultCheckFwWithCommand item)
        {
            TypeVersionFw typeVersion = TypeVersionFromCommand(item.Command);

            ResultCheckFw resultCheckFw = item.ResultCheckFw;
            PrineraConsts.TypePrefixFw prefix = PrineraConsts.DeviceBaseParam.GetPrefixFwFromStr(resultCheckFw.VersionFw);
            int number = PrineraConsts.DeviceBaseParam.GetNumberFWFromStr(resultCheckFw.VersionFw);

            return _typeVersion == typeVersion && PrefixFW == prefix && NumberFW == number && CrcFw == resultCheckFw.CrcFw;
        }

        public override string ToString()
        {
            return $"{VersionFw} {TypeVersion}";
        }

        /// <summary>
        /// Identity here uses prefix, number and kind only, so two images with the same version and
        /// kind but different CRC are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            FirmwareStoreItem item = obj as FirmwareStoreItem;
            if (item == null) { return false; }
            PrineraConsts.TypePrefixFw prefix = PrineraConsts.DeviceBaseParam.GetPrefixFwFromStr(item.VersionFw);
            int number = PrineraConsts.DeviceBaseParam.GetNumberFWFromStr(item.VersionFw);
            return
                prefix == PrineraConsts.DeviceBaseParam.GetPrefixFwFromStr(VersionFw) &&
                number == PrineraConsts.DeviceBaseParam.GetNumberFWFromStr(VersionFw) &&
                item.TypeVersion == TypeVersion;
        }
        /// <summary>
        /// Hash is taken from the same text that ToString returns.
        /// </summary>
        public override int GetHashCode()
        {
            return ($"{VersionFw} {TypeVersion}").GetHashCode();
        }
    }
}
