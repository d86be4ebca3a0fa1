using JalroLio.Devices;

namespace BelleVan.Cells.ListBleDevices
{
    public partial class LlsItemCell : ViewCell
    {
        public LlsItemCell()
        {
            InitializeComponent();
            // The button forwards to whatever BindingContext the cell holds when it is pressed,
            // not when it was created.
            abUpList.callback = ActionUpList;
        }

        /// <summary>
        /// ViewCells are reused while scrolling, so every branch sets both images; otherwise a
        /// recycled cell would keep the previous device's icon and indicator.
        /// </summary>
        void ViewCell_BindingContextChanged(object sender, EventArgs e)
        {
            DeviceLls device = this.BindingContext as DeviceLls;
            if (device != null)
            {
                // Only a device with Error equal to Correct gets the OK icon and a stabilization
                // indicator; any other error value, or a context that is not a DeviceLls, shows
                // PrineraError with the indicator hidden.
                if (device.Error == (int)BaseDeviceBle.Errors.Correct)
                {
                    image.Source = Application.Current.Resources["PrineraOk"] as ImageSource;
                    if (device.LevelStabilization != JalroLio.StatusStabilization.NOT_SUPPORT)
                    {
                        // The YES status shows the "Stabilization" resource, and every other
                        // checked status shows "NoStabilization".
                        if (device.LevelStabilization == JalroLio.StatusStabilization.YES)
                        {
                            imageStabilization.Source = Application.Current.Resources["Stabilization"] as ImageSource;
                        }
                        else
                        {
                            imageStabilization.Source = Application.Current.Resources["NoStabilization"] as ImageSource;
                        }
                        imageStabilization.IsVisible = true;
                    }
                    else
                    {
                        imageStabilization.IsVisible = false;
                    }
                }
                else
                {
                    image.Source = Application.Current.Resources["PrineraError"] as ImageSource;
                    imageStabilization.IsVisible = false;
                }
            }
            else
            {
                image.Source = Application.Current.Resources["PrineraError"] as ImageSource;
                imageStabilization.IsVisible = false;
            }
        }

        private void ActionUpList()
        {
            (base.BindingContext as BaseDeviceBle)?.ActionUpList();
        }
    }
}
