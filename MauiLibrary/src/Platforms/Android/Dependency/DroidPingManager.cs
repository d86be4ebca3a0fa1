/*
 * Pings a server four times on a background task and hands the collected results to a callback on
 * the caller's synchronization context. GetReply fills one result per attempt. GetPing continues
 * on the captured context, so the callback runs where GetPing was called. It must be called from a
 * thread that has a synchronization context, such as the UI thread, or
 * FromCurrentSynchronizationContext throws.
 */
using MauiLibrary.Dependency;
using System.Net.NetworkInformation;
using System.Text;
using System;

namespace MauiLibrary.Platforms.Android.Dependency
{
    public class DroidPingManager : IPingManager
    {
        public static void InitDependency()
        {
            Microsoft.Maui.Controls.DependencyService.Register<IPingManager, DroidPingManager>();
        }

        public void GetPing(string server, Action<PingingTotalResult> getPingMillis)
        {
            GetReply(server).ContinueWith(res =>
            {
                // GetReply catches its own exceptions, so Result holds a value here and does not
                // rethrow.
                getPingMillis(res.Result);
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        System.Threading.Tasks.Task<PingingTotalResult> GetReply(string server)
        {
            return System.Threading.Tasks.Task<PingingTotalResult>.Factory.StartNew(() =>
            {
                try
                {
                    // Four slots mean four sequential pings; each slot gets either a round-trip
                    // time or -1 with a reason.
                    PingingResult[] res = new PingingResult[4];
                    // UriBuilder accepts a bare host such as example.com by defaulting the scheme,
                    // and IdnHost gives the ASCII-encoded host name for the ping.
                    var host = new UriBuilder(server).Uri.IdnHost;
                    Ping pingSender = new Ping();
                    // TTL 128 with the don't-fragment flag set.
                    var options = new PingOptions(128, true);
                    byte[] buffer = Encoding.ASCII.GetBytes("aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa");
                    for (int i = 0; i < res.Length; i++)
                    {
                        try
                        {
                            // Each attempt waits at most 500 ms, so four failures cost roughly two
                            // seconds.
                            PingReply reply = pingSender.Send(host, 500, buffer, options);
                            if (reply.Status == IPStatus.Success)
                            {
                                res[i] = new(reply.RoundtripTime, null);
                            }
                            else
                            {
                                // A non-success status, such as TimedOut, is stored as its name
                                // with time -1.
                                res[i] = new(-1, reply.Status.ToString());
                            }
                        }
                        catch (Exception ex)
                        {
                            // An exception fills only this attempt's slot, and the loop goes on to
                            // the next attempt.
                            res[i] = new(-1, ex.Message);
                        }
                    }
                    return new PingingTotalResult(res, server, null);
                }
                catch (Exception ex)
                {
                    // A failure before the loop, such as a server string UriBuilder cannot parse,
                    // yields a null result array with the error message.
                    return new PingingTotalResult(null, server, ex.Message);
                }
            });
        }

    }
}
