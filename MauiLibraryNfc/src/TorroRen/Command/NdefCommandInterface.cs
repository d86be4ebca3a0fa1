using MauiLibraryNfc.TorroRen.Ndef;

namespace MauiLibraryNfc.TorroRen.Command
{
    /// <summary>
    /// Reads and writes the whole NDEF message of a tag.
    /// </summary>
    interface NdefCommandInterface
    {
        void WriteNdefMessage(NDEFMsg msg);
        NDEFMsg ReadNdefMessage();
    }
}
