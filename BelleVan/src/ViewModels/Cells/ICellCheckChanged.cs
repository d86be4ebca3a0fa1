/*
 * Callback contract that lets a cell report its checked state, passing itself as sender.
 */
namespace BelleVan.ViewModels.Cells
{
    internal interface ICellCheckChanged
    {
        void CheckChanged(object sender, bool check);
    }
}
