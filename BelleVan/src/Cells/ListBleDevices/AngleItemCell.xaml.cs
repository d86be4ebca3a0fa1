/*
 * Shows a Bluetooth angle device's status in a list row and forwards a list action to the bound
 * device. When the binding context changes, it sets one image from the Error value and another
 * from IsConnectable, using image resources looked up by key in the application resources. The
 * constructor hands UpList to abUpList as its callback, and UpList calls ActionUpList on whatever
 * device is bound at that moment.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using System.ComponentModel.Design.Serialization;
using JalroLio.Devices;
using BelleVan.Resources.Strings;
using MauiLibrary;


namespace BelleVan.Cells.ListBleDevices
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AngleItemCell : ViewCell
	{
		public AngleItemCell ()
		{
			InitializeComponent ();
			// UpList reads BindingContext each time it runs, so a reused cell acts on its current
			// device.
			abUpList.callback = UpList;
		}

     
        private void ViewCell_BindingContextChanged(object sender, EventArgs e)
        {
            // A null context or any other type gives null here, which shows the error and
            // not-connectable images below.
            var context = BindingContext as DeviceAngle;
            if (context != null)
            {
                // Any Error value other than Correct counts as an error.
                if (context.Error == (int)BaseDeviceBle.Errors.Correct)
                {
                    image.Source = (Microsoft.Maui.Controls.ImageSource)Application.Current.Resources["AmwlOk"];
                }
                else
                {
                    image.Source = (Microsoft.Maui.Controls.ImageSource)Application.Current.Resources["AmwlError"];
                }

                if (context.IsConnectable)
                {
                    imageAirStatus.Source = (Microsoft.Maui.Controls.ImageSource)Application.Current.Resources["AirConnectable"];
                }
                else
                {
                    imageAirStatus.Source = (Microsoft.Maui.Controls.ImageSource)Application.Current.Resources["AirNotConnectable"];
                }


            }
            else
            {
                image.Source = (Microsoft.Maui.Controls.ImageSource)Application.Current.Resources["AmwlError"];
                imageAirStatus.Source = (Microsoft.Maui.Controls.ImageSource)Application.Current.Resources["AirNotConnectable"];

            }
        }

        /// <summary>
        /// The call does nothing if the context is null or not a BaseDeviceBle.
        /// </summary>
        private void UpList()
        {
            (BindingContext as BaseDeviceBle)?.ActionUpList();
        }
    }
}
