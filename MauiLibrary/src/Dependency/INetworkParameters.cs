/*
 * Platform contract returning the current carrier options in one call.
 */
namespace MauiLibrary.Dependency
{
    public interface INetworkParameters
    {
        CarrierOptions GetCarrierOptions();
    }
}
