using Microsoft.Maui.Controls.Compatibility;

namespace MauiLibrary;

/// <summary>
/// Overlay that centres a dark grid holding a loading symbol or progress bar over a caption, drawn
/// at 0.8 opacity.
/// </summary>
public class AgActivityIndicator : RelativeLayout
{
	/// <summary>
	/// This variable defines the internal ActivityIndicator.
	/// </summary>
	private ActivityIndicator activityIndicator;

	/// <summary>
	/// This variable defines the internal RotationActivityIndicator.
	/// </summary>
	private RotationActivityIndicator rotationActivityIndicator;

	/// <summary>
	/// This variable defines the internal ProgressBar.
	/// </summary>
	private ProgressBar progressBar;

	/// <summary>
	/// This variable defines the internal Label.
	/// </summary>
	private Label label;

	/// <summary>
	/// This variable defines the inner Grid that will be used to contain ActivityIndicator, Label and PrgressBar.
	/// </summary>
	private Microsoft.Maui.Controls.Grid _gFrame;

	/// <summary>
	/// This constructor defines the elements that will be part of an Activity Indicator.
	/// </summary>
	public AgActivityIndicator()
	{
		activityIndicator = new ActivityIndicator()
		{
			IsRunning = true,
			Color = Colors.White
		};

		rotationActivityIndicator = new RotationActivityIndicator()
		{
			WidthRequest = 40,
			HeightRequest = 40,
			TintColorImage = Colors.White,
		};

		progressBar = new ProgressBar()
		{
			IsVisible = false
		};

		label = new Label()
		{
			Text = string.Empty,
			TextColor = Colors.White,
			HorizontalTextAlignment = TextAlignment.Center,
			Margin = new Thickness(20, 0)
		};

		_gFrame = new()
		{
			Margin = 10,
			Padding = 50,
			BackgroundColor = Microsoft.Maui.Graphics.Color.FromArgb("#343434"),
			VerticalOptions = LayoutOptions.Center,
			HorizontalOptions = LayoutOptions.Center,
			ColumnDefinitions = new ColumnDefinitionCollection()
			{
				new ColumnDefinition { Width = new GridLength(0, GridUnitType.Auto) }
			},
			RowDefinitions = new RowDefinitionCollection()
			{
				new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) },
				new RowDefinition { Height = new GridLength(0, GridUnitType.Auto) },
			}
		};

		// A missing "TextColor" or "Roboto_Condensed" key, or a value of another type, only
		// yields null, keeping the defaults.
		var resources = Microsoft.Maui.Controls.Application.Current?.Resources;
		object? textColorValue = null, fontFamilyValue = null;
		resources?.TryGetValue("TextColor", out textColorValue);
		resources?.TryGetValue("Roboto_Condensed", out fontFamilyValue);
		Color labelTextColor = textColorValue as Color;
		string fontFamily = fontFamilyValue as string;

		if (fontFamily != null) { label.FontFamily = fontFamily; }

		if (labelTextColor != null)
		{
			// The theme text colour is applied to the progress bar, not to the label.
			progressBar.ProgressColor = labelTextColor;
		}

		Opacity = 0.8;
		BackgroundColor = Microsoft.Maui.Graphics.Color.FromArgb("#f2f2f2");

		SizeChanged += AgActivityIndicator_SizeChanged;
		_gFrame.SizeChanged += StackLayoutParent_SizeChanged;

		Children.Add(_gFrame,
			Constraint.RelativeToParent(p => (p.Width - p.Children[0].Width) / 2),
			Constraint.RelativeToParent(p => (p.Height - p.Children[0].Height) / 2));

		// The three indicators share row 0 and overlap; the Set methods keep only one visible.
		_gFrame.Add(activityIndicator, column: 0, row: 0);
		_gFrame.Add(rotationActivityIndicator, column: 0, row: 0);
		_gFrame.Add(progressBar, column: 0, row: 0);
		_gFrame.Add(label, column: 0, row: 1);

		// The tap handler only writes to the console; the recognizer sits on the whole overlay.
		var tap = new TapGestureRecognizer();

		tap.Tapped += (object? s, TappedEventArgs e) =>
		{
			Console.WriteLine("AgActivityIndicator Tapped");
		};

		GestureRecognizers.Add(tap);
	}

	/// <summary>
	/// This property defines the Background color of the internal Frame.
	/// </summary>
	public Color FrameBackgroundColor
	{
		get
		{
			return _gFrame.BackgroundColor;
		}
		set
		{
			_gFrame.BackgroundColor = value;
		}
	}

	/// <summary>
	/// Event defined for size change of this element.
	/// </summary>
	private void AgActivityIndicator_SizeChanged(object sender, EventArgs e)
	{
		// Re-centres the grid by hand whenever the overlay is resized, using the same formula as
		// the constraints.
		_gFrame.Layout(new(Width / 2 - _gFrame.Width / 2, Height / 2 - _gFrame.Height / 2, _gFrame.Width, _gFrame.Height));
	}

	/// <summary>
	/// Event defined for size change of the inner Grid.
	/// </summary>
	private void StackLayoutParent_SizeChanged(object sender, EventArgs e)
	{
		// Runs when the grid's own size changes, e.g. after a longer caption, so it stays centred.
		_gFrame.Layout(new(Width / 2 - _gFrame.Width / 2, Height / 2 - _gFrame.Height / 2, _gFrame.Width, _gFrame.Height));
	}

	/// <summary>
	/// Function defined to configure the colors for use in the internal elements of an ActivityIndicator.
	/// </summary>
	/// <param name="labelText">Text shown below the loading symbol.</param>
	/// <param name="type">Kind of loading symbol to show.</param>
	public void SetActivityIndicator(string labelText, TypeActivityIndicator type = TypeActivityIndicator.CLASSIC)
	{
		// BLE selects the rotating image; every other type falls back to the platform spinner.
		if (type == TypeActivityIndicator.BLE)
		{
			rotationActivityIndicator.IsRunning = true;
			rotationActivityIndicator.IsVisible = true;
			activityIndicator.IsRunning = false;
			activityIndicator.IsVisible = false;
		}
		else
		{
			activityIndicator.IsRunning = true;
			activityIndicator.IsVisible = true;
			rotationActivityIndicator.IsRunning = false;
			rotationActivityIndicator.IsVisible = false;
		}
		progressBar.IsVisible = false;
		// Resets progress so a later switch to the bar starts at 0.
		progressBar.Progress = 0;

		label.Text = labelText;
	}

	/// <summary>
	/// Function defined to configure the colors for use in the internal elements of an ProgressBar.
	/// </summary>
	/// <param name="labelText">Text shown below the progress bar.</param>
	public void SetProgressBar(string labelText)
	{
		activityIndicator.IsRunning = false;
		activityIndicator.IsVisible = false;
		rotationActivityIndicator.IsRunning = false;
		rotationActivityIndicator.IsVisible = false;
		progressBar.IsVisible = true;
		progressBar.Progress = 0;

		label.Text = labelText;
	}

	/// <summary>
	/// Function defined to change the percentage of a ProgressBar.
	/// </summary>
	/// <param name="Progress">Percentage defined from 0% to 100%.</param>
	public void SetProgressBar(double Progress)
	{
		// Converts percent to the 0-1 range of ProgressBar.Progress: 45 becomes 0.45.
		progressBar.Progress = Progress / 100;
	}
}
