namespace MauiLibraryNfc.CoreGaltevio;

/// <summary>
/// Ids of the fields in the sensor record at the start of the tag's user memory.
/// </summary>
public enum EEpromCfgId : byte
{
    FIRMWARE = 0x01,      // 16 ASCII bytes, zero-padded
    DEV_ID = 0x02,        // serial, 4 bytes little-endian
    STATE_SENSOR = 0x03,  // StatusWirelessSensor, 1 byte
    CONNECTABLE = 0x04,   // 0 = connectable, 1 byte
}
