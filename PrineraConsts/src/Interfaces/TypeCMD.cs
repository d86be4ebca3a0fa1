namespace PrineraConsts.Interfaces;

/// <summary>
/// Command bytes of requests without a password; the reply type equals the command.
/// </summary>
public enum TypeCMD : byte
{
    REQUEST_READ_POINT_AUTO_TARE = 0xEF,
    REQUEST_MANAGER_TEST_MEASURING = 0xFB,
}
