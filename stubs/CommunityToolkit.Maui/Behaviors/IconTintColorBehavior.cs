// Stand-in for CommunityToolkit.Maui (package): the tint colour of an icon; with no platform image there is nothing to repaint.
namespace CommunityToolkit.Maui.Behaviors
{
    public class IconTintColorBehavior : Behavior<View>
    {
        public static readonly BindableProperty TintColorProperty =
            BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(IconTintColorBehavior));

        public Color? TintColor
        {
            get => (Color?)GetValue(TintColorProperty);
            set => SetValue(TintColorProperty, value);
        }
    }
}
