/*
 * Platform contract that pings a server and delivers the combined result through a callback.
 */
using System;

namespace MauiLibrary.Dependency
{
    public interface IPingManager
    {
        void GetPing(string server, Action<PingingTotalResult> getPingMillis);
    }
}
