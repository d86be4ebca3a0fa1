/*
 * Presents and writes numbered passwords, reports each password's length, gives the configuration
 * password number, and maps areas to password numbers.
 */
namespace MauiLibraryNfc.St25Sdk.Tags
{
    interface STType5PasswordInterface
    {
        void PresentPassword(int passwordNumber, byte[] password);

        void WritePassword(int passwordNumber, byte[] passwordvalue);

        int GetPasswordLength(int passwordNumber);

        int ConfigurationPasswordNumber { get; }

        int GetPasswordNumber(int areaNumber);

        void SetPasswordNumber(int areaNumber, int passwordNumber);
    }
}
