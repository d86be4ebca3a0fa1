namespace MauiLibraryNfc.St25Sdk.SysFile
{
    /// <summary>
    /// Capability container access; WriteCCFile with no argument writes the current content.
    /// </summary>
    interface CCFileInterface
    {
        int CCFileLength { get; }

        byte[] ReadCCFile();

        void WriteCCFile();

        void WriteCCFile(byte[] initialBytes);

        /// <summary>
        /// Fills the byte array with the default CC file content.
        /// </summary>
        void InitEmptyCCFile();
    }
}
