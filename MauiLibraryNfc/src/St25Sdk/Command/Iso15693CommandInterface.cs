/*
 * Declares ISO 15693 tag commands as paired overloads: a short form, and a form that also takes a
 * flag byte and an icRef byte array. Reads, inventory, system information and security status
 * requests return a byte array, while writes, locks, select, stay quiet and reset to ready return
 * a single byte. The Extended variants take block numbers and counts as byte arrays instead of
 * single bytes, so addresses wider than one byte can be expressed.
 */
namespace MauiLibraryNfc.St25Sdk.Command
{
    interface Iso15693CommandInterface
    {
        /// <summary>
        /// Block numbers in the non-extended forms are bytes, so they reach block 255 at most;
        /// higher blocks need the Extended methods.
        /// </summary>
        byte[] ReadSingleBlock(byte blocknumber);
        byte[] ReadSingleBlock(byte blocknumber, byte flag, byte[] icRef);
        byte WriteSingleBlock(byte blocknumber, byte[] datatowrite);
        byte WriteSingleBlock(byte blocknumber, byte[] datatowrite, byte flag, byte[] icRef);
        byte WriteMultipleBlock(byte blocknumber, byte blockcount, byte[] datatowrite);
        byte WriteMultipleBlock(byte blocknumber, byte blockcount, byte[] datatowrite, byte flag, byte[] icRef);
        byte ExtendedWriteMultipleBlock(byte[] blocknumber, byte[] blockcount, byte[] datatowrite);
        byte ExtendedWriteMultipleBlock(byte[] blocknumber, byte[] blockcount, byte[] datatowrite, byte flag, byte[] icRef);
        byte LockBlock(byte blocknumber);
        byte LockBlock(byte blocknumber, byte flag, byte[] icRef);
        byte[] ReadMultipleBlock(byte blocknumber, byte blockcount);
        byte[] ReadMultipleBlock(byte blocknumber, byte blockcount, byte flag, byte[] icRef);
        byte[] ExtendedReadSingleBlock(byte[] blocknumber);
        byte[] ExtendedReadSingleBlock(byte[] blocknumber, byte flag, byte[] icRef);
        byte ExtendedWriteSingleBlock(byte[] blocknumber, byte[] datatowrite);
        byte ExtendedWriteSingleBlock(byte[] blocknumber, byte[] datatowrite, byte flag, byte[] icRef);
        byte ExtendedLockSingleBlock(byte[] blocknumber);
        byte ExtendedLockSingleBlock(byte[] blocknumber, byte flag, byte[] icRef);
        byte[] ExtendedReadMultipleBlock(byte[] blocknumber, byte[] blockcount);
        byte[] ExtendedReadMultipleBlock(byte[] blocknumber, byte[] blockcount, byte flag, byte[] icRef);
        byte Select();
        byte Select(byte flag, byte[] icRef);
        /// <summary>
        /// Inventory grows one argument per overload: flag, then value, then maskValue, then
        /// maskLength.
        /// </summary>
        byte[] Inventory(byte flag);
        byte[] Inventory(byte flag, byte value);
        byte[] Inventory(byte flag, byte value, byte[] maskValue);
        byte[] Inventory(byte flag, byte value, byte[] maskValue, byte maskLength);
        /// <summary>
        /// StayQuiet and ResetToReady take no arguments in their short form, only flag and icRef in
        /// the long one.
        /// </summary>
        byte StayQuiet();
        byte StayQuiet(byte flag, byte[] icRef);
        byte ResetToReady();
        byte ResetToReady(byte flag, byte[] icRef);
        byte WriteAFI(byte AFI);
        byte WriteAFI(byte AFI, byte flag, byte[] icRef);
        byte LockAFI();
        byte LockAFI(byte flag, byte[] icRef);
        byte WriteDSFID(byte datatowrite);
        byte WriteDSFID(byte datatowrite, byte flag, byte[] icRef);
        byte LockDSFID();
        byte LockDSFID(byte flag, byte[] icRef);
        byte[] GetSystemInfo();
        byte[] GetSystemInfo(byte flag, byte[] icRef);
        /// <summary>
        /// ExtendedGetSystemInfo has three forms, and fieldReq can be passed only in the longest
        /// one, together with icRef.
        /// </summary>
        byte[] ExtendedGetSystemInfo();
        byte[] ExtendedGetSystemInfo(byte flag);
        byte[] ExtendedGetSystemInfo(byte flag, byte fieldReq, byte[] icRef);
        /// <summary>
        /// Security status is requested by first block and block number; the Extended form takes
        /// both as byte arrays.
        /// </summary>
        byte[] GetMultipleBlockSecStatus(byte firstBlock, byte blockNumber);
        byte[] GetMultipleBlockSecStatus(byte firstBlock, byte blockNumber, byte flag, byte[] icRef);
        byte[] ExtendedGetMultipleBlockSecStatus(byte[] firstBlock, byte[] blockNumber);
        byte[] ExtendedGetMultipleBlockSecStatus(byte[] firstBlock, byte[] blockNumber, byte flag, byte[] icRef);
    }
}
