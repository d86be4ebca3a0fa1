using Acr.UserDialogs;
using Android.App;
using BelleVan.Host;
using BelleVan.MyElements.CarouselViews;
using BelleVan.Resources.Strings;
using BelleVan.ViewModels.CarouselView;
using JalroLio.Devices;
using JalroLioPages;
using MauiLibrary;
using Plugin.BLE.Simulation;
using PrineraConsts;
using SimulatedSensors;
using static BelleVan.Tests.Jobs.Drive;

namespace BelleVan.Tests.Jobs;

/// <summary>
/// A sensor's settings: reached from its page's Settings button and the password check, the
/// configuration page reads, edits and writes the sensor's parameters.
/// </summary>
[Collection("Android host")]
public class ConfigurationTests
{
    private const string NewPassword = "pass4321";

    private static void Start(SimSensor sensor)
    {
        if (AndroidHost.CurrentActivity == null)
            AndroidHost.FileSystemRoot = Directory.CreateTempSubdirectory("android").FullName;
        Radio.BluetoothOn = true;
        sensor.Place();
        AndroidPhone.Start();
    }

    /// <summary>Back to the home list (the app disconnects there), the sensor out of range.</summary>
    private static void Leave(SimSensor sensor)
    {
        Home();
        Radio.Remove(sensor.Peripheral);
    }

    /// <summary>Taps the sensor's row on the home list and waits for its page to connect.</summary>
    private static ItemBleDevicesPage OpenSensor(SimSensor sensor)
    {
        var home = Page<ListBleDevicesPage>();
        var list = Find<ListView>(home, "listView");
        Until(() => list.ItemsSource?.Cast<object>().Any(d => d is BaseDeviceBle b && b.SerialNumber == sensor.Serial.ToString("D8")) == true, "row of the sensor");
        TapRow(list, d => d is BaseDeviceBle b && b.SerialNumber == sensor.Serial.ToString("D8"));
        var page = Page<ItemBleDevicesPage>();
        var loading = Find<View>(page, "vwLoading");
        Until(() => ((ItemBleMain)page.CarouselViewPages[0]).PrefixFw != TypePrefixFw.IUnknown && !loading.IsVisible, "connected sensor");
        return page;
    }

    /// <summary>Settings button, then the new password the default one must be replaced by: the settings menu opens.</summary>
    private static Page OpenMenu(ItemBleDevicesPage page)
    {
        var carousel = Find<CarouselView>(page, "carouselView");
        var main = Show<ItemBleDevicesMain>(carousel, page.CarouselViewPages[0]);
        OnMain(() => { Console.WriteLine("pre loading="+((View)page.FindByName("vwLoading")).IsVisible + " bc=" + main.BindingContext + " btn=" + main.FindByName("buttonConfig")); });
        Press(Find<AnimatedButton>(main, "buttonConfig"));
        Thread.Sleep(2000);
        OnMain(() => { foreach (var f in new[]{"_isAppearing","_isConnect"}) Console.WriteLine(f+"="+typeof(BaseContentPage).GetField(f, System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance)!.GetValue(page)); Console.WriteLine("loading="+((View)page.FindByName("vwLoading")).IsVisible); });
        Console.WriteLine(string.Join("|", AlertDialog.ShownDialogs.Select(d => d.Title + "/" + d.IsShowing)));
        EnterPassword(AGResources.StringChangePassword, NewPassword);
        return Until(() => AndroidPhone.CurrentPage is { } p && p != page ? p : null, "settings menu");
    }

    private static SimSensor Sensor(string family, int serial) => family switch
    {
        "AGLS" => new PrineraSensor("CFGA", 11000000 + serial),
        "PRINERA" => new PrineraSensor("CFGP", 10000000 + serial, "PRINERA-1.52"),
        "LSWL" => new LswlSensor("CFGL", 12000000 + serial),
        "AMWL" => new AmwlSensor("CFGM", 13000000 + serial),
        "MKWL" => new MkwlSensor("CFGK", 1000000 + serial),
        _ => new RdwlSensor("CFGR", 14000000 + serial),
    };

    /// <summary>From the start to the sensor's configuration page, its cells filled from the sensor.</summary>
    private static ConfigurationPage OpenConfiguration(SimSensor sensor)
    {
        Start(sensor);
        var menu = OpenMenu(OpenSensor(sensor));
        Press(Find<AnimatedButton>(menu, "bConfiguration"));
        var page = Page<ConfigurationPage>();
        var loading = Find<View>(page, "vwLoading");
        Until(() => !loading.IsVisible, "configuration read");
        return page;
    }

    private static ConfigurationCellItem Cell(ConfigurationPage page, string name) =>
        OnMain(() => ((ListView)page.FindByName("listView")).ItemsSource.OfType<ConfigurationCellItem>().Single(c => c.NameCell == name));

    /// <summary>Taps a cell and gives the edit page it opens.</summary>
    private static T Edit<T>(ConfigurationPage page, string name) where T : Page
    {
        TapRow(Find<ListView>(page, "listView"), i => i is ConfigurationCellItem c && c.NameCell == name);
        return Page<T>();
    }

    private static void Back() => OnMain(() => AndroidPhone.CurrentPage!.Navigation.PopAsync(false));

    /// <summary>Presses "Write settings" and gives the alert that follows.</summary>
    private static AlertConfig Write(ConfigurationPage page)
    {
        int shown = UserDialogs.Shown.Count;
        Press(Find<AnimatedButton>(page, "abWriteSettings"));
        return Alert(shown);
    }

    [Theory]
    [InlineData("AGLS")]
    [InlineData("PRINERA")]
    [InlineData("LSWL")]
    [InlineData("AMWL")]
    [InlineData("MKWL")]
    [InlineData("RDWL")]
    public void TheSensorsNameIsReadEditedAndWritten(string family)
    {
        var sensor = Sensor(family, 77001);
        string cell = family is "MKWL" or "RDWL" ? AGResourcesTklb.StringDeviceName : AGResources.StringIdentifier;
        try
        {
            var page = OpenConfiguration(sensor);
            Assert.Equal("CFG" + family switch { "AGLS" => "A", "PRINERA" => "P", "LSWL" => "L", "AMWL" => "M", "MKWL" => "K", _ => "R" }, Cell(page, cell).ValueCell);

            var edit = Edit<EditEntryPage>(page, cell);
            OnMain(() => ((Entry)edit.FindByName("entry")).Text = "NEWID");
            Back();
            Assert.Equal("NEWID", Cell(page, cell).ValueCell);

            var alert = Write(page);

            Assert.Equal(AGResources.StringSettingsHaveBeenSaved, alert.Message);
            Assert.Equal(SimSensor.Text("NEWID", 7), sensor.Get((byte)EParamCommonWrite.GetSetBtId));
        }
        finally
        {
            Leave(sensor);
        }
    }
}
