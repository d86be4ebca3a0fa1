/*
 * Declares cache control in pairs: invalidate and validate, activate and deactivate, and one bool
 * query for each pair, plus UpdateCache.
 */
namespace MauiLibraryNfc.St25Sdk.SysFile
{
    interface CacheInterface
    {
        void InvalidateCache();

        void ValidateCache();

        void ActivateCache();

        void DeactivateCache();

        void UpdateCache();

        bool IsCacheValid();

        bool IsCacheActivated();
    }
}
