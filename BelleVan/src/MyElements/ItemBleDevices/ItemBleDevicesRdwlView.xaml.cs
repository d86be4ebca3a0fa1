/*
 * Displays a receiver's serial number and its per-type counts as a list item. Init sets the serial
 * number, SetInfo refreshes the current counts on each parameter update, and SetMeasuringParam
 * fills the configured totals only when IsConfigRequest is set. Devices or parameters of other
 * types leave the labels unchanged.
 */
using JalroLio;
using JalroLio.Devices;
using JalroLio.DevicesParam;
using PrineraConsts;
using BelleVan.Resources.Strings;

namespace BelleVan.MyElements.ItemBleDevices
{
	public partial class ItemBleDevicesRdwlView : ItemBleDevicesBaseView, IItemBleLsView
	{
		public View Control => this;

		public ItemBleDevicesRdwlView()
		{
			InitializeComponent();
		}

		public void Init(TypePrefixFw prefixFw, Action? updateIndicatorVisible, BaseDeviceBle? deviceBle, IndividualSensorSettings? individualSensorSettings)
		{
			if (deviceBle is DeviceReceiver recever)
			{
				tReceiverSN.Text = recever.SerialNumber;
			}
		}

		public void SetInfo(DeviceBaseParam deviceBaseParam, sbyte deviceError)
		{
			if (deviceBaseParam is DeviceReceiverParam receverParam)
			{

				lCurrentLswlCount.Text = receverParam.CurrentLswlCount.ToString();
				lCurrentAmwlCount.Text = receverParam.CurrentAmwlCount.ToString();
				lCurrentMkwlCount.Text = receverParam.CurrentMkwlCount.ToString();
			}
		}

		public void SetMeasuringParam(IndividualSensorSettings? individualSensorSettings, DeviceBaseParam deviceBaseParam)
		{
			if (deviceBaseParam.IsConfigRequest)
			{
				if (deviceBaseParam is DeviceReceiverParam receverParam)
				{
					// A total of zero or less shows the "no" string instead of a number, so 0
					// gives StringNo and 3 gives "3".
					lTotalLswlCount.Text = receverParam.TotalLswlCount > 0 ? receverParam.TotalLswlCount.ToString() : AGResources.StringNo;
					lTotalAmwlCount.Text = receverParam.TotalAmwlCount > 0 ? receverParam.TotalAmwlCount.ToString() : AGResources.StringNo;
					switch (receverParam.MkwlSettings)
					{
						case ModeWorkReceiverWithMarkers.All: lTotalMkwlCount.Text = AGResources.StringAny; break;
						// List mode shows the list label followed by the total in parentheses, so
						// a total of 4 gives the list text then "(4)".
						case ModeWorkReceiverWithMarkers.List: lTotalMkwlCount.Text = string.Format("{0} ({1:d})", AGResources.StringList, receverParam.TotalMkwlCount); break;
						// Any other mode value shows the "no" string.
						default: lTotalMkwlCount.Text = AGResources.StringNo; break;

					}
				}
			}
		}

		/// <summary>
		/// Signal strength is not shown here, so the value is ignored.
		/// </summary>
		public void UpdateRssi(int rssi)
		{
			;
		}

		public void SetDeviceVersion(IndividualSensorSettings? individualSensorSettings)
		{
			;
		}

		public sbyte GetDeviceError(DeviceBaseParam deviceBaseParam)
		{
			// Always reports zero, whatever parameters are passed.
			return 0;
		}
	}
}
