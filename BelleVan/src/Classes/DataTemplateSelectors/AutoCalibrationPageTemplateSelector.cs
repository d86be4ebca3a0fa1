/*
 * Chooses the carousel page view for each auto-calibration item by its type: an ACalibrationTable
 * item gets the table view, and any other item, null included, gets the main controls view.
 */
using BelleVan.MyElements.CarouselViews;
using BelleVan.ViewModels.CarouselView;

namespace BelleVan.Classes.DataTemplateSelectors;

/// <summary>
/// The two carousel pages of auto-calibration: the controls and the table.
/// </summary>
public class AutoCalibrationPageTemplateSelector : DataTemplateSelector
{
	public DataTemplate DTAutoCalibrationMain { get; set; }
	public DataTemplate DTAutoCalibrationTable { get; set; }

	public AutoCalibrationPageTemplateSelector()
	{
		DTAutoCalibrationMain = new DataTemplate(typeof(AutoCalibrationMain));
		DTAutoCalibrationTable = new DataTemplate(typeof(AutoCalibrationTable));
	}

	/// <summary>
	/// The discard arm means no item is left without a page.
	/// </summary>
	protected override DataTemplate? OnSelectTemplate(object item, BindableObject container) => item switch
	{
		ACalibrationTable => DTAutoCalibrationTable,
		_ => DTAutoCalibrationMain,
	};
}
