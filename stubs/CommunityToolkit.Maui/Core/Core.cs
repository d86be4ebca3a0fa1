// Stand-in for CommunityToolkit.Maui (package): core types of popups and toasts.
namespace CommunityToolkit.Maui.Core
{
    public class PopupClosedEventArgs(object? result, bool wasDismissedByTappingOutsideOfPopup) : EventArgs
    {
        public object? Result { get; } = result;
        public bool WasDismissedByTappingOutsideOfPopup { get; } = wasDismissedByTappingOutsideOfPopup;
    }

    public enum ToastDuration
    {
        Short,
        Long
    }

    public interface IToast
    {
        string Text { get; }
        ToastDuration Duration { get; }
        Task Show(CancellationToken token = default);
    }
}

namespace CommunityToolkit.Maui.Core.Extensions
{
    public static class ColorExtensions
    {
        public static Color WithRed(this Color color, double red) => new((float)red, color.Green, color.Blue, color.Alpha);

        public static Color WithGreen(this Color color, double green) => new(color.Red, (float)green, color.Blue, color.Alpha);

        public static Color WithBlue(this Color color, double blue) => new(color.Red, color.Green, (float)blue, color.Alpha);
    }
}

// Namespaces the code imports without using a type from them.
namespace CommunityToolkit.Maui.Core.Primitives { static class NamespaceFiller { } }
namespace CommunityToolkit.Maui.Converters { static class NamespaceFiller { } }
namespace CommunityToolkit.Maui.Extensions { static class NamespaceFiller { } }
