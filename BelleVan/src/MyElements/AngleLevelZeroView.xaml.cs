using BelleVan.Resources.Strings;
using JalroLio.DevicesParam;
using JalroLio.Events;
using PrineraConsts;

namespace BelleVan.MyElements;

public partial class AngleLevelZeroView : ContentView
{
    /// <summary>
    /// Last connection state reported through UpdateConnect; starts true before any event arrives.
    /// </summary>
    bool _isConnect = true;

    public AngleLevelZeroView()
	{
		InitializeComponent();

        lCaptionLevelFirst1.Text = AGResources.StringAngleOfDeviation.ToUpper();
        lCaptionLevelFirst2.Text = AGResources.StringFromHorizontal.ToUpper();

        // The angle control is initialised here, before any UpdateValue call can pass it angles
        // through SetAngle.
        angleControl.Init(TypePrefixFw.AMWL);
    }

    internal void UpdateValue(bool isConnect, DeviceAngleParam newparam)
    {
        // While disconnected, the label and angle control keep their last shown values.
        if (isConnect)
        {
            // The "d" format prints the angle as a whole number with no decimals.
            lTextAngleHorz.Text = $"{ newparam.AngleVert:d}°";

            angleControl.SetAngle(newparam.Roll, newparam.Tangage);
        }
    }

    internal void UpdateConnect(object sender, UpdateConnectEventArgs e)
    {
        _isConnect = e.IsConnect;
    }
}
