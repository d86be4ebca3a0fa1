/*
 * Runs the store-server sync away from the UI thread and reports each outcome through events.
 * Start sets IsLoading and raises ChangeLoading(true). Synchronize reads the store, asks the
 * server, downloads and saves missing images, then deletes unlisted ones. Its continuation
 * publishes the new list and at most one dialog before ChangeLoading(false). Init and Start both
 * call TaskScheduler.FromCurrentSynchronizationContext, which throws when the calling thread has
 * no synchronization context, so they must be called from the UI thread.
 */
using BelleVan.Resources.Strings;
using FrimwareTools.Server;

namespace BelleVan.Classes.LoaderFws
{
    /// <summary>
    /// Keeps the phone's firmware store in step with the firmware server: Init reads the store,
    /// Start downloads the release and check images the server has and the store lacks (beta and
    /// alpha images are only installed straight from the server) and deletes the stored ones the
    /// server no longer lists. Events are raised on the UI context that called Init or Start.
    /// </summary>
    internal class ServiceLoaderFw
    {
        /// <summary>
        /// InfoError true marks a success notice and false an error; Start passes false for every
        /// failure.
        /// </summary>
        internal class AlertDialogArgs : EventArgs
        {
            internal bool InfoError { get; init; }
            internal string Message { get; init; } = string.Empty;
        }

        /// <summary>
        /// Raised when the server cannot be reached so the page can offer a retry; Message carries
        /// the server's error text.
        /// </summary>
        internal class RepeatDialogArgs : EventArgs
        {
            internal string Title { get; init; } = string.Empty;
            internal string? Message { get; init; }
        }

        /// <summary>
        /// One LoaderFw serves the server check and every download of a run.
        /// </summary>
        private readonly LoaderFw _loaderFw = new LoaderFw();

        /// <summary>
        /// Set in Start before the run and cleared in its continuation; Init reads it too, so a
        /// disk read does not overwrite a run's result.
        /// </summary>
        internal bool IsLoading { get; private set; }
        /// <summary>
        /// Each update assigns a new list rather than changing this one, so a list already given to
        /// UpdateList subscribers does not change under them.
        /// </summary>
        internal List<FirmwareStoreItem> CurrentListFws { get; private set; } = new List<FirmwareStoreItem>();

        internal event EventHandler<List<FirmwareStoreItem>>? UpdateList;
        internal event EventHandler<bool>? ChangeLoading;
        internal event EventHandler<AlertDialogArgs>? ShowAlertDialog;
        internal event EventHandler<RepeatDialogArgs>? ShowRepeatDialog;

        internal void Init()
        {
            LoaderFwBuilder.LoadStore(CancellationToken.None).ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    // A failed disk read is only logged; the list and the UI keep what they had.
                    App.LoggingService.Error($"[ServiceLoaderFw] {t.Exception?.InnerException?.Message}");
                    return;
                }
                // A Start that finished first already holds the newer list.
                if (!IsLoading && CurrentListFws.Count == 0)
                {
                    // Example: if a Start run already finished with 3 images, Count is 3 and this
                    // older read is dropped.
                    CurrentListFws = t.Result;
                    UpdateList?.Invoke(this, CurrentListFws);
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Does nothing while a run is going on.
        /// </summary>
        internal void Start()
        {
            // A second call during a run returns without raising any event.
            if (IsLoading) { return; }
            IsLoading = true;
            ChangeLoading?.Invoke(this, true);

            // Synchronize is not awaited here; its whole outcome is handled in this continuation
            // on the caller's context.
            Synchronize().ContinueWith(t =>
            {
                IsLoading = false;
                if (t.IsFaulted)
                {
                    // An exception escaping Synchronize arrives wrapped in an AggregateException,
                    // so the inner message is shown.
                    ShowAlertDialog?.Invoke(this, new AlertDialogArgs { InfoError = false, Message = t.Exception?.InnerException?.Message ?? string.Empty });
                }
                else
                {
                    var result = t.Result;
                    CurrentListFws = result.List;
                    UpdateList?.Invoke(this, CurrentListFws);
                    // Only one dialog is raised. A server error goes before a file error, which
                    // goes before the success notice, and a run with nothing new and no error
                    // shows none.
                    if (result.ServerError != null)
                    {
                        ShowRepeatDialog?.Invoke(this, new RepeatDialogArgs { Title = AGResources.StringNoConnectionServer, Message = result.ServerError });
                    }
                    else if (result.Error != null)
                    {
                        ShowAlertDialog?.Invoke(this, new AlertDialogArgs { InfoError = false, Message = result.Error });
                    }
                    else if (result.CountLoaded > 0)
                    {
                        ShowAlertDialog?.Invoke(this, new AlertDialogArgs { InfoError = true, Message = AGResources.StringSuccessfullyUploadedFws });
                    }
                }
                // Raised last on both paths, after the list and any dialog.
                ChangeLoading?.Invoke(this, false);
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Error holds the message of the latest failed download, save or delete. CountLoaded
        /// counts images downloaded and saved in this run.
        /// </summary>
        private class SynchronizeResult
        {
            internal List<FirmwareStoreItem> List = new List<FirmwareStoreItem>();
            internal string? ServerError;
            internal string? Error;
            internal int CountLoaded;
        }

        private async Task<SynchronizeResult> Synchronize()
        {
            var result = new SynchronizeResult { List = await LoaderFwBuilder.LoadStore(CancellationToken.None) };
            List<ResultCheckFwWithCommand> serverList = await _loaderFw.CheckAllFw(CancellationToken.None);

            // An entry flagged as a server error ends the run before anything is downloaded or
            // deleted, and the store list read above is still returned.
            var serverError = serverList.FirstOrDefault(i => i.ResultCheckFw.IsError && i.ResultCheckFw.IsErrorServer);
            if (serverError != null)
            {
                App.LoggingService.Error($"[ServiceLoaderFw] {serverError.ResultCheckFw.Message}");
                result.ServerError = serverError.ResultCheckFw.Message;
                return result;
            }

            // Whatever is left out of wanted here is also what the deletion pass below treats as
            // no longer listed.
            var wanted = serverList.Where(i => !i.ResultCheckFw.IsError
                && i.Command != TypeComand.CmdLoadBetaFw && i.Command != TypeComand.CmdLoadAlfaFw).ToList();
            foreach (var item in wanted)
            {
                // FirmwareStoreItem.Equals against the server entry decides whether the image is
                // already stored; a match skips the download.
                if (result.List.Any(stored => stored.Equals(item))) { continue; }

                ResultLoadFw resultLoadFw = await _loaderFw.LoadFw(item.Command, item.ResultCheckFw, CancellationToken.None);
                if (resultLoadFw.IsError)
                {
                    // A failed download or save records its message and moves on, so one bad image
                    // does not stop the rest.
                    result.Error = resultLoadFw.Message;
                    continue;
                }
                var firmware = new FirmwareStoreItem(item, resultLoadFw);
                ResultTareSave save = await firmware.SaveToFile();
                if (save.IsError)
                {
                    result.Error = save.Message;
                    continue;
                }
                App.LoggingService.Info($"[ServiceLoaderFw] Loaded {firmware}");
                // Added to the working list so the deletion pass sees it as stored and wanted.
                result.List.Add(firmware);
                result.CountLoaded++;
            }

            // Images the server no longer lists are outdated.
            foreach (var stored in result.List.Where(s => !wanted.Any(i => s.Equals(i))).ToList())
            {
                // A file that cannot be deleted stays in the list, so the UI still shows it.
                ResultTareSave delete = await stored.DeleteFile();
                if (delete.IsError) { result.Error = delete.Message; }
                else { result.List.Remove(stored); }
            }

            // Sorted once at the end because new downloads were appended in server order.
            result.List.Sort(FirmwareStoreItem.Compare);
            return result;
        }
    }
}
