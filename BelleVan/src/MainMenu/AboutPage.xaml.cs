/*
 * Builds an About screen in code as a table of six sections: version, author, address, phones,
 * e-mail and Skype. Each row is a white label whose font and size are read from the application
 * resource dictionary. The address, phone, e-mail and Skype rows are tappable cells whose commands
 * open maps, run the per-phone command, send mail, or call Skype through the shared external-app
 * helper. All of it happens in the constructor, after InitializeComponent, and the finished table
 * replaces the page content.
 */
using BelleVan.Resources.Strings;
using MauiCustomRenderers;
using MauiLibrary;
using Microsoft.Maui.Dispatching;
using MauiLibrary.Dependency;
using System;

namespace BelleVan.MainMenu
{
	public partial class AboutPage : BaseContentPage
	{
		public AboutPage()
		{
			InitializeComponent();

			// When there is no current application or it has no resources, the constructor stops
			// here, so no table is built and the page keeps whatever InitializeComponent set up.
			var resource = Application.Current?.Resources;
			if (resource is null)
				return;

			// The resource lookups and casts here and below throw if a key is missing or holds a
			// value of another type, so the theme must define TextColor, Roboto_Condensed and
			// LabelMediumFontSize.
			Color text_color = (Color)resource["TextColor"];

			// Версия
			TableSection sectionVersion = new TableSection(AGResources.StringVersion.ToUpper())
			{
				new ViewCell
				{
					View = new Label
					{
						FontFamily = (string)resource["Roboto_Condensed"],
						HorizontalOptions = new LayoutOptions(LayoutAlignment.Start, true),
						VerticalOptions = LayoutOptions.Center,
						FontSize = (double)resource["LabelMediumFontSize"],
						TextColor = Colors.White,
						Margin = new Thickness(18, 6),
						Text = CrossPlatformWorker.CurrentManagerVersion.Version,
					}
				}
			};
			// Headers take the theme text color, while row labels stay hard-coded white.
			sectionVersion.TextColor = text_color;

			TableSection sectionAuthor = new TableSection(AGResources.StringAuthor.ToUpper())
			{
				new ViewCell
				{
					View = new Label
					{
						FontFamily = (string)resource["Roboto_Condensed"],
						HorizontalOptions = new LayoutOptions(LayoutAlignment.Start, true),
						VerticalOptions = LayoutOptions.Center,
						FontSize = (double)resource["LabelMediumFontSize"],
						TextColor = Colors.White,
						Margin = new Thickness(18, 6),
						Text=AGResources.StringAuthorName,
					}
				}
			};
			sectionAuthor.TextColor = text_color;

			// Read once and captured by both the address and Skype commands, so both use the same
			// helper instance.
			ICallingExternalApp callingExternalApp = CrossPlatformWorker.CurrentCallingExternalApp;

			TableSection sectionAddress = new TableSection(AGResources.StringAddress.ToUpper())
			{
				new ViewCellTapped
				{
					// The address label is end-aligned and word-wrapped so a long address spans
					// several lines inside the cell.
					View = new Label
					{
						FontFamily = (string)resource["Roboto_Condensed"],
						Margin =new Thickness(18,6),
						VerticalOptions = LayoutOptions.Center,
						HorizontalOptions = new LayoutOptions(LayoutAlignment.End, true),
						FontSize = (double)resource["LabelMediumFontSize"],
						TextColor = Colors.White,
						LineBreakMode = LineBreakMode.WordWrap,
						Text = AGResources.StringAddressLocation,
					},
					Command = new Command(() =>
					{
						try
						{
							// Chooses a maps route by platform: iOS opens Apple Maps, Android
							// opens Google Maps, and any other platform opens a Google Maps web
							// URL with the same coordinates at zoom 17. Exceptions from these
							// calls are caught and ignored, so a failed launch leaves the page as
							// it was.
							if (DeviceInfo.Current.Platform == DevicePlatform.iOS)
							{
								callingExternalApp.CallAppleMaps(55.000000, 61.000000);
							}
							else if (DeviceInfo.Current.Platform == DevicePlatform.Android)
							{
								callingExternalApp.CallGoogleMaps(55.000000, 61.000000);
							}
							else
							{
								Launcher.TryOpenAsync("http://www.google.com/maps/place/55.000000,61.000000/@55.000000,61.000000,17z");
							}
						}
						catch
						{
                        }
					}),
				}
			};
			sectionAddress.TextColor = text_color;

			// Phone
			var sectionPhones = new TableSection(AGResources.StringPhones.ToUpper());
			// Adds one row per entry in arrayPhones, in array order; an empty array yields a
			// section with only its header.
			for (int i = 0; i < XamarinUtility.arrayPhones.Length; i++)
			{
				AboutInfo phone = XamarinUtility.arrayPhones[i];
				// Each row reuses the entry's own command, so what a tap does is defined by the
				// phone entry, not here.
				sectionPhones.Add(new ViewCellTapped
					{
						View = new Label
						{
							FontFamily = (string)resource["Roboto_Condensed"],
							Margin =new Thickness(18,6),
							VerticalOptions = LayoutOptions.Center,
							HorizontalOptions = new LayoutOptions(LayoutAlignment.End, true),
							FontSize = (double)resource["LabelMediumFontSize"],
							TextColor = Colors.White,
							Text = phone.caption,
						},
						Command = phone.command
					});

			}
			sectionPhones.TextColor = text_color;

			// E-Mail
			TableSection sectionEmail = new TableSection(AGResources.StringEMail.ToUpper())
			{
				new ViewCellTapped
				{
					View = new Label
					{
						FontFamily = (string)resource["Roboto_Condensed"],
						Margin =new Thickness(18,6),
						VerticalOptions = LayoutOptions.Center,
						HorizontalOptions = new LayoutOptions(LayoutAlignment.End, true),
						FontSize = (double)resource["LabelMediumFontSize"],
						TextColor = Colors.White,
						Text = "support@app-vendor.example",
					},
					Command = new Command(() =>
					{
						// The first argument is the same address that the row label shows.
						XamarinUtility.SendEmailSupport("support@app-vendor.example","USP Tool");
					}),
				}
			};
			sectionEmail.TextColor = text_color;

			// Skype
			TableSection sectionSkype = new TableSection("SKYPE")
			{
				new ViewCellTapped
				{
					View = new Label
					{
						FontFamily = (string)resource["Roboto_Condensed"],
						Margin =new Thickness(18,6),
						VerticalOptions = LayoutOptions.Center,
						HorizontalOptions = new LayoutOptions(LayoutAlignment.End, true),
						FontSize = (double)resource["LabelMediumFontSize"],
						TextColor = Colors.White,
						Text = "app.vendor.support",
					},
					Command = new Command(() =>
					{
						callingExternalApp.CallSkype("app.vendor.support");
					}),
				}
			};
			sectionSkype.TextColor = text_color;
			
			// Let's just use a TableView inside a Content page
			ColoredTableView tableView = new ColoredTableView
			{
				TableSectionFontFamily = (string)resource["Roboto_Condensed"],
				HasUnevenRows = true,
				SeparatorColor = Color.FromHex("#666666"),
				Intent = TableIntent.Form,
				BackgroundColor = Colors.Transparent,
				Root = new TableRoot("Table Title")
				{
					sectionVersion,
					sectionAuthor,  
					sectionAddress,
					sectionPhones,
					sectionEmail,
                    sectionSkype
				},
			};
			// Setting Content replaces anything InitializeComponent placed on the page; sections
			// appear in the order they were added to the TableRoot.
			Content = tableView;
		}
	}
}
