/*
 * Declares reading and writing of mailbox messages in two parallel sets, normal and Fast. Writes
 * go from whole message, to message at an offset, to offset with flags. Normal writes return a
 * byte array and Fast writes return a single byte. The length methods return an int, the same type
 * the read methods take as messageLength.
 */
namespace MauiLibraryNfc.St25Sdk.FastTransfer;

internal interface FastTransferModeInterface
{
    byte[] WriteMailboxMessage(byte[] mailboxMessage);

    byte[] WriteMailboxMessage(int offsetInBytes, byte[] mailboxMessage);

    byte[] WriteMailboxMessage(int offsetInBytes, byte[] mailboxMessage, byte flags);

    byte[] ReadMailboxMessage(int offsetInBytes, int messageLength);

    byte[] ReadMailboxMessage(int offsetInBytes, int messageLength, byte flags);

    int ReadMailboxMessageLength();

    byte FastWriteMailboxMessage(byte[] mailboxMessage);

    byte FastWriteMailboxMessage(int offsetInBytes, byte[] mailboxMessage);

    byte FastWriteMailboxMessage(int offsetInBytes, byte[] mailboxMessage, byte flags);

    byte[] FastReadMailboxMessage(int offsetInBytes, int messageLength);

    byte[] FastReadMailboxMessage(int offsetInBytes, int messageLength, byte flags);

    int FastReadMailboxMessageLength();
}
