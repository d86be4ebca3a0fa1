/*
 * Shows one list row for a device, picking its two status icons from app-wide resources whenever
 * the bound item changes, and passes a button press to the bound item.
 */
namespace BelleVan.Cells.ListBleDevices;

using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using JalroLio.Devices;
using MauiLibrary;


using BelleVan.Resources.Strings;

public partial class MarkerItemCell : ViewCell {
    public MarkerItemCell() {
        InitializeComponent();

        // BindingContext is read at press time, so a reused cell acts on its current item, and a
        // context that is not a BaseDeviceBle makes the press do nothing.
        abUpList.callback = () => {
            (BindingContext as BaseDeviceBle)?.ActionUpList();
        };
    }
    private void ViewCell_BindingContextChanged(object sender, EventArgs e) {
        // Every branch sets both images, so a reused cell never keeps icons from its previous
        // item.
        if (BindingContext is DeviceMarker dm) {
            if (dm.Error == (int)BaseDeviceBle.Errors.Correct) {
                image.Source = (ImageSource)Application.Current.Resources["MkwlOk"];
            }
            else {
                image.Source = (ImageSource)Application.Current.Resources["MkwlError"];
            }
            if (dm.IsConnectable) {
                imageAirStatus.Source = (ImageSource)Application.Current.Resources["AirConnectable"];
            }
            else {
                imageAirStatus.Source = (ImageSource)Application.Current.Resources["AirNotConnectable"];
            }
        }
        else {
            // A null or non-DeviceMarker context falls back to the error and not-connectable
            // icons.
            image.Source = (ImageSource)Application.Current.Resources["MkwlError"];
            imageAirStatus.Source = (ImageSource)Application.Current.Resources["AirNotConnectable"];
        }
    }
}
