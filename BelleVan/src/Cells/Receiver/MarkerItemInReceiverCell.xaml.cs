using NLog;

namespace BelleVan.Cells.Receiver;

public partial class MarkerItemInReceiverCell : ViewCell
{
    public MarkerItemInReceiverCell()
	{
		// Builds the cell's view from its paired XAML; named elements exist only afterwards.
		InitializeComponent();
    }
    
}
