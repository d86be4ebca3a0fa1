/*
 * Picks the cell for each entry in the receiver's visible list: a ReceiverVisibleMarkerCellItem
 * gets the marker cell, and anything else, null included, gets the sensor cell.
 */
using BelleVan.Cells.Receiver;
using BelleVan.ViewModels.Cells.Receiver;

namespace BelleVan.Classes.DataTemplateSelectors;

public class ReceiverVisibleCellTemplateSelector : DataTemplateSelector
{
    public DataTemplate DTVisibleMarkerCell { get; set; }
    public DataTemplate DTVisibleSensorCell { get; set; }

    public ReceiverVisibleCellTemplateSelector()
    {
        // Each template is created once, and the public setters let markup replace it.
        DTVisibleMarkerCell = new DataTemplate(typeof(ReceiverVisibleMarkerCell));
        DTVisibleSensorCell = new DataTemplate(typeof(ReceiverVisibleSensorCell));
    }

    /// <summary>
    /// Only the marker type is tested, so any new item type is drawn as a sensor.
    /// </summary>
    protected override DataTemplate? OnSelectTemplate(object item, BindableObject container) => item switch
    {
        ReceiverVisibleMarkerCellItem => DTVisibleMarkerCell,
        _ => DTVisibleSensorCell,
    };
}
