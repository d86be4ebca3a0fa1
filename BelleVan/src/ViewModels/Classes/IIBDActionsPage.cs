/*
 * Page actions for resetting a password, checking a password and showing a saving indicator.
 */
namespace BelleVan.ViewModels.Classes
{
    internal interface IIBDActionsPage
    {
        void ResetPassword(bool supported);

        void CheckPassword();

        void SavingIndicatorVisible();
    }
}
