/*
 * Internal enums for reading advertisements: a start type, a supported or unsupported flag, and
 * subtype codes for four device families.
 */
namespace JalroLio.ReadAdvertisement
{
    internal enum TypeStartAdvertisement
    {
        prinera,
        t,
        a,
        tklb,
        r,
        l,
        b
    }

    internal enum SupportedAdv
    {
        Supported,
        NonSupported
    }



    /// <summary>
    /// Each subtype enum uses only the values 0x00 to 0x03, which fit in two bits. Codes with no
    /// named meaning are called RESERVE, and MKWL's reserved names start at RESERVE_2 because 0x01
    /// is COORDINATES.
    /// </summary>
    internal enum SubTypeAdvertisementLswl
    {
        LEVEL = 0x00,
        ANGLE = 0x01,
        RESERVE_1 = 0x02,
        RESERVE_2 = 0x03
    }


    internal enum SubTypeAdvertisementRdwl
    {
        RECEIVER = 0x00,
        RESERVE_1 = 0x01,
        RESERVE_2 = 0x02,
        RESERVE_3 = 0x03
    }

    internal enum SubTypeAdvertisementAmwl
    {
        ANGLE = 0x00,
        RESERVE_1 = 0x01,
        RESERVE_2 = 0x02,
        RESERVE_3 = 0x03
    }

    internal enum SubTypeAdvertisementMkwl
    {
        MARKER = 0x00,
        COORDINATES = 0x01,
        RESERVE_2 = 0x02,
        RESERVE_3 = 0x03
    }

}
