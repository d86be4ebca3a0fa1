// Stand-in for CommunityToolkit.Maui (package): Toast writes its text to the console and keeps it.
using CommunityToolkit.Maui.Core;

namespace CommunityToolkit.Maui.Alerts
{
    public class Toast : IToast
    {
        static readonly object Sync = new();
        static readonly List<string> shown = new();

        Toast(string text, ToastDuration duration, double textSize)
        {
            Text = text;
            Duration = duration;
            TextSize = textSize;
        }

        /// <summary>Texts of the toasts shown so far, oldest first.</summary>
        public static IReadOnlyList<string> Shown { get { lock (Sync) return shown.ToArray(); } }

        public string Text { get; }
        public ToastDuration Duration { get; }
        public double TextSize { get; }

        public static IToast Make(string message, ToastDuration duration = ToastDuration.Short, double textSize = 14) =>
            new Toast(message, duration, textSize);

        public Task Show(CancellationToken token = default)
        {
            token.ThrowIfCancellationRequested();
            lock (Sync)
                shown.Add(Text);
            Console.WriteLine($"[toast] {Text}");
            return Task.CompletedTask;
        }
    }
}
