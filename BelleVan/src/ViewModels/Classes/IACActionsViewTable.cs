/*
 * Contract for a table view that reacts when its page appears.
 */
namespace BelleVan.ViewModels.Classes
{
    internal interface IACActionsViewTable
    {
        void OnAppearing();
    }
}
