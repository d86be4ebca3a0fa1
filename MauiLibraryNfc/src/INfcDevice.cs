using MauiLibraryNfc.St25Sdk;
using MauiLibraryNfc.St25Sdk.Reader;

namespace MauiLibraryNfc;

public interface INfcDevice
{
    /// <summary>
    /// Access to the RFReaderInterface.
    /// Null if the tag is not supported or if this device is not visible by the nfc smartphone.
    /// </summary>
    public RFReaderInterface? ReaderInterface { get; }
    
    /// <summary>
    /// True if the tag is correctly detected and all needed information was correctly retrieved
    /// It should be true in normal case
    /// </summary>
    public bool IsOk { get; }

    /// <summary>
    /// Message error send by nfc smartphone
    /// </summary>
    public string? MessageError { get; }

    /// <summary>
    /// Exception send by nfc smartphone
    /// </summary>
    public STException? STException { get; }

    /// <summary>
    /// The manufacturer name
    /// </summary>
    public string? ManufacturerName { get; }

    /// <summary>
    /// UID of the tag. It could be used to uniquely identify the tag.
    /// </summary>
    public string UidString { get; }
    
    /// <summary>
    /// Reads raw tag memory. A null result is possible.
    /// </summary>
    public Task<ResultReadEeprom?> ReadBytesEepromAsync(int byteAddress, int sizeInBytes);
    /// <summary>
    /// checkMailbox decides whether the mailbox state is checked before writing.
    /// </summary>
    public Task<ResultWriteMailbox?> WriteMailboxMessageAsync(byte[] buffer, bool checkMailbox);
    public Task<ResultReadMailbox?> ReadMailboxMessageAsync(bool checkMailbox);
    
    public Task<ResultMailboxEnabled?> IsMailboxEnabledAsync();
}
