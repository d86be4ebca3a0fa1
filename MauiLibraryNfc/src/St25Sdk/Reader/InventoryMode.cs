/*
 * Names the tag technologies that RFReaderInterface.Inventory accepts as its mode.
 */
namespace MauiLibraryNfc.St25Sdk.Reader;

public enum InventoryMode
{
    NFC_TYPE_4A, NFC_TYPE_4B, NFC_ISO14443SR, NFC_TYPE_5, NFC_TYPE1, NFC_TYPE3, NFC_PICOPASS
}
