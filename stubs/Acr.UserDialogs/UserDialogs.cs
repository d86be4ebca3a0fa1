// Stand-in for Acr.UserDialogs (package): keeps each dialog shown and lets a caller answer it as a user would.
namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        IDisposable Alert(AlertConfig config);
        IDisposable Prompt(PromptConfig config);
        IDisposable Confirm(ConfirmConfig config);
        IDisposable ActionSheet(ActionSheetConfig config);
    }

    public enum InputType
    {
        Default,
        EmailAddress,
        Number
    }

    public class AlertConfig
    {
        public string? Title { get; set; }
        public string Message { get; set; }
        public int? AndroidStyleId { get; set; }
        public Action? OnAction { get; set; }
    }

    public class PromptConfig
    {
        public string? Title { get; set; }
        public string? Text { get; set; }
        public string? OkText { get; set; } = "Ok";
        public string? CancelText { get; set; } = "Cancel";
        public int? MaxLength { get; set; }
        public InputType InputType { get; set; }
        public int? AndroidStyleId { get; set; }
        public Action<PromptResult>? OnAction { get; set; }
    }

    public class ConfirmConfig
    {
        public string? Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "Ok";
        public string CancelText { get; set; } = "Cancel";
        public int? AndroidStyleId { get; set; }
        public Action<bool>? OnAction { get; set; }
    }

    public class ActionSheetOption
    {
        public ActionSheetOption(string? text, Action? action = null)
        {
            Text = text;
            Action = action;
        }

        public string? Text { get; set; }
        public Action? Action { get; set; }
    }

    public class ActionSheetConfig
    {
        public string? Title { get; set; }
        public string? Message { get; set; }
        public IList<ActionSheetOption> Options { get; set; } = new List<ActionSheetOption>();
        public ActionSheetOption? Cancel { get; set; }
        public int? AndroidStyleId { get; set; }
    }

    public class PromptResult
    {
        public PromptResult(bool ok, string text)
        {
            Ok = ok;
            Text = text;
        }

        public bool Ok { get; }
        public string Text { get; }
        public string Value => Text;
    }

    /// <summary>
    /// Entry point. The default instance shows nothing on a screen: it keeps every dialog in
    /// <see cref="Open"/> until a caller answers it (<see cref="Answer(AlertConfig)"/> and its overloads)
    /// or the handle returned by the show call is disposed.
    /// </summary>
    public static class UserDialogs
    {
        static readonly object Sync = new();
        static readonly List<object> shown = new();
        static readonly List<object> open = new();

        public static IUserDialogs Instance { get; set; } = new HeadlessUserDialogs();

        /// <summary>Raised with the config of each dialog as it is shown.</summary>
        public static event Action<object>? DialogShown;

        /// <summary>Every dialog shown so far (its config), oldest first.</summary>
        public static IReadOnlyList<object> Shown { get { lock (Sync) return shown.ToArray(); } }

        /// <summary>Dialogs shown and not yet answered or dismissed, oldest first.</summary>
        public static IReadOnlyList<object> Open { get { lock (Sync) return open.ToArray(); } }

        /// <summary>The newest open dialog of the given kind, or null.</summary>
        public static T? Current<T>() where T : class
        {
            lock (Sync) return open.OfType<T>().LastOrDefault();
        }

        /// <summary>Forgets every dialog shown (for tests).</summary>
        public static void Reset()
        {
            lock (Sync)
            {
                shown.Clear();
                open.Clear();
            }
        }

        /// <summary>Presses OK on an alert.</summary>
        public static void Answer(AlertConfig config)
        {
            if (Take(config))
                config.OnAction?.Invoke();
        }

        /// <summary>Presses OK (true) or Cancel (false) on a confirmation.</summary>
        public static void Answer(ConfirmConfig config, bool ok)
        {
            if (Take(config))
                config.OnAction?.Invoke(ok);
        }

        /// <summary>Types text into a prompt (cut to its MaxLength, as the field allows no more) and presses OK; null presses Cancel.</summary>
        public static void Answer(PromptConfig config, string? text)
        {
            if (!Take(config))
                return;
            if (text is null)
            {
                config.OnAction?.Invoke(new PromptResult(false, config.Text ?? string.Empty));
                return;
            }
            if (config.MaxLength is int max && max >= 0 && text.Length > max)
                text = text.Substring(0, max);
            config.OnAction?.Invoke(new PromptResult(true, text));
        }

        /// <summary>Picks the option (or the cancel entry) with the given text on an action sheet.</summary>
        public static void Answer(ActionSheetConfig config, string? optionText)
        {
            var option = config.Options.FirstOrDefault(o => o.Text == optionText)
                ?? (config.Cancel?.Text == optionText ? config.Cancel : null)
                ?? throw new ArgumentException($"No option '{optionText}' on the action sheet", nameof(optionText));
            if (Take(config))
                option.Action?.Invoke();
        }

        internal static IDisposable Show(object config, string? title, string? message)
        {
            lock (Sync)
            {
                shown.Add(config);
                open.Add(config);
            }
            Console.WriteLine($"[dialog] {title}: {message}");
            DialogShown?.Invoke(config);
            return new Handle(config);
        }

        static bool Take(object config)
        {
            lock (Sync) return open.Remove(config);
        }

        sealed class Handle(object config) : IDisposable
        {
            public void Dispose() => Take(config);
        }
    }

    sealed class HeadlessUserDialogs : IUserDialogs
    {
        public IDisposable Alert(AlertConfig config) => UserDialogs.Show(config, config.Title, config.Message);

        public IDisposable Prompt(PromptConfig config) => UserDialogs.Show(config, config.Title, config.Text);

        public IDisposable Confirm(ConfirmConfig config) => UserDialogs.Show(config, config.Title, config.Message);

        public IDisposable ActionSheet(ActionSheetConfig config) =>
            UserDialogs.Show(config, config.Title, string.Join(" | ", config.Options.Select(o => o.Text)));
    }
}
