/*
 * Declares writing and reading a whole NDEFMsg, with no block or area arguments.
 */
using MauiLibraryNfc.St25Sdk.Ndef;

namespace MauiLibraryNfc.St25Sdk.Command
{
    interface NdefCommandInterface
    {
        void WriteNdefMessage(NDEFMsg msg);
        NDEFMsg ReadNdefMessage();
    }
}
