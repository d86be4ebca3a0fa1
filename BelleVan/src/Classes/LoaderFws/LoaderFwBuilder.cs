using FrimwareTools.Server;
using MauiLibrary;

namespace BelleVan.Classes.LoaderFws
{
    /// <summary>
    /// Offers the firmware images kept on the phone (the store that ServiceLoaderFw fills).
    /// </summary>
    internal class LoaderFwBuilder
    {
        internal static string StorePath =>
            Path.Combine(CrossPlatformWorker.CurrentManagerFileSystem.LocalStoragePath, "PRINERATool", FirmwareStoreItem.DIRECTORY_NAME);

        /// <summary>
        /// Reads every stored image; files whose names are not store names are skipped.
        /// </summary>
        internal static async Task<List<FirmwareStoreItem>> LoadStore(CancellationToken token)
        {
            var list = new List<FirmwareStoreItem>();
            string path = StorePath;
            if (!Directory.Exists(path)) { return list; }
            foreach (string file in Directory.GetFiles(path, "*.bin"))
            {
                token.ThrowIfCancellationRequested();
                var item = new FirmwareStoreItem();
                ResultTareSave result = await item.LoadFromFile(file);
                if (result.IsError) { App.LoggingService.Error($"[LoaderFwBuilder] {result.Message}"); }
                else { list.Add(item); }
            }
            list.Sort(FirmwareStoreItem.Compare);
            return list;
        }

        /// <summary>
        /// The newest stored image of the device's prefix as the release (the store keeps no beta
        /// images unless one is typed Beta); the device's own number does not matter, so an image
        /// can be installed again.
        /// </summary>
        internal async Task<ResultCheckAllHddFw> CheckFw(PrineraConsts.TypePrefixFw prefixFw, int numberFw, CancellationToken token)
        {
            try
            {
                var items = (await LoadStore(token)).Where(i => i.PrefixFW == prefixFw).OrderByDescending(i => i.NumberFW).ToList();
                return new ResultCheckAllHddFw
                {
                    ReleaseFw = items.FirstOrDefault(i => i.TypeVersion != nameof(TypeVersionFw.Beta)),
                    BetaFw = items.FirstOrDefault(i => i.TypeVersion == nameof(TypeVersionFw.Beta)),
                };
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                return new ResultCheckAllHddFw { IsError = true, Message = ex.Message };
            }
        }
    }

    internal class ResultCheckAllHddFw
    {
        internal bool IsError { get; set; }
        internal string Message { get; set; } = string.Empty;
        internal FirmwareStoreItem? ReleaseFw { get; set; }
        internal FirmwareStoreItem? BetaFw { get; set; }
    }
}
