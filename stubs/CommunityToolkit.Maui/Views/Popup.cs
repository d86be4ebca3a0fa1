// Stand-in for CommunityToolkit.Maui (package): Popup, kept as shown until closed; no platform window.
using CommunityToolkit.Maui.Core;

namespace CommunityToolkit.Maui.Views
{
    public class Popup : Element
    {
        static readonly object Sync = new();
        static readonly List<Popup> open = new();

        TaskCompletionSource<object?>? _shown;
        View? _content;

        /// <summary>Popups shown and not closed yet, oldest first.</summary>
        public static IReadOnlyList<Popup> Open { get { lock (Sync) return open.ToArray(); } }

        /// <summary>The newest open popup, or null.</summary>
        public static Popup? Current { get { lock (Sync) return open.LastOrDefault(); } }

        /// <summary>Raised with each popup as it is shown.</summary>
        public static event Action<Popup>? PopupShown;

        public Color Color { get; set; } = Colors.White;

        public Microsoft.Maui.Primitives.LayoutAlignment HorizontalOptions { get; set; } = Microsoft.Maui.Primitives.LayoutAlignment.Center;

        public Microsoft.Maui.Primitives.LayoutAlignment VerticalOptions { get; set; } = Microsoft.Maui.Primitives.LayoutAlignment.Center;

        public bool CanBeDismissedByTappingOutsideOfPopup { get; set; } = true;

        /// <summary>
        /// A plain property here, so it cannot be bound or styled as the toolkit's bindable Content
        /// can; setting it only swaps the logical child.
        /// </summary>
        public virtual View? Content
        {
            get => _content;
            set
            {
                if (_content != null)
                    RemoveLogicalChild(_content);
                _content = value;
                if (value != null)
                    AddLogicalChild(value);
            }
        }

        public event EventHandler<PopupClosedEventArgs>? Closed;

        public bool IsOpen => _shown != null;

        public void Close(object? result = null) => Close(result, false);

        public Task CloseAsync(object? result = null, CancellationToken token = default)
        {
            token.ThrowIfCancellationRequested();
            Close(result, false);
            return Task.CompletedTask;
        }

        /// <summary>A tap outside the popup: closes it with no result if it allows that; returns whether it closed.</summary>
        public bool TapOutside()
        {
            if (!CanBeDismissedByTappingOutsideOfPopup || !IsOpen)
                return false;
            Close(null, true);
            return true;
        }

        /// <summary>
        /// Nothing reaches a screen: the popup only joins Open, takes the page as its parent and
        /// raises PopupShown, and the task waits until Close, CloseAsync or TapOutside ends it.
        /// </summary>
        internal Task<object?> Show(Page page, CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            var shown = new TaskCompletionSource<object?>(TaskCreationOptions.RunContinuationsAsynchronously);
            lock (Sync)
            {
                if (_shown != null)
                    throw new InvalidOperationException("The popup is already shown");
                _shown = shown;
                open.Add(this);
            }
            Parent = page;
            PopupShown?.Invoke(this);
            return shown.Task;
        }

        void Close(object? result, bool wasDismissedByTappingOutside)
        {
            TaskCompletionSource<object?>? shown;
            lock (Sync)
            {
                shown = _shown;
                _shown = null;
                open.Remove(this);
            }
            if (shown == null)
                return;
            Parent = null;
            Closed?.Invoke(this, new PopupClosedEventArgs(result, wasDismissedByTappingOutside));
            shown.TrySetResult(result);
        }
    }

    public static class PopupExtensions
    {
        /// <summary>Shows the popup over the page; completes with the result given to Close when the popup closes.</summary>
        public static Task<object?> ShowPopupAsync<TPopup>(this Page page, TPopup popup, CancellationToken token = default) where TPopup : Popup
        {
            ArgumentNullException.ThrowIfNull(page);
            ArgumentNullException.ThrowIfNull(popup);
            return popup.Show(page, token);
        }
    }
}
