/*
 * Platform contract whose methods take latitude/longitude values: a start and destination pair, a
 * destination only, or a single point. Each of these reports success as a bool, and the one
 * string-taking call returns nothing.
 */
namespace MauiLibrary.Dependency
{
    public interface ICallingExternalApp
    {
        bool CallCitymobil(double latFrom, double lonFrom, double latTo, double lonTo);
        bool CallAppleMaps(double lat, double lon);
        bool CallUberRussiaTaxi(double latFrom, double lonFrom, double latTo, double lonTo);
        bool CallNavitelNavi(double latTo, double lonTo);
        bool CallYandexTaxi(double latFrom, double lonFrom, double latTo, double lonTo);
        bool Call2GisNavi(double latFrom, double lonFrom, double latTo, double lonTo);
        bool CallYandexNavi(double latFrom, double lonFrom, double latTo, double lonTo);
        bool CallGoogleMaps(double lat, double lon);
        bool CallYandexMaps(double lat, double lon);
        void CallSkype(string number);
    }
}
