/*
 * Page actions for starting, stopping and configuring auto-calibration, and for handling a tare
 * table along with its count of ready points.
 */
namespace BelleVan.ViewModels.Classes
{
    internal interface IACActionsPage
    {
        void AutoCalibrationStop();

        void AutoCalibrationStart();

        void AutoCalibrationOptions();

        void ActionsWithCalibration(int countTareTableReady, IList<JalroLio.TarePoint> listTareCellItem);
    }
}
