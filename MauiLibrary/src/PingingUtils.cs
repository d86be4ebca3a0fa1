/*
 * Result holders for ping measurements, whose ToString output shows either the timing or the error
 * text.
 */
using System.Net.NetworkInformation;
namespace MauiLibrary;

public class PingingResult
{
    public string Error;
    public long PingMillis;

    public PingingResult(long pingMillis, string error)
    {
        PingMillis = pingMillis;
        Error = error;
    }

    public override string ToString()
    {
        // -1 marks a failed ping, in which case the error text is printed instead.
        if (PingMillis != -1)
            return PingMillis.ToString();
        return Error;
    }
}

public class PingingTotalResult
{
    public PingingResult[] Results;
    public string ServerName;
    public string Error;

    public PingingTotalResult(PingingResult[] results, string serverName, string error)
    {
        Results = results;
        ServerName = serverName;
        Error = error;
    }

    public override string ToString()
    {
        // Results are joined using each item's ToString. For example, 12 ms plus a failure with
        // error E gives "Server: S, Ping(ms): 12, E". A null array prints the total error instead.
        if (Results != null)
            return string.Format("Server: {0}, Ping(ms): {1}", ServerName, string.Join(", ", Results));
        return string.Format("Server: {0}, Error: {1}", ServerName, Error);
    }
}
