/*
 * Treats tag memory as numbered areas. Callers can read the maximum area count and get or set the
 * current one, find each area's size and its offset in bytes or blocks, and map a block or byte
 * address back to its area. For each area they can read and write NDEF messages and manage
 * read/write protection and password length.
 */
using MauiLibraryNfc.St25Sdk.Ndef;
using MauiLibraryNfc.St25Sdk.SysFile;
using System.Collections.Generic;

namespace MauiLibraryNfc.St25Sdk.Tags
{
    interface MultiAreaInterface
    {
        int MaxNumberOfAreas { get; }

        int NumberOfAreas { get; set; }

        int GetAreaSizeInBytes(int areaNumber);

        int GetAreaOffsetInBytes(int areaNumber);

        int GetAreaOffsetInBlocks(int areaNumber);

        int GetAreaFromBlockAddress(int blockAddress);

        int GetAreaFromByteAddress(int byteAddress);

        NDEFMsg ReadNdefMessage(int areaNumber);

        void WriteNdefMessage(int areaNumber, NDEFMsg ndefMessage);

        ReadWriteProtection GetReadWriteProtection(int areaNumber);

        void SetReadWriteProtection(int areaNumber, ReadWriteProtection protection);

        /// <summary>
        /// This overload takes a password in the same call that changes the protection.
        /// </summary>
        void SetReadWriteProtection(int areaNumber, ReadWriteProtection protection, byte[] password);

        List<ReadWriteProtection> GetPossibleReadWriteProtection(int areaNumber);

        int GetAreaPasswordLength(int areaNumber);
    }
}
