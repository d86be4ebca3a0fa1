/*
 * Abstracts an RF reader: raw Transceive of command bytes under a switchable TransceiveMode, a
 * record of transceived data, decoding of tag type and tech list from a UID, size limits,
 * inventory, and ISO 14443 A and B select and deselect.
 */
using System;
using System.Collections.Generic;

namespace MauiLibraryNfc.St25Sdk.Reader;

public interface RFReaderInterface
{
    byte[] Transceive(Object obj, string commandName, byte[] data);

    TransceiveMode TransceiveMode
    {
        get; set;
    }

    /// <summary>
    /// TransceivedData is a list of byte arrays and LastTransceivedData a single array; the
    /// interface only exposes getters for both.
    /// </summary>
    List<byte[]> TransceivedData
    {
        get;
    }

    byte[] LastTransceivedData
    {
        get;
    }

    byte[] Id
    {
        get;
    }

    NfcTagTypes DecodeTagType(byte[] uid);

    String[] GetTechList(byte[] uid);
            
    /// <summary>
    /// Transmit and receive limits are reported separately in bytes, and a tag response length in
    /// bytes can be set.
    /// </summary>
    int GetMaxTransmitLengthInBytes();

    int GetMaxReceiveLengthInBytes();

    void SetTagResponseLengthInBytes(int responseDataLengthInBytes);

    List<byte[]> Inventory(InventoryMode mode);
    /*
     * Iso 14443 Type A specific functions.
     */
    byte Iso14443aSelectTag(byte[] uid);
    byte Iso14443aDeSelectTag(byte[] uid);
            
    /*
     * Iso 14443 Type B specific functions.
     */
    byte Iso14443bSelectTag(byte[] pupi);
    byte Iso14443bDeSelectTag(byte[] pupi);
}
