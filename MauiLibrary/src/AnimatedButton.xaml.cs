/*
 * Tappable view that plays a short press animation and then invokes the public callback. It also
 * has a checked state that can swap the image and resize the view. Taps go through a gesture
 * command that starts AnimateButton only when no animation task is stored, so taps during an
 * animation are dropped. Font size, text color and horizontal alignment are bindable properties
 * whose change handlers copy each new value onto the inner text label. Checked images and sizes
 * are only stored by their setters and take effect on the next SetChecked call.
 */
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Graphics.Platform;

namespace MauiLibrary
{
	public partial class AnimatedButton : ContentView
	{
		/// <summary>
		/// Invoked once per accepted tap, after the animation finishes; if it is left null, taps
		/// only animate.
		/// </summary>
		public Action? callback;
		public object? Tag;

        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(AnimatedButton), (double)16, BindingMode.TwoWay, propertyChanged: OnFontSizeChanged);

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(AnimatedButton), Colors.Black, BindingMode.TwoWay, propertyChanged: OnTextColorChanged);

        public static readonly BindableProperty HorizontalTextAlignmentProperty = BindableProperty.Create(nameof(HorizontalTextAlignment), typeof(TextAlignment), typeof(AnimatedButton), TextAlignment.Start, BindingMode.TwoWay, propertyChanged: OnHorizontalTextAlignmentChanged);

        private ImageSource? _imageButton;
		private ImageSource? _imageButtonChecked;
		/// <summary>
		/// -1 marks a size as unset; SetChecked resizes only when all four sizes are set.
		/// </summary>
		private int _WidthChecked = -1;
		private int _HeightChecked = -1;
		private int _WidthUnChecked = -1;
		private int _HeightUnChecked = -1;
		private View? _externalControl;

        /// <summary>
        /// Non-null while an animation runs, so it doubles as the guard against overlapping taps.
        /// </summary>
        private Task? taskAnimateButton;

        public AnimatedButton()
		{
			InitializeComponent();

			GestureRecognizers.Add(new TapGestureRecognizer
			{
				Command = new Command(o =>
				{
					if (taskAnimateButton == null)
					{
						taskAnimateButton = AnimateButton();
						// Clearing the task once it completes reopens the guard so the next tap
						// animates again.
						taskAnimateButton.ContinueWith(res => { taskAnimateButton = null; });
					}
				})
			});

			// The embedded default image is also recorded as the unchecked image, so
			// SetChecked(false) can restore it.
			imageButton!.Source = ImageSource.FromResource("MauiLibrary.Resources.Images.buttonLogin.png");
			_imageButton = imageButton!.Source;
        }

        /// <summary>
        /// Shrinks to 85% over 50 ms, grows back over 50 ms, then waits 50 ms, so the callback runs
        /// roughly 150 ms after the tap.
        /// </summary>
        private async Task AnimateButton()
        {
            await this.ScaleTo(0.85, 50, Easing.CubicOut);
            await this.ScaleTo(1, 50, Easing.CubicIn);
            await Task.Delay(50);
            if (callback != null)
                callback();
        }

        /// <summary>
        /// Example: with WidthChecked 120, HeightChecked 40, WidthUnChecked 100 and HeightUnChecked
        /// 30, SetChecked(true) requests 120x40. If any of the four is still -1, the size is left
        /// unchanged. The image swaps only when a checked image was given.
        /// </summary>
        public void SetChecked(bool IsChecked)
		{
			if (_imageButtonChecked != null)
				imageButton!.Source = IsChecked ? _imageButtonChecked : _imageButton;
			if (_WidthChecked != -1 && _HeightChecked != -1 && _WidthUnChecked != -1 && _HeightUnChecked != -1)
			{
				if (IsChecked)
				{
					WidthRequest = _WidthChecked;
					HeightRequest = _HeightChecked;
				}
				else
				{
					WidthRequest = _WidthUnChecked;
					HeightRequest = _HeightUnChecked;
				}
			}
        }

        static void OnFontSizeChanged(BindableObject bindable, object oldValue, object newValue)
		{
			if (bindable is AnimatedButton button)
				button.textButton!.FontSize = (double)newValue;
		}

        static void OnTextColorChanged(BindableObject bindable, object? oldValue, object? newValue)
		{
			if (bindable is AnimatedButton button)
				button.textButton!.TextColor = (Color)newValue!;
		}

        static void OnHorizontalTextAlignmentChanged(BindableObject bindable, object oldValue, object newValue)
		{
			if (bindable is AnimatedButton button)
				button.textButton!.HorizontalTextAlignment = (TextAlignment)newValue;
		}

		public TextAlignment HorizontalTextAlignment
		{
			get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty);
			set => SetValue(HorizontalTextAlignmentProperty, value);
		}


        public double FontSize
		{
			get => (double)GetValue(FontSizeProperty);
			set => SetValue(FontSizeProperty, value);
		}

		public virtual Color TextColor
		{
			get => (Color)GetValue(TextColorProperty);
			set => SetValue(TextColorProperty, value);
		}

		public virtual string? TextButton
		{
			get => textButton!.Text;
			set => textButton!.Text = value;
		}

		public virtual ImageSource? ImageButton
		{
			get => _imageButton;
			set
			{
				_imageButton = value;
				// Unlike the checked image, this image is shown right away as well as kept for
				// SetChecked.
				imageButton!.Source = _imageButton;
			}
		}

		public virtual ImageSource? ImageButtonChecked
		{
			get => _imageButtonChecked;
			set
			{
				_imageButtonChecked = value;
			}
		}

		public virtual int WidthChecked
		{
			get => _WidthChecked;
			set
			{
				_WidthChecked = value;
			}
		}

		public virtual int HeightChecked
		{
			get => _HeightChecked;
			set
			{
				_HeightChecked = value;
			}
		}

		public virtual int WidthUnChecked
		{
			get => _WidthUnChecked;
			set
			{
				_WidthUnChecked = value;
			}
		}

		public virtual int HeightUnChecked
		{
			get => _HeightUnChecked;
			set
			{
				_HeightUnChecked = value;
			}
		}

		public virtual double ImageButtonWidth
		{
			get => imageButton!.Width;
			set
			{
				// Setting the width also centers the image vertically, and setting the height
				// centers it horizontally.
				imageButton!.VerticalOptions = LayoutOptions.Center;
				imageButton.WidthRequest = value;
			}
		}
		public virtual double ImageButtonHeight
		{
			get => imageButton!.Height;
			set
			{
				imageButton!.HorizontalOptions = LayoutOptions.Center;
				imageButton.HeightRequest = value;
			}
		}

		public View? ExternalControl
		{
			get => _externalControl;
			set
			{
				// The previous control is removed first, so only one external control sits in the
				// layout cell. Clearing with null leaves the text label's visibility as it is.
				if (_externalControl != null)
					_layout!.Children.Remove(_externalControl);

				_externalControl = value;

				if (_externalControl != null)
				{
					textButton!.IsVisible = false;
					_layout!.Add(_externalControl, 0, 0);
				}
			}
		}

		public bool IsVisibleImageButton
		{
			get => imageButton!.IsVisible;
			set => imageButton!.IsVisible = value;
		}
    }
}
