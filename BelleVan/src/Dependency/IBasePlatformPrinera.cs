/*
 * Contract with one method that returns log file entries as a string array.
 */
namespace BelleVan.Dependency
{
    public interface IBasePlatformPrinera
    {
        string[] GetLogsFile();
    }
}
