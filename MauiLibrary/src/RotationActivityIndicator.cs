/*
 * A busy indicator that spins a waved circle around a small fixed centre image while IsRunning is
 * true. Both images share one grid cell and one tint behaviour, so TintColorImage colours both.
 * Their sources are loaded once into static fields shared by every instance. The IsRunning setter
 * commits or aborts the looping one-second animation built in the constructor, guarded by a
 * private flag.
 */
using CommunityToolkit.Maui.Behaviors;

namespace MauiLibrary;

public class RotationActivityIndicator : ContentView
{
    private Image _image = new Image();
    private Image _imageCircle = new Image();
    private IconTintColorBehavior _behavior = new IconTintColorBehavior();

    private Animation _parentAnimation;

    private const string ANIM_KEY = "INDICATOR_ANIM";
    private const string _imageSourceName = "simple_bt.png";
    private const string _imageSourceNameWavedCircle = "waved_circle.png";

    private bool _isRunning;

    private static ImageSource _imageSource;
    private static ImageSource _imageSourceCircle;

    /// <summary>
    /// Loads each source only while it is still null, so every constructor call after the first
    /// reuses the cached images.
    /// </summary>
    public static void Init()
    {
        if (_imageSource == null)
            _imageSource = ImageSource.FromFile(_imageSourceName);

        if (_imageSourceCircle == null)
            _imageSourceCircle = ImageSource.FromFile(_imageSourceNameWavedCircle);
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

    public RotationActivityIndicator()
    {
        Init();
        
        var grid = new Grid { RowDefinitions = { new RowDefinition() }, ColumnDefinitions = { new ColumnDefinition() }, IsClippedToBounds = true, Padding = 2 };

        _image.HorizontalOptions = LayoutOptions.Fill;
        _image.VerticalOptions = LayoutOptions.Fill;

        _image.Source = _imageSource;
        // Draws the centre image at 40% of the cell size, inside the full-size circle.
        _image.Scale = 0.4;

        _imageCircle.HorizontalOptions = LayoutOptions.Fill;
        _imageCircle.VerticalOptions = LayoutOptions.Fill;

        _imageCircle.Source = _imageSourceCircle;

        _behavior.TintColor = Color.FromArgb("#8A8A8A");
        _image.Behaviors.Add(_behavior);
        _imageCircle.Behaviors.Add(_behavior);

        grid.Add(_image);
        // Added after the centre image, so the grid draws the circle on top of it.
        grid.Add(_imageCircle);

        var rotateAnimation = new Animation(
                d => _imageCircle.Rotation = d,
                0, 360, Easing.Linear);


        _parentAnimation = new Animation();

        // The circle makes one full turn over the first 700 ms of each 1000 ms cycle. For the
        // remaining 300 ms it stays at 360 degrees, which looks the same as 0.
        _parentAnimation.Add(0, 0.7, rotateAnimation);

        this.Content = grid;

    }

    private void StopAnimation()
    {
        if (_isRunning)
        {
            _isRunning = false;
            this.AbortAnimation(ANIM_KEY);
            _image.Scale = 0.4;
        }
    }

    private void StartAnimation()
    {
        if (!_isRunning)
        {
            _isRunning = true;
            // Runs a frame every 16 ms and repeats until it is aborted under ANIM_KEY.
            _parentAnimation.Commit(this, ANIM_KEY, 16, length: 1000, repeat: () => true);
        }
    }
}
