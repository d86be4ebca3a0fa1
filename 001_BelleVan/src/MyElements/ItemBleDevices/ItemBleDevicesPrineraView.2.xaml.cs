using BelleVan.ViewModel;
using CommunityToolkit.Mvvm.ComponentModel;
using MauiLibrary.LogicDevice;
using JalroLio.LogicDevice;
using Microsoft.Maui.Controls.Xaml;
using System.ComponentModel.Design;



namespace BelleVan.MyElements.ItemBleDevices
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ItemBleDevicesPrineraView : ItemBleDevicesBaseView, IItemBleLsView
	{
	}
}
