/*
 * Platform contract for a device identifier string and a cancellable ready callback.
 */
using System;
using System.Threading;

namespace MauiLibrary.Dependency
{
    public interface IDeviceInfo
    {
        string GetDeviceID();
        void ReadyLoadApp(CancellationToken token, Action ready);
    }
}
