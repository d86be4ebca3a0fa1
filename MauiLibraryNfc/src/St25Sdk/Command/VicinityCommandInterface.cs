/*
 * Declares block commands that take block numbers as byte arrays, plus Fast variants of single and
 * multiple block reads. LockSector takes an info byte next to the block number, and GetSystemInfo
 * here takes no arguments.
 */
namespace MauiLibraryNfc.St25Sdk.Command
{
    interface VicinityCommandInterface
    {
        byte[] ReadSingleBlock(byte[] blocknumber);
        byte[] ReadSingleBlock(byte[] blocknumber, byte flag, byte[] icRef);
        byte WriteSingleBlock(byte[] blocknumber, byte[] datatowrite);
        byte WriteSingleBlock(byte[] blocknumber, byte[] datatowrite, byte flag, byte[] icRef);
        byte[] ReadMultipleBlock(byte[] blocknumber, byte blockcount);
        byte[] ReadMultipleBlock(byte[] blocknumber, byte blockcount, byte flag, byte[] icRef);
        byte[] FastReadSingleBlock(byte[] blocknumber);
        /// <summary>
        /// Only the Fast reads also accept a one-byte block number; ReadSingleBlock and
        /// ReadMultipleBlock here always take a byte array.
        /// </summary>
        byte[] FastReadSingleBlock(byte blocknumber);
        byte[] FastReadSingleBlock(byte[] blocknumber, byte flag, byte[] icRef);
        byte[] FastReadMultipleBlock(byte[] blocknumber, byte blockcount);
        byte[] FastReadMultipleBlock(byte blocknumber, byte blockcount);
        byte[] FastReadMultipleBlock(byte[] blocknumber, byte blockcount, byte flag, byte[] icRef);
        byte LockSector(byte[] blocknumber, byte info);
        /// <summary>
        /// Unlike the ISO 15693 version, the block count is a byte array here too.
        /// </summary>
        byte[] GetMultipleBlockSecStatus(byte[] blocknumber, byte[] blockcount);
        byte[] GetSystemInfo();
    }
}
