/*
 * Enumerates the count, read, clear and write operations for device logs, receiver tables and tare
 * tables. Each enum ends with an Unknown member placed after its real operations, and
 * TareTableDeviceResult starts with Unknown.
 */
namespace JalroLio.ClassesSender
{
    public enum TypeOperationLogsDevice
    {
        ReadCountLogs = 0,
        ReadBlockLogs = 1,
        ClearAllLogs = 2,
        Unknown = 3
    }

    public enum TypeOperationReceiverTable
    {
        ReadCountPoints = 0,
        ReadCountAllPoints = 1,
        ReadBlockPoints = 2,
        ReadAllBlockPoints = 3,
        WriteClearPoints = 4,
        WriteBlockPoints = 5,
        Unknown = 6
    }

    public enum TypeOperationTareTableDevice
    {
        ReadCountPoints = 0,
        ReadBlockPoints = 1,
        WriteBlockPoints = 2,
        Unknown = 3
    }
}
