/*
 * A busy indicator made of one tinted image that shrinks and grows in a loop while IsRunning is
 * true. The constructor builds the image and a one-second animation once. The IsRunning setter
 * only commits or aborts that animation, using a private flag. The image source is loaded once
 * into a static field that every instance shares.
 */
using CommunityToolkit.Maui.Behaviors;

namespace MauiLibrary;

public class PulseActivityIndicator : ContentView
{
    private Image _image = new Image();
    private IconTintColorBehavior _behavior = new IconTintColorBehavior();
    private const string ANIM_KEY = "INDICATOR_ANIM";

    private Animation _parentAnimation;

    private const string _imageSourceName = "b_indicator.png";    

    private bool _isRunning;

    private static ImageSource _imageSource;

    /// <summary>
    /// Can be called before any indicator exists, and later calls keep the cached source.
    /// </summary>
    public static void Init()
    {
        if (_imageSource == null)
            _imageSource = ImageSource.FromFile(_imageSourceName);
    }

    public bool IsRunning
    {
        get => _isRunning;
        set
        {
            if (value)
                StartAnimation();
            else
                StopAnimation();
        }
    }

    public Color TintColorImage
    {
        get => _behavior.TintColor ?? Colors.Transparent;
        set => _behavior.TintColor = value;
    }

    public PulseActivityIndicator()
    {
        Init();

        var grid = new Grid { RowDefinitions = { new RowDefinition() }, ColumnDefinitions = { new ColumnDefinition() }, IsClippedToBounds = true, Padding = 2 };

        _image.HorizontalOptions = LayoutOptions.Fill;
        _image.VerticalOptions = LayoutOptions.Fill;

        _image.Source = _imageSource;

        _behavior.TintColor = Color.FromArgb("#8A8A8A");
        _image.Behaviors.Add(_behavior);

        grid.Add(_image);

        var scaleAnimationUp = new Animation(
                d => _image.Scale = d,
                1.0, 0.75, Easing.Linear);

        var scaleAnimationDown = new Animation(
                d => _image.Scale = d,
                0.75, 1.0, Easing.Linear);

        _parentAnimation = new Animation();

        // The scale goes from 1.0 to 0.75 over the first 500 ms of each 1000 ms cycle, then back
        // to 1.0 over the next 500 ms.
        _parentAnimation.Add(0, .5, scaleAnimationUp);
        _parentAnimation.Add(.5, 1.0, scaleAnimationDown);

        this.Content = grid;

    }
    private void StopAnimation()
    {
        if (_isRunning)
        {
            _isRunning = false;
            // Aborting leaves the image at whatever scale the last frame set, so it is reset to
            // full size.
            this.AbortAnimation(ANIM_KEY);
            _image.Scale = 1.0;
        }
    }

    private void StartAnimation()
    {
        if (!_isRunning)
        {
            _isRunning = true;
            // Runs a frame every 16 ms and repeats until aborted, and the flag check above stops a
            // second commit under the same key.
            _parentAnimation.Commit(this, ANIM_KEY, 16, length: 1000, repeat: () => true);
        }
    }
}
