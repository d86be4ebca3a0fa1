using System;

namespace MauiLibraryNfc.St25Sdk.Reader;

/// <summary>
/// Selects how Transceive treats commands; only NORMAL sends them plainly.
/// </summary>
public enum TransceiveMode
{
    /// <summary>
    /// The default mode. Used to perform logical transparent transceived
    /// </summary>
    NORMAL,

    /// <summary>
    /// Used to mute the transceived commands
    /// </summary>
    SILENT,

    /// <summary>
    /// (Eval mode) Used to reset the tag emulation value and allow override pre-programmed values like: Tag type, Memory Size.
    /// </summary>
    EVAL,

    /// <summary>
    /// (Eval Record mode) Used to override the tag emulation memory content while is presented to reader.
    /// </summary>
    EVAL_RECORD,

    /// <summary>
    /// (Record only) Used to override the tag emulation memory content while is presented to reader.
    /// </summary>
    RECORD,

    /// <summary>
    /// Used to perform physical transparent transceive command through NFC RF interface.
    /// </summary>
    ISO14443A_TRANSPARENT,

    /// <summary>
    /// Used to perform physical transparent transceive command through NFC RF interface.
    /// </summary>
    ISO14443B_TRANSPARENT
}
