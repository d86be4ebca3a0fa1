/*
 * Shows one device log entry in a popup: a header with the device name, the entry's date and time,
 * and a list of rows describing what the entry changed, with back, OK and forward buttons beneath.
 * The constructor builds the whole layout once and binds the list view to listLogsDeviceItemParams
 * on this popup. SetLogsDeviceItem is the one place that fills the date and time labels and
 * refills that collection. It runs first from the constructor and then from the back and forward
 * callbacks, which step through the supplied log list. For the settings-change command, each
 * parameter row is relabelled with localized text by its type before it is added.
 */
using System.Collections.ObjectModel;
using BelleVan.Cells.Logs;
using BelleVan.Resources.Strings;
using CommunityToolkit.Maui.Views;
using MauiLibrary;
using JalroLio;
using JalroLio.Devices;
using PrineraConsts;

namespace BelleVan.Pages.PopupPages;

public class DetailLogInfoPage : Popup
{
    private readonly BaseDeviceBle deviceLls;
    /// <summary>
    /// Rewritten by SetLogsDeviceItem each time the shown entry changes; this date label sits at
    /// the start of its row, and the time label expands so it ends up at the far end.
    /// </summary>
    private readonly Label labelDate;

    private readonly Label labelTime;
    private readonly ListView listView;
    /// <summary>
    /// Created once in the constructor and afterwards only cleared and refilled, so the bound list
    /// view follows each change through the collection's own notifications rather than through a
    /// new instance.
    /// </summary>
    public ObservableCollection<LogsDeviceItemParam> listLogsDeviceItemParams { get; set; }

    /// <summary>
    /// logList is the sequence the arrow buttons walk through, and logsDeviceItem is the entry
    /// shown first. That entry should be an element of logList; otherwise IndexOf returns -1 and
    /// both arrows do nothing.
    /// </summary>
    public DetailLogInfoPage(ObservableCollection<LogsDeviceItem> logList, LogsDeviceItem logsDeviceItem,
        BaseDeviceBle deviceLls)
    {
        this.deviceLls = deviceLls;
        labelDate = new Label
        {
            Margin = new Thickness(10),
            TextColor = Colors.White,
            FontSize = 20,
            HorizontalOptions = LayoutOptions.Start
        };
        labelTime = new Label
        {
            Margin = new Thickness(10),
            TextColor = Colors.White,
            FontSize = 20,
            HorizontalOptions = LayoutOptions.EndAndExpand
        };

        listLogsDeviceItemParams = new ObservableCollection<LogsDeviceItemParam>();

        // RecycleElement reuses cell views while scrolling, and HasUnevenRows lets each
        // DetailLogInfoCell take its own height.
        listView = new ListView(ListViewCachingStrategy.RecycleElement)
        {
            BackgroundColor = Colors.Transparent,
            Margin = new Thickness(0, 10, 0, 0),
            HorizontalOptions = LayoutOptions.FillAndExpand,
            VerticalOptions = LayoutOptions.FillAndExpand,
            ItemTemplate = new DataTemplate(typeof(DetailLogInfoCell)),
            HasUnevenRows = true,
            SeparatorColor = Color.FromArgb("#444444")
        };
        // The binding path names a property on this popup itself, which is why BindingContext is
        // set to this on the next line.
        listView.SetBinding(ListView.ItemsSourceProperty, "listLogsDeviceItemParams");
        listView.BindingContext = this;
        // Must run after the labels and the collection exist, since it writes to both; it shows
        // the entry passed to the constructor.
        SetLogsDeviceItem(logsDeviceItem);

        // Its callback is assigned further down, after forwardButton, and reads the same captured
        // logsDeviceItem as the forward button.
        var backButton = new AnimatedButton
        {
            ImageButton = "arrow_left.png",
            Margin = new Thickness(10, 10, 5, 10),
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = 50,
            HeightRequest = 50
        };

        // Closes the popup without awaiting the close task; the discard only drops the returned
        // task.
        var okButton = new AnimatedButton
        {
            TextButton = AGResources.StringOK.ToUpper(),
            FontSize = (double)Application.Current.Resources["ButtonFontSize"],
            Margin = new Thickness(5, 10, 5, 10),
            VerticalOptions = LayoutOptions.Center,
            HorizontalOptions = LayoutOptions.FillAndExpand,
            HeightRequest = 50,
            callback = () => { _ = CloseAsync(); }
        };


        var forwardButton = new AnimatedButton
        {
            ImageButton = "arrow_right.png",
            Margin = new Thickness(5, 10, 10, 10),
            VerticalOptions = LayoutOptions.Center,
            WidthRequest = 50,
            HeightRequest = 50,
            callback = () =>
            {
                // logsDeviceItem here is the constructor parameter, captured by both arrow
                // callbacks, so reassigning it moves the shared current position. The forward step
                // stops at the last entry: with three entries, index 2 fails index < 2 and nothing
                // changes.
                var index = logList.IndexOf(logsDeviceItem);
                if (index != -1 && index < logList.Count - 1)
                {
                    logsDeviceItem = logList[index + 1];
                    SetLogsDeviceItem(logsDeviceItem);
                }
            }
        };

        backButton.callback = () =>
        {
            // index > 0 keeps the first entry from stepping before the start, so from index 1 it
            // moves to index 0 and from index 0 it stays put.
            var index = logList.IndexOf(logsDeviceItem);

            if (index != -1 && index > 0)
            {
                logsDeviceItem = logList[index - 1];
                SetLogsDeviceItem(logsDeviceItem);
            }
        };
        // The Auto columns size to the 50-wide arrow buttons, and the star column gives the OK
        // button all remaining width.
        var grid = new Grid
        {
            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new() { Width = new GridLength(0, GridUnitType.Auto) },
                new() { Width = new GridLength(1, GridUnitType.Star) },
                new() { Width = new GridLength(0, GridUnitType.Auto) }
            },
            RowDefinitions = new RowDefinitionCollection { new() { Height = new GridLength(0, GridUnitType.Auto) } }
        };
        grid.Add(backButton, 0, 0);
        grid.Add(okButton, 1, 0);
        grid.Add(forwardButton, 2, 0);

        // Set once from the device and never touched by SetLogsDeviceItem, so the header name
        // stays the same while entries change.
        var labelName = new Label
        {
            Text = deviceLls.NameLLS,
            TextColor = (Color)Application.Current.Resources["TextColor"],
            FontSize = 22,
            Margin = new Thickness(10)
        };
        // Clearing the selection on every tap keeps rows from staying highlighted, since tapping a
        // row has no other action.
        listView.ItemTapped += (senderLW, eLW) => { listView.SelectedItem = null; };


        // The condensed font is applied only when the resource resolves to a string; otherwise the
        // three labels keep the default family.
        if (Application.Current?.Resources["Roboto_Condensed"] is string fontFamily)
        {
            labelDate.FontFamily = fontFamily;
            labelTime.FontFamily = fontFamily;
            labelName.FontFamily = fontFamily;
        }

        // Thickness(20, 30) means 20 on the left and right and 30 on the top and bottom, so
        // HorizontalThickness is 40 and VerticalThickness is 60. Those totals, not the per-side
        // values, become the widths of the outer grid columns and the heights of the outer rows.
        var margin = new Thickness(20, 30);

        // Stacks the name, a divider, the date-time row, another divider, the log rows and the
        // buttons with no spacing; the list view is the part that expands into leftover height.
        var content = new StackLayout
        {
            Spacing = 0,
            BackgroundColor = (Color)Application.Current.Resources["BarBackgroundColor"],
            VerticalOptions = LayoutOptions.FillAndExpand,
            Children =
            {
                labelName,
                new BoxView { HeightRequest = 1, HorizontalOptions = LayoutOptions.FillAndExpand, Color = Colors.White },
                new StackLayout
                {
                    Children = { labelDate, labelTime },
                    Orientation = StackOrientation.Horizontal
                },
                new BoxView { HeightRequest = 1, HorizontalOptions = LayoutOptions.FillAndExpand, Color = Colors.White },
                listView,
                grid
            }
        };
        var contentGrid = new Grid
        {
            HorizontalOptions = new LayoutOptions(LayoutAlignment.Fill, true),
            VerticalOptions = new LayoutOptions(LayoutAlignment.Fill, true),
            ColumnDefinitions = new ColumnDefinitionCollection
            {
                new() { Width = new GridLength(margin.HorizontalThickness, GridUnitType.Absolute) },
                new() { Width = new GridLength(1, GridUnitType.Star) },
                new() { Width = new GridLength(margin.HorizontalThickness, GridUnitType.Absolute) }
            },
            RowDefinitions = new RowDefinitionCollection
            {
                new() { Height = new GridLength(margin.VerticalThickness, GridUnitType.Absolute) },
                new() { Height = new GridLength(1, GridUnitType.Star) },
                new() { Height = new GridLength(margin.VerticalThickness, GridUnitType.Absolute) }
            },
            BackgroundColor = Colors.Transparent
        };
        // The panel occupies only the centre cell, so the transparent outer cells form the gap
        // around it.
        contentGrid.Add(content, 1, 1);
        Content = contentGrid;
        HorizontalOptions = Microsoft.Maui.Primitives.LayoutAlignment.Fill;
        VerticalOptions = Microsoft.Maui.Primitives.LayoutAlignment.Fill;
        // A transparent popup colour leaves only the panel's BarBackgroundColor visible.
        Color = Colors.Transparent;
    }


    /// <summary>
    /// Replaces what the popup shows with logsDeviceItem. The parameter collection is cleared
    /// before the command branch refills it, so rows from the previously shown entry never linger.
    /// </summary>
    private void SetLogsDeviceItem(LogsDeviceItem logsDeviceItem)
    {
        // Both labels come from the same dtFix: day, month and four-digit year separated by dots,
        // then 24-hour time with seconds.
        labelDate.Text = logsDeviceItem.dtFix.ToString("dd.MM.yyyy");
        labelTime.Text = logsDeviceItem.dtFix.ToString("HH:mm:ss");

        listLogsDeviceItemParams.Clear();

        // Command 244 holds settings changes with several parameters. The InfoReleaseFw,
        // InfoBetaFw and InfoAlfaFw commands are firmware updates to a release, beta or alpha
        // version. Any other command shows its strCommand text as a single row.
        switch (logsDeviceItem.command)
        {
            case 244:
            {
                // ParseParam yields the individual parameters of the settings-change entry. Each
                // one is relabelled by its type and then added, so the list gets one row per
                // parsed parameter in the order returned.
                var params1 = logsDeviceItem.ParseParam();
                foreach (var param in params1)
                {
                    switch (param.type)
                    {
                        // Most types pass a localized label to EditDescriptionAndAddValue, while
                        // types 33, 18 and 47 pass one to EditDescription instead.
                        case 0:
                            param.EditDescriptionAndAddValue(AGResources
                                .StringChangingAddressTo);
                            break;
                        case 1:
                            param.EditDescriptionAndAddValue(AGResources
                                .StringChangingProtocolTo);
                            break;
                        case 35:
                            param.EditDescriptionAndAddValue(AGResources
                                .StringChangingRangeTo);
                            break;
                        case 33:
                            param.EditDescription(AGResources
                                .StringChangingInclinometerCalibration);
                            break;
                        case 2:
                            param.EditDescriptionAndAddValue(AGResources.StringChangingBaudrateTo);
                            break;
                        case 3:
                            param.EditDescriptionAndAddValue(
                                AGResources.StringChangingFullTankCalibrationTo);
                            break;
                        case 4:
                            param.EditDescriptionAndAddValue(
                                AGResources.StringChangingEmptyTankCalibrationTo);
                            break;
                        case 5:
                            param.EditDescriptionAndAddValue(AGResources.StringChangingAveravingPeriodTo);
                            break;
                        case 6:
                            param.EditDescriptionAndAddValue(AGResources.StringChangingFlagsTo);
                            break;
                        case 14:
                            param.EditDescriptionAndAddValue(AGResources.StringChangingAveragingTypeTo);
                            break;
                        case 23:
                            // For types 23 and 24, the description text is taken from the
                            // parameter's own newValue rather than from a resource string.
                            param.EditDescription(param.newValue);
                            break;

                        case 24:
                            param.EditDescription(param.newValue);
                            break;
                        case 16:
                            param.EditDescriptionAndAddValue(
                                AGResources.StringChangingOutputFrequencyFullTankTo);
                            break;
                        case 17:
                            param.EditDescriptionAndAddValue(
                                AGResources.StringChangingOutputFrequencyEmptyTankTo);
                            break;
                        case 34:
                            param.EditDescriptionAndAddValue(
                                AGResources.StringChangingModeFrequencyOutputTo);
                            break;
                        case 18:
                            param.EditDescription(AGResources.StringChangingPassword);
                            break;
                        case 41:
                            param.EditDescriptionAndAddValue(AGResources.StringChangingAutoTransferMode);
                            break;
                        case 26:
                            param.EditDescriptionAndAddValue(AGResources.StringChangingOutputFormatTo);
                            break;
                        case 42:
                            param.EditDescriptionAndAddValue(
                                AGResources.StringChangingDryTankCalibrationTo);
                            break;
                        case 43:
                            param.EditDescriptionAndAddValue(
                                AGResources.StringChangingWetTankCalibrationTo);
                            break;
                        case 44:
                            param.EditDescriptionAndAddValue(
                                AGResources.StringChangingBTIdentifierTo);
                            break;
                        case 47:
                            param.EditDescription(AGResources.StringChangingPin);
                            break;
                        case 46:
                            param.EditDescriptionAndAddValue(AGResources.StringChangingRangeOutputData);
                            break;
                        case 48:
                            param.EditDescriptionAndAddValue(AGResources.StringChangingSettingsPRINERAMonitorTo);
                            break;
                        case 54:
                            param.EditDescriptionAndAddValue(AGResources.StringChangingSendIntervalGaltevio);
                            break;
                        case 55:
                            param.EditDescriptionAndAddValue(AGResources.StringChangingMeasureIntervalGaltevio);
                            break;
                        case 58:
                            param.EditDescriptionAndAddValue(
                                AGResources.StringAccActivate);
                            break;
                        // The types listed from here on with no action, and any type not listed at
                        // all, such as 27, leave the parameter as ParseParam produced it. That
                        // parameter is still added below.
                        case 7:
                            break;
                        case 8:
                            break;
                        case 9:
                            break;
                        case 10:
                            break;
                        case 11:
                            break;
                        case 12:
                            break;
                        case 13:
                            break;
                        case 15:
                            break;
                        case 19:
                            break;
                        case 20:
                            break;
                        case 21:
                            break;
                        case 22:
                            break;
                        case 25:
                            break;
                        case 36:
                            break;
                        case 37:
                            break;
                        case 38:
                            break;
                        case 39:
                            break;
                        case 40:
                            break;
                        case 45:
                            break;
                        case 49:
                            break;
                        case 50:
                            break;
                        case 51:
                            break;
                        case 52:
                            break;
                        case 53:
                            break;
                    }

                    // Runs for every parsed parameter, whatever its type, after any relabelling
                    // above.
                    listLogsDeviceItemParams.Add(param);
                }

                break;
            }
            // Each firmware branch compares command with an enum member cast to byte, parses the
            // entry with ParseFW, and adds one row that joins the localized update text and verFW
            // with a space.
            case (byte)TypeCmdOperationWithFw.InfoReleaseFw:
            {
                var params1 = logsDeviceItem.ParseFW();
                listLogsDeviceItemParams.Add(new LogsDeviceItemParam(AGResources
                    .StringUpdatingFirmwareTillReleaseVersion + " " + params1.verFW));
                break;
            }
            case (byte)TypeCmdOperationWithFw.InfoBetaFw:
            {
                var params1 = logsDeviceItem.ParseFW();
                listLogsDeviceItemParams.Add(new LogsDeviceItemParam(AGResources
                    .StringUpdatingFirmwareTillBetaVersion + " " + params1.verFW));
                break;
            }
            case (byte)TypeCmdOperationWithFw.InfoAlfaFw:
            {
                var params1 = logsDeviceItem.ParseFW();
                listLogsDeviceItemParams.Add(new LogsDeviceItemParam(AGResources
                    .StringUpdatingFirmwareTillAlphaVersion + " " + params1.verFW));
                break;
            }
            default:
                listLogsDeviceItemParams.Add(new LogsDeviceItemParam(logsDeviceItem.strCommand));
                break;
        }
    }
}
