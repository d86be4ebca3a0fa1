/*
 * Walks the receiver's settings menu on a started app against a simulated RdwlSensor, and checks
 * what ends up in the receiver's tables and parameters. Each test builds its own receiver with a
 * distinct serial. It places that receiver and any other sensors on the simulated radio through
 * OpenReceiverMenu, then drives pages by control names, row predicates and dialog answers through
 * Drive. Edits change the app's list pages first. They reach the receiver only through
 * abWriteSettings, a confirmed AreYouSure and an acknowledged saved alert; the tests then read
 * them back with Table, Get or Serials. Every placed peripheral is kept in _inRange so Dispose can
 * remove it.
 */
using Acr.UserDialogs;
using Android.App;
using Android.Content;
using BelleVan.Classes;
using BelleVan.Host;
using BelleVan.Pages.CommonConfig;
using BelleVan.Pages.ReceiverPages;
using BelleVan.Resources.Strings;
using JalroLio;
using JalroLio.Devices;
using JalroLioPages;
using MauiLibrary;
using Plugin.BLE.Simulation;
using PrineraConsts;
using SimulatedSensors;

namespace BelleVan.Tests.Jobs;

/// <summary>
/// The receiver (RDWL) jobs, from the home list through the receiver's settings menu, against a
/// simulated receiver with other simulated sensors in range.
/// </summary>
[Collection("Android host")]
public class ReceiverTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so this list holds only the current test's
    /// peripherals.
    /// </summary>
    private readonly List<SimSensor> _inRange = [];

    public void Dispose()
    {
        // Dispose runs after each test, failed ones included: it returns home, then takes every
        // placed peripheral off the radio for the next test in the collection.
        Drive.Home();
        foreach (var sensor in _inRange)
            Radio.Remove(sensor.Peripheral);
    }

    /// <summary>Places the sensors, starts the app, and opens the receiver's settings menu the shortest way.</summary>
    private MenuSettingsRdwlPage OpenReceiverMenu(RdwlSensor receiver, params SimSensor[] others)
    {
        // Prepend puts the receiver first, so it is placed before the other sensors.
        foreach (var sensor in others.Prepend(receiver))
            _inRange.Add(Drive.Place(sensor));
        // rcvpass1 is the password OpenSettings uses to reach the receiver's menu.
        return Drive.OpenSettings<MenuSettingsRdwlPage>(receiver, "rcvpass1");
    }

    private static T Named<T>(Element page, string name) where T : class => Drive.Main(() => page.FindByName<T>(name));

    private static T Open<T>(Page from, string button) where T : Page
    {
        Drive.Press(from, button);
        // Returns the page of type T that the press leads to, for later steps.
        return Drive.WaitForPage<T>();
    }

    private static void WaitLoaded(Page page)
    {
        // Loading is over when the vwLoading indicator hides, so data the page reads is in place
        // after the wait.
        var loading = Named<AgActivityIndicator>(page, "vwLoading");
        Drive.WaitUntil(() => !loading.IsVisible, $"{page.GetType().Name} loaded");
    }

    /// <summary>The back key.</summary>
    private static void Back() => Drive.Main(() => { Shell.Current.Navigation.PopAsync(false); });

    /// <summary>Presses OK on the alert with this message.</summary>
    private static void Alert(string message)
    {
        // Takes the newest open alert with exactly this message, so an older alert with other text
        // is not answered.
        var alert = Drive.WaitUntil(() => UserDialogs.Open.OfType<AlertConfig>().LastOrDefault(a => a.Message == message), "alert " + message);
        Drive.Main(() => UserDialogs.Answer(alert));
    }

    private static void Prompt(string text)
    {
        // Answers the newest open prompt, whatever its title.
        var prompt = Drive.WaitUntil(() => UserDialogs.Open.OfType<PromptConfig>().LastOrDefault(), "prompt");
        Drive.Main(() => UserDialogs.Answer(prompt, text));
    }

    /// <summary>The texts each row of a list shows (call on the main thread).</summary>
    private static List<string> RowTexts(ListView list) =>
        ((ITemplatedItemsView<Cell>)list).TemplatedItems.OfType<ViewCell>()
            .Select(c => string.Join(" ", Drive.Find<Label>(c.View).Where(l => l.IsVisible && !string.IsNullOrEmpty(l.Text)).Select(l => l.Text))).ToList();

    /// <summary>
    /// Wraps RowTexts in Drive.Main. A row whose visible labels read "A" and "B", plus an empty
    /// one, gives "A B".
    /// </summary>
    private static List<string> Rows(Page page, string list = "listViewDevices") => Drive.Main(() => RowTexts(page.FindByName<ListView>(list)));

    /// <summary>The receiver's sensor settings for a family, once its tables are read.</summary>
    private static ReceiverSensorsConfigurationPage OpenSensorsConfiguration(MenuSettingsRdwlPage menu, TypePrefixFw family)
    {
        // LSWL opens bListLswl; every other family opens bListAmwl.
        var page = Open<ReceiverSensorsConfigurationPage>(menu, family == TypePrefixFw.LSWL ? "bListLswl" : "bListAmwl");
        WaitLoaded(page);
        return page;
    }

    private static ReceiverListOfSensorsPage OpenSensorList(ReceiverSensorsConfigurationPage page)
    {
        // The sensor list is reached through the cell whose type is PARAM_RD_LIST_SENSORS.
        Drive.TapRow(Named<ListView>(page, "listView"), i => ((ConfigurationCellItem)i).configurationCellType == ConfigurationCellType.PARAM_RD_LIST_SENSORS);
        return Drive.WaitForPage<ReceiverListOfSensorsPage>();
    }

    /// <summary>
    /// Row 1 of the configuration list is the list-count cell, compared against ListCellOf.
    /// </summary>
    private static string ListCell(ReceiverSensorsConfigurationPage page) => Rows(page, "listView")[1];

    /// <summary>
    /// The expected cell text: the List word, the type name TypeDeviceFromPrefix gives for the
    /// family, and the count, space-separated.
    /// </summary>
    private static string ListCellOf(TypePrefixFw family, int count) =>
        $"{AGResources.StringList} {DeviceBaseParam.TypeDeviceFromPrefix(family)} {count}";

    private static void AddBySerial(ReceiverListOfSensorsPage list, int serial)
    {
        // abAddRow opens a prompt, which is answered with the serial as text.
        Drive.Press(list, "abAddRow");
        Prompt(serial.ToString());
    }

    /// <summary>
    /// Copies the page's listDevices as T on the main thread.
    /// </summary>
    private static List<T> Items<T>(ReceiverListOfBasePage page) => Drive.Main(() => page.listDevices.Cast<T>().ToList());

    /// <summary>Serials of a receiver's sensor list, as the receiver keeps them (item: address, serial u32, PIN, status).</summary>
    private static int[] Serials(RdwlSensor receiver, byte readCmd) =>
        receiver.Table(readCmd).Select(item => BitConverter.ToInt32(item, 1)).ToArray();

    [Theory]
    [InlineData(TypePrefixFw.LSWL, 14000101, 12000300)]
    [InlineData(TypePrefixFw.AMWL, 14000102, 13000300)]
    public void SensorListIsWrittenToTheReceiverInPiecesThenCleared(TypePrefixFw family, int receiverSerial, int firstSerial)
    {
        // The theory runs once per family, each with its own receiver serial and serial range.
        var receiver = new RdwlSensor("RCV", receiverSerial);
        var configuration = OpenSensorsConfiguration(OpenReceiverMenu(receiver), family);
        // A new receiver starts with a count of 0 for the family.
        Assert.Equal(ListCellOf(family, 0), ListCell(configuration));

        var list = OpenSensorList(configuration);
        // Four serials after firstSerial; for LSWL these are 12000301 to 12000304.
        int[] serials = [firstSerial + 1, firstSerial + 2, firstSerial + 3, firstSerial + 4];
        foreach (var serial in serials)
            AddBySerial(list, serial);
        Back();
        // After Back, the count cell must reach 4 before writing.
        Drive.WaitUntil(() => RowTexts(configuration.FindByName<ListView>("listView"))[1] == ListCellOf(family, 4), "List 4");
        Drive.Press(configuration, "abWriteSettings");
        Drive.Confirm(AGResources.StringAreYouSure, true);
        Alert(AGResources.StringSettingsHaveBeenSaved);
        // The read command passed to Table differs by family. Assert.Equal on the arrays also
        // checks that the serials keep the order they were added.
        byte table = family == TypePrefixFw.LSWL ? (byte)0x20 : (byte)0x22;
        Assert.Equal(serials, Serials(receiver, table));

        list = OpenSensorList(configuration);
        // Clearing asks its own confirm and changes only the app's list until it is written.
        Drive.Press(list, "abDeleteAllRow");
        Drive.Confirm(AGResourcesTkrd.StringClearListDevicesInReceiver, true);
        Back();
        Drive.Press(configuration, "abWriteSettings");
        Drive.Confirm(AGResources.StringAreYouSure, true);
        Alert(AGResources.StringSettingsHaveBeenSaved);
        // After the second write, the receiver's table has no items.
        Assert.Empty(receiver.Table(table));
    }

    [Fact]
    public void StoredSensorWhoseAddressAnotherDeviceTookIsDroppedWithAnAlert()
    {
        var receiver = new RdwlSensor("RCV", 14000103);
        var amwl = new AmwlSensor("AM", 13000501);
        // The receiver sees the AMWL sensor, which is also placed on the radio below.
        receiver.Seen.Add(amwl);
        var menu = OpenReceiverMenu(receiver, amwl);
        var list = OpenSensorList(OpenSensorsConfiguration(menu, TypePrefixFw.LSWL));
        AddBySerial(list, 12000501);
        // The address the app picked for the new LSWL entry is read back from the list.
        var address = Assert.Single(Items<DeviceItemInReceiver>(list)).Address;
        Back();
        // Two backs return to the receiver menu.
        Back();

        // The AMWL is given the same address through CMD_RD_WR_ADDR before the configuration is
        // opened again.
        amwl.Set(Consts.CMD_RD_WR_ADDR, [address]);
        var configuration = OpenSensorsConfiguration(menu, TypePrefixFw.LSWL);

        Alert(AGResourcesTkrd.StringAddressCoincidence);
        // After the alert, the clashing entry is gone and the count shows 0.
        Assert.Equal(ListCellOf(TypePrefixFw.LSWL, 0), ListCell(configuration));
    }

    [Fact]
    public void SensorsTickedAmongTheVisibleOnesJoinTheListWithAFreeAddressAndTheirPin()
    {
        var receiver = new RdwlSensor("RCV", 14000104);
        var lswl1 = new LswlSensor("LS1", 12000601);
        var lswl2 = new LswlSensor("LS2", 12000602);
        var amwl = new AmwlSensor("AM", 13000601);
        var list = OpenSensorList(OpenSensorsConfiguration(OpenReceiverMenu(receiver, lswl1, lswl2, amwl), TypePrefixFw.LSWL));

        var visible = Open<ReceiverListOfVisibleDevicesPage>(list, "abAddByBle");
        // Rows fill in as sensors are found, so the wait repeats until both LSWL serials are
        // listed.
        Drive.WaitUntil(() => RowTexts(visible.FindByName<ListView>("listViewDevices")) is var rows && rows.Contains("12000601") && rows.Contains("12000602"), "both LSWL sensors shown");
        // The AMWL sensor is in range but not offered for the LSWL list.
        Assert.DoesNotContain("13000601", Rows(visible));
        var row = Rows(visible).IndexOf("12000602");
        // Ticks the checkbox inside the templated cell at the index found above, on the main
        // thread.
        Drive.Main(() => Drive.Find<CheckBox>(((ViewCell)((ITemplatedItemsView<Cell>)visible.FindByName<ListView>("listViewDevices")).TemplatedItems[row]).View).Single().IsChecked = true);
        Drive.Press(visible, "abMoveDeviceToList");

        // Moving the ticked sensors returns to the list page.
        Drive.WaitUntil(() => AndroidPhone.CurrentPage == list, "back on the list");
        var added = Assert.Single(Items<DeviceItemInReceiver>(list));
        // The entry takes the ticked serial, the PIN 2060, and an address from 1 to 254.
        Assert.Equal((12000602, "2060"), (added.SerialNumberNum, added.Pin));
        Assert.InRange(added.Address, 1, 254);
    }

    [Theory]
    [InlineData(14000105, "13000701", nameof(AGResourcesTkrd.StringWrongTypeOfDevice))]
    [InlineData(14000107, "1200070", nameof(AGResourcesTkrd.StringShortSN))]
    public void SerialOfAnotherFamilyOrTooShortIsRefused(int receiverSerial, string serial, string alert)
    {
        // Case one types a serial from the AMWL range into an LSWL list, and case two a
        // seven-digit serial; each case names the alert resource it expects.
        var receiver = new RdwlSensor("RCV", receiverSerial);
        var list = OpenSensorList(OpenSensorsConfiguration(OpenReceiverMenu(receiver), TypePrefixFw.LSWL));

        Drive.Press(list, "abAddRow");
        Prompt(serial);

        // The resource name from InlineData is turned into its text through ResourceManager.
        Alert(AGResourcesTkrd.ResourceManager.GetString(alert)!);
        // A refused serial adds nothing.
        Assert.Empty(Items<DeviceItemInReceiver>(list));
    }

    [Fact]
    public void SensorAddressAndPinAreEditedInItsSubPageThenItIsRemoved()
    {
        var receiver = new RdwlSensor("RCV", 14000106);
        var list = OpenSensorList(OpenSensorsConfiguration(OpenReceiverMenu(receiver), TypePrefixFw.LSWL));
        AddBySerial(list, 12000801);
        // The only row is the one just added.
        Drive.TapRow(Named<ListView>(list, "listViewDevices"), _ => true);
        var sub = Drive.WaitForPage<ConfigurationSubPage>();
        var cells = Named<ListView>(sub, "listView");

        Drive.TapRow(cells, c => ((ConfigurationCellItem)c).configurationCellType == ConfigurationCellType.PARAM_ADDRESS_LLS);
        var stepper = Drive.WaitForPage<EditStepperPage>();
        // The entry text is set directly, and the value is kept when the page is left with Back,
        // as the asserts below show.
        Drive.Main(() => stepper.FindByName<Entry>("entry").Text = "20");
        Back();
        Drive.WaitForPage<ConfigurationSubPage>();
        Drive.TapRow(cells, c => ((ConfigurationCellItem)c).configurationCellType == ConfigurationCellType.PARAM_PIN_BT_PIN);
        var entry = Drive.WaitForPage<EditEntryPage>();
        Drive.Main(() => entry.FindByName<Entry>("entry").Text = "1234");
        Back();

        Drive.WaitForPage<ConfigurationSubPage>();
        // Sub-page rows end with the new values.
        Assert.Contains(Rows(sub, "listView"), r => r.StartsWith(AGResources.StringNetworkAddress) && r.EndsWith(" 20"));
        Assert.Contains(Rows(sub, "listView"), r => r.StartsWith(AGResources.StringPIN) && r.EndsWith(" 1234"));
        var stored = Assert.Single(Items<DeviceItemInReceiver>(list));
        // The edits also reach the stored list item.
        Assert.Equal((20, "1234"), (stored.Address, stored.Pin));

        // abAction removes the device once confirmed and returns to the list.
        Drive.Press(sub, "abAction");
        Drive.Confirm(AGResourcesTkrd.StringDialogRemoveDevice, true);
        Drive.WaitUntil(() => AndroidPhone.CurrentPage == list, "back on the list");
        Assert.Empty(Items<DeviceItemInReceiver>(list));
    }

    private static void TapCell(Page page, ConfigurationCellType type) =>
        Drive.TapRow(Named<ListView>(page, "listView"), c => ((ConfigurationCellItem)c).configurationCellType == type);

    /// <summary>Types a marker serial (field 0) or a group (field 1) into the add dialog and presses OK.</summary>
    private static void AddMarker(ReceiverListOfMarkersPage list, int field, string text)
    {
        Drive.Press(list, "abAddRow");
        // The add dialog is a native AlertDialog, matched by its title.
        var dialog = Drive.WaitUntil(() => AlertDialog.Showing is { } d && d.Title == AGResourcesTkrd.StringDialogTitleAddToList ? d : null, "the add dialog");
        Drive.Main(() =>
        {
            // Field 0 selects the first EditText, for a serial; any other value selects the
            // second, for a group.
            var id = field == 0 ? global::MauiLibrary.Resource.Id.dialog_edit_text_0 : global::MauiLibrary.Resource.Id.dialog_edit_text_1;
            ((Android.Widget.EditText)dialog.View!.FindViewById(id)!).Text = text;
            dialog.Press(Android.Content.DialogButtonType.Positive);
        });
    }

    [Fact]
    public void MarkerSettingsAreWrittenThenTheMarkerTable()
    {
        var receiver = new RdwlSensor("RCV", 14000108);
        var page = Open<ReceiverMarkersConfigurationPage>(OpenReceiverMenu(receiver), "bListMkwl");
        WaitLoaded(page);

        TapCell(page, ConfigurationCellType.PARAM_RD_MKWL_SETTINGS);
        var mode = Drive.WaitForPage<EditCheckListPage>();
        // Selecting a mode means tapping the first Frame inside the radio button whose NameCheck
        // tag is All.
        Drive.Tap(Drive.Main(() => mode.FindByName<StackLayout>("slListRadioButton").Children.OfType<RadioButton>()
            .Single(r => ((NameCheck)r.Value).Tag == (int)ModeWorkReceiverWithMarkers.All).GetVisualTreeDescendants().OfType<Frame>().First()));
        Back();
        // Each edit page is left with Back, and the markers configuration page is waited for
        // before the next cell is tapped.
        TapCell(Drive.WaitForPage<ReceiverMarkersConfigurationPage>(), ConfigurationCellType.PARAM_RD_TIME_ACTIVE_STATE_MKWL);
        var hold = Drive.WaitForPage<EditEntryPage>();
        Drive.Main(() => hold.FindByName<Entry>("entry").Text = "120");
        Back();
        TapCell(Drive.WaitForPage<ReceiverMarkersConfigurationPage>(), ConfigurationCellType.PARAM_RD_NET_ADDR_MKWL);
        var address = Drive.WaitForPage<EditStepperPage>();
        Drive.Main(() => address.FindByName<Entry>("entry").Text = "7");
        Back();
        TapCell(Drive.WaitForPage<ReceiverMarkersConfigurationPage>(), ConfigurationCellType.PARAM_RD_LIST_SENSORS);
        var list = Drive.WaitForPage<ReceiverListOfMarkersPage>();
        // One marker by serial and one by group number.
        AddMarker(list, 0, "1000901");
        AddMarker(list, 1, "5");
        Back();

        Drive.WaitForPage<ReceiverMarkersConfigurationPage>();
        Drive.Press(page, "abWriteSettings");
        Drive.Confirm(AGResources.StringAreYouSure, true);
        Alert(AGResources.StringSettingsHaveBeenSaved);

        // The first byte of the settings parameter holds the mode, and the hold time is read as a
        // UInt16 from its parameter's bytes.
        Assert.Equal((byte)ModeWorkReceiverWithMarkers.All, receiver.Get(TKRDConfigConst.PARAM_MKWL_SETTINGS)[0]);
        Assert.Equal(7, receiver.Get(TKRDConfigConst.PARAM_NET_ADDR_MKWL)[0]);
        Assert.Equal(120, BitConverter.ToUInt16(receiver.Get(TKRDConfigConst.PARAM_LOGIC_OUT_MKWL_DEF_FIX_DELAY)));
        // Each item's first four bytes read as Int32 give the serial or group, in the order added.
        Assert.Equal(new[] { 1000901, 5 }, receiver.Table(0x24).Select(item => BitConverter.ToInt32(item, 0)).ToArray());
    }

    private static void DeleteAll(ReceiverListOfSensorsPage list)
    {
        Drive.Press(list, "abDeleteAllRow");
        Drive.Confirm(AGResourcesTkrd.StringClearListDevicesInReceiver, true);
        // Deleting all must leave the page's list empty.
        Assert.Empty(Items<DeviceItemInReceiver>(list));
    }

    [Fact]
    public void ListIsReadFromTheReceiver_SavedToAFile_AndLoadedBackFromTheSavedFiles()
    {
        var receiver = new RdwlSensor("RCV", 14000109);
        var configuration = OpenSensorsConfiguration(OpenReceiverMenu(receiver), TypePrefixFw.LSWL);
        var list = OpenSensorList(configuration);
        AddBySerial(list, 12000901);
        AddBySerial(list, 12000902);
        Back();
        Drive.WaitForPage<ReceiverSensorsConfigurationPage>();
        Drive.Press(configuration, "abWriteSettings");
        Drive.Confirm(AGResources.StringAreYouSure, true);
        Alert(AGResources.StringSettingsHaveBeenSaved);
        list = OpenSensorList(configuration);
        // Serial, address and PIN as the app holds them after writing; both reloads are compared
        // against this.
        var written = Items<DeviceItemInReceiver>(list).Select(d => (d.SerialNumberNum, d.Address, d.Pin)).ToList();
        // The local list is emptied so each load has to restore it.
        DeleteAll(list);

        var actions = Open<ReceiverActionWithListPage>(list, "abActionWithList");
        Drive.Press(actions, "abReadListFromDevice");
        Drive.Confirm($"{AGResourcesTkrd.StringReadListFromDevice}?", true);
        // The success alert carries the number of entries read, 2.
        Alert(string.Format(AGResourcesTkrd.StringReadListSuccessfully, 2));
        Drive.WaitUntil(() => AndroidPhone.CurrentPage == list, "back on the list");
        Assert.Equal(written, Items<DeviceItemInReceiver>(list).Select(d => (d.SerialNumberNum, d.Address, d.Pin)));

        actions = Open<ReceiverActionWithListPage>(list, "abActionWithList");
        Drive.Press(actions, "abSaveListToFile");
        Alert(AGResourcesTkrd.StringTableSaveSuccesfully);
        Back();
        DeleteAll(Drive.WaitForPage<ReceiverListOfSensorsPage>());

        actions = Open<ReceiverActionWithListPage>(list, "abActionWithList");
        Drive.Press(actions, "abLoadListFromIntFile");
        var files = Drive.WaitUntil(() => CommunityToolkit.Maui.Views.Popup.Current is { } p ? Drive.Find<ListView>(p).FirstOrDefault() : null, "the saved files");
        // The saved file is chosen by a name containing the receiver serial followed by an
        // underscore.
        Drive.TapRow(files, f => ((DataFile)f).Name.Contains(" 14000109_"));
        Drive.WaitUntil(() => UserDialogs.Open.OfType<AlertConfig>().LastOrDefault(), "the loaded alert");
        // The alert after loading is answered whatever its text.
        Drive.Main(() => UserDialogs.Answer(UserDialogs.Open.OfType<AlertConfig>().Last()));
        Drive.WaitUntil(() => AndroidPhone.CurrentPage == list, "back on the list");
        Assert.Equal(written, Items<DeviceItemInReceiver>(list).Select(d => (d.SerialNumberNum, d.Address, d.Pin)));
    }

    [Fact]
    public void ListIsSharedAsAFile_AndLoadedBackFromTheFileTheUserPicks()
    {
        var receiver = new RdwlSensor("RCV", 14000111);
        var list = OpenSensorList(OpenSensorsConfiguration(OpenReceiverMenu(receiver), TypePrefixFw.LSWL));
        AddBySerial(list, 12000911);
        var listed = Items<DeviceItemInReceiver>(list).Select(d => (d.SerialNumberNum, d.Address, d.Pin)).ToList();

        // Drive.Starts returns the intent the share button starts; exactly one file must come with
        // it.
        var file = Assert.Single(Drive.Files(Drive.Starts(() => Drive.Press(Open<ReceiverActionWithListPage>(list, "abActionWithList"), "abSendList"))));
        Back();
        DeleteAll(Drive.WaitForPage<ReceiverListOfSensorsPage>());
        var actions = Open<ReceiverActionWithListPage>(list, "abActionWithList");
        // Baseline, so only alerts shown after this point are counted.
        int shown = UserDialogs.Shown.Count;
        // Each call presses the load button and returns the intent it started.
        Intent Picker() => Drive.Starts(() => Drive.Press(actions, "abLoadListFromExtFile"));

        AndroidHost.SetActivityResult(Picker(), null); // the user cancels: nothing is loaded
        var picker = Picker();
        // The second picker must be an open-document request.
        Assert.Equal(Intent.ActionOpenDocument, picker.Action);
        // The shared file's path is turned into a URI and returned as the picked document.
        AndroidHost.SetActivityResult(picker, new Intent().SetData(Android.Net.Uri.Parse(new Uri(file).AbsoluteUri)));

        Alert(string.Format(AGResourcesTkrd.StringReadListSuccessfully, 1));
        // Only one alert since the baseline, so the cancelled pick showed none.
        Assert.Single(UserDialogs.Shown.Skip(shown).OfType<AlertConfig>());
        Drive.WaitUntil(() => AndroidPhone.CurrentPage == list, "back on the list");
        Assert.Equal(listed, Items<DeviceItemInReceiver>(list).Select(d => (d.SerialNumberNum, d.Address, d.Pin)));
    }

    [Fact]
    public void MarkerTimeIsEditedInItsSubPage_AndTickedMarkersAreDeleted()
    {
        var receiver = new RdwlSensor("RCV", 14000110);
        var page = Open<ReceiverMarkersConfigurationPage>(OpenReceiverMenu(receiver), "bListMkwl");
        WaitLoaded(page);
        TapCell(page, ConfigurationCellType.PARAM_RD_LIST_SENSORS);
        var list = Drive.WaitForPage<ReceiverListOfMarkersPage>();
        AddMarker(list, 0, "1001001");
        AddMarker(list, 1, "12");
        AddMarker(list, 0, "1001003");

        Drive.TapRow(Named<ListView>(list, "listViewDevices"), m => ((MarkerItemInReceiver)m).SerialNumberOrGroupNum == 1001003);
        var sub = Drive.WaitForPage<ConfigurationSubPage>();
        TapCell(sub, ConfigurationCellType.PARAM_RD_TIME_ACTIVE_STATE_MKWL);
        var time = Drive.WaitForPage<EditEntryPage>();
        Drive.Main(() => time.FindByName<Entry>("entry").Text = "45");
        Back();
        Drive.WaitForPage<ConfigurationSubPage>();
        Back();
        // Markers not edited keep a polling time of 300; the edited one has 45.
        Assert.Equal([300, 300, 45], Items<MarkerItemInReceiver>(list).Select(m => m.PollingTime));

        var edit = Open<ReceiverEditListOfMarkersPage>(list, "abEditList");
        var rows = Named<ListView>(edit, "listViewDevices");
        foreach (var row in new[] { 0, 1 })
            Drive.Main(() => Drive.Find<CheckBox>(((ViewCell)((ITemplatedItemsView<Cell>)rows).TemplatedItems[row]).View).Single().IsChecked = true);
        Drive.Press(edit, "abDeleteMarkers");
        Drive.Confirm(AGResourcesTkrd.StringDialogRemoveSelectObjects, true);
        // Only the third marker is left on the edit page.
        Assert.Equal(["1 ID 1001003"], Rows(edit));
        Back();
        Drive.WaitUntil(() => AndroidPhone.CurrentPage == list, "back on the list");

        var left = Assert.Single(Items<MarkerItemInReceiver>(list));
        // The remaining marker's Idx is now 0, and it keeps its edited time.
        Assert.Equal((1001003, 0, 45), (left.SerialNumberOrGroupNum, left.Idx, left.PollingTime));
    }
}
