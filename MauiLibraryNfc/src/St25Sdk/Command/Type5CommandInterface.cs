/*
 * Declares only the long forms of Type 5 commands, each taking a flag and icRef: single and
 * multiple block reads, single block write and lock, their Extended versions with byte-array block
 * numbers, plus Select and StayQuiet. Unlike Iso15693CommandInterface, it has no short overloads
 * and no multiple-block write.
 */
namespace MauiLibraryNfc.St25Sdk.Command
{
    interface Type5CommandInterface
    {
        byte[] ReadSingleBlock(byte blocknumber, byte flag, byte[] icRef);
        byte WriteSingleBlock(byte blocknumber, byte[] datatowrite, byte flag, byte[] icRef);
        byte LockSingleBlock(byte blocknumber, byte flag, byte[] icRef);
        byte[] ReadMultipleBlock(byte blocknumber, byte blockcount, byte flag, byte[] icRef);
        byte[] ExtendedReadSingleBlock(byte[] blocknumber, byte flag, byte[] icRef);
        byte ExtendedWriteSingleBlock(byte[] blocknumber, byte[] datatowrite, byte flag, byte[] icRef);
        byte ExtendedLockSingleBlock(byte[] blocknumber, byte flag, byte[] icRef);
        byte[] ExtendedReadMultipleBlock(byte[] blocknumber, byte[] blockcount, byte flag, byte[] icRef);
        byte Select(byte flag, byte[] icRef);
        byte StayQuiet(byte flag, byte[] icRef);
    }
}
