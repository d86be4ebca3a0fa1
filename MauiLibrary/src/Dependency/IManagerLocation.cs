/*
 * Platform location check that takes a callback for repeating the request.
 */
using System;
namespace MauiLibrary.Dependency
{
    public interface IManagerLocation
    {
        bool CheckLocationManager(Action repeatedRequest);
    }
}
