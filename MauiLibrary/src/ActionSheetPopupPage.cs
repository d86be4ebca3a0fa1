/*
 * Builds a centered action-sheet popup from a title, a cancel label and a list of options, where
 * each option becomes a button that closes the popup and then runs that option's action.
 * Background color and font size come from application resources, with white and 10 used when a
 * value is missing or of another type. A three-column grid places the sheet in the middle and
 * transparent side columns that close the popup when tapped. With an empty option list, no content
 * is set.
 */
using Acr.UserDialogs;
using CommunityToolkit.Maui.Views;

namespace MauiLibrary;

public class ActionSheetPopupPage : Popup
{
	public ActionSheetPopupPage(string title, string cancel, IList<ActionSheetOption> options)
	{
		Color = Colors.Transparent;
		HorizontalOptions = Microsoft.Maui.Primitives.LayoutAlignment.Start;

		var optionsCount = options.Count;

		if (optionsCount > 0)
		{
			Color backgroundColor;
			try
			{
				// A missing key makes the indexer throw and a value of another type makes the cast
				// throw, so both cases end in the catch.
				backgroundColor = (Microsoft.Maui.Graphics.Color?)Microsoft.Maui.Controls.Application.Current?.Resources["BarBackgroundColor"] ?? Colors.White;
			}
			catch
			{
				backgroundColor = Colors.White;
			}

			// The side columns are 55 wide each and the middle column takes the remaining width.
			Grid parent = new()
			{
				VerticalOptions = LayoutOptions.Fill,
				HorizontalOptions = LayoutOptions.Fill,
				BackgroundColor = Colors.Transparent,
				ColumnDefinitions = { new ColumnDefinition() { Width = 55 }, new ColumnDefinition(), new ColumnDefinition() { Width = 55 } },
				RowDefinitions = { new RowDefinition() }
			};

			Grid grid = new()
			{
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				BackgroundColor = backgroundColor,
				ColumnDefinitions = { new ColumnDefinition() },
				RowDefinitions = { new RowDefinition(), new RowDefinition() }
			};

			// The same recognizer is attached to both side views, so a tap on either one closes
			// the popup.
			var tap = new TapGestureRecognizer();

			tap.Tapped += (object? s, TappedEventArgs e) =>
			{
				Close();
			};

			ContentView parentLeftContentView = new()
			{
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill,
				BackgroundColor = Colors.Transparent
			};

			ContentView parentRigthContentView = new()
			{
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill,
				BackgroundColor = Colors.Transparent
			};

			parentLeftContentView.GestureRecognizers.Add(tap);
			parentRigthContentView.GestureRecognizers.Add(tap);

			parent.Add(parentLeftContentView, column: 0, row: 0);
			parent.Add(grid, column: 1, row: 0);
			parent.Add(parentRigthContentView, column: 2, row: 0);

			double fontSize;
			try
			{
				fontSize = (double?)Microsoft.Maui.Controls.Application.Current?.Resources["ButtonFontSize"] ?? 10;
			}
			catch
			{
				fontSize = 10;
			}
			var thickness = new Thickness(10, 15, 10, 0);
			// Row 0 holds the title, so option buttons start at row 1: with two options they take
			// rows 1 and 2, and cancel goes to row 3.
			var index = 1;
			Label lblTitle = new()
			{
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.Center,
				Text = title,
				HorizontalTextAlignment = TextAlignment.Center,
				TextColor = Colors.White,
				Margin = new Thickness(10, 10, 10, 0),
				FontSize = fontSize
			};
			AnimatedButton btnCancel = new()
			{
				VerticalOptions = LayoutOptions.Center,

				TextButton = cancel,
				HorizontalOptions = LayoutOptions.Fill,
				FontSize = fontSize,
				HeightRequest = 60,
				Margin = new Thickness(10, 15, 10, 15),
				HorizontalTextAlignment = TextAlignment.Center,
				
				callback = () =>
				{
					CloseActionSheet();
				}
			};

			grid.Add(lblTitle, column: 0, row: 0);

			for (var idx = 0; idx < optionsCount; idx++)
			{
				// The grid starts with two rows and gains one Auto row per option, so n options
				// give n+2 rows for the title, n buttons and cancel.
				grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });

				// A for-loop variable is shared by every iteration, so a lambda reading
				// options[idx] would see idx equal to optionsCount when tapped; copying the
				// delegate keeps this option's action.
				var action = options[idx].Action;

				AnimatedButton btnAction = new()
				{
					VerticalOptions = LayoutOptions.Center,
					TextButton = options[idx].Text,
					HorizontalOptions = LayoutOptions.Fill,
					FontSize = fontSize,
					HeightRequest = 60,
					Margin = thickness,
					HorizontalTextAlignment = TextAlignment.Center,
					
					callback = () =>
					{
						// The close is started without being awaited, so the action runs while the
						// popup is still closing.
						CloseActionSheet();
						action();
					}
				};

				grid.Add(btnAction, column: 0, row: index);
				index++;
			}

			grid.Add(btnCancel, column: 0, row: index);

			Content = parent;
		}
	}

	void CloseActionSheet()
	{
		// The returned task is discarded, so callers do not wait for the close and any fault from
		// it is not observed here.
		_ = CloseAsync();
	}
}
