/*
 * Declares memory access by block or by byte offset, with int addresses rather than the single
 * bytes used by the command interfaces. Each method has a short form and one that takes flags and
 * icRef. Block reads return a ReadBlockResult, byte reads return a raw array, and both kinds of
 * write return nothing.
 */
namespace MauiLibraryNfc.St25Sdk.Command;

internal interface Type5MemoryCommandInterface
{
    ReadBlockResult ReadBlocks(int blockNumber, int blocksNumber);

    ReadBlockResult ReadBlocks(int blockNumber, int blocksNumber, byte flags, byte[] icRef);

    void WriteBlocks(int blockNumber, byte[] data);

    void WriteBlocks(int blockNumber, byte[] data, byte flags, byte[] icRef);

    byte[] ReadBytes(int offsetInBytes, int bytesNumber);

    byte[] ReadBytes(int offsetInBytes, int bytesNumber, byte flags, byte[] icRef);

    void WriteBytes(int offsetInBytes, byte[] bytes);

    void WriteBytes(int offsetInBytes, byte[] bytes, byte flags, byte[] icRef);
}
